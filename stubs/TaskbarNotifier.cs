// Stand-in for CustomUIControls.TaskbarNotifier, the outside popup control that frmMain uses and no
// registry serves: a skinned, borderless window that slides in at the bottom right of the screen,
// stays, and slides out. Only the members that frmMain calls.
namespace CustomUIControls
{
	using System;
	using System.Drawing;
	using System.IO;
	using System.Windows.Forms;

	public class TaskbarNotifier : Form
	{
		#region GUI Stuff
		private System.Windows.Forms.Timer timAnimation;
		#endregion

		#region Global Variables
		// What the popup says.
		private string title = "";
		private string content = "";

		// When the animation started, and how long each part of it takes (ms).
		private int started;
		private int delayShowing;
		private int delayStaying;
		private int delayHiding;
		#endregion

		#region Constructors
		public TaskbarNotifier()
		{
			this.InitializeComponent();
		}
		#endregion

		#region GUI Logic
		private void InitializeComponent()
		{
			this.timAnimation = new System.Windows.Forms.Timer();
			// 
			// timAnimation
			// 
			this.timAnimation.Interval = 10;
			this.timAnimation.Tick += new System.EventHandler(this.timAnimation_Tick);
			// 
			// TaskbarNotifier
			// 
			this.ClientSize = new System.Drawing.Size(240, 100);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "TaskbarNotifier";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.TopMost = true;
		}
		#endregion

		#region Methods
		public void LoadSkin(string skinName)
		{
			string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Path.Combine("skins", skinName));
			this.BackgroundImage = Image.FromFile(Directory.GetFiles(dir, "*.bmp")[0]);
			this.ClientSize = this.BackgroundImage.Size;
		}

		public void Show(string title, string content, int delayShowing, int delayStaying, int delayHiding)
		{
			this.title = title;
			this.content = content;
			this.delayShowing = delayShowing;
			this.delayStaying = delayStaying;
			this.delayHiding = delayHiding;
			this.started = Environment.TickCount;
			this.MoveTo(0);
			base.Show();
			this.Invalidate();
			this.timAnimation.Start();
		}

		public new void Hide()
		{
			this.timAnimation.Stop();
			base.Hide();
		}

		// Shows the given part of the window's height above the bottom of the working area.
		private void MoveTo(double shown)
		{
			Rectangle area = Screen.PrimaryScreen.WorkingArea;
			this.Location = new Point(area.Right - this.Width, area.Bottom - (int)(this.Height * shown));
		}
		#endregion

		#region ui events
		private void timAnimation_Tick(object sender, EventArgs e)
		{
			int elapsed = Environment.TickCount - this.started;
			int leaving = this.delayShowing + this.delayStaying;
			if (elapsed < this.delayShowing)
				this.MoveTo((double)elapsed / this.delayShowing);
			else if (elapsed < leaving)
				this.MoveTo(1);
			else if (elapsed < leaving + this.delayHiding)
				this.MoveTo(1 - (double)(elapsed - leaving) / this.delayHiding);
			else
				this.Hide();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			using (Font bold = new Font(this.Font, FontStyle.Bold))
				e.Graphics.DrawString(this.title, bold, Brushes.Black, 10, 10);
			e.Graphics.DrawString(this.content, this.Font, Brushes.Black, new RectangleF(10, 34, this.ClientSize.Width - 20, this.ClientSize.Height - 44));
		}
		#endregion
	}
}
