using System;
using System.Drawing;
using System.Windows.Forms;

namespace IXMENEX
{
	/// <summary>
	/// Base of the settings dialogs: OK, Cancel and Apply buttons, which each subclass's designer
	/// places. OnPopulateForm runs each time the dialog is shown; an OnOK override that returns
	/// before base.OnOK keeps the dialog open.
	/// </summary>
	public class frmOKCancelApplyBase : Form
	{
		protected Button btnOK;
		protected Button btnCancel;
		protected Button btnApply;

		public frmOKCancelApplyBase()
		{
			this.btnOK = new Button();
			this.btnCancel = new Button();
			this.btnApply = new Button();
			this.SuspendLayout();
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new Size(75, 23);
			this.btnOK.TabIndex = 0;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new EventHandler(btnOK_Click);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new Size(75, 23);
			this.btnCancel.TabIndex = 1;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.DialogResult = DialogResult.Cancel;
			this.btnApply.Name = "btnApply";
			this.btnApply.Size = new Size(75, 23);
			this.btnApply.TabIndex = 2;
			this.btnApply.Text = "Apply";
			this.btnApply.Enabled = false;
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnApply);
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.ResumeLayout(false);
		}

		protected override void OnVisibleChanged(EventArgs e)
		{
			if (this.Visible)
			{
				this.btnApply.Enabled = false;
				OnPopulateForm();
			}
			base.OnVisibleChanged(e);
		}

		protected virtual void OnPopulateForm()
		{
		}

		protected virtual void OnOK()
		{
			this.DialogResult = DialogResult.OK;
		}

		protected virtual void OnModified()
		{
			this.btnApply.Enabled = true;
		}

		/// <summary>
		/// Lays out a dialog of caption rows on the left and OK and Cancel on the right, as the
		/// designer-made dialogs have them.
		/// </summary>
		protected void LayoutDialog(string Title, int Rows)
		{
			this.Text = Title;
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.ClientSize = new Size(400, Math.Max(80, 16 + Rows * 28));
			this.btnOK.Location = new Point(313, 12);
			this.btnCancel.Location = new Point(313, 40);
			this.btnApply.Visible = false;
		}

		protected Label AddLine(int Row, string Text)
		{
			Label Line = new Label();
			Line.AutoSize = false;
			Line.Location = new Point(12, 16 + Row * 28);
			Line.Size = new Size(290, 20);
			Line.Text = Text;
			this.Controls.Add(Line);
			return Line;
		}

		protected TextBox AddField(int Row, string Caption)
		{
			AddLine(Row, Caption).Width = 170;
			TextBox Field = new TextBox();
			Field.Location = new Point(186, 13 + Row * 28);
			Field.Size = new Size(116, 20);
			Field.TabIndex = 10 + Row;
			this.Controls.Add(Field);
			return Field;
		}

		/// <summary>
		/// False, with a message and the field selected, when the field's text is not a number.
		/// </summary>
		protected bool ReadNumber(TextBox Field, string Caption, out double Value)
		{
			if (double.TryParse(Field.Text.Trim(), out Value))
			{
				return true;
			}
			MessageBox.Show(this, "Enter a number for " + Caption + ".", "Contoso Labs CBA III", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			Field.Select();
			return false;
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			try
			{
				OnOK();
			}
			catch (Exception ex)
			{
				Program.ErrorHandler(ex);
			}
		}
	}
}
