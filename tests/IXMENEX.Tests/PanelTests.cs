/*
 * Drives frmCBAPanel end to end: each test docks a panel onto the first connected engine, adds one
 * lead-acid test, and starts, pauses or stops it through the panel. The engine's TestState, the
 * recorded samples and the dialog texts that Dialogs collects are then checked. The constructor
 * rebuilds the globals and reconnects the devices, and Dispose stops the engines and clears the
 * battery variable. Some tests reset the globals again with other values, and the dialog tests
 * reach private fields and methods by reflection.
 */
using System;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;
using Xunit;

namespace IXMENEX.Tests
{
    /// <summary>
    /// Runs tests through the document on a stand-in unit with a small simulated battery.
    /// </summary>
    [Collection("Units")]
    public class PanelTests : IDisposable
    {
        /// <summary>
        /// Shown form that hosts m_Dock, and it is disposed after each test.
        /// </summary>
        private readonly Form m_Host;
        private readonly DockPanel m_Dock;

        public PanelTests()
        {
            // Set before Init and the device check. At the 2 A used by most tests, 0.003 Ah is
            // 0.0015 h, about 5.4 s of discharge.
            Environment.SetEnvironmentVariable("CBA_BATTERY_AH", "0.003");
            Fixture.Init();
            // Init does not reset g_frmMain, so the main form is built once and reused by every
            // later test.
            if (Program.g_frmMain == null)
            {
                Program.g_frmMain = new frmMain();
                Program.g_frmMain.Startup_InitForm();
            }
            // Init left g_Engines as a new collection, and this fills it. Open and the tests use
            // g_Engines[0].
            new ConnectEngine(Program.g_Engines).CheckDevices(true);
            m_Host = new Form();
            m_Dock = new DockPanel();
            m_Dock.Theme = new DefaultDockTheme();
            m_Dock.DocumentStyle = DocumentStyle.DockingSdi;
            m_Dock.Dock = DockStyle.Fill;
            m_Host.Controls.Add(m_Dock);
            m_Host.Show();
        }

        public void Dispose()
        {
            // Clearing CBA_BATTERY_AH keeps later tests in the collection from inheriting a value
            // set here.
            Program.StopAllEngines();
            m_Host.Dispose();
            Environment.SetEnvironmentVariable("CBA_BATTERY_AH", null);
        }

        /// <summary>
        /// Docks a new panel as "Battery1" on the first engine and gives it one test: 6 cells of 1
        /// Ah with a 10.5 V cutoff, which is 1.75 V per cell.
        /// </summary>
        private frmCBAPanel Open(TestInfo.TestTypeData TypeData)
        {
            frmCBAPanel Panel = new frmCBAPanel();
            Panel.Display(m_Dock, "Battery1", false, Program.g_Engines[0]);
            TestInfo Test = new TestInfo("Lead-acid 2 A");
            Test.BatteryType = BatteryType.LeadAcid;
            Test.BatteryCells = 6;
            Test.BatteryCapacity = 1;
            Test.TestCutoffVolts = 10.5F;
            Test.TypeData = TypeData;
            Panel.Tests.Add(Test);
            return Panel;
        }

        /// <summary>
        /// StartTest must switch the engine to Started at once. The wait then allows up to Seconds
        /// for Stopped, and a timeout fails the second assert.
        /// </summary>
        private static void RunToEnd(frmCBAPanel Panel, int Seconds)
        {
            Panel.StartTest();
            Assert.Equal(TestState.Started, Panel.Engine.TestState);
            Fixture.WaitFor(() => Panel.Engine.TestState == TestState.Stopped, Seconds);
            Assert.Equal(TestState.Stopped, Panel.Engine.TestState);
        }

        /// <summary>
        /// Runs once with a single Cygnal unit and once with a single USBxpress unit.
        /// </summary>
        [Theory]
        [InlineData(1, 0)]
        [InlineData(0, 1)]
        public void DischargeRunsToItsCutoff(int CygnalUnits, int USBxpressUnits)
        {
            // The constructor already initialised with the defaults, so engines are stopped and
            // the globals and devices are rebuilt with this case's unit counts.
            Program.StopAllEngines();
            Fixture.Init(CygnalUnits, USBxpressUnits);
            new ConnectEngine(Program.g_Engines).CheckDevices(true);
            using (Dialogs Dialogs = new Dialogs())
            {
                // The first argument is the discharge current in amps; the properties test reads
                // it back as Current.
                frmCBAPanel Panel = Open(new TestInfo.DischargeTestTypeData(2, GraphType.AmpHrs, false, false, 0));
                Assert.Same(Panel, Panel.Engine.ParentPanel);
                RunToEnd(Panel, 60);
                // The end-of-test message may arrive after the engine stops, so it gets up to 5
                // more seconds.
                Fixture.WaitFor(() => Dialogs.Texts.Count > 0, 5);
                Assert.Contains("Lead-acid 2 A: The cutoff voltage was reached.", Dialogs.All);
                TestInfo Test = Panel.Tests[0];
                Assert.True(Test.Samples.Count >= 3);
                Assert.InRange(Test.Samples[0].Time, 0, 1);
                // The first sample comes within the first second and is above 11.5 V. The last
                // sample may sit at most 0.05 V above the 10.5 V cutoff.
                Assert.True(Test.Samples[0].Voltage > 11.5);
                Assert.True(Test.Samples[Test.Samples.Count - 1].Voltage <= 10.55);
                // The current must still be the set 2 A, within 0.5 A, when the cutoff is hit.
                Assert.InRange(Test.Samples[Test.Samples.Count - 1].Current, 1.5, 2.5);
                // 0.001 Ah is a third of the 0.003 Ah battery set in the constructor.
                Assert.True(Test.TestedCapacity > 0.001);
                // A finished test is not saved on its own.
                Assert.False(Panel.Saved);
            }
        }

        [Fact]
        public void DischargeWithRecoveryRestsBeforeItStops()
        {
            // Here Dialogs is created before the globals are reset, so messages from the restart
            // are also collected.
            using (Dialogs Dialogs = new Dialogs())
            {
                Program.StopAllEngines();
                // A larger battery: at 2 A, 0.01 Ah lasts 0.005 h, about 18 s, which fits within
                // the 60 s wait for Recovery.
                Environment.SetEnvironmentVariable("CBA_BATTERY_AH", "0.01");
                Fixture.Init();
                new ConnectEngine(Program.g_Engines).CheckDevices(true);
                frmCBAPanel Panel = Open(new TestInfo.DischargeTestTypeData(2, GraphType.Minutes, false, true, 3));
                Panel.StartTest();
                Fixture.WaitFor(() => Panel.Engine.TestState == TestState.Recovery, 60);
                Assert.Equal(TestState.Recovery, Panel.Engine.TestState);
                // After Recovery begins, the stop must follow within 10 seconds.
                Fixture.WaitFor(() => Panel.Engine.TestState == TestState.Stopped, 10);
                Fixture.WaitFor(() => Dialogs.Texts.Count > 0, 5);
                Assert.Contains("The recovery period is over.", Dialogs.All);
                TestInfo.CBASample Last = Panel.Tests[0].Samples[Panel.Tests[0].Samples.Count - 1];
                // A last current below 0.1 A shows that the load was off during the rest.
                Assert.True(Last.Current < 0.1);
                double Lowest = double.MaxValue;
                foreach (TestInfo.CBASample Sample in Panel.Tests[0].Samples)
                    Lowest = Math.Min(Lowest, Sample.Voltage);
                // The rest must lift the voltage at least 0.05 V above the lowest sampled value.
                Assert.True(Last.Voltage > Lowest + 0.05);
            }
        }

        [Fact]
        public void ChargeMonitorStopsAfterItsMaximumTime()
        {
            using (Dialogs Dialogs = new Dialogs())
            {
                frmCBAPanel Panel = Open(new TestInfo.ChargeMonitorTestTypeData(0.05, GraphType.Minutes, false));
                // The maximum-time stop must come within 15 seconds.
                RunToEnd(Panel, 15);
                Fixture.WaitFor(() => Dialogs.Texts.Count > 0, 5);
                Assert.Contains("The maximum test time was reached.", Dialogs.All);
                Assert.True(Panel.Tests[0].TestTime >= 3);
            }
        }

        [Fact]
        public void BatteryTemperatureLimitStopsTheTest()
        {
            using (Dialogs Dialogs = new Dialogs())
            {
                // The constructor made these settings new, so the limit does not carry over to the
                // next test.
                Program.g_AppSettings.TempLimit = true;
                Program.g_AppSettings.TempLimitC = 20;
                frmCBAPanel Panel = Open(new TestInfo.DischargeTestTypeData(2, GraphType.AmpHrs, false, false, 0));
                // The stop must come from the 20 °C limit within 10 seconds. The asserted message
                // tells it apart from a cutoff stop.
                RunToEnd(Panel, 10);
                Fixture.WaitFor(() => Dialogs.Texts.Count > 0, 5);
                Assert.Contains("battery temperature limit has been reached", Dialogs.All);
            }
        }

        /// <summary>
        /// With the battery at 0.003 Ah, 1 A lasts about 10.8 s, longer than this sequence of
        /// waits.
        /// </summary>
        [Fact]
        public void PauseResumeAndStop()
        {
            frmCBAPanel Panel = Open(new TestInfo.DischargeTestTypeData(1, GraphType.AmpHrs, false, false, 0));
            TestInfo Test = Panel.Tests[0];
            Panel.StartTest();
            Fixture.WaitFor(() => Test.Samples.Count >= 2, 5);
            // StartTest on a running test pauses it, and calling it again on a paused test resumes
            // it.
            Panel.StartTest();
            Assert.Equal(TestState.Paused, Panel.Engine.TestState);
            // A plain 3-second pause that keeps pumping messages.
            Fixture.WaitFor(() => false, 3);
            Panel.StartTest();
            Assert.Equal(TestState.Started, Panel.Engine.TestState);
            int Count = Test.Samples.Count;
            Fixture.WaitFor(() => Test.Samples.Count >= Count + 2, 5);
            // Every gap stays between 1 and 2 s. If the 3 s pause were counted in Time, the gap
            // across it would be at least 3 and fail.
            for (int i = 1; i < Test.Samples.Count; i++)
                Assert.InRange(Test.Samples[i].Time - Test.Samples[i - 1].Time, 1, 2);
            Panel.StopTest();
            Assert.Equal(TestState.Stopped, Panel.Engine.TestState);
        }

        [Fact]
        public void ChartPropertiesStayOpenUntilTheRangeIsANumber()
        {
            using (Dialogs Dialogs = new Dialogs())
            {
                const System.Reflection.BindingFlags Private = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
                frmChartProperties Dialog = new frmChartProperties();
                // The dialog expects m_Properties before Show, so it is set by reflection.
                typeof(frmChartProperties).GetField("m_Properties", Private).SetValue(Dialog, new ChartProperties());
                Dialog.Show();
                ((TextBox)typeof(frmChartProperties).GetField("txtMinX", Private).GetValue(Dialog)).Text = "abc";
                typeof(frmChartProperties).GetMethod("OnOK", Private).Invoke(Dialog, null);
                // A DialogResult of None after OnOK means the dialog stays open on bad input.
                Assert.Equal(DialogResult.None, Dialog.DialogResult);
                Fixture.WaitFor(() => Dialogs.Texts.Count > 0, 5);
                Assert.Contains("Enter a number for the X-axis minimum.", Dialogs.All);
                Dialog.Close();
            }
        }

        [Fact]
        public void PropertiesRefuseValuesOutsideTheUnitsLimits()
        {
            using (Dialogs Dialogs = new Dialogs())
            {
                frmCBAPanel Panel = Open(new TestInfo.DischargeTestTypeData(2, GraphType.AmpHrs, false, false, 0));
                frmTestProperties Dialog = new frmTestProperties();
                // Gives the dialog the panel's test, so its fields start from that test's values.
                typeof(frmTestProperties).GetField("m_Test", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(Dialog, Panel.Tests[0]);
                Dialog.Show();
                Func<string, TextBox> Field = Name => (TextBox)typeof(frmTestProperties).GetField(Name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(Dialog);
                TestInfo Result = new TestInfo("");
                // With no edits, ReadInto succeeds and copies the 2 A current.
                Assert.True(Dialog.ReadInto(Result));
                Assert.Equal(2, ((TestInfo.DischargeTestTypeData)Result.TypeData).Current);

                // 45 is above the 40 A maximum, "two" is not a number, and the empty string is
                // refused as well.
                Field("txtRate").Text = "45";
                Assert.False(Dialog.ReadInto(Result));
                Field("txtRate").Text = "two";
                Assert.False(Dialog.ReadInto(Result));
                Field("txtRate").Text = "";
                Assert.False(Dialog.ReadInto(Result));
                // Three refusals give three messages; only the first two texts are checked.
                Fixture.WaitFor(() => Dialogs.Texts.Count >= 3, 5);
                Assert.Contains("The current must be from 0.5 A to 40 A.", Dialogs.Texts[0]);
                Assert.Contains("Enter a number for current (a).", Dialogs.Texts[1]);
                Dialog.Close();
            }
        }
    }
}
