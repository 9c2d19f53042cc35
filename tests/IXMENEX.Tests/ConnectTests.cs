/*
 * Connects simulated units through ConnectEngine.CheckDevices after Fixture.Init has set how many
 * units of each kind exist (Cygnal first, USBxpress second, as the theory's parameters name them).
 * It then checks the engines that land in the shared Program.g_Engines. Most tests end with
 * Program.StopAllEngines so running engines do not carry into the next test. Readings are polled
 * with Fixture.WaitFor before the exact asserts.
 */
using System;
using System.IO;
using Xunit;

namespace IXMENEX.Tests
{
    /// <summary>
    /// xUnit runs the classes of one collection one at a time; FileTests shares this one, so the
    /// two never touch Program.g_Engines and the settings together.
    /// </summary>
    [Collection("Units")]
    public class ConnectTests
    {
        /// <summary>
        /// The stand-in battery at rest: 12.8 V, no current, the unit at 30 C and the probe at 70 F.
        /// </summary>
        private static void AssertReadingsAtRest(CBAEngine Engine, string Name)
        {
            Fixture.WaitFor(() => Engine.AvgVoltage > 12.7, 3);
            // The third argument is decimal places: both sides are rounded to one place, so 12.76
            // passes and 12.74 fails.
            Assert.Equal(12.8, Engine.AvgVoltage, 1);
            Assert.Equal(0, Engine.AvgCurrent, 2);
            Assert.Equal(30, Engine.AvgInternalTempC, 0);
            Assert.Equal(70, Engine.AvgExternalTempF, 0);
            Assert.Equal(Name, Engine.Name);
        }

        [Fact]
        public void CygnalUnitConnectsWithTheSimulatedReadings()
        {
            Fixture.Init();
            new ConnectEngine(Program.g_Engines).CheckDevices(true);
            Assert.Equal(1, Program.g_Engines.Count);
            CBAEngine Engine = Program.g_Engines[0];
            Assert.IsType<Engine_Cygnal>(Engine);
            AssertReadingsAtRest(Engine, "CBA #1001");
            Fixture.WaitFor(() => Engine.Led0, 2);
            Assert.False(Engine.Fan);
            Assert.True(Engine.Led0);

            Engine.Identify();
            bool Blinked = false;
            // Appending && false keeps the condition from ever holding, so the wait only samples
            // Led0 again and again; once any sample reads the LED off, Blinked stays true.
            Fixture.WaitFor(() => (Blinked |= !Engine.Led0) && false, 4);
            Assert.True(Blinked);
            Assert.True(Engine.Led0);
            Program.StopAllEngines();
        }

        [Fact]
        public void TwoUnitsWithoutMultiUnitLicenceAreRefused()
        {
            Fixture.Init(2);
            new ConnectEngine(Program.g_Engines).CheckDevices(true);
            Assert.Equal(2, Program.g_Engines.Count);
            // Both units connect, but the LicenseKey stub refuses every key, so no multi-unit
            // licence holds and the mode is not MultiCBA.
            Assert.NotEqual(OpMode.MultiCBA, Program.g_Engines.OperatingMode);
            Program.StopAllEngines();
        }

        [Fact]
        public void NoUnitConnectsNothing()
        {
            Fixture.Init(0);
            new ConnectEngine(Program.g_Engines).CheckDevices(true);
            Assert.Equal(0, Program.g_Engines.Count);
        }
    
        [Fact]
        public void USBxpressUnitConnectsWithItsCalibratedReadings()
        {
            Fixture.Init(0, 1);
            new ConnectEngine(Program.g_Engines).CheckDevices(true);
            Assert.Equal(1, Program.g_Engines.Count);
            Engine_USBxpress Engine = Assert.IsType<Engine_USBxpress>(Program.g_Engines[0]);
            Assert.Equal("UX2001", Engine.BT.DeviceSerial);
            AssertReadingsAtRest(Engine, "CBA #2001");
            Assert.Equal(0, Engine.Amp);
            Assert.True(Engine.SupportsDACurrentMode);
            Program.StopAllEngines();
        }

        [Theory]
        [InlineData(1, 0)]
        [InlineData(0, 1)]
        public void DataLogRowsHaveEveryColumn(int CygnalUnits, int USBxpressUnits)
        {
            Fixture.Init(CygnalUnits, USBxpressUnits);
            Program.g_AppSettings.LogCBAData = true;
            Program.g_AppSettings.Save();
            // Old logs are cleared so Assert.Single below finds only this run's file.
            string Folder = Path.GetDirectoryName(Program.g_AppSettings.Filename);
            foreach (string Old in Directory.GetFiles(Folder, "*_log.csv"))
                File.Delete(Old);
            new ConnectEngine(Program.g_Engines).CheckDevices(true);
            CBAEngine Engine = Program.g_Engines[0];
            TestInfo Test = new TestInfo("Logged");
            // A 1 A discharge (the first argument is the current, as the settings test reads it
            // back), which the InRange check then sees in the average.
            Test.TypeData = new TestInfo.DischargeTestTypeData(1, GraphType.AmpHrs, false, false, 0);
            Engine.TestStart(Test);
            System.Threading.Thread.Sleep(1500);
            Assert.InRange(Engine.AvgCurrent, 0.8, 1.2);
            Engine.TestStop();
            Program.StopAllEngines();

            string[] Lines = File.ReadAllLines(Assert.Single(Directory.GetFiles(Folder, "*_log.csv")));
            Assert.True(Lines.Length > 3);
            // The header and the last row each split into 27 fields, so the final row written
            // carries every column.
            Assert.Equal(27, Lines[0].Split(',').Length);
            Assert.Equal(27, Lines[Lines.Length - 1].Split(',').Length);
        }
    }
}
