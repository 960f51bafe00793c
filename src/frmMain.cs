namespace GAlert
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Windows.Forms;
	using System.Xml;
	using System.Reflection;
	using System.Net;
	using System.IO;
	using System.Text;
	using Microsoft.Win32;
	using CustomUIControls;

	public class frmMain : Form
	{
		#region GUI Stuff
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.CheckBox chkCheckMail;
		private System.Windows.Forms.TextBox txtMinutes;
		private System.Windows.Forms.CheckBox chkRunOnStartup;
		private System.Windows.Forms.GroupBox gbPopup;
		private System.Windows.Forms.Label lblSkin;
		private System.Windows.Forms.ComboBox cboSkins;
		private System.Windows.Forms.Button btnTestSkin;
		private System.Windows.Forms.Label lblDelayShowing;
		private System.Windows.Forms.TextBox txtDelayShowing;
		private System.Windows.Forms.TextBox txtDelayStaying;
		private System.Windows.Forms.Label lblDelayStaying;
		private System.Windows.Forms.TextBox txtDelayHiding;
		private System.Windows.Forms.Label lblDelayHiding;
		private System.Windows.Forms.CheckBox chkDoPopup;
		private System.Windows.Forms.GroupBox gbSystray;
		private System.Windows.Forms.CheckBox chkStopBlink;
		private System.Windows.Forms.TextBox txtBlinks;
		private System.Windows.Forms.ContextMenu ctxMenu;
		private System.Windows.Forms.MenuItem cmInbox;
		private System.Windows.Forms.MenuItem cmCheckNow;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem cmSettings;
		private System.Windows.Forms.MenuItem cmAbout;
		private System.Windows.Forms.MenuItem menuItem3;
		private System.Windows.Forms.MenuItem cmExit;
		private System.Windows.Forms.NotifyIcon Systray;
		private System.Windows.Forms.Timer timCheckGMail;
		private System.Windows.Forms.Timer timSystray;
		private System.ComponentModel.IContainer components;
		#endregion

		#region GUI Logic
		[STAThread]
		private static void Main(string[] args)
		{
			try
			{
				frmMain mainWinForm = new frmMain();
				mainWinForm.Visible = false;
				mainWinForm.Activate();
				Application.Run();
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "ERROR: Uh oh!");
			}
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.chkRunOnStartup = new System.Windows.Forms.CheckBox();
			this.txtMinutes = new System.Windows.Forms.TextBox();
			this.chkCheckMail = new System.Windows.Forms.CheckBox();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnOk = new System.Windows.Forms.Button();
			this.gbPopup = new System.Windows.Forms.GroupBox();
			this.chkDoPopup = new System.Windows.Forms.CheckBox();
			this.txtDelayHiding = new System.Windows.Forms.TextBox();
			this.lblDelayHiding = new System.Windows.Forms.Label();
			this.txtDelayStaying = new System.Windows.Forms.TextBox();
			this.lblDelayStaying = new System.Windows.Forms.Label();
			this.txtDelayShowing = new System.Windows.Forms.TextBox();
			this.lblDelayShowing = new System.Windows.Forms.Label();
			this.btnTestSkin = new System.Windows.Forms.Button();
			this.lblSkin = new System.Windows.Forms.Label();
			this.cboSkins = new System.Windows.Forms.ComboBox();
			this.gbSystray = new System.Windows.Forms.GroupBox();
			this.txtBlinks = new System.Windows.Forms.TextBox();
			this.chkStopBlink = new System.Windows.Forms.CheckBox();
			this.ctxMenu = new System.Windows.Forms.ContextMenu();
			this.cmInbox = new System.Windows.Forms.MenuItem();
			this.cmCheckNow = new System.Windows.Forms.MenuItem();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.cmSettings = new System.Windows.Forms.MenuItem();
			this.cmAbout = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.cmExit = new System.Windows.Forms.MenuItem();
			this.Systray = new System.Windows.Forms.NotifyIcon(this.components);
			this.timCheckGMail = new System.Windows.Forms.Timer(this.components);
			this.timSystray = new System.Windows.Forms.Timer(this.components);
			this.groupBox1.SuspendLayout();
			this.gbPopup.SuspendLayout();
			this.gbSystray.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.chkRunOnStartup);
			this.groupBox1.Controls.Add(this.txtMinutes);
			this.groupBox1.Controls.Add(this.chkCheckMail);
			this.groupBox1.Location = new System.Drawing.Point(8, 8);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(328, 72);
			this.groupBox1.TabIndex = 0;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Main Settings";
			// 
			// chkRunOnStartup
			// 
			this.chkRunOnStartup.Location = new System.Drawing.Point(8, 40);
			this.chkRunOnStartup.Name = "chkRunOnStartup";
			this.chkRunOnStartup.Size = new System.Drawing.Size(160, 24);
			this.chkRunOnStartup.TabIndex = 2;
			this.chkRunOnStartup.Text = "Run when windows starts.";
			// 
			// txtMinutes
			// 
			this.txtMinutes.Location = new System.Drawing.Point(152, 16);
			this.txtMinutes.Name = "txtMinutes";
			this.txtMinutes.Size = new System.Drawing.Size(24, 20);
			this.txtMinutes.TabIndex = 1;
			this.txtMinutes.Text = "0";
			this.txtMinutes.TextChanged += new System.EventHandler(this.txtMinutes_TextChanged);
			// 
			// chkCheckMail
			// 
			this.chkCheckMail.Location = new System.Drawing.Point(8, 16);
			this.chkCheckMail.Name = "chkCheckMail";
			this.chkCheckMail.Size = new System.Drawing.Size(248, 24);
			this.chkCheckMail.TabIndex = 0;
			this.chkCheckMail.Text = "Check for new mail every            minute(s).";
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.btnCancel.Location = new System.Drawing.Point(256, 282);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 1;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// btnOk
			// 
			this.btnOk.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.btnOk.Location = new System.Drawing.Point(168, 282);
			this.btnOk.Name = "btnOk";
			this.btnOk.TabIndex = 2;
			this.btnOk.Text = "OK";
			this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
			// 
			// gbPopup
			// 
			this.gbPopup.Controls.Add(this.chkDoPopup);
			this.gbPopup.Controls.Add(this.txtDelayHiding);
			this.gbPopup.Controls.Add(this.lblDelayHiding);
			this.gbPopup.Controls.Add(this.txtDelayStaying);
			this.gbPopup.Controls.Add(this.lblDelayStaying);
			this.gbPopup.Controls.Add(this.txtDelayShowing);
			this.gbPopup.Controls.Add(this.lblDelayShowing);
			this.gbPopup.Controls.Add(this.btnTestSkin);
			this.gbPopup.Controls.Add(this.lblSkin);
			this.gbPopup.Controls.Add(this.cboSkins);
			this.gbPopup.Location = new System.Drawing.Point(8, 88);
			this.gbPopup.Name = "gbPopup";
			this.gbPopup.Size = new System.Drawing.Size(328, 128);
			this.gbPopup.TabIndex = 3;
			this.gbPopup.TabStop = false;
			this.gbPopup.Text = "Popup Animation Settings";
			// 
			// chkDoPopup
			// 
			this.chkDoPopup.Location = new System.Drawing.Point(8, 16);
			this.chkDoPopup.Name = "chkDoPopup";
			this.chkDoPopup.Size = new System.Drawing.Size(152, 16);
			this.chkDoPopup.TabIndex = 13;
			this.chkDoPopup.Text = "Show popup on new mail.";
			// 
			// txtDelayHiding
			// 
			this.txtDelayHiding.Location = new System.Drawing.Point(264, 96);
			this.txtDelayHiding.Name = "txtDelayHiding";
			this.txtDelayHiding.Size = new System.Drawing.Size(48, 20);
			this.txtDelayHiding.TabIndex = 12;
			this.txtDelayHiding.Text = "500";
			this.txtDelayHiding.TextChanged += new System.EventHandler(this.txtDelayHiding_TextChanged);
			// 
			// lblDelayHiding
			// 
			this.lblDelayHiding.Location = new System.Drawing.Point(256, 80);
			this.lblDelayHiding.Name = "lblDelayHiding";
			this.lblDelayHiding.Size = new System.Drawing.Size(68, 16);
			this.lblDelayHiding.TabIndex = 11;
			this.lblDelayHiding.Text = "Delay Hiding";
			// 
			// txtDelayStaying
			// 
			this.txtDelayStaying.Location = new System.Drawing.Point(146, 96);
			this.txtDelayStaying.Name = "txtDelayStaying";
			this.txtDelayStaying.Size = new System.Drawing.Size(48, 20);
			this.txtDelayStaying.TabIndex = 10;
			this.txtDelayStaying.Text = "5000";
			this.txtDelayStaying.TextChanged += new System.EventHandler(this.txtDelayStaying_TextChanged);
			// 
			// lblDelayStaying
			// 
			this.lblDelayStaying.Location = new System.Drawing.Point(136, 80);
			this.lblDelayStaying.Name = "lblDelayStaying";
			this.lblDelayStaying.Size = new System.Drawing.Size(80, 16);
			this.lblDelayStaying.TabIndex = 9;
			this.lblDelayStaying.Text = "Delay Staying";
			// 
			// txtDelayShowing
			// 
			this.txtDelayShowing.Location = new System.Drawing.Point(24, 96);
			this.txtDelayShowing.Name = "txtDelayShowing";
			this.txtDelayShowing.Size = new System.Drawing.Size(48, 20);
			this.txtDelayShowing.TabIndex = 8;
			this.txtDelayShowing.Text = "500";
			this.txtDelayShowing.TextChanged += new System.EventHandler(this.txtDelayShowing_TextChanged);
			// 
			// lblDelayShowing
			// 
			this.lblDelayShowing.Location = new System.Drawing.Point(8, 80);
			this.lblDelayShowing.Name = "lblDelayShowing";
			this.lblDelayShowing.Size = new System.Drawing.Size(80, 16);
			this.lblDelayShowing.TabIndex = 7;
			this.lblDelayShowing.Text = "Delay Showing";
			// 
			// btnTestSkin
			// 
			this.btnTestSkin.Location = new System.Drawing.Point(256, 40);
			this.btnTestSkin.Name = "btnTestSkin";
			this.btnTestSkin.Size = new System.Drawing.Size(64, 23);
			this.btnTestSkin.TabIndex = 6;
			this.btnTestSkin.Text = "Test";
			this.btnTestSkin.Click += new System.EventHandler(this.btnTestSkin_Click);
			// 
			// lblSkin
			// 
			this.lblSkin.Location = new System.Drawing.Point(8, 48);
			this.lblSkin.Name = "lblSkin";
			this.lblSkin.Size = new System.Drawing.Size(56, 16);
			this.lblSkin.TabIndex = 0;
			this.lblSkin.Text = "Use Skin:";
			// 
			// cboSkins
			// 
			this.cboSkins.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboSkins.Location = new System.Drawing.Point(64, 40);
			this.cboSkins.Name = "cboSkins";
			this.cboSkins.Size = new System.Drawing.Size(184, 21);
			this.cboSkins.TabIndex = 5;
			this.cboSkins.SelectedIndexChanged += new System.EventHandler(this.cboSkins_SelectedIndexChanged);
			// 
			// gbSystray
			// 
			this.gbSystray.Controls.Add(this.txtBlinks);
			this.gbSystray.Controls.Add(this.chkStopBlink);
			this.gbSystray.Location = new System.Drawing.Point(8, 224);
			this.gbSystray.Name = "gbSystray";
			this.gbSystray.Size = new System.Drawing.Size(328, 48);
			this.gbSystray.TabIndex = 4;
			this.gbSystray.TabStop = false;
			this.gbSystray.Text = "System Tray Settings";
			// 
			// txtBlinks
			// 
			this.txtBlinks.Location = new System.Drawing.Point(120, 16);
			this.txtBlinks.Name = "txtBlinks";
			this.txtBlinks.Size = new System.Drawing.Size(24, 20);
			this.txtBlinks.TabIndex = 4;
			this.txtBlinks.Text = "1";
			this.txtBlinks.TextChanged += new System.EventHandler(this.txtBlinks_TextChanged);
			// 
			// chkStopBlink
			// 
			this.chkStopBlink.Location = new System.Drawing.Point(8, 16);
			this.chkStopBlink.Name = "chkStopBlink";
			this.chkStopBlink.Size = new System.Drawing.Size(192, 24);
			this.chkStopBlink.TabIndex = 3;
			this.chkStopBlink.Text = "Stop blinking after            blink(s).";
			// 
			// ctxMenu
			// 
			this.ctxMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																				   this.cmInbox,
																				   this.cmCheckNow,
																				   this.menuItem1,
																				   this.cmSettings,
																				   this.cmAbout,
																				   this.menuItem3,
																				   this.cmExit});
			// 
			// cmInbox
			// 
			this.cmInbox.DefaultItem = true;
			this.cmInbox.Index = 0;
			this.cmInbox.Text = "&Inbox (?)";
			this.cmInbox.Click += new System.EventHandler(this.cmInbox_Click);
			// 
			// cmCheckNow
			// 
			this.cmCheckNow.Index = 1;
			this.cmCheckNow.Text = "&Check GMail Now!";
			this.cmCheckNow.Click += new System.EventHandler(this.cmCheckNow_Click);
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 2;
			this.menuItem1.Text = "-";
			// 
			// cmSettings
			// 
			this.cmSettings.Index = 3;
			this.cmSettings.Text = "&Settings";
			this.cmSettings.Click += new System.EventHandler(this.cmSettings_Click);
			// 
			// cmAbout
			// 
			this.cmAbout.Index = 4;
			this.cmAbout.Text = "&About";
			this.cmAbout.Click += new System.EventHandler(this.cmAbout_Click);
			// 
			// menuItem3
			// 
			this.menuItem3.Index = 5;
			this.menuItem3.Text = "-";
			// 
			// cmExit
			// 
			this.cmExit.Index = 6;
			this.cmExit.Text = "&Exit";
			this.cmExit.Click += new System.EventHandler(this.cmExit_Click);
			// 
			// Systray
			// 
			this.Systray.Text = "GAlert";
			this.Systray.Visible = true;
			this.Systray.DoubleClick += new System.EventHandler(this.Systray_DoubleClick);
			this.Systray.ContextMenu = this.ctxMenu;
			// 
			// timCheckGMail
			// 
			this.timCheckGMail.Interval = 1000;
			this.timCheckGMail.Tick += new System.EventHandler(this.timCheckGMail_Tick);
			// 
			// timSystray
			// 
			this.timSystray.Interval = 1500;
			this.timSystray.Tick += new System.EventHandler(this.timSystray_Tick);
			// 
			// frmMain
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(344, 311);
			this.Controls.Add(this.gbSystray);
			this.Controls.Add(this.gbPopup);
			this.Controls.Add(this.btnOk);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.groupBox1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MinimizeBox = false;
			this.Name = "frmMain";
			this.Text = "  GAlert Settings";
			this.groupBox1.ResumeLayout(false);
			this.gbPopup.ResumeLayout(false);
			this.gbSystray.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region Properties
		public bool check_gmail
		{
			get
			{
				return chkCheckMail.Checked;
			}
			set
			{
				chkCheckMail.Checked = value;
			}
		}
		public int check_interval
		{
			get
			{
				return Convert.ToInt32(txtMinutes.Text) * 60 * 1000;
			}
			set
			{
				txtMinutes.Text = (value/1000/60).ToString();
			}
		}
		public int delay_showing
		{
			get
			{
				return Convert.ToInt32(txtDelayShowing.Text);
			}
			set
			{
				txtDelayShowing.Text = value.ToString();
			}
		}
		public int delay_staying
		{
			get
			{
				return Convert.ToInt32(txtDelayStaying.Text);
			}
			set
			{
				txtDelayStaying.Text = value.ToString();
			}
		}
		public int delay_hiding
		{
			get
			{
				return Convert.ToInt32(txtDelayHiding.Text);
			}
			set
			{
				txtDelayHiding.Text = value.ToString();
			}
		}
		public bool show_popup
		{
			get
			{
				return chkDoPopup.Checked;
			}
			set
			{
				chkDoPopup.Checked = value;
			}
		}
		public int max_systray_blinks
		{
			get
			{
				if (chkStopBlink.Checked)
					return Convert.ToInt32(txtBlinks.Text);
				else
					return 0;
			}
		}
		public ICredentials credentials
		{
			get
			{
				return _credentials;
			}
			set
			{
				_credentials = value;
				CheckGMail();
			}					
		}
		#endregion

		#region Global Variables
		// Name of the xml settings file.
		private const string settingsFile = "settings.xml";

		// Can't flash the tray forever, can we?
		private int systrayFlash = 0;

		// Unread message count from the last check.
		private int inboxCount = 0;

		// More encapulation.
		private ICredentials _credentials;

		// About window stuff.
		private frmAbout aboutForm;

		// Login window stuff.
		private frmAuth authForm;

		// Notification popup stuff.
		private CustomUIControls.TaskbarNotifier notifierForm;

		// Icon Stuff.
		private Icon systrayIcon1;
		private Icon systrayIcon2;

		// Settings Stuff.
		private System.Xml.XmlDocument xmlDoc;

		#endregion

		#region Constructors
		public frmMain() 
		{
			#region GUI Stuff
			this.InitializeComponent();
			this.notifierForm = new CustomUIControls.TaskbarNotifier();
			this.notifierForm.Click += new EventHandler(notifierForm_Click);
			#endregion

			#region Settings
			this.LoadSettings();	// Load settings from file.
			#endregion

			#region Assets
			this.systrayIcon1 = LoadIcon("GAlert.images.g-16x16.bmp");
			this.systrayIcon2 = LoadIcon("GAlert.images.gm-16x16.bmp");
			#endregion

			#region System Tray Stuff
			this.Icon = this.systrayIcon1;
			this.Systray.Icon = this.Icon;
			#endregion

			#region Set Timers
			this.timCheckGMail.Interval = this.check_interval;
			this.timCheckGMail.Enabled = this.check_gmail;
			#endregion

			#region Go!
			this.timCheckGMail_Tick(null, null);
			#endregion
		}
		#endregion

		#region Destructors
		protected override void Dispose( bool disposing )
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}
		#endregion

		#region Overrides
		protected override void OnClosing( CancelEventArgs e )
		{
			base.OnClosing (e);
			e.Cancel = true;
			this.Hide();
		}
		#endregion

		#region Methods

		#region login window events
		private void authForm_Closed(object sender, EventArgs e)
		{
			#region Normal Check		
			this.VersionCheck();
			#endregion
		}
		#endregion

		#region settings/registry routines
		private void SetRegistry ()
		{
			string keyName = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run";
			RegistryKey rk = Registry.CurrentUser.OpenSubKey( keyName , true);			
			rk.SetValue("GAlert",Application.ExecutablePath);
			rk.Close();
		}

		private void UnSetRegistry ()
		{
			string keyName = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run";
			RegistryKey rk = Registry.CurrentUser.OpenSubKey( keyName , true);
			if (rk.GetValue("GAlert") != null )
			{
				rk.DeleteValue("GAlert");
			}
			rk.Close();
		}

		public string GetSetting(string path)
		{
			if (this.xmlDoc == null)
				LoadSettings();

			string returnValue = "";
			XmlNodeList results = this.xmlDoc.SelectNodes(path);
			if (results.Count > 0)
				returnValue = results[0].InnerText;
			results = null;

			return returnValue;
		}
		public int GetSettingInt(string path)
		{
			if (this.xmlDoc == null)
				LoadSettings();

			int returnValue = 0;
			XmlNodeList results = this.xmlDoc.SelectNodes(path);
			if (results.Count > 0)
				returnValue = Convert.ToInt32 ( results[0].InnerText );
			results = null;
	
			return returnValue;
		}
		private void LoadSettings()
		{
			this.xmlDoc= new XmlDocument();
			this.xmlDoc.Load( AppDomain.CurrentDomain.BaseDirectory + settingsFile );

			if (this.xmlDoc.DocumentElement.Attributes.GetNamedItem("version").InnerText != "0.97")
				throw new Exception("settings.xml file is outdated. Expected version 0.97");

			this.chkRunOnStartup.Checked = (this.GetSetting("/settings/gmail_check/@startup") == "1" ? true : false);
			this.chkCheckMail.Checked = (this.GetSetting("/settings/gmail_check/@enabled") == "1" ? true : false);
			this.txtMinutes.Text = this.GetSetting("/settings/gmail_check/@minutes");

			this.chkDoPopup.Checked = (this.GetSetting("/settings/popup/@enabled") == "1" ? true : false);
			this.PopulateSkinsDDL();
			this.txtDelayShowing.Text = this.GetSetting("/settings/popup/@delay_showing");
			this.txtDelayStaying.Text = this.GetSetting("/settings/popup/@delay_staying");
			this.txtDelayHiding.Text = this.GetSetting("/settings/popup/@delay_hiding");

			this.chkStopBlink.Checked = (this.GetSetting("/settings/systray/@stop") == "1" ? true : false);
			this.txtBlinks.Text = this.GetSetting("/settings/systray/@max");
			foreach (TextBox box in new TextBox[] { this.txtMinutes, this.txtDelayShowing, this.txtDelayStaying, this.txtDelayHiding, this.txtBlinks })
				box.Tag = box.Text;
	

			if (this.chkRunOnStartup.Checked)
				this.SetRegistry();
			else
				this.UnSetRegistry();

		}
		private void SaveSettings()
		{
			XmlNode node;

			node = this.xmlDoc.SelectSingleNode("/settings/gmail_check");
			node.Attributes.GetNamedItem("startup").InnerText = (this.chkRunOnStartup.Checked ? "1" : "0");
			node.Attributes.GetNamedItem("enabled").InnerText = (this.chkCheckMail.Checked ? "1" : "0");
			node.Attributes.GetNamedItem("minutes").InnerText = this.txtMinutes.Text;

			node = this.xmlDoc.SelectSingleNode("/settings/popup");
			node.Attributes.GetNamedItem("enabled").InnerText = (this.chkDoPopup.Checked ? "1" : "0");
			node.Attributes.GetNamedItem("skin").InnerText = this.cboSkins.SelectedItem.ToString();
			node.Attributes.GetNamedItem("delay_showing").InnerText = ( this.txtDelayShowing.Text);
			node.Attributes.GetNamedItem("delay_staying").InnerText = ( this.txtDelayStaying.Text );
			node.Attributes.GetNamedItem("delay_hiding").InnerText = ( this.txtDelayHiding.Text );
			
			node = this.xmlDoc.SelectSingleNode("/settings/systray");
			node.Attributes.GetNamedItem("stop").InnerText = (this.chkStopBlink.Checked ? "1" : "0");
			node.Attributes.GetNamedItem("max").InnerText = ( this.txtBlinks.Text );
	
			this.xmlDoc.Save( AppDomain.CurrentDomain.BaseDirectory + settingsFile );

			if (this.chkRunOnStartup.Checked)
				this.SetRegistry();
			else
				this.UnSetRegistry();
		}
		public void ReloadSettings()
		{
			this.LoadSettings();
		}
		#endregion

		#region ui events

		#region form controls
		private void btnOk_Click(object sender, System.EventArgs e)
		{
			this.Hide();
			this.SaveSettings();
			this.timCheckGMail.Interval = this.check_interval;
			this.timCheckGMail.Enabled = this.check_gmail;
		}

		private void btnCancel_Click(object sender, EventArgs e)
		{
			this.Hide();
			this.LoadSettings();
		}
		private void txtMinutes_TextChanged(object sender, EventArgs e)
		{
			try
			{
				TextBox ctl = (TextBox)sender;
				int value = Convert.ToInt32(ctl.Text);
				int least = (ctl == this.txtMinutes ? 1 : 0);
				if (value < least)
					ctl.Text = least.ToString();
				ctl.Tag = ctl.Text;
			}
			catch
			{
				((TextBox)sender).Text = (string)((TextBox)sender).Tag;
			}
		}
		private void btnTestSkin_Click(object sender, EventArgs e)
		{
			this.notifierForm.Hide();
			this.notifierForm.Show("New GMail", "You have (?) unread message(s).", Convert.ToInt32(this.txtDelayShowing.Text), Convert.ToInt32(this.txtDelayStaying.Text), Convert.ToInt32(this.txtDelayHiding.Text));
		}
		private void cboSkins_SelectedIndexChanged(object sender, EventArgs e)
		{
			this.notifierForm.Hide();
			this.notifierForm.LoadSkin(this.cboSkins.SelectedItem.ToString());
		}		
		private void txtDelayShowing_TextChanged(object sender, EventArgs e)
		{
			this.txtMinutes_TextChanged(sender, e);
		}
		private void txtDelayStaying_TextChanged(object sender, EventArgs e)
		{
			this.txtMinutes_TextChanged(sender, e);
		}
		private void txtDelayHiding_TextChanged(object sender, EventArgs e)
		{
			this.txtMinutes_TextChanged(sender, e);
		}
		private void txtBlinks_TextChanged(object sender, EventArgs e)
		{
			this.txtMinutes_TextChanged(sender, e);
		}
		#endregion

		#region contextmenu/systray
		private void cmExit_Click(object sender, EventArgs e)
		{
			this.Systray.Icon = null;
			this.Systray.Dispose();
			this.Dispose();
			Application.Exit();
		}

		private void cmSettings_Click(object sender, EventArgs e)
		{
			this.Show();
			this.Focus();
		}
		private void cmCheckNow_Click(object sender, EventArgs e)
		{
			this.CheckGMail();
		}
		private void cmInbox_Click(object sender, EventArgs e)
		{
			System.Diagnostics.Process.Start(this.GetSetting("/settings/url[@type='web']"));
		}
		private void Systray_DoubleClick(object sender, EventArgs e)
		{
			this.cmInbox_Click(sender, e);
		}

		private void cmAbout_Click(object sender, EventArgs e)
		{
			if (aboutForm != null && !aboutForm.IsDisposed)
			{
				aboutForm.Focus();
				return;
			}
			
			aboutForm = new frmAbout();
			aboutForm.Show();			
		}
		private void notifierForm_Click(object sender, EventArgs e)
		{
			this.Systray_DoubleClick(sender, e);
		}

		#endregion

		#region timers
		private void timCheckGMail_Tick(object sender, EventArgs e)
		{
			// Are we in the middle of something?
			if (authForm != null && !authForm.IsDisposed)
				return;
			this.CheckGMail();
			GC.Collect();
		}		

		private void timSystray_Tick(object sender, EventArgs e)
		{
			if (this.Systray.Icon == systrayIcon1)
			{
				this.Systray.Icon = systrayIcon2;
				if (++systrayFlash >= Int32.MaxValue)
					systrayFlash = 0;

				if ((this.max_systray_blinks > 0) && (systrayFlash > this.max_systray_blinks))
					this.timSystray.Enabled = false;
			}
			else
			{
				this.Systray.Icon = systrayIcon1;
			}
		}
		#endregion

		#endregion

		#endregion

		#region utility functions

		private void PopulateSkinsDDL()
		{
			string [] dirs = System.IO.Directory.GetDirectories(AppDomain.CurrentDomain.BaseDirectory + "skins");
			this.cboSkins.Items.Clear();
			for (int i = 0; i < dirs.Length; i++)
			{
				this.cboSkins.Items.Add(dirs[i].Substring(dirs[i].LastIndexOf(System.IO.Path.DirectorySeparatorChar) + 1));
				if (this.GetSetting("/settings/popup/@skin") == this.cboSkins.Items[this.cboSkins.Items.Count - 1].ToString())
					this.cboSkins.SelectedIndex = i;
			}
			if (this.cboSkins.SelectedIndex == -1) this.cboSkins.SelectedIndex = 0;
		}
		private Icon LoadIcon(string path)
		{
			Icon retVal = null;
			try
			{
				Assembly thisExe = System.Reflection.Assembly.GetExecutingAssembly();
				System.IO.Stream file = thisExe.GetManifestResourceStream(path);
				Bitmap bmp = new Bitmap(file);
				retVal = System.Drawing.Icon.FromHandle(bmp.GetHicon());
			}
			catch
			{
			}
			return retVal;
		}
		#endregion

		#region background tasks
		private void VersionCheck()
		{		
			// Here we demand that an up-to-date version be running.
			XmlDocument xmlVersionCheck = new XmlDocument();
			xmlVersionCheck.XmlResolver = null;
			string currentVersion;

			try
			{
				// Connect to the URL.
				HttpWebRequest req = (HttpWebRequest)WebRequest.Create( this.GetSetting("/settings/url[@type='versioncheck']") );
				req.Method = "GET";

				HttpWebResponse resp = (HttpWebResponse)req.GetResponse();
				StreamReader sr1 = new StreamReader(resp.GetResponseStream(), Encoding.GetEncoding(1252));
				
				// grab the current version as xml
				string xml = sr1.ReadToEnd();
				resp.Close();
				if (xml.Length > 0)
					xmlVersionCheck.LoadXml(xml);

				currentVersion = Application.ProductVersion;

		
				// Is this computer running a more recent version?
				if (currentVersion != xmlVersionCheck.DocumentElement.SelectSingleNode("software[@name='GAlert']").Attributes.GetNamedItem("version").InnerText)
				{
					// We need to upgrade.
					frmNewVersion ver = new frmNewVersion(
						xmlVersionCheck.DocumentElement.SelectSingleNode("software[@name='GAlert']/text").InnerText,
						xmlVersionCheck.DocumentElement.SelectSingleNode("software[@name='GAlert']/url").InnerText
						);
					ver.ShowDialog(this);
				}
			}
			catch( Exception )
			{
				// Something died...
			}
		}
		private void CheckGMail()
		{
			#region No Credentials? Bail!
			if (this._credentials == null)
			{
				#region Wait for Login
				this.authForm = new frmAuth(this);
				this.authForm.Closed += new EventHandler(authForm_Closed);
				this.authForm.Icon = this.Icon;
				this.authForm.Show();
				this.authForm.Focus();
				#endregion
				return;
			}
			#endregion

			#region Connect to GMail
			this.Systray.Text = "GAlert - Checking GMail...";
			XmlDocument response;
			try
			{
				response = this.PollGmail();
			}
			catch (Exception ex) when (ex is WebException || ex is XmlException)
			{
				if (ex.Message == "The remote server returned an error: (401) Unauthorized.")
				{
					// Reset the global variable.
					this._credentials = null;
					// Call ourselves recursively.
					this.CheckGMail();
				}
				else
				{
					string message = ex.Message;
					if (message.Length >= 61)
						message = message.Substring(0, 58);
					this.Systray.Text = message + "...";
				}
				return;
			}

			XmlNamespaceManager nsmgr = new XmlNamespaceManager(response.NameTable);
			nsmgr.AddNamespace("atom", response.DocumentElement.NamespaceURI);
			XmlNodeList nodes = response.SelectNodes("//atom:feed/atom:entry", nsmgr);
			#endregion
			
			#region Did we get any new mail while we were gone?
			if(nodes.Count > this.inboxCount)
			{
				#region Pop the notifier up
				if (this.show_popup)
				{
					this.notifierForm.Hide();
					this.notifierForm.Show(
						"New GMail",
						String.Format("You have ({0}) unread message(s).", nodes.Count),
						this.delay_showing,
						this.delay_staying,
						this.delay_hiding
						);
				}
				this.systrayFlash = 0;
				this.timSystray.Enabled = true;
				#endregion
			}
			if (nodes.Count == 0)
				this.timSystray.Enabled = false;

			#endregion

			#region Soft GUI Changes

			// Set the global key
			this.inboxCount = nodes.Count;

			// Modify the system tray.
			this.cmInbox.Text = String.Format ("Goto &Inbox ({0})", this.inboxCount);
			this.Systray.Text = String.Format ("{0} unread message.", this.inboxCount);
			this.Systray.Icon = (this.inboxCount > 0 ? this.systrayIcon2 : this.systrayIcon1);			
			#endregion
		}
		private XmlDocument PollGmail()
		{
			return this.PollGmail(null);
		}
		private XmlDocument PollGmail(string url)
		{
			XmlDocument responseDoc = null;	
			HttpWebRequest req = (HttpWebRequest)WebRequest.Create((url == null ? this.GetSetting("/settings/url[@type='feed']") : url ) );
			req.AllowAutoRedirect = false;
			req.Credentials = this._credentials;
			HttpWebResponse resp = (HttpWebResponse)req.GetResponse();
			StreamReader sr1 = new StreamReader(resp.GetResponseStream(), Encoding.GetEncoding(1252));
			string xml = sr1.ReadToEnd();
			resp.Close();
			if (xml.Length > 0)
			{
				responseDoc = new XmlDocument();		
				responseDoc.XmlResolver = null;
				responseDoc.LoadXml(xml);	
			}
			else if (resp.StatusCode == HttpStatusCode.MovedPermanently)
			{
				// Store the new One.
				this.xmlDoc.DocumentElement.SelectSingleNode("/settings/url[@type='feed']").InnerText = resp.Headers["Location"];
				this.SaveSettings();
				// Try again
				return this.PollGmail(resp.Headers["Location"]);
			}
			else
				throw new WebException(String.Format("The remote server returned no feed: ({0}) {1}.", (int)resp.StatusCode, resp.StatusDescription));
			return responseDoc;
		}
		#endregion
	}
}
