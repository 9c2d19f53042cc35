using System;
using Xunit;

namespace IXMENEX.Tests
{
    [Collection("Units")]
    public class ConnectTests
    {
        [Fact]
        public void CygnalUnitConnectsWithTheSimulatedReadings()
        {
            Fixture.Init();
            new ConnectEngine(Program.g_Engines).CheckDevices(true);
            Assert.Equal(1, Program.g_Engines.Count);
            CBAEngine Engine = Program.g_Engines[0];
            Assert.IsType<Engine_Cygnal>(Engine);
            Fixture.WaitFor(() => Engine.AvgVoltage > 12.7, 3);
            Assert.Equal(12.8, Engine.AvgVoltage, 1);
            Assert.Equal(0, Engine.AvgCurrent, 2);
            Assert.Equal(30, Engine.AvgInternalTempC, 0);
            Assert.Equal(70, Engine.AvgExternalTempF, 0);
            Assert.Equal("CBA #1001", Engine.Name);
            Assert.False(Engine.Fan);
            Assert.True(Engine.Led0);
            Program.StopAllEngines();
        }

        [Fact]
        public void TwoUnitsWithoutMultiUnitLicenceAreRefused()
        {
            Fixture.Init(2);
            new ConnectEngine(Program.g_Engines).CheckDevices(true);
            Assert.Equal(2, Program.g_Engines.Count);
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
    }
}
