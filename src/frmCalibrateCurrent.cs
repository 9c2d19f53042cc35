using System;
using System.Windows.Forms;

namespace IXMENEX
{
	/// <summary>
	/// The lab current offset, in mA, added to every current the unit is set to.
	/// </summary>
	public class frmCalibrateCurrent : frmOKCancelApplyBase
	{
		private TextBox txtOffset;
		private float m_CurrentOffset;

		public frmCalibrateCurrent()
		{
			LayoutDialog("Calibrate Current", 2);
			txtOffset = AddField(0, "Current offset (mA):");
		}

		public DialogResult ShowDialog(Form Parent, float CurrentOffset)
		{
			m_CurrentOffset = CurrentOffset;
			txtOffset.Text = CurrentOffset.ToString("0.###");
			return ShowDialog(Parent);
		}

		public float CurrentOffset
		{
			get { return m_CurrentOffset; }
		}

		protected override void OnOK()
		{
			double Offset;
			if (!ReadNumber(txtOffset, "the current offset", out Offset))
			{
				return;
			}
			m_CurrentOffset = (float)Offset;
			base.OnOK();
		}
	}
}
