/*
 * Shows the probe's reading in the unit the user prefers and takes the true temperature. OnOK
 * converts it to Fahrenheit when Celsius is displayed, and the caller reads it back from DegreesF
 * after OK.
 */
using System;
using System.Windows.Forms;

namespace IXMENEX
{
	/// <summary>
	/// Takes the true temperature at the probe, in the unit the preferences choose.
	/// </summary>
	public class frmCalibrateTemp : frmOKCancelApplyBase
	{
		private Label lblReading;
		private TextBox txtActual;
		private float m_DegreesF;

		public frmCalibrateTemp()
		{
			LayoutDialog("Calibrate Temperature Probe", 3);
			lblReading = AddLine(0, "");
			txtActual = AddField(1, "Actual temperature:");
		}

		public DialogResult ShowDialog(Form Parent, float DegreesC, float DegreesF)
		{
			bool Fahrenheit = Program.g_AppSettings.DisplayFahrenheit;
			// A Fahrenheit reading of 999 or more is treated as no probe. That disables the entry
			// box and OK, so the dialog can only be cancelled.
			bool Probe = DegreesF < 999;
			lblReading.Text = Probe ?
				"Probe reads " + (Fahrenheit ? DegreesF : DegreesC).ToString("0.0") + (Fahrenheit ? " °F." : " °C.") :
				"No temperature probe is connected.";
			txtActual.Text = "";
			txtActual.Enabled = Probe;
			btnOK.Enabled = Probe;
			return ShowDialog(Parent);
		}

		/// <summary>
		/// The temperature entered, in F.
		/// </summary>
		public float DegreesF
		{
			get { return m_DegreesF; }
		}

		protected override void OnOK()
		{
			double Actual;
			if (!ReadNumber(txtActual, "the actual temperature", out Actual))
			{
				return;
			}
			m_DegreesF = (float)(Program.g_AppSettings.DisplayFahrenheit ? Actual : Program.CToF(Actual));
			base.OnOK();
		}
	}
}
