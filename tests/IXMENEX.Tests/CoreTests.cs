/*
 * Checks pieces that run on their own: the RollingAverage window, the sign of the Pid derivative
 * term, and reading the format V1Doc handles from bytes that OldFile builds in memory (FileTests
 * reuses them). It also saves and then loads AppSettings and UserSettings through fresh objects.
 */
using System;
using System.IO;
using System.Text;
using Xunit;

namespace IXMENEX.Tests
{
    public class CoreTests
    {
        [Fact]
        public void RollingAverageKeepsTheLastValues()
        {
            // A window of three: after 1, 2, 3, 10 the 1 has dropped out and the mean is (2 + 3 +
            // 10) / 3 = 5; with nothing added the mean is 0.
            RollingAverage Avg = new RollingAverage(3);
            Assert.Equal(0, Avg.Mean);
            Avg.Add(1);
            Avg.Add(2);
            Assert.Equal(1.5, Avg.Mean);
            Avg.Add(3);
            Avg.Add(10);
            Assert.Equal(5, Avg.Mean);
            // After Reset the old values are gone, so adding 4 gives 4, not (3 + 10 + 4) / 3.
            Avg.Reset();
            Avg.Add(4);
            Assert.Equal(4, Avg.Mean);
        }

        [Fact]
        public void PidDerivativeOpposesARisingPosition()
        {
            // Only the third gain is set, the term the test name calls the derivative; going from
            // 0 to 1 in the arguments gives -1, the opposite sign.
            Assert.Equal(-1, new Pid(0, 0, 1).UpdatePID(0, 1));
        }

        /// <summary>
        /// Length-prefixed ASCII: under 255 characters the length is one byte; otherwise a 0xFF
        /// byte comes first, then a little-endian 16-bit length, so 300 characters start FF 2C 01
        /// and exactly 255 takes the long form.
        /// </summary>
        static void WriteString(BinaryWriter W, string S)
        {
            if (S.Length < 0xFF)
            {
                W.Write((byte)S.Length);
            }
            else
            {
                W.Write((byte)0xFF);
                W.Write((ushort)S.Length);
            }
            W.Write(Encoding.ASCII.GetBytes(S));
        }

        /// <summary>
        /// Writes the fields as little-endian ints and doubles in the order V1Doc reads them.
        /// OldFileIsRead checks the name, the 300-character description, the date, six cells, two
        /// samples, a last voltage of 6.1 and a capacity of 5.0.
        /// </summary>
        public static byte[] OldFile()
        {
            MemoryStream Stream = new MemoryStream();
            BinaryWriter W = new BinaryWriter(Stream);
            W.Write(1);
            W.Write(1);
            W.Write(4);
            WriteString(W, "Old test");
            WriteString(W, new string('d', 300));
            // The date is stored as an OLE Automation double, which V1Doc turns back into
            // TestDate.
            W.Write(new DateTime(2004, 3, 5, 10, 0, 0).ToOADate());
            W.Write(1);
            WriteString(W, "Pack");
            WriteString(W, "");
            W.Write((int)BatteryType.NiMh);
            W.Write(6);
            W.Write(7.2);
            W.Write(3.0);
            W.Write(5.0);
            W.Write(6.0);
            W.Write(2.5);
            W.Write(0.0);
            W.Write(0);
            W.Write(1);
            W.Write(0x00FF0000);
            W.Write(2);
            W.Write(0);
            W.Write(7.5);
            W.Write(7200);
            W.Write(6.1);
            W.Flush();
            return Stream.ToArray();
        }

        [Fact]
        public void OldFileIsRead()
        {
            V1Doc Doc = new V1Doc(new MemoryStream(OldFile()));
            V1Doc.V1Test Test = Assert.Single(Doc.Tests);
            Assert.Equal("Old test", Test.Name);
            Assert.Equal(300, Test.Description.Length);
            Assert.Equal(new DateTime(2004, 3, 5, 10, 0, 0), Test.TestDate);
            Assert.Equal(6, Test.Battery.NumCells);
            Assert.Equal(2, Test.Samples.Count);
            Assert.Equal(6.1, Test.Samples[1].Voltage);
            Assert.Equal(5.0, Test.CalcCapacity);
        }

        [Fact]
        public void OldFileThatEndsEarlyIsRefused()
        {
            byte[] Bytes = OldFile();
            // Dropping the last 4 bytes leaves half of the closing double, so reading runs out
            // partway and must end in the format error, not a partial test.
            Array.Resize(ref Bytes, Bytes.Length - 4);
            ApplicationException Ex = Assert.Throws<ApplicationException>(() => new V1Doc(new MemoryStream(Bytes)));
            Assert.Equal("Not a recognized file format.", Ex.Message);
        }

        [Fact]
        public void SettingsAreSavedAndLoaded()
        {
            Fixture.Init();
            AppSettings Settings = new AppSettings();
            Settings.DisplayFahrenheit = true;
            Settings.LabCalCurrentOffset = 25;
            Settings.Names = "Bench\t1001";
            TestInfo Profile = new TestInfo("2 A lead-acid");
            Profile.BatteryCells = 6;
            Profile.TypeData = new TestInfo.DischargeTestTypeData(2, GraphType.AmpHrs, false, false, 0);
            Settings.TestProfiles.Add(new TestProfile("Lead-acid", Profile));
            Settings.Save();

            // A new AppSettings with Load sees only what Save wrote, so the checks cover the file
            // and not the first object.
            AppSettings Loaded = new AppSettings();
            Loaded.Load();
            Assert.True(Loaded.DisplayFahrenheit);
            Assert.Equal(25, Loaded.LabCalCurrentOffset);
            Assert.Equal("Bench\t1001", Loaded.Names);
            TestProfile LoadedProfile = Assert.Single(Loaded.TestProfiles);
            Assert.Equal("Lead-acid", LoadedProfile.Name);
            Assert.Equal(6, LoadedProfile.Settings.BatteryCells);
            Assert.Equal(2, ((TestInfo.DischargeTestTypeData)LoadedProfile.Settings.TypeData).Current);

            UserSettings User = new UserSettings();
            User.SetRecentFiles(new System.Collections.Generic.List<string> { "a.bt2", "b.bt2" });
            User.Save();
            UserSettings LoadedUser = new UserSettings();
            LoadedUser.Load();
            Assert.Equal(new[] { "a.bt2", "b.bt2" }, LoadedUser.GetRecentFiles());
        }
    }
}
