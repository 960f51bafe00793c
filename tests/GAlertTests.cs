namespace GAlert.Tests
{
	using System;
	using System.Diagnostics;
	using System.IO;
	using System.Linq;
	using System.Net;
	using System.Net.Sockets;
	using System.Reflection;
	using System.Threading;
	using System.Windows.Forms;
	using System.Xml;
	using CustomUIControls;
	using Microsoft.Win32;
	using NUnit.Framework;

	[TestFixture, Apartment(ApartmentState.STA)]
	public class GAlertTests
	{
		#region Global Variables
		private static readonly string baseDir = AppDomain.CurrentDomain.BaseDirectory;
		private static readonly string stubs = Path.GetFullPath(Path.Combine(baseDir, "../../../../stubs"));
		private static readonly string inboxFile = Path.Combine(baseDir, "inbox.txt");
		private static readonly string settingsFile = Path.Combine(baseDir, "settings.xml");
		private static readonly string versionFile = Path.Combine(baseDir, "version.xml");
		private string settings;
		private string version;
		private Process server;
		private frmMain main;
		#endregion

		#region Fixture
		[OneTimeSetUp]
		public void StartServer()
		{
			// The server serves the version document beside itself: a copy of it here leaves stubs/ as it is.
			File.Copy(Path.Combine(stubs, "mailserver.py"), Path.Combine(baseDir, "mailserver.py"), true);
			this.settings = File.ReadAllText(settingsFile);
			this.version = File.ReadAllText(Path.Combine(stubs, "version.xml"));
			this.server = Process.Start(new ProcessStartInfo("python3", String.Format("\"{0}\" user@example.com secret \"{1}\"", Path.Combine(baseDir, "mailserver.py"), inboxFile)) { UseShellExecute = false });
			for (int i = 0; i < 50; i++)
			{
				try { new TcpClient("127.0.0.1", 8025).Close(); return; }
				catch (SocketException) { Thread.Sleep(100); }
			}
			Assert.Fail("the stand-in server did not start");
		}

		[OneTimeTearDown]
		public void StopServer()
		{
			this.server.Kill();
		}

		[SetUp]
		public void RestoreSettings()
		{
			this.Inbox(0);
			File.WriteAllText(settingsFile, this.settings);
			File.WriteAllText(versionFile, this.version);
		}

		[TearDown]
		public void CloseForms()
		{
			// Mono's NotifyIcon does not join the form's container: dispose it, or its finalizer talks to X.
			if (this.main != null)
				this.Systray.Dispose();
			this.main = null;
			foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
				form.Dispose();
		}
		#endregion

		#region Helpers
		private static object Get(object target, string field)
		{
			return target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
		}

		private static void Click(object target, string handler)
		{
			target.GetType().GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, new object[] { null, EventArgs.Empty });
		}

		private void Inbox(int unread)
		{
			File.WriteAllLines(inboxFile, Enumerable.Range(1, unread).Select(i => "Message " + i));
		}

		private static void Setting(string from, string to)
		{
			File.WriteAllText(settingsFile, File.ReadAllText(settingsFile).Replace(from, to));
		}

		private static T Shown<T>() where T : Form
		{
			return Application.OpenForms.OfType<T>().SingleOrDefault(form => form.Visible);
		}

		// Starts GAlert if it isn't running, and logs in through its login window.
		private void LogIn(string password = "secret")
		{
			if (this.main == null)
				this.main = new frmMain();
			frmAuth auth = Shown<frmAuth>();
			((TextBox)Get(auth, "txtUser")).Text = "user@example.com";
			((TextBox)Get(auth, "txtPassword")).Text = password;
			Click(auth, "btnOk_Click");
		}

		private NotifyIcon Systray { get { return (NotifyIcon)Get(this.main, "Systray"); } }
		private TaskbarNotifier Notifier { get { return (TaskbarNotifier)Get(this.main, "notifierForm"); } }
		private System.Windows.Forms.Timer Blinking { get { return (System.Windows.Forms.Timer)Get(this.main, "timSystray"); } }
		private Control Field(string name) { return (Control)Get(this.main, name); }
		#endregion

		[Test]
		public void StartWithoutCredentialsOpensLogin()
		{
			this.main = new frmMain();
			Assert.That(Shown<frmAuth>(), Is.Not.Null);

			Setting("version=\"0.97\"", "version=\"0.96\"");
			Assert.That(() => new frmMain(), Throws.Exception.With.Message.Contain("outdated"));
		}

		[Test]
		public void LoginShowsUnreadCountOrAsksAgain()
		{
			this.Inbox(2);
			this.LogIn();
			Assert.That(this.Systray.Text, Is.EqualTo("2 unread message."));
			Assert.That(((ContextMenu)Get(this.main, "ctxMenu")).MenuItems[0].Text, Is.EqualTo("Goto &Inbox (2)"));
			Assert.That(this.Systray.Icon, Is.SameAs(Get(this.main, "systrayIcon2")));
			Assert.That(Shown<frmAuth>(), Is.Null);

			this.CloseForms();
			this.LogIn("wrong");
			Assert.That(Shown<frmAuth>(), Is.Not.Null);
			Assert.That(this.main.credentials, Is.Null);
		}

		[Test]
		public void CheckPopsUpOnNewMailAndStopsBlinkingWhenRead()
		{
			this.LogIn();
			Assert.That(this.Notifier.Visible || this.Blinking.Enabled, Is.False);

			this.Inbox(2);
			Click(this.main, "cmCheckNow_Click");
			Assert.That(this.Notifier.Visible && this.Blinking.Enabled, Is.True);
			this.Notifier.Hide();
			Click(this.main, "timCheckGMail_Tick");
			Assert.That(this.Notifier.Visible, Is.False, "no new mail since the last check");

			this.Inbox(0);
			Click(this.main, "timCheckGMail_Tick");
			Assert.That(this.Systray.Text, Is.EqualTo("0 unread message."));
			Assert.That(this.Blinking.Enabled, Is.False);
			Assert.That(this.Systray.Icon, Is.SameAs(Get(this.main, "systrayIcon1")));
		}

		[Test]
		public void NoPopupWhenUnticked()
		{
			this.LogIn();
			((CheckBox)this.Field("chkDoPopup")).Checked = false;
			Click(this.main, "btnOk_Click");
			this.Inbox(1);
			Click(this.main, "cmCheckNow_Click");
			Assert.That(this.Blinking.Enabled, Is.True);
			Assert.That(this.Notifier.Visible, Is.False);
		}

		[Test]
		public void BlinkingSwapsIconsAndStopsAfterMaxBlinks()
		{
			this.Inbox(1);
			this.LogIn();
			this.Field("txtBlinks").Text = "2";
			int ticks = 0;
			for (; this.Blinking.Enabled && ticks < 50; ticks++)
			{
				System.Drawing.Icon before = this.Systray.Icon;
				Click(this.main, "timSystray_Tick");
				Assert.That(this.Systray.Icon, Is.Not.SameAs(before));
			}
			Assert.That(ticks, Is.EqualTo(6));

			((CheckBox)this.Field("chkStopBlink")).Checked = false;
			this.Blinking.Enabled = true;
			for (int i = 0; i < 50; i++)
				Click(this.main, "timSystray_Tick");
			Assert.That(this.Blinking.Enabled, Is.True);
		}

		[Test]
		public void MovedFeedIsFollowedAndStored()
		{
			Setting("8025/mail/feed/atom", "8025/feed/atom");
			this.Inbox(3);
			this.LogIn();
			Assert.That(this.Systray.Text, Is.EqualTo("3 unread message."));
			XmlDocument saved = new XmlDocument();
			saved.Load(settingsFile);
			Assert.That(saved.SelectSingleNode("/settings/url[@type='feed']").InnerText, Is.EqualTo("http://localhost:8025/mail/feed/atom"));
		}

		[Test]
		public void FeedErrorsShowInTheTray()
		{
			Setting("8025/mail/feed/atom", "1/mail/feed/atom");
			this.LogIn();
			WebException error = Assert.Throws<WebException>(() => WebRequest.Create("http://localhost:1/mail/feed/atom").GetResponse());
			Assert.That(this.Systray.Text, Is.EqualTo(error.Message + "...").And.Length.LessThan(64));
			Assert.That(this.main.credentials, Is.Not.Null);

			// A feed URL that answers no feed: a redirect, a 63-character error, a page that isn't XML.
			HttpListener site = new HttpListener();
			site.Prefixes.Add("http://localhost:8026/");
			site.Start();
			Setting("1/mail/feed/atom", "8026/");
			this.main.ReloadSettings();
			foreach (int status in new int[] { 302, 503, 200 })
			{
				site.BeginGetContext(delegate(IAsyncResult result)
				{
					HttpListenerResponse answer = site.EndGetContext(result).Response;
					answer.StatusCode = status;
					byte[] page = System.Text.Encoding.UTF8.GetBytes(status == 200 ? "<html><body>Sign in<br></body></html>" : "");
					answer.OutputStream.Write(page, 0, page.Length);
					answer.Close();
				}, null);
				Click(this.main, "cmCheckNow_Click");
				Assert.That(this.Systray.Text, Does.EndWith("...").And.Length.LessThan(64), status.ToString());
			}
			site.Close();
		}

		[Test]
		public void SettingsAreSavedCancelledAndChecked()
		{
			this.LogIn();
			Click(this.main, "cmSettings_Click");
			((CheckBox)this.Field("chkRunOnStartup")).Checked = true;
			((CheckBox)this.Field("chkCheckMail")).Checked = false;
			this.Field("txtMinutes").Text = "7";
			((CheckBox)this.Field("chkDoPopup")).Checked = false;
			((ComboBox)this.Field("cboSkins")).SelectedItem = "Grey";
			this.Field("txtDelayShowing").Text = "100";
			this.Field("txtDelayStaying").Text = "200";
			this.Field("txtDelayHiding").Text = "300";
			((CheckBox)this.Field("chkStopBlink")).Checked = false;
			this.Field("txtBlinks").Text = "4";
			Click(this.main, "btnOk_Click");
			Assert.That(File.ReadAllText(settingsFile), Does.Contain("<gmail_check startup=\"1\" enabled=\"0\" minutes=\"7\" />")
				.And.Contain("<popup enabled=\"0\" skin=\"Grey\" delay_showing=\"100\" delay_staying=\"200\" delay_hiding=\"300\" />")
				.And.Contain("<systray stop=\"0\" max=\"4\" />"));
			System.Windows.Forms.Timer checking = (System.Windows.Forms.Timer)Get(this.main, "timCheckGMail");
			Assert.That(checking.Interval == 7 * 60 * 1000 && !checking.Enabled, Is.True, "the timer takes the new settings");
			string run = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run";
			Assert.That(Registry.CurrentUser.OpenSubKey(run).GetValue("GAlert"), Is.EqualTo(Application.ExecutablePath));

			((CheckBox)this.Field("chkRunOnStartup")).Checked = false;
			Click(this.main, "btnOk_Click");
			Assert.That(Registry.CurrentUser.OpenSubKey(run).GetValue("GAlert"), Is.Null);

			this.Field("txtMinutes").Text = "9";
			Click(this.main, "btnCancel_Click");
			Assert.That(this.Field("txtMinutes").Text, Is.EqualTo("7"));
			this.Field("txtMinutes").Text = "0";
			Assert.That(this.Field("txtMinutes").Text, Is.EqualTo("1"));
			this.Field("txtDelayShowing").Text = "abc";
			Assert.That(this.Field("txtDelayShowing").Text, Is.EqualTo("100"));
			Assert.That(this.Field("txtMinutes").Text, Is.EqualTo("1"), "other edits stay");
			this.Field("txtDelayHiding").Text = "-3";
			Assert.That(this.Field("txtDelayHiding").Text, Is.EqualTo("0"));
		}

		[Test]
		public void SkinsListFolderNamesAndTestShowsPopup()
		{
			string[] names = Directory.GetDirectories(Path.Combine(baseDir, "skins")).Select(Path.GetFileName).ToArray();
			Setting("skin=\"Blue\"", "skin=\"" + names.Last() + "\"");
			this.main = new frmMain();
			ComboBox skins = (ComboBox)this.Field("cboSkins");
			Assert.That(skins.Items, Is.EqualTo(names));
			Assert.That(skins.SelectedItem, Is.EqualTo(names.Last()));
			Click(this.main, "btnTestSkin_Click");
			Assert.That(this.Notifier.Visible, Is.True);
		}

		[Test]
		public void VersionCheckOpensDialogForAnotherVersion()
		{
			foreach (string newest in new string[] { "0.98", "0.97" })
			{
				File.WriteAllText(versionFile, this.version.Replace("version=\"0.97\"", "version=\"" + newest + "\"").Replace("<text>", "<text>" + newest + ": "));
				string seen = null;
				System.Windows.Forms.Timer watch = new System.Windows.Forms.Timer();
				watch.Interval = 100;
				watch.Tick += delegate
				{
					frmNewVersion dialog = Shown<frmNewVersion>();
					if (dialog == null)
						return;
					seen = String.Join("|", dialog.Controls.Cast<Control>().Select(c => c.Text));
					dialog.Close();
				};
				watch.Start();
				this.LogIn();
				watch.Dispose();
				if (newest == "0.97")
					Assert.That(seen, Is.Null);
				else
					Assert.That(seen, Does.Contain("0.98: "));
				this.CloseForms();
			}
		}

		[Test]
		public void AboutOpensOnce()
		{
			this.main = new frmMain();
			Click(this.main, "cmAbout_Click");
			Click(this.main, "cmAbout_Click");
			Assert.That(Application.OpenForms.OfType<frmAbout>().Count(), Is.EqualTo(1));
		}

		[Test]
		public void ExitAfterSettingsEndsTheProgram()
		{
			this.LogIn();
			Click(this.main, "cmSettings_Click");
			Click(this.main, "btnOk_Click");
			int ticks = 0;
			System.Windows.Forms.Timer exit = new System.Windows.Forms.Timer();
			exit.Interval = 100;
			exit.Tick += delegate
			{
				if (++ticks == 1)
					Click(this.main, "cmExit_Click");
				else
				{
					// Exit did not end Application.Run: end it here so the test fails instead of hanging.
					this.main.Dispose();
					Application.Exit();
				}
			};
			exit.Start();
			Application.Run();
			exit.Dispose();
			Assert.That(ticks, Is.EqualTo(1));
		}

		[Test]
		public void MissingSettingsReadAsEmptyAndZero()
		{
			this.main = new frmMain();
			Assert.That(this.main.GetSetting("/settings/none"), Is.EqualTo(""));
			Assert.That(this.main.GetSettingInt("/settings/none/@max"), Is.EqualTo(0));
		}
	}
}
