/*
 * A fixed-size About dialog that shows the product name and the running assembly's version, closed
 * by OK or Escape.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace IXMENEX
{
	public class frmAbout : Form
	{
		private Label lblName;
		private Label lblVersion;
		private Button btnOK;

		public frmAbout()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.lblName = new Label();
			this.lblVersion = new Label();
			this.btnOK = new Button();
			this.SuspendLayout();
			this.lblName.AutoSize = true;
			this.lblName.Font = new Font(this.Font.FontFamily, 12F, FontStyle.Bold);
			this.lblName.Location = new Point(16, 16);
			this.lblName.Text = "Contoso Labs CBA III";
			this.lblVersion.AutoSize = true;
			this.lblVersion.Location = new Point(18, 48);
			this.lblVersion.Text = "Version " + Assembly.GetExecutingAssembly().GetName().Version.ToString();
			this.btnOK.DialogResult = DialogResult.OK;
			this.btnOK.Location = new Point(197, 80);
			this.btnOK.Size = new Size(75, 23);
			this.btnOK.Text = "OK";
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnOK;
			this.ClientSize = new Size(284, 115);
			this.Controls.Add(this.lblName);
			this.Controls.Add(this.lblVersion);
			this.Controls.Add(this.btnOK);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "About Contoso Labs CBA III";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
