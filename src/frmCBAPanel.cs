/*
 * Holds one dockable test document: its tests (the last one is the one being run), overlay tests
 * read from other files, chart settings and, while a unit is attached, a CBAEngine whose
 * ParentPanel points back here. The engine reports from its own thread through _UpdateState and
 * _StopTest, which post the work onto the UI thread. There OnUpdateState appends a sample, adds to
 * the tested capacity, applies the end rules and redraws. RedrawChart rebuilds the series and note
 * labels from the tests each time, Write stores the document as XML, and printing swaps in
 * PageImagePrintController and draws header lines above the chart.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using C1.Win.C1Chart;
using WeifenLuo.WinFormsUI.Docking;
using Label = System.Windows.Forms.Label;

namespace IXMENEX
{
	/// <summary>
	/// A test document: the tests it holds, the readings of its unit and the chart of its tests.
	/// The current test is the last one.
	/// </summary>
	public class frmCBAPanel : DockContent
	{
		/// <summary>
		/// Element names of the XML layout. ReadDocument accepts a file only when its root is
		/// CBATest and it has a Tests child.
		/// </summary>
		private const string mc_CBATest = "CBATest";
		private const string mc_Version = "Version";
		private const string mc_Tests = "Tests";

		/// <summary>
		/// Tests in the order they were added; CurrentTest is the last entry. Only these tests are
		/// saved, exported and given notes.
		/// </summary>
		private Tests m_Tests = new Tests();
		/// <summary>
		/// Tests added by OverlayFiles. They are drawn after this document's own tests but are
		/// never written or exported, and get no note labels.
		/// </summary>
		private List<TestInfo> m_Overlays = new List<TestInfo>();
		private ChartProperties m_ChartProperties = new ChartProperties();
		/// <summary>
		/// Null while no unit is attached. ConnectEngine and DisconnectEngine change it together
		/// with the engine's ParentPanel.
		/// </summary>
		private CBAEngine m_Engine;
		/// <summary>
		/// Serial of the unit this document belongs to, written out by GetPersistString. It follows
		/// the attached engine and drops to 0 in DisconnectEngine.
		/// </summary>
		private int m_StickySerial;
		private string m_Filename = "";
		/// <summary>
		/// Set by changes to tests, samples, notes or chart settings, and cleared only by Write.
		/// Closing offers to save while it is set and the document is not empty.
		/// </summary>
		private bool m_Dirty;
		/// <summary>
		/// True between DockEnter and DockLeave; only the active panel drives the main window's
		/// toolbar.
		/// </summary>
		private bool m_Active;
		/// <summary>
		/// Only changes the unit label to say the unit was lost; ConnectEngine clears it.
		/// </summary>
		private bool m_UnitLost;
		/// <summary>
		/// Test time in seconds at which recovery began, or -1 when no recovery is running.
		/// </summary>
		private long m_RecoveryStart = -1;
		/// <summary>
		/// Engine seconds spent paused. They are subtracted from the engine's elapsed time, so
		/// sample times count running time only.
		/// </summary>
		private long m_PausedSeconds;

		private C1Chart m_Chart;
		private Label lblUnit, lblVoltage, lblCurrent, lblTemp, lblTime, lblCapacity;
		private CbaFan m_Fan;
		private PictureBox picLed;
		private frmTestProperties m_frmTestProperties;
		private frmNewTestPrompt m_frmNewTestPrompt;
		/// <summary>
		/// The document's own controller, kept by AttachPrintDoc so that DetachPrintDoc can put it
		/// back.
		/// </summary>
		private PrintController m_PrintController;

		public frmCBAPanel()
		{
			// The legend default is set before InitializeComponent. ConfigureAppSettings comes
			// after it because it needs the chart that InitializeComponent creates.
			m_ChartProperties.ShowLegend = true;
			InitializeComponent();
			ConfigureAppSettings(false);
		}

		/// <summary>
		/// A document from a file (none when Filename is empty), to be reconnected to the unit whose
		/// serial is deviceID.
		/// </summary>
		public frmCBAPanel(string Filename, int deviceID) : this()
		{
			// deviceID holds the serial to reconnect to. It is set before loading, and Load leaves
			// it unchanged.
			m_StickySerial = deviceID;
			if (!string.IsNullOrEmpty(Filename))
				Load(Filename);
		}

		/// <summary>
		/// The chart is added to Controls before the top-docked readings panel. The panel therefore
		/// takes its 58-pixel strip first and the filled chart gets the rest. RefreshReadings runs
		/// at the end because the labels are empty until then.
		/// </summary>
		private void InitializeComponent()
		{
			Panel pnlReadings = new Panel();
			pnlReadings.Dock = DockStyle.Top;
			pnlReadings.Height = 58;
			lblUnit = AddReading(pnlReadings, 34, 6, 220);
			lblUnit.Font = new Font(Font, FontStyle.Bold);
			lblVoltage = AddReading(pnlReadings, 260, 6, 130);
			lblCurrent = AddReading(pnlReadings, 400, 6, 130);
			lblTemp = AddReading(pnlReadings, 540, 6, 160);
			lblTime = AddReading(pnlReadings, 260, 32, 130);
			lblCapacity = AddReading(pnlReadings, 400, 32, 200);
			picLed = new PictureBox();
			picLed.Bounds = new Rectangle(8, 8, 16, 16);
			picLed.SizeMode = PictureBoxSizeMode.StretchImage;
			m_Fan = new CbaFan();
			m_Fan.Bounds = new Rectangle(8, 30, 24, 24);
			pnlReadings.Controls.Add(picLed);
			pnlReadings.Controls.Add(m_Fan);

			m_Chart = new C1Chart();
			m_Chart.Dock = DockStyle.Fill;
			m_Chart.ChartArea.AxisY.Text = "Volts";
			ContextMenuStrip Menu = new ContextMenuStrip();
			Menu.Items.Add("Chart Properties...", null, new EventHandler(mnuChartProperties_Click));
			Menu.Items.Add("Add Note...", null, new EventHandler(mnuAddNote_Click));
			m_Chart.ContextMenuStrip = Menu;
			m_Chart.MouseDown += new MouseEventHandler(m_Chart_MouseDown);
			m_Chart.Resize += new EventHandler(m_Chart_Resize);

			Controls.Add(m_Chart);
			Controls.Add(pnlReadings);
			Icon = Properties.Resources.TestDocument;
			ClientSize = new Size(760, 480);
			RefreshReadings();
		}

		private Label AddReading(Panel Parent, int X, int Y, int Width)
		{
			// A fixed 20-pixel-high label at X, Y inside Parent; RefreshReadings fills in its
			// text.
			Label Reading = new Label();
			Reading.Bounds = new Rectangle(X, Y, Width, 20);
			Parent.Controls.Add(Reading);
			return Reading;
		}

		#region Properties

		internal CBAEngine Engine
		{
			get { return m_Engine; }
		}

		public int StickySerial
		{
			get { return m_StickySerial; }
		}

		public bool IsEmpty
		{
			get { return m_Tests.Count == 0; }
		}

		/// <summary>
		/// True when the document is in its file with no changes since.
		/// </summary>
		public bool Saved
		{
			get { return m_Filename != "" && !m_Dirty; }
		}

		public string Filename
		{
			get { return m_Filename; }
		}

		internal Tests Tests
		{
			get { return m_Tests; }
		}

		internal ChartProperties ChartProperties
		{
			get { return m_ChartProperties; }
		}

		private TestInfo CurrentTest
		{
			// Null for an empty document. The start, edit, sampling and note paths each check for
			// that.
			get { return m_Tests.Count > 0 ? m_Tests[m_Tests.Count - 1] : null; }
		}

		private TestState EngineState
		{
			// Reads as Stopped when no engine is attached, so EndTest and the LED treat a detached
			// document as stopped.
			get { return m_Engine != null ? m_Engine.TestState : TestState.Stopped; }
		}

		#endregion

		#region Document

		internal void Display(DockPanel Panel, string Title, bool NewTest, CBAEngine Engine)
		{
			// The title is filled only while it is still empty, so a name set by Load stays.
			// FirstTest is posted with BeginInvoke, so the test dialog opens after Show has
			// finished.
			if (Text == "")
				Text = Title;
			Show(Panel, DockState.Document);
			if (Engine != null)
				ConnectEngine(Engine);
			if (NewTest)
				BeginInvoke(new MethodInvoker(FirstTest));
		}

		private void FirstTest()
		{
			// The call runs from the message loop, so any exception goes to Program.ErrorHandler.
			try
			{
				// Not while the start refuses and closes before the main window shows.
				if (!IsDisposed && Program.g_frmMain != null && Program.g_frmMain.Visible && IsEmpty)
					TestProperties();
			}
			catch (Exception ex)
			{
				Program.ErrorHandler(ex);
			}
		}

		protected override string GetPersistString()
		{
			// Tab-separated type name, file name and serial. A document that was never saved
			// writes an empty file name between the tabs.
			return "frmCBAPanel\t" + m_Filename + "\t" + m_StickySerial.ToString();
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			// The base handler runs first, and a close that something else cancelled goes no
			// further.
			base.OnFormClosing(e);
			if (e.Cancel)
				return;
			TestState State = EngineState;
			// The stop prompt appears only when this panel owns the engine's test; a panel whose
			// engine has passed to another panel closes without stopping it.
			if (State != TestState.Stopped && m_Engine.ParentPanel == this)
			{
				if (MessageBox.Show(this, "A test is running on " + Text + ". Stop the test and close?", "Contoso Labs CBA III", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
				{
					e.Cancel = true;
					return;
				}
				StopTest();
			}
			// An empty document is never offered for saving. Answering Yes still keeps the panel
			// open if the save dialog is cancelled, because Save then returns false.
			if (m_Dirty && !IsEmpty)
			{
				switch (MessageBox.Show(this, "Save changes to " + Text + "?", "Contoso Labs CBA III", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question))
				{
					case DialogResult.Yes:
						e.Cancel = !Save();
						break;
					case DialogResult.Cancel:
						e.Cancel = true;
						break;
				}
			}
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			// The toolbar is reset only if this panel was the active one; the engine is released
			// before the base close handling.
			if (m_Active)
				Program.g_frmMain.NullTestState();
			DisconnectEngine();
			base.OnFormClosed(e);
		}

		private void Load(string Filename)
		{
			// The extension test ignores case. A .bt1 import leaves m_Filename empty and marks the
			// document dirty, so closing offers to save and Save goes through SaveAs to a .bt2
			// name.
			if (Path.GetExtension(Filename).Equals(".bt1", StringComparison.OrdinalIgnoreCase))
			{
				using (FileStream Stream = File.OpenRead(Filename))
				{
					m_Tests.FromV1(new V1Doc(Stream));
				}
				Text = Path.GetFileNameWithoutExtension(Filename);
				m_Dirty = true;
			}
			else
			{
				// ReadDocument has already checked the root and the Tests child.
				XmlNode Root = ReadDocument(Filename);
				m_Tests = new Tests(Root.SelectSingleNode(mc_Tests));
				XmlNode Props = Root.SelectSingleNode("ChartProperties");
				// A file without ChartProperties keeps the default chart settings.
				if (Props != null)
					m_ChartProperties = ReadChartProperties(Props);
				m_Filename = Filename;
				Text = Path.GetFileName(Filename);
				// Only XML loads become the last file; .bt1 imports do not.
				Program.g_AppSettings.LastFile = Filename;
			}
			RedrawChart();
			RefreshReadings();
		}

		private static XmlNode ReadDocument(string Filename)
		{
			XmlDocument Doc = new XmlDocument();
			// With no resolver, external DTDs and entities are not fetched during the load.
			Doc.XmlResolver = null;
			try
			{
				Doc.Load(Filename);
			}
			catch (XmlException)
			{
				// A parse error becomes the same ApplicationException as a wrong root. File-system
				// errors pass through unchanged.
				throw new ApplicationException("Not a recognized file format.");
			}
			// The root must be CBATest and must contain Tests; the Version element is not checked.
			if (Doc.DocumentElement == null || Doc.DocumentElement.Name != mc_CBATest || Doc.DocumentElement.SelectSingleNode(mc_Tests) == null)
				throw new ApplicationException("Not a recognized file format.");
			return Doc.DocumentElement;
		}

		public bool Save()
		{
			// Returns false only when the SaveAs dialog is cancelled. A document with no file,
			// including a .bt1 import, goes through SaveAs.
			if (m_Filename == "")
				return SaveAs();
			Write(m_Filename);
			return true;
		}

		public bool SaveAs()
		{
			using (SaveFileDialog Dialog = new SaveFileDialog())
			{
				Dialog.DefaultExt = "bt2";
				Dialog.AddExtension = true;
				Dialog.Filter = "CBA II, III files (*.bt2)|*.bt2";
				// A document titled "Run" with no file suggests "Run.bt2".
				Dialog.FileName = (m_Filename != "" ? Path.GetFileName(m_Filename) : Text + ".bt2");
				if (Dialog.ShowDialog(this) != DialogResult.OK)
					return false;
				Write(Dialog.FileName);
			}
			return true;
		}

		internal void Write(string Filename)
		{
			XmlDocument Doc = new XmlDocument();
			// Elements go into the file in this order: Version 2, then ChartProperties, then
			// Tests.
			Doc.AppendChild(Doc.CreateXmlDeclaration("1.0", "utf-8", "yes"));
			XmlNode Root = Doc.AppendChild(Doc.CreateElement(mc_CBATest));
			Root.AppendChild(Doc.CreateElement(mc_Version)).InnerText = "2";
			WriteChartProperties(Root.AppendChild(Doc.CreateElement("ChartProperties")));
			m_Tests.ToXml(Root.AppendChild(Doc.CreateElement(mc_Tests)));
			Doc.Save(Filename);
			// The file name, dirty flag and title change only after Doc.Save returns, so a save
			// that throws leaves the document dirty under its old name.
			m_Filename = Filename;
			m_Dirty = false;
			Text = Path.GetFileName(Filename);
			Program.g_AppSettings.LastFile = Filename;
			UpdateToolbar();
		}

		private void WriteChartProperties(XmlNode Node)
		{
			// Each public property becomes an element named after it, holding invariant-culture
			// text. For example, 1.5 is stored as "1.5" even on locales with a decimal comma.
			// ReadChartProperties reverses this.
			foreach (System.Reflection.PropertyInfo Property in typeof(ChartProperties).GetProperties())
				Node.AppendChild(Node.OwnerDocument.CreateElement(Property.Name)).InnerText =
					Convert.ToString(Property.GetValue(m_ChartProperties, null), System.Globalization.CultureInfo.InvariantCulture);
		}

		private static ChartProperties ReadChartProperties(XmlNode Node)
		{
			ChartProperties Props = new ChartProperties();
			foreach (System.Reflection.PropertyInfo Property in typeof(ChartProperties).GetProperties())
			{
				// Missing elements keep the new object's defaults; text that ChangeType cannot
				// convert throws.
				XmlNode Value = Node.SelectSingleNode(Property.Name);
				if (Value != null)
					Property.SetValue(Props, Convert.ChangeType(Value.InnerText, Property.PropertyType, System.Globalization.CultureInfo.InvariantCulture), null);
			}
			return Props;
		}

		public void OverlayFiles(string[] Files)
		{
			// Each file passes the same checks as Load. Overlays build up over calls, and the
			// chart is redrawn once after all files are read.
			foreach (string File in Files)
				foreach (TestInfo Test in new Tests(ReadDocument(File).SelectSingleNode(mc_Tests)))
					m_Overlays.Add(Test);
			RedrawChart();
		}

		public void Export()
		{
			using (SaveFileDialog Dialog = new SaveFileDialog())
			{
				Dialog.Filter = "CSV files (*.csv)|*.csv|Text report (*.txt)|*.txt";
				Dialog.FileName = Path.GetFileNameWithoutExtension(Text);
				if (Dialog.ShowDialog(this) != DialogResult.OK)
					return;
				// FilterIndex counts from 1, so 1 is CSV and 2 is the text report.
				Export(Dialog.FileName, Dialog.FilterIndex == 1);
			}
		}

		internal void Export(string Filename, bool CSV)
		{
			// An existing file is overwritten. Tests are written in document order, without
			// overlays.
			using (StreamWriter Writer = new StreamWriter(Filename))
			{
				foreach (TestInfo Test in m_Tests)
				{
					if (CSV)
						Test.ExportCSV(Writer);
					else
						Test.ExportText(Writer);
				}
			}
		}

		#endregion

		#region Unit

		internal void ConnectEngine(CBAEngine Engine)
		{
			m_Engine = Engine;
			Engine.ParentPanel = this;
			// The engine's serial becomes the sticky serial, and the lost-unit label is cleared.
			m_StickySerial = Engine.SerialNumber;
			m_UnitLost = false;
			RefreshReadings();
		}

		public void DisconnectEngine()
		{
			// The engine's back reference is cleared only if it still names this panel, so an
			// engine that another panel has taken keeps its owner.
			if (m_Engine != null && m_Engine.ParentPanel == this)
				m_Engine.ParentPanel = null;
			m_Engine = null;
			m_StickySerial = 0;
			RefreshReadings();
		}

		public void ConnectionsChanged(bool Connected)
		{
			// The unit is marked lost only when no engine is attached or the engine has not
			// started.
			if (!Connected && (m_Engine == null || !m_Engine.Started))
			{
				m_UnitLost = true;
				RefreshReadings();
			}
		}

		public void RefreshCBAName()
		{
			RefreshReadings();
		}

		internal void _UpdateState(CBAEngine Engine)
		{
			try
			{
				// Called from the engine's thread; BeginInvoke moves the work onto the UI thread.
				// The handle checks and the caught InvalidOperationException cover a panel that is
				// closing, and then the update is dropped.
				if (!IsDisposed && IsHandleCreated)
					BeginInvoke(new MethodInvoker(OnUpdateState));
			}
			catch (InvalidOperationException)
			{
			}
		}

		public void _StopTest(string Message)
		{
			try
			{
				// Same hand-off as _UpdateState; EndTest then runs on the UI thread with the
				// engine's reason.
				if (!IsDisposed && IsHandleCreated)
					BeginInvoke(new MethodInvoker(delegate { EndTest(Message); }));
			}
			catch (InvalidOperationException)
			{
			}
		}

		/// <summary>
		/// One sample a second into the running test, then the end rules.
		/// </summary>
		internal void OnUpdateState()
		{
			try
			{
				TestInfo Test = CurrentTest;
				// Example: last sample at 120 s and the engine at 150 s while paused give
				// m_PausedSeconds 30, so the next update at 151 s records 121 s. Recomputing from
				// the last sample at each paused update carries earlier pauses along.
				TestState State = EngineState;
				// The engine's elapsed time runs on through a pause; samples keep the running time.
				if (State == TestState.Paused && Test != null && Test.Samples.Count > 0)
					m_PausedSeconds = m_Engine.TestElapsedSeconds - Test.Samples[Test.Samples.Count - 1].Time;
				// Samples are added only while the test is running or in recovery, and only once
				// the adjusted time is not negative.
				if (Test != null && (State == TestState.Started || State == TestState.Recovery) && m_Engine.TestElapsedSeconds - m_PausedSeconds >= 0)
				{
					long Seconds = m_Engine.TestElapsedSeconds - m_PausedSeconds;
					double Volts = m_Engine.AvgVoltage, Amps = m_Engine.AvgCurrent;
					if (Test.Samples.Count > 0)
					{
						TestInfo.CBASample Last = Test.Samples[Test.Samples.Count - 1];
						// Capacity grows by the average current over the gap since the last
						// sample: 2 A for 1 s adds 2 × 1 / 3600 ≈ 0.00056 Ah. The first sample
						// adds nothing.
						Test.TestedCapacity += (float)(Amps * (Seconds - Last.Time) / 3600.0);
					}
					// Temperature is stored in °F, from the engine's average probe reading.
					Test.Samples.Add(new TestInfo.CBASample(Seconds, Volts, Amps, m_Engine.AvgExternalTempF));
					Test.TestTime = (int)Seconds;
					m_Dirty = true;
					ApplyEndRules(Test, State, Seconds, Volts);
					RedrawChart();
				}
				RefreshReadings();
			}
			catch (Exception ex)
			{
				Program.ErrorHandler(ex);
			}
		}

		private void ApplyEndRules(TestInfo Test, TestState State, long Seconds, double Volts)
		{
			TestInfo.DischargeTestTypeData Discharge = Test.TypeData as TestInfo.DischargeTestTypeData;
			// Rules are checked in this order: end of recovery, then the charge-monitor time
			// limit, then the cutoff voltage. Only one rule is checked per sample.
			if (State == TestState.Recovery)
			{
				// Example: recovery starting at 3600 s with RecoveryDur 300 ends at the first
				// sample at or after 3900 s.
				if (Seconds - m_RecoveryStart >= Discharge.RecoveryDur)
					EndTest("The recovery period is over.");
			}
			else if (Test.TypeData.Type == TestType.ChargeMonitor)
			{
				// MaxTime is in minutes: 90 ends the test at the first sample at or after 5400 s.
				if (Seconds >= ((TestInfo.ChargeMonitorTestTypeData)Test.TypeData).MaxTime * 60)
					EndTest("The maximum test time was reached.");
			}
			else if (Volts <= Test.TestCutoffVolts)
			{
				// At cutoff, a discharge test with recovery switched on and a positive duration
				// goes into recovery instead of stopping, and the recovery clock starts at this
				// sample.
				if (Discharge != null && Discharge.Recovery && Discharge.RecoveryDur > 0)
				{
					m_Engine.TestRecovery();
					m_RecoveryStart = Seconds;
				}
				else
				{
					EndTest("The cutoff voltage was reached.");
				}
			}
		}

		private void EndTest(string Message)
		{
			// Does nothing when no engine is attached or the engine is already stopped, so a
			// second stop request shows no second message.
			if (m_Engine == null || EngineState == TestState.Stopped)
				return;
			m_Engine.TestStop();
			m_RecoveryStart = -1;
			UpdateToolbar();
			RefreshReadings();
			// The message is prefixed with the current test's name, as in "Test 2: The cutoff
			// voltage was reached."
			Program.g_frmMain.ShowTestStoppedMessage((CurrentTest != null ? CurrentTest.Name + ": " : "") + Message);
		}

		private void RefreshReadings()
		{
			bool Connected = (m_Engine != null);
			TestInfo Test = CurrentTest;
			// Readings are blank without an engine, and the battery temperature shows only while a
			// probe is connected.
			lblUnit.Text = Connected ? m_Engine.Name : (m_UnitLost ? "CBA unit lost" : "No CBA unit");
			lblVoltage.Text = Connected ? m_Engine.AvgVoltage.ToString("0.000") + " V" : "";
			lblCurrent.Text = Connected ? m_Engine.AvgCurrent.ToString("0.00") + " A" : "";
			bool Fahrenheit = Program.g_AppSettings.DisplayFahrenheit;
			lblTemp.Text = Connected && m_Engine.IsTempProbeConnected() ?
				"Battery " + (Fahrenheit ? m_Engine.AvgExternalTempF : m_Engine.AvgExternalTempC).ToString("0.0") + (Fahrenheit ? " °F" : " °C") : "";
			// Time shows as hours, minutes and seconds: 3725 s reads 01:02:05.
			lblTime.Text = Test != null ? TimeSpan.FromSeconds(Test.TestTime).ToString() : "";
			lblCapacity.Text = Test != null ? "Tested " + Test.TestedCapacity.ToString("0.000") + " Ah" : "";
			// LED is grey with no unit, red when stopped and green otherwise, including paused and
			// recovery.
			picLed.Image = !Connected ? Properties.Resources.LedGray : (EngineState == TestState.Stopped ? Properties.Resources.LedRed : Properties.Resources.LedGreen);
			m_Fan.FanRunning = Connected && m_Engine.Fan;
		}

		#endregion

		#region Tests

		public void DockEnter()
		{
			m_Active = true;
			UpdateToolbar();
		}

		public void DockLeave()
		{
			m_Active = false;
			Program.g_frmMain.NullTestState();
		}

		private void UpdateToolbar()
		{
			// Only the active panel updates the toolbar, and not before the main window exists.
			if (!m_Active || Program.g_frmMain == null)
				return;
			TestInfo Test = CurrentTest;
			// Reports whether the current test has type data, the engine state, whether the
			// current test has samples while stopped, and the dirty flag.
			Program.g_frmMain.SetTestState(Test != null && Test.TypeData != null, EngineState,
				Test != null && Test.Samples.Count > 0 && EngineState == TestState.Stopped, m_Dirty);
		}

		public void TestProperties()
		{
			TestInfo Test = CurrentTest;
			// An empty document edits a new test named "Test 1". The test is added only when the
			// dialog returns OK. The dialog form is created once and reused.
			bool New = (Test == null);
			if (New)
				Test = new TestInfo("Test " + (m_Tests.Count + 1).ToString());
			if (m_frmTestProperties == null)
				m_frmTestProperties = new frmTestProperties();
			if (m_frmTestProperties.ShowDialog(this, Test, m_Engine) == DialogResult.OK)
			{
				if (New)
					m_Tests.Add(Test);
				m_Dirty = true;
				RedrawChart();
			}
			UpdateToolbar();
		}

		public void NewTest()
		{
			// An empty document goes straight to TestProperties; otherwise the prompt chooses a
			// new document, cancel, or another test here.
			if (!IsEmpty)
			{
				if (m_frmNewTestPrompt == null)
					m_frmNewTestPrompt = new frmNewTestPrompt();
				switch (m_frmNewTestPrompt.ShowDialog(this))
				{
					case frmNewTestPrompt.Selection.NewDocument:
						Program.g_frmMain.NewTestDocument();
						return;
					case frmNewTestPrompt.Selection.Cancel:
						return;
				}
				// The clone keeps the current test's settings and clears its results. It is added
				// only when the properties dialog returns OK.
				TestInfo Next = (TestInfo)CurrentTest.Clone();
				Next.Name = "Test " + (m_Tests.Count + 1).ToString();
				Next.Samples.Clear();
				Next.Notes.Clear();
				Next.TestedCapacity = 0;
				Next.TestTime = 0;
				if (m_frmTestProperties == null)
					m_frmTestProperties = new frmTestProperties();
				if (m_frmTestProperties.ShowDialog(this, Next, m_Engine) != DialogResult.OK)
					return;
				m_Tests.Add(Next);
				m_Dirty = true;
				RedrawChart();
				UpdateToolbar();
				return;
			}
			TestProperties();
		}

		/// <summary>
		/// Starts the current test, pauses it while it runs, resumes it while paused.
		/// </summary>
		public void StartTest()
		{
			TestInfo Test = CurrentTest;
			// The same button starts, pauses and resumes: a running or recovering test pauses, and
			// a paused one resumes through TestStart.
			if (m_Engine == null)
			{
				MessageBox.Show(this, "No CBA unit is connected to this document.", "Contoso Labs CBA III", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return;
			}
			switch (m_Engine.TestState)
			{
				case TestState.Started:
				case TestState.Recovery:
					m_Engine.TestPause();
					break;
				case TestState.Paused:
					m_Engine.TestStart(Test);
					break;
				default:
					if (Test == null || Test.TypeData == null)
						return;
					// A test that already has samples is refused; only an unrun test with type
					// data starts.
					if (Test.Samples.Count > 0)
					{
						MessageBox.Show(this, "This test has been run. Use New Test to run another.", "Contoso Labs CBA III", MessageBoxButtons.OK, MessageBoxIcon.Information);
						return;
					}
					Test.DateStarted = DateTime.Now;
					// Recovery start and pause offset are reset, so timing restarts from zero for
					// the new run.
					m_RecoveryStart = -1;
					m_PausedSeconds = 0;
					m_Engine.TestStart(Test);
					break;
			}
			UpdateToolbar();
			RefreshReadings();
		}

		public void StopTest()
		{
			// Unlike EndTest, this runs even when already stopped and shows no message.
			if (m_Engine != null)
				m_Engine.TestStop();
			m_RecoveryStart = -1;
			UpdateToolbar();
			RefreshReadings();
		}

		#endregion

		#region Chart

		public void ConfigureAppSettings(bool RedrawChart)
		{
			// The parameter hides the method name, so the method is called through this.
			m_Chart.UseAntiAliasedText = Program.g_AppSettings.AntiAliasText;
			m_Chart.UseAntiAliasedGraphics = Program.g_AppSettings.AntiAliasGraphics;
			if (RedrawChart)
				this.RedrawChart();
			RefreshReadings();
		}

		private static GraphType GraphOf(TestInfo.TestTypeData Data, out bool GraphTemp)
		{
			// Only discharge and charge-monitor tests can graph temperature. Null or other type
			// data falls back to Minutes.
			GraphTemp = false;
			if (Data is TestInfo.DischargeTestTypeData)
			{
				GraphTemp = ((TestInfo.DischargeTestTypeData)Data).GraphTemp;
				return ((TestInfo.DischargeTestTypeData)Data).GraphType;
			}
			if (Data is TestInfo.ChargeMonitorTestTypeData)
			{
				GraphTemp = ((TestInfo.ChargeMonitorTestTypeData)Data).GraphTemp;
				return ((TestInfo.ChargeMonitorTestTypeData)Data).GraphType;
			}
			if (Data is TestInfo.DutyCycleTestTypeData)
				return ((TestInfo.DutyCycleTestTypeData)Data).GraphType;
			if (Data is TestInfo.ConstantPowerTestTypeData)
				return ((TestInfo.ConstantPowerTestTypeData)Data).GraphType;
			return GraphType.Minutes;
		}

		internal void RedrawChart()
		{
			// Own tests come first, so an index below m_Tests.Count means one of this document's
			// tests and overlays follow. Group 0 holds voltage series and group 1 temperature
			// series.
			List<TestInfo> All = new List<TestInfo>();
			foreach (TestInfo Test in m_Tests)
				All.Add(Test);
			All.AddRange(m_Overlays);
			TestInfo Current = CurrentTest;
			bool GraphTemp;
			GraphType Graph = GraphOf(Current != null ? Current.TypeData : null, out GraphTemp);
			bool Fahrenheit = Program.g_AppSettings.DisplayFahrenheit;

			List<ChartDataSeries> Volts = m_Chart.ChartGroups[0].SeriesList;
			List<ChartDataSeries> Temps = m_Chart.ChartGroups[1].SeriesList;
			Volts.Clear();
			Temps.Clear();
			m_Chart.ChartLabels.Clear();
			m_Chart.ChartArea.AxisX.Text = (Graph == GraphType.AmpHrs ? "Amp hours" : Graph == GraphType.WattHrs ? "Watt hours" : Graph == GraphType.Minutes ? "Minutes" : "Watts / kg");
			m_Chart.ChartArea.AxisY.Text = (Graph == GraphType.Ragone ? "Watt hours / kg" : "Volts");
			m_Chart.ChartArea.AxisY2.Text = (Fahrenheit ? "°F" : "°C");
			ChartDataSeries Ragone = null;
			for (int t = 0; t < All.Count; t++)
			{
				TestInfo Test = All[t];
				ChartDataSeries Series = new ChartDataSeries();
				Series.Label = Test.Name;
				// Colours and symbols cycle: with N colours, the test at index N reuses the first
				// colour.
				Series.LineColor = Program.g_TraceColors[t % Program.g_TraceColors.Length];
				Series.Symbol = Program.g_TraceSymbols[t % Program.g_TraceSymbols.Length];
				ChartDataSeries Temp = new ChartDataSeries();
				Temp.Label = Test.Name + " temperature";
				Temp.LineColor = Series.LineColor;
				double AmpHours = 0, WattHours = 0;
				long LastTime = 0;
				foreach (TestInfo.CBASample Sample in Test.Samples)
				{
					// Amp hours and watt hours build up sample by sample. The first sample's
					// interval counts from time 0, so 2 A sampled at 60 s gives about 0.033 Ah.
					AmpHours += Sample.Current * (Sample.Time - LastTime) / 3600.0;
					WattHours += Sample.Current * Sample.Voltage * (Sample.Time - LastTime) / 3600.0;
					LastTime = Sample.Time;
					double X = (Graph == GraphType.AmpHrs ? AmpHours : Graph == GraphType.WattHrs ? WattHours : Sample.Time / 60.0);
					Series.X.Add(X);
					Series.Y.Add(Sample.Voltage);
					// Readings of 999 or more are left off the temperature trace. Stored °F values
					// convert to °C when Celsius is shown.
					if (GraphTemp && Sample.Temperature < 999)
					{
						Temp.X.Add(X);
						Temp.Y.Add(Fahrenheit ? Sample.Temperature : Program.FToC(Sample.Temperature));
					}
				}
				if (Graph == GraphType.Ragone)
				{
					// On a Ragone graph all tests share one series, the first test's, labelled
					// "Tests". Each test adds a single point and no trace of its own.
					if (Ragone == null)
					{
						Ragone = Series;
						Ragone.Label = "Tests";
						Volts.Add(Ragone);
					}
					if (Test.BatteryWeight > 0 && LastTime > 0)
					{
						// Point is average watts per kg against watt hours per kg: 12 Wh over 3600
						// s on 2 kg plots at 6, 6. Tests without weight or samples add no point.
						Ragone.X.Add(WattHours / (LastTime / 3600.0) / Test.BatteryWeight);
						Ragone.Y.Add(WattHours / Test.BatteryWeight);
					}
					continue;
				}
				Volts.Add(Series);
				if (Temp.X.Count > 0)
					Temps.Add(Temp);
				// Only this document's tests get note labels; overlay notes are not shown.
				if (t < m_Tests.Count)
				{
					foreach (NoteData Note in Test.Notes)
					{
						// A note on a point belongs to its own test's trace.
						Note.SeriesIndex = (Note.PointIndex >= 0 ? t : -1);
						Note.ChartLabel = new C1.Win.C1Chart.Label();
						m_Chart.ChartLabels.Add(Note.ChartLabel);
					}
				}
			}
			// Grey line at the current test's cutoff voltage, from 0 to the largest X of all
			// voltage series drawn.
			if (m_ChartProperties.ShowCutoffVoltage && Current != null && Graph != GraphType.Ragone && Volts.Count > 0 && Current.Samples.Count > 0)
			{
				ChartDataSeries Cutoff = new ChartDataSeries();
				Cutoff.Label = "Cutoff";
				Cutoff.LineColor = Color.Gray;
				double MaxX = 0;
				foreach (ChartDataSeries Series in Volts)
					foreach (double X in Series.X)
						MaxX = Math.Max(MaxX, X);
				Cutoff.X.Add(0);
				Cutoff.X.Add(MaxX);
				Cutoff.Y.Add(Current.TestCutoffVolts);
				Cutoff.Y.Add(Current.TestCutoffVolts);
				Volts.Add(Cutoff);
			}
			m_Chart.Header.Text = m_ChartProperties.Title;
			m_Chart.Header.Visible = m_ChartProperties.Title != "";
			m_Chart.Legend.Visible = m_ChartProperties.ShowLegend;
			m_Chart.ChartArea.AxisX.GridMajorVisible = m_Chart.ChartArea.AxisY.GridMajorVisible = m_ChartProperties.ShowGridLines;
			// Manual ranges switch off auto-scaling; the stored minimum and maximum are written to
			// the axis either way.
			m_Chart.ChartArea.AxisX.AutoMin = m_Chart.ChartArea.AxisX.AutoMax = !m_ChartProperties.ManualXRange;
			m_Chart.ChartArea.AxisX.Min = m_ChartProperties.MinX;
			m_Chart.ChartArea.AxisX.Max = m_ChartProperties.MaxX;
			m_Chart.ChartArea.AxisY.AutoMin = m_Chart.ChartArea.AxisY.AutoMax = !m_ChartProperties.ManualYRange;
			m_Chart.ChartArea.AxisY.Min = m_ChartProperties.MinY;
			m_Chart.ChartArea.AxisY.Max = m_ChartProperties.MaxY;
			m_Chart.Refresh();
			ConfigureNotes();
		}

		private void ConfigureNotes()
		{
			// Runs after every rebuild and again on resize, so labels follow their points.
			foreach (TestInfo Test in m_Tests)
				foreach (NoteData Note in Test.Notes)
					Note.ConfigureLabel(m_Chart);
			m_Chart.Invalidate();
		}

		private void m_Chart_Resize(object sender, EventArgs e)
		{
			ConfigureNotes();
		}

		/// <summary>
		/// Where the mouse last went down on the chart; Add Note uses it because the menu item is
		/// clicked later.
		/// </summary>
		private Point m_MenuPoint;

		private void m_Chart_MouseDown(object sender, MouseEventArgs e)
		{
			m_MenuPoint = e.Location;
		}

		private void mnuChartProperties_Click(object sender, EventArgs e)
		{
			try
			{
				if (new frmChartProperties().ShowDialog(this, m_ChartProperties) == DialogResult.OK)
				{
					m_Dirty = true;
					RedrawChart();
				}
			}
			catch (Exception ex)
			{
				Program.ErrorHandler(ex);
			}
		}

		private void mnuAddNote_Click(object sender, EventArgs e)
		{
			try
			{
				string Text = Prompt("Note text:");
				if (!string.IsNullOrEmpty(Text))
					AddNote(Text, m_MenuPoint);
			}
			catch (Exception ex)
			{
				Program.ErrorHandler(ex);
			}
		}

		/// <summary>
		/// A note on the nearest point of the trace under the mouse, or a free note off every trace.
		/// </summary>
		internal void AddNote(string Text, Point At)
		{
			int Series, Point, Distance;
			NoteData Note = new NoteData(new Font(FontFamily.GenericSansSerif, 9F));
			Note.Text = Text;
			TestInfo Owner = CurrentTest;
			// A hit within 10 pixels on one of this document's series ties the note to that test's
			// point. Otherwise it is a free note on the current test, and with no tests nothing is
			// added.
			if (m_Chart.CoordToDataIndex(At.X, At.Y, out Series, out Point, out Distance) && Distance <= 10 && Series < m_Tests.Count)
			{
				Note.SeriesIndex = Series;
				Note.PointIndex = Point;
				Note.Compass = LabelCompassEnum.NorthEast;
				Owner = m_Tests[Series];
			}
			if (Owner == null)
				return;
			Owner.Notes.Add(Note);
			m_Dirty = true;
			RedrawChart();
		}

		private string Prompt(string Caption)
		{
			using (Form Dialog = new Form())
			{
				System.Windows.Forms.Label lblCaption = new System.Windows.Forms.Label();
				TextBox Box = new TextBox();
				Button OK = new Button();
				Button Cancel = new Button();
				Dialog.Text = "Contoso Labs CBA III";
				Dialog.ClientSize = new Size(320, 70);
				Dialog.FormBorderStyle = FormBorderStyle.FixedDialog;
				Dialog.StartPosition = FormStartPosition.CenterParent;
				lblCaption.Text = Caption;
				lblCaption.Bounds = new Rectangle(10, 13, 70, 20);
				Box.Bounds = new Rectangle(80, 10, 230, 20);
				OK.Text = "OK";
				OK.Bounds = new Rectangle(154, 38, 75, 23);
				OK.DialogResult = DialogResult.OK;
				Cancel.Text = "Cancel";
				Cancel.Bounds = new Rectangle(235, 38, 75, 23);
				Cancel.DialogResult = DialogResult.Cancel;
				Dialog.Controls.Add(lblCaption);
				Dialog.Controls.Add(Box);
				Dialog.Controls.Add(OK);
				Dialog.Controls.Add(Cancel);
				Dialog.AcceptButton = OK;
				Dialog.CancelButton = Cancel;
				// Null when cancelled; an empty entry is ignored by the caller.
				return Dialog.ShowDialog(this) == DialogResult.OK ? Box.Text : null;
			}
		}

		#endregion

		#region Printing

		public void AttachPrintDoc(PrintDocument Doc)
		{
			// The document's controller is kept and replaced by the page-image one. DetachPrintDoc
			// restores it, and its handler removal works with a new delegate because delegates
			// compare by target and method.
			m_PrintController = Doc.PrintController;
			Doc.PrintController = new PageImagePrintController();
			Doc.PrintPage += new PrintPageEventHandler(PrintPage);
		}

		public void DetachPrintDoc(PrintDocument Doc)
		{
			Doc.PrintPage -= new PrintPageEventHandler(PrintPage);
			Doc.PrintController = m_PrintController;
		}

		/// <summary>
		/// The title and each test's name and start date above the chart, fitted to the margins.
		/// </summary>
		internal void PrintPage(object sender, PrintPageEventArgs e)
		{
			// The title and one line per test, each with its start date, stack from the top
			// margin. The chart fills what is left down to the bottom margin, and everything
			// prints on one page.
			Rectangle Bounds = e.MarginBounds;
			float Y = Bounds.Top;
			using (Font TitleFont = new Font(FontFamily.GenericSansSerif, 14F, FontStyle.Bold))
			using (Font LineFont = new Font(FontFamily.GenericSansSerif, 10F))
			{
				e.Graphics.DrawString(Text, TitleFont, Brushes.Black, Bounds.Left, Y);
				Y += TitleFont.GetHeight(e.Graphics) + 4;
				foreach (TestInfo Test in m_Tests)
				{
					e.Graphics.DrawString(Test.Name + "   " + Test.DateStarted.ToString("g"), LineFont, Brushes.Black, Bounds.Left, Y);
					Y += LineFont.GetHeight(e.Graphics);
				}
			}
			// Black and white applies only while printing. The chart is then put back to colour
			// and repainted on screen.
			m_Chart.BlackAndWhite = Program.g_AppSettings.PrintBlackWhite;
			m_Chart.Draw(e.Graphics, Rectangle.FromLTRB(Bounds.Left, (int)Y + 8, Bounds.Right, Bounds.Bottom));
			m_Chart.BlackAndWhite = false;
			e.HasMorePages = false;
			m_Chart.Invalidate();
		}

		#endregion
	}
}
