namespace GAlert.Tests
{
	using System;
	using System.Diagnostics;
	using System.IO;
	using System.Linq;
	using System.Net.Sockets;
	using System.Threading;
	using System.Windows.Forms;
	using NUnit.Framework;

	[TestFixture, Apartment(ApartmentState.STA)]
	public class GAlertTests
	{
		#region Global Variables
		private static readonly string baseDir = AppDomain.CurrentDomain.BaseDirectory;
		private static readonly string inboxFile = Path.Combine(baseDir, "inbox.txt");
		private Process server;
		#endregion

		#region Fixture
		[OneTimeSetUp]
		public void StartServer()
		{
			string stubs = Path.GetFullPath(Path.Combine(baseDir, "../../../../stubs"));
			File.WriteAllText(inboxFile, "");
			this.server = Process.Start(new ProcessStartInfo("python3", String.Format("\"{0}\" user@example.com secret \"{1}\"", Path.Combine(stubs, "mailserver.py"), inboxFile)) { UseShellExecute = false });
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

		[TearDown]
		public void CloseForms()
		{
			foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
				form.Dispose();
		}
		#endregion

		[Test]
		public void StartWithoutCredentialsOpensLogin()
		{
			new frmMain();
			Assert.That(Application.OpenForms.OfType<frmAuth>().Count(f => f.Visible), Is.EqualTo(1));
		}
	}
}
