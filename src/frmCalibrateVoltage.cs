using System;
using System.Windows.Forms;

namespace IXMENEX
{
	/// <summary>
	/// Works out the test leads' resistance from the voltage measured at the battery's terminals
	/// while a test draws current, against what the first unit shows.
	/// </summary>
	public class frmCalibrateVoltage : frmOKCancelApplyBase
	{
		private Label lblReading;
		private TextBox txtMeasured;
		private double m_OldResistance;
		private double m_RCalc;

		public frmCalibrateVoltage()
		{
			LayoutDialog("Calibrate Voltage", 3);
			lblReading = AddLine(0, "");
			txtMeasured = AddField(1, "Measured voltage (V):");
		}

		public DialogResult ShowDialog(Form Parent, double TestLeadResistance)
		{
			m_OldResistance = TestLeadResistance;
			m_RCalc = TestLeadResistance;
			CBAEngine Engine = (Program.g_Engines.Count > 0 ? Program.g_Engines[0] : null);
			lblReading.Text = (Engine == null ? "No CBA unit is connected." :
				"The unit shows " + Engine.AvgVoltage.ToString("0.000") + " V at " + Engine.AvgCurrent.ToString("0.00") + " A.");
			txtMeasured.Text = "";
			return ShowDialog(Parent);
		}

		/// <summary>
		/// Test-lead resistance in ohms.
		/// </summary>
		public double RCalc
		{
			get { return m_RCalc; }
		}

		protected override void OnOK()
		{
			double Measured;
			if (!ReadNumber(txtMeasured, "the measured voltage", out Measured))
			{
				return;
			}
			CBAEngine Engine = (Program.g_Engines.Count > 0 ? Program.g_Engines[0] : null);
			if (Engine == null || Engine.AvgCurrent <= 0)
			{
				MessageBox.Show(this, "Run a test, so that current flows, while you measure the voltage.", "Contoso Labs CBA III", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return;
			}
			m_RCalc = m_OldResistance + (Measured - Engine.AvgVoltage) / Engine.AvgCurrent;
			base.OnOK();
		}
	}
}
