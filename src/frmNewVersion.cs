namespace GAlert
{
	using System;
	using System.Windows.Forms;

	public class frmNewVersion : Form
	{
		#region GUI Stuff
		private System.Windows.Forms.Label lblText;
		private System.Windows.Forms.LinkLabel lnkUrl;
		private System.Windows.Forms.Button btnOk;
		#endregion

		#region Constructors
		public frmNewVersion(string text, string url)
		{
			this.InitializeComponent();
			this.lblText.Text = text;
			this.lnkUrl.Text = url;
		}
		#endregion

		#region GUI Logic
		private void InitializeComponent()
		{
			this.lblText = new System.Windows.Forms.Label();
			this.lnkUrl = new System.Windows.Forms.LinkLabel();
			this.btnOk = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblText
			// 
			this.lblText.Location = new System.Drawing.Point(8, 8);
			this.lblText.Name = "lblText";
			this.lblText.Size = new System.Drawing.Size(312, 56);
			this.lblText.TabIndex = 0;
			// 
			// lnkUrl
			// 
			this.lnkUrl.Location = new System.Drawing.Point(8, 72);
			this.lnkUrl.Name = "lnkUrl";
			this.lnkUrl.Size = new System.Drawing.Size(312, 16);
			this.lnkUrl.TabIndex = 1;
			this.lnkUrl.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkUrl_LinkClicked);
			// 
			// btnOk
			// 
			this.btnOk.Location = new System.Drawing.Point(126, 96);
			this.btnOk.Name = "btnOk";
			this.btnOk.TabIndex = 2;
			this.btnOk.Text = "OK";
			this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
			// 
			// frmNewVersion
			// 
			this.AcceptButton = this.btnOk;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(328, 128);
			this.Controls.Add(this.lblText);
			this.Controls.Add(this.lnkUrl);
			this.Controls.Add(this.btnOk);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmNewVersion";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "  GAlert - New Version";
			this.ResumeLayout(false);
		}
		#endregion

		#region ui events
		private void lnkUrl_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			System.Diagnostics.Process.Start(this.lnkUrl.Text);
		}

		private void btnOk_Click(object sender, EventArgs e)
		{
			this.Close();
		}
		#endregion
	}
}
