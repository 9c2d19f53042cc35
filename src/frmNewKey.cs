/*
 * Collects licensee, key and unit name and passes them, trimmed, to
 * RegisteredKeys.ValidateCBALicense when OK is pressed. The resulting KeyInfo reaches the caller
 * through the out parameter only when the dialog ends with OK.
 */
using System;
using System.Windows.Forms;

namespace IXMENEX
{
	/// <summary>
	/// Takes a licence key for a unit; a key that RegisteredKeys refuses keeps the dialog open.
	/// </summary>
	class frmNewKey : frmOKCancelApplyBase
	{
		private TextBox txtLicensee;
		private TextBox txtKey;
		private TextBox txtName;
		private KeyInfo m_KeyInfo;

		public frmNewKey()
		{
			LayoutDialog("License Key", 3);
			txtLicensee = AddField(0, "Licensee:");
			txtKey = AddField(1, "License key:");
			txtName = AddField(2, "CBA name:");
		}

		public DialogResult ShowDialog(Form Parent, out KeyInfo NewKey)
		{
			return ShowDialog(Parent, "", "", out NewKey);
		}

		public DialogResult ShowDialog(Form Parent, string Name, string Serial, out KeyInfo NewKey)
		{
			m_KeyInfo = null;
			txtLicensee.Text = "";
			txtKey.Text = "";
			txtName.Text = Name;
			// An empty serial gives the plain title; otherwise the unit's serial is appended to
			// it.
			this.Text = (Serial == "" ? "License Key" : "License Key for CBA #" + Serial);
			DialogResult Result = ShowDialog(Parent);
			// m_KeyInfo is reset on each showing and is set only by a successful OnOK, so a
			// cancelled dialog returns a null key.
			NewKey = (Result == DialogResult.OK ? m_KeyInfo : null);
			return Result;
		}

		protected override void OnOK()
		{
			m_KeyInfo = RegisteredKeys.ValidateCBALicense(txtLicensee.Text.Trim(), txtKey.Text.Trim(), txtName.Text.Trim());
			if (m_KeyInfo == null)
			{
				MessageBox.Show(this, "The license key is not valid for this licensee.", "Contoso Labs CBA III", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				txtKey.Select();
				return;
			}
			base.OnOK();
		}
	}
}
