/*
 * Runs the Tools menu dialogs and checks their effect on the settings and the first engine. The
 * constructor rebuilds the globals, builds the main form once and reconnects the devices, and
 * Dispose stops the engines. Menu calls frmMain's private click handlers by reflection.
 * Dialogs.Answer registers a callback for a dialog type that the handler opens; the callback types
 * values into private text boxes through Type and presses OK through PressOK.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace IXMENEX.Tests
{
    [Collection("Units")]
    public class ToolsTests : IDisposable
    {
        private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

        public ToolsTests()
        {
            Fixture.Init();
            if (Program.g_frmMain == null)
            {
                Program.g_frmMain = new frmMain();
                Program.g_frmMain.Startup_InitForm();
            }
            new ConnectEngine(Program.g_Engines).CheckDevices(true);
        }

        public void Dispose()
        {
            Program.StopAllEngines();
        }

        private static void Type(Form Dialog, string Field, string Text)
        {
            ((TextBox)Dialog.GetType().GetField(Field, Private).GetValue(Dialog)).Text = Text;
        }

        private static void PressOK(Form Dialog)
        {
            Dialog.GetType().GetMethod("OnOK", Private).Invoke(Dialog, null);
        }

        private static void Menu(string Handler)
        {
            // Passes a null sender and EventArgs.Empty, as a click handler gets.
            typeof(frmMain).GetMethod(Handler, Private).Invoke(Program.g_frmMain, new object[] { null, EventArgs.Empty });
        }

        [Fact]
        public void CalibratedProbeReadsTheTypedTemperature()
        {
            CBAEngine Engine = Program.g_Engines[0];
            // Waits up to 3 seconds for readings above 60 °F, so calibration starts from a live
            // reading.
            Fixture.WaitFor(() => Engine.AvgExternalTempF > 60, 3);
            using (Dialogs Dialogs = new Dialogs())
            {
                Dialogs.Answer<frmCalibrateTemp>(Dialog => { Type(Dialog, "txtActual", "30"); PressOK(Dialog); });
                Menu("mnuToolsCalibrateTempProbe_Click");
            }
            // A nonzero offset shows that the typed 30 °C was applied.
            Assert.NotEqual(0, Program.g_AppSettings.ExtTempOffset);
            Fixture.WaitFor(() => Math.Abs(Engine.AvgExternalTempC - 30) < 0.5, 3);
            // A precision of 0 rounds both values to whole degrees before comparing.
            Assert.Equal(30, Engine.AvgExternalTempC, 0);
        }

        [Fact]
        public void CurrentOffsetReachesTheLoadSet()
        {
            using (Dialogs Dialogs = new Dialogs())
            {
                Dialogs.Answer<frmCalibrateCurrent>(Dialog => { Type(Dialog, "txtOffset", "1000"); PressOK(Dialog); });
                Menu("mnuToolsCalibrateCurrent_Click");
            }
            // The typed offset of 1000 must be stored unchanged.
            Assert.Equal(1000, Program.g_AppSettings.LabCalCurrentOffset);
            CBAEngine Engine = Program.g_Engines[0];
            TestInfo Test = new TestInfo("Offset");
            Test.TypeData = new TestInfo.DischargeTestTypeData(5, GraphType.AmpHrs, false, false, 0);
            Engine.TestStart(Test);
            // A blocking wait with no message pumping; the engine takes its readings while it
            // runs.
            System.Threading.Thread.Sleep(1500);
            // The range 5.7 to 6.3 A lies above the 5 A set, so the stored offset must have
            // changed the load.
            Assert.InRange(Engine.AvgCurrent, 5.7, 6.3);
            Engine.TestStop();
        }

        [Fact]
        public void UnknownLicenceKeyIsRefused()
        {
            using (Dialogs Dialogs = new Dialogs())
            {
                frmNewKey Dialog = new frmNewKey();
                Dialog.Show();
                Type(Dialog, "txtLicensee", "ACME");
                Type(Dialog, "txtKey", "ABCD-1234-EFGH");
                PressOK(Dialog);
                // A refused key leaves DialogResult at anything but OK.
                Assert.NotEqual(DialogResult.OK, Dialog.DialogResult);
                Fixture.WaitFor(() => Dialogs.Texts.Count > 0, 5);
                // The dialog is closed before the message assert, so a failure there does not
                // leave it open.
                Dialog.Close();
                Assert.Contains("The license key is not valid for this licensee.", Dialogs.All);
            }
        }
    }
}
