/*
 * Edits one test's battery and test settings on a dialog built row by row in code, and can load
 * from or save to the named test profiles in AppSettings. ShowDialog stores the test and engine;
 * OnPopulateForm, run on each showing, lists the profiles and fills the controls, and picking a
 * profile refills them through Fill. On OK, ReadInto checks the values into a scratch TestInfo.
 * OnOK compares it with the chosen profile, may update or add a profile and save, and only then
 * writes the same values into the caller's test.
 */
using System;
using System.Windows.Forms;
using System.Xml;

namespace IXMENEX
{
	/// <summary>
	/// Battery and test settings of one test, checked against the unit's limits, with the test
	/// profiles kept in AppSettings.
	/// </summary>
	class frmTestProperties : frmOKCancelApplyBase
	{
		private ComboBox cboProfile, cboBatteryType, cboTestType, cboGraphType, cboAmp;
		private TextBox txtName, txtDescription, txtCells, txtCapacity, txtVoltage, txtWeight;
		private TextBox txtRate, txtSecondsOn, txtSecondsOff, txtRecoveryDur, txtCutoff;
		private Label lblRate;
		private CheckBox chkGraphTemp, chkRecovery;
		private TestInfo m_Test;
		private CBAEngine m_Engine;
		/// <summary>
		/// Set while Fill writes the controls, so the change handlers it triggers do not overwrite
		/// the voltage and cutoff it is loading.
		/// </summary>
		private bool m_Filling;
		/// <summary>
		/// Created on first need and reused by later OKs.
		/// </summary>
		private frmUpdateProfile m_frmUpdateProfile;

		public frmTestProperties()
		{
			// 17 rows give a client height of 16 + 17 × 28 = 492 pixels, enough for row 16, whose
			// controls start at 464.
			LayoutDialog("Test Properties", 17);
			cboProfile = AddCombo(0, "Profile:");
			// Unlike the other combos, the profile box can be typed in, so a new profile name can
			// be entered; OnOK works from its text.
			cboProfile.DropDownStyle = ComboBoxStyle.DropDown;
			txtName = AddField(1, "Test name:");
			txtDescription = AddField(2, "Description:");
			cboBatteryType = AddCombo(3, "Battery type:");
			txtCells = AddField(4, "Cells:");
			txtCapacity = AddField(5, "Capacity (Ah):");
			txtVoltage = AddField(6, "Nominal voltage (V):");
			txtWeight = AddField(7, "Weight (kg):");
			cboTestType = AddCombo(8, "Test type:");
			txtRate = AddField(9, "");
			// The rate caption changes with the test type, so it starts blank. AddField adds the
			// label before the text box, which makes the label the second-last control.
			lblRate = (Label)Controls[Controls.Count - 2];
			txtSecondsOn = AddField(10, "Seconds on:");
			txtSecondsOff = AddField(11, "Seconds off:");
			cboGraphType = AddCombo(12, "Graph:");
			chkGraphTemp = AddCheck(13, "Graph temperature");
			// Row 14 holds both the recovery check box, in the caption column, and the duration
			// field to its right.
			chkRecovery = AddCheck(14, "Recovery, seconds:");
			txtRecoveryDur = AddField(14, "");
			txtCutoff = AddField(15, "Cutoff voltage (V):");
			cboAmp = AddCombo(16, "Power amplifier:");

			// The Battery object is only used to look up type names. Fill and ReadInto treat a
			// list index and its BatteryType value as the same number, so the items must follow
			// the enum's order.
			Battery Names = new Battery(BatteryType.LeadAcid);
			foreach (BatteryType Type in Enum.GetValues(typeof(BatteryType)))
				cboBatteryType.Items.Add(Names.GetTypeName(Type));
			// The same index-equals-value rule holds here for TestType, and for GraphType and
			// PowerAmpType in the two lists below.
			cboTestType.Items.AddRange(new object[] { "Discharge", "Charge monitor", "Duty cycle", "Constant power" });
			cboGraphType.Items.AddRange(Enum.GetNames(typeof(GraphType)));
			cboAmp.Items.AddRange(new object[] { "N/A", "No amplifier", "Amplifier 1", "Amplifier 2" });

			cboProfile.SelectedIndexChanged += new EventHandler(cboProfile_SelectedIndexChanged);
			cboBatteryType.SelectedIndexChanged += new EventHandler(Battery_Changed);
			txtCells.TextChanged += new EventHandler(Battery_Changed);
			cboTestType.SelectedIndexChanged += new EventHandler(cboTestType_SelectedIndexChanged);
		}

		/// <summary>
		/// Builds a row with AddField, then swaps its text box for a drop-down list with the same
		/// bounds and tab index, leaving the caption label in place.
		/// </summary>
		private ComboBox AddCombo(int Row, string Caption)
		{
			TextBox Place = AddField(Row, Caption);
			ComboBox Combo = new ComboBox();
			Combo.DropDownStyle = ComboBoxStyle.DropDownList;
			Combo.Bounds = Place.Bounds;
			Combo.TabIndex = Place.TabIndex;
			Controls.Remove(Place);
			Controls.Add(Combo);
			return Combo;
		}

		/// <summary>
		/// Places the check box in the caption column, two pixels higher than AddLine places a
		/// label.
		/// </summary>
		private CheckBox AddCheck(int Row, string Caption)
		{
			CheckBox Check = new CheckBox();
			Check.Text = Caption;
			Check.Location = new System.Drawing.Point(12, 14 + Row * 28);
			Check.Size = new System.Drawing.Size(170, 20);
			Controls.Add(Check);
			return Check;
		}

		/// <summary>
		/// Test supplies the form's values and is also the object ReadInto overwrites on OK; Engine
		/// decides what the amplifier box shows.
		/// </summary>
		public DialogResult ShowDialog(Form Parent, TestInfo Test, CBAEngine Engine)
		{
			m_Test = Test;
			m_Engine = Engine;
			return ShowDialog(Parent);
		}

		protected override void OnPopulateForm()
		{
			// Rebuilt on every showing, so profiles added on an earlier OK appear. Selecting
			// "(none)" fires the profile handler before Fill(m_Test) runs, so the caller's test is
			// what ends up shown.
			cboProfile.Items.Clear();
			cboProfile.Items.Add("(none)");
			// The profile list is shared through AppSettings; FindProfile and AddProfile take the
			// same lock.
			lock (Program.g_AppSettings.TestProfiles)
			{
				foreach (TestProfile Profile in Program.g_AppSettings.TestProfiles)
					cboProfile.Items.Add(Profile.Name);
			}
			cboProfile.SelectedIndex = 0;
			Fill(m_Test);
			// The stored amplifier is shown first, then replaced by what a connected unit reports.
			// The box stays disabled, so it cannot be changed here.
			cboAmp.SelectedIndex = (int)m_Test.PowerAmpType;
			txtName.Text = m_Test.Name;
			txtDescription.Text = m_Test.Description;
			Engine_USBxpress USBxpress = m_Engine as Engine_USBxpress;
			cboAmp.Enabled = false;
			// Example: a USBxpress unit reporting Amp 3 is shown as NoAmp + 2, capped by Math.Min.
			// Another kind of engine shows NA, and with no engine the test's stored value remains.
			if (USBxpress != null)
				cboAmp.SelectedIndex = (int)PowerAmpType.NoAmp + Math.Min(USBxpress.Amp, 2);
			else if (m_Engine != null)
				cboAmp.SelectedIndex = (int)PowerAmpType.NA;
		}

		/// <summary>
		/// Fills every setting but the name, description and amplifier from Test.
		/// </summary>
		private void Fill(TestInfo Test)
		{
			m_Filling = true;
			cboBatteryType.SelectedIndex = (int)Test.BatteryType;
			// A cell count of zero or less is shown as 1.
			txtCells.Text = Math.Max(Test.BatteryCells, 1).ToString();
			txtCapacity.Text = Test.BatteryCapacity.ToString("0.###");
			txtWeight.Text = Test.BatteryWeight.ToString("0.###");
			txtVoltage.Text = Test.BatteryVoltage.ToString("0.###");
			txtCutoff.Text = Test.TestCutoffVolts.ToString("0.###");
			// A test with no type data is shown as a default discharge test.
			TestInfo.TestTypeData Data = Test.TypeData ?? new TestInfo.DischargeTestTypeData();
			cboTestType.SelectedIndex = (int)Data.Type;
			// Fields that only some test types use are cleared first, so values from a test or
			// profile filled earlier do not carry over.
			txtSecondsOn.Text = "";
			txtSecondsOff.Text = "";
			txtRecoveryDur.Text = "";
			chkRecovery.Checked = false;
			chkGraphTemp.Checked = false;
			switch (Data.Type)
			{
				case TestType.Discharge:
					TestInfo.DischargeTestTypeData Discharge = (TestInfo.DischargeTestTypeData)Data;
					txtRate.Text = Discharge.Current.ToString("0.###");
					cboGraphType.SelectedIndex = (int)Discharge.GraphType;
					chkGraphTemp.Checked = Discharge.GraphTemp;
					chkRecovery.Checked = Discharge.Recovery;
					txtRecoveryDur.Text = Discharge.RecoveryDur.ToString();
					break;
				case TestType.ChargeMonitor:
					TestInfo.ChargeMonitorTestTypeData Monitor = (TestInfo.ChargeMonitorTestTypeData)Data;
					// For charge monitoring, the rate box holds the maximum time in minutes,
					// matching its label.
					txtRate.Text = Monitor.MaxTime.ToString("0.###");
					cboGraphType.SelectedIndex = (int)Monitor.GraphType;
					chkGraphTemp.Checked = Monitor.GraphTemp;
					break;
				case TestType.DutyCycle:
					TestInfo.DutyCycleTestTypeData Duty = (TestInfo.DutyCycleTestTypeData)Data;
					txtRate.Text = Duty.Current.ToString("0.###");
					txtSecondsOn.Text = Duty.PeriodOn.ToString();
					txtSecondsOff.Text = Duty.PeriodOff.ToString();
					cboGraphType.SelectedIndex = (int)Duty.GraphType;
					break;
				case TestType.ConstantPower:
					TestInfo.ConstantPowerTestTypeData Power = (TestInfo.ConstantPowerTestTypeData)Data;
					txtRate.Text = Power.Power.ToString("0.###");
					cboGraphType.SelectedIndex = (int)Power.GraphType;
					break;
			}
			m_Filling = false;
			// Battery_Changed runs only after m_Filling is cleared, and only when the test has no
			// nominal voltage. A stored voltage and cutoff are kept; a missing one is derived from
			// the battery type and cells.
			if (Test.BatteryVoltage <= 0)
				Battery_Changed(this, EventArgs.Empty);
		}

		private void cboProfile_SelectedIndexChanged(object sender, EventArgs e)
		{
			// When the selected text names no profile, the controls are left as they are.
			TestProfile Profile = FindProfile(cboProfile.Text);
			if (Profile != null)
				Fill(Profile.Settings);
		}

		private TestProfile FindProfile(string Name)
		{
			// Names are matched exactly and case-sensitively; with duplicates, the first in the
			// list wins.
			lock (Program.g_AppSettings.TestProfiles)
			{
				foreach (TestProfile Profile in Program.g_AppSettings.TestProfiles)
					if (Profile.Name == Name)
						return Profile;
			}
			return null;
		}

		/// <summary>
		/// Rebuilds a Battery from the type and a whole cell count of at least 1, for example 6,
		/// and overwrites the voltage and cutoff with its values rounded to two decimals. Any other
		/// cell text, or a change made by Fill, is ignored.
		/// </summary>
		private void Battery_Changed(object sender, EventArgs e)
		{
			int Cells;
			if (m_Filling || cboBatteryType.SelectedIndex < 0 || !int.TryParse(txtCells.Text, out Cells) || Cells < 1)
				return;
			Battery Battery = new Battery((BatteryType)cboBatteryType.SelectedIndex);
			Battery.NumCells = Cells;
			txtVoltage.Text = Battery.NominalVoltage.ToString("0.##");
			txtCutoff.Text = Battery.MinDischargeVoltage.ToString("0.##");
		}

		private void cboTestType_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Disabled fields keep their text; ReadInto simply does not read them for test types
			// that do not use them.
			TestType Type = (TestType)cboTestType.SelectedIndex;
			lblRate.Text = (Type == TestType.ChargeMonitor ? "Max time (min):" : Type == TestType.ConstantPower ? "Power (W):" : "Current (A):");
			txtSecondsOn.Enabled = txtSecondsOff.Enabled = (Type == TestType.DutyCycle);
			chkRecovery.Enabled = txtRecoveryDur.Enabled = (Type == TestType.Discharge);
			chkGraphTemp.Enabled = (Type == TestType.Discharge || Type == TestType.ChargeMonitor);
		}

		/// <summary>
		/// Shows the message, selects the field and returns false, so each check can end with
		/// return Refuse(...).
		/// </summary>
		private bool Refuse(Control Field, string Message)
		{
			MessageBox.Show(this, Message, "Contoso Labs CBA III", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			Field.Select();
			return false;
		}

		/// <summary>
		/// Checks the settings against the unit's limits and writes them to Test; false, with a
		/// message, when one is refused.
		/// </summary>
		internal bool ReadInto(TestInfo Test)
		{
			// On, Off and Recovery start at zero because they are read only for the test types
			// that use them.
			double Cells, Capacity, Voltage, Weight, Rate, Cutoff, On = 0, Off = 0, Recovery = 0;
			if (txtName.Text.Trim() == "")
				return Refuse(txtName, "Enter a name for the test.");
			// The first value that fails to parse stops the chain after ReadNumber has shown its
			// message. The rate's wording comes from its label: "Current (A):" becomes "current
			// (a)".
			if (!ReadNumber(txtCells, "the number of cells", out Cells) || !ReadNumber(txtCapacity, "the capacity", out Capacity)
				|| !ReadNumber(txtVoltage, "the nominal voltage", out Voltage) || !ReadNumber(txtWeight, "the weight", out Weight)
				|| !ReadNumber(txtRate, lblRate.Text.TrimEnd(':').ToLower(), out Rate) || !ReadNumber(txtCutoff, "the cutoff voltage", out Cutoff))
				return false;
			TestType Type = (TestType)cboTestType.SelectedIndex;
			// With no amplifier selected (index -1), the first PowerAmpType value is used.
			PowerAmpType Amp = (PowerAmpType)Math.Max(cboAmp.SelectedIndex, 0);
			if (Type == TestType.DutyCycle && (!ReadNumber(txtSecondsOn, "the seconds on", out On) || !ReadNumber(txtSecondsOff, "the seconds off", out Off)))
				return false;
			if (Type == TestType.Discharge && chkRecovery.Checked && !ReadNumber(txtRecoveryDur, "the recovery time", out Recovery))
				return false;
			// Cells is parsed as a double and cast to int when stored, so 2.5 is saved as 2.
			if (Cells < 1 || Capacity <= 0 || Cutoff <= 0 || Weight < 0)
				return Refuse(txtCells, "The cells, capacity and cutoff voltage must be above zero.");
			// Discharge and duty-cycle rates are currents and must lie within the device limits,
			// inclusive.
			if ((Type == TestType.Discharge || Type == TestType.DutyCycle) && (Rate < Program.gc_MinDeviceCurrent || Rate > Program.gc_MaxDeviceCurrent))
				return Refuse(txtRate, "The current must be from " + Program.gc_MinDeviceCurrent + " A to " + Program.gc_MaxDeviceCurrent + " A.");
			// Amp1 and Amp2 each have their own power limit; every other choice uses the base
			// wattage.
			float MaxWatts = (Amp == PowerAmpType.Amp1 ? Program.gc_MaxDeviceWattage1 : Amp == PowerAmpType.Amp2 ? Program.gc_MaxDeviceWattage2 : Program.gc_MaxDeviceWattage);
			if (Type == TestType.ConstantPower && (Rate <= 0 || Rate > MaxWatts))
				return Refuse(txtRate, "The power must be above 0 W and at most " + MaxWatts + " W.");
			// Duty-cycle periods are checked before they are truncated, so 1.5 seconds passes and
			// is stored as 1.
			if ((Type == TestType.ChargeMonitor && Rate <= 0) || (Type == TestType.DutyCycle && (On < 1 || Off < 1)))
				return Refuse(txtRate, "The times must be above zero.");

			// With no graph selected, the first GraphType value is used.
			GraphType Graph = (GraphType)Math.Max(cboGraphType.SelectedIndex, 0);
			// The type data is replaced by a new object, discarding the previous type's data; the
			// default branch covers ConstantPower.
			switch (Type)
			{
				case TestType.Discharge:
					Test.TypeData = new TestInfo.DischargeTestTypeData(Rate, Graph, chkGraphTemp.Checked, chkRecovery.Checked, (int)Recovery);
					break;
				case TestType.ChargeMonitor:
					Test.TypeData = new TestInfo.ChargeMonitorTestTypeData(Rate, Graph, chkGraphTemp.Checked);
					break;
				case TestType.DutyCycle:
					Test.TypeData = new TestInfo.DutyCycleTestTypeData(Rate, (int)On, (int)Off, Graph);
					break;
				default:
					Test.TypeData = new TestInfo.ConstantPowerTestTypeData(Rate, Graph);
					break;
			}
			Test.Name = txtName.Text.Trim();
			// Unlike the name, the description is stored untrimmed.
			Test.Description = txtDescription.Text;
			Test.BatteryType = (BatteryType)cboBatteryType.SelectedIndex;
			Test.BatteryCells = (int)Cells;
			Test.BatteryCapacity = (float)Capacity;
			Test.BatteryVoltage = (float)Voltage;
			Test.BatteryWeight = Weight;
			Test.TestCutoffVolts = (float)Cutoff;
			Test.PowerAmpType = Amp;
			return true;
		}

		/// <summary>
		/// Flattens everything a profile keeps, except the name, description and amplifier, into
		/// one string, with the type data written as XML. Two settings compare equal only when all
		/// of these match. TypeData is dereferenced, so it must be set.
		/// </summary>
		private static string SettingsKey(TestInfo Test)
		{
			XmlDocument Doc = new XmlDocument();
			XmlNode Node = Doc.AppendChild(Doc.CreateElement("T"));
			Test.TypeData.ToXml(Node);
			return string.Join("|", Test.BatteryType, Test.BatteryCells, Test.BatteryCapacity, Test.BatteryVoltage,
				Test.BatteryWeight, Test.TestCutoffVolts, Node.OuterXml);
		}

		protected override void OnOK()
		{
			TestInfo Settings = new TestInfo("");
			// Reading into a scratch test first means a refused value leaves the caller's test
			// untouched.
			if (!ReadInto(Settings))
				return;
			string Name = cboProfile.Text.Trim();
			TestProfile Profile = FindProfile(Name);
			// A named profile whose stored settings differ from the form triggers a prompt.
			// Cancelling it keeps this dialog open and saves nothing. Otherwise the profile is
			// overwritten, or a new one is added under the name from the prompt, and the settings
			// are saved.
			if (Profile != null && SettingsKey(Profile.Settings) != SettingsKey(Settings))
			{
				if (m_frmUpdateProfile == null)
					m_frmUpdateProfile = new frmUpdateProfile();
				if (m_frmUpdateProfile.ShowDialog(this, Name) != DialogResult.OK)
					return;
				if (m_frmUpdateProfile._UpdateProfile)
					Profile.Settings = Settings;
				else
					AddProfile(m_frmUpdateProfile._ProfileName, Settings);
				Program.g_AppSettings.Save();
			}
			else if (Profile == null && Name != "" && cboProfile.SelectedIndex != 0)
			{
				AddProfile(Name, Settings);
				Program.g_AppSettings.Save();
			}
			// This read uses the same controls that just passed, so it writes the checked values
			// into the caller's test.
			ReadInto(m_Test);
			base.OnOK();
		}

		private void AddProfile(string Name, TestInfo Settings)
		{
			// No check for an existing name is made here; FindProfile returns the first of any
			// duplicates.
			lock (Program.g_AppSettings.TestProfiles)
			{
				Program.g_AppSettings.TestProfiles.Add(new TestProfile(Name, Settings));
			}
		}
	}
}
