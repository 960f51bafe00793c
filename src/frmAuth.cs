namespace GAlert
{
	using System;
	using System.Net;
	using System.Windows.Forms;

	public class frmAuth : Form
	{
		#region GUI Stuff
		private System.Windows.Forms.Label lblUser;
		private System.Windows.Forms.TextBox txtUser;
		private System.Windows.Forms.Label lblPassword;
		private System.Windows.Forms.TextBox txtPassword;
		private System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.Button btnCancel;
		#endregion

		#region Global Variables
		// The window that waits for the credentials.
		private frmMain main;
		#endregion

		#region Constructors
		public frmAuth(frmMain main)
		{
			this.main = main;
			this.InitializeComponent();
		}
		#endregion

		#region GUI Logic
		private void InitializeComponent()
		{
			this.lblUser = new System.Windows.Forms.Label();
			this.txtUser = new System.Windows.Forms.TextBox();
			this.lblPassword = new System.Windows.Forms.Label();
			this.txtPassword = new System.Windows.Forms.TextBox();
			this.btnOk = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblUser
			// 
			this.lblUser.Location = new System.Drawing.Point(8, 11);
			this.lblUser.Name = "lblUser";
			this.lblUser.Size = new System.Drawing.Size(64, 16);
			this.lblUser.TabIndex = 0;
			this.lblUser.Text = "User name:";
			// 
			// txtUser
			// 
			this.txtUser.Location = new System.Drawing.Point(80, 8);
			this.txtUser.Name = "txtUser";
			this.txtUser.Size = new System.Drawing.Size(168, 20);
			this.txtUser.TabIndex = 1;
			// 
			// lblPassword
			// 
			this.lblPassword.Location = new System.Drawing.Point(8, 43);
			this.lblPassword.Name = "lblPassword";
			this.lblPassword.Size = new System.Drawing.Size(64, 16);
			this.lblPassword.TabIndex = 2;
			this.lblPassword.Text = "Password:";
			// 
			// txtPassword
			// 
			this.txtPassword.Location = new System.Drawing.Point(80, 40);
			this.txtPassword.Name = "txtPassword";
			this.txtPassword.PasswordChar = '*';
			this.txtPassword.Size = new System.Drawing.Size(168, 20);
			this.txtPassword.TabIndex = 3;
			// 
			// btnOk
			// 
			this.btnOk.Location = new System.Drawing.Point(88, 72);
			this.btnOk.Name = "btnOk";
			this.btnOk.TabIndex = 4;
			this.btnOk.Text = "OK";
			this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.Location = new System.Drawing.Point(172, 72);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 5;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// frmAuth
			// 
			this.AcceptButton = this.btnOk;
			this.CancelButton = this.btnCancel;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(256, 104);
			this.Controls.Add(this.lblUser);
			this.Controls.Add(this.txtUser);
			this.Controls.Add(this.lblPassword);
			this.Controls.Add(this.txtPassword);
			this.Controls.Add(this.btnOk);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmAuth";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "  GAlert Login";
			this.ResumeLayout(false);
		}
		#endregion

		#region ui events
		private void btnOk_Click(object sender, EventArgs e)
		{
			this.main.credentials = new NetworkCredential(this.txtUser.Text, this.txtPassword.Text);
			this.Close();
		}

		private void btnCancel_Click(object sender, EventArgs e)
		{
			this.Close();
		}
		#endregion
	}
}
