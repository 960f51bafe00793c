namespace GAlert
{
	using System;
	using System.Windows.Forms;

	public class frmAbout : Form
	{
		#region GUI Stuff
		private System.Windows.Forms.Label lblProduct;
		private System.Windows.Forms.Button btnOk;
		#endregion

		#region Constructors
		public frmAbout()
		{
			this.InitializeComponent();
		}
		#endregion

		#region GUI Logic
		private void InitializeComponent()
		{
			this.lblProduct = new System.Windows.Forms.Label();
			this.btnOk = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblProduct
			// 
			this.lblProduct.Location = new System.Drawing.Point(8, 16);
			this.lblProduct.Name = "lblProduct";
			this.lblProduct.Size = new System.Drawing.Size(208, 16);
			this.lblProduct.TabIndex = 0;
			this.lblProduct.Text = Application.ProductName + " " + Application.ProductVersion;
			this.lblProduct.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// btnOk
			// 
			this.btnOk.Location = new System.Drawing.Point(74, 48);
			this.btnOk.Name = "btnOk";
			this.btnOk.TabIndex = 1;
			this.btnOk.Text = "OK";
			this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
			// 
			// frmAbout
			// 
			this.AcceptButton = this.btnOk;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(224, 80);
			this.Controls.Add(this.lblProduct);
			this.Controls.Add(this.btnOk);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmAbout";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "  About GAlert";
			this.ResumeLayout(false);
		}
		#endregion

		#region ui events
		private void btnOk_Click(object sender, EventArgs e)
		{
			this.Close();
		}
		#endregion
	}
}
