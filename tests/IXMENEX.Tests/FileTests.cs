/*
 * Saves, opens and exports an frmCBAPanel document built by Document, whose one test has two
 * samples, chart settings and a note on the second sample, and checks what comes back. Two tests
 * instead open the CoreTests.OldFile bytes and a plain text file. It shares the Units collection
 * with ConnectTests, since both go through Fixture.Init and Program.g_AppSettings.
 */
using System;
using System.IO;
using Xunit;

namespace IXMENEX.Tests
{
    [Collection("Units")]
    public class FileTests
    {
        internal static frmCBAPanel Document()
        {
            // Init(0) leaves no unit to connect, as NoUnitConnectsNothing shows.
            Fixture.Init(0);
            frmCBAPanel Panel = new frmCBAPanel();
            TestInfo Test = new TestInfo("Run 1");
            Test.BatteryCells = 6;
            Test.TestCutoffVolts = 10.5F;
            Test.DateStarted = new DateTime(2026, 1, 2, 3, 4, 5);
            Test.TypeData = new TestInfo.DischargeTestTypeData(2, GraphType.AmpHrs, false, false, 0);
            Test.Samples.Add(new TestInfo.CBASample(0, 12.7, 2, 70));
            Test.Samples.Add(new TestInfo.CBASample(1, 12.5, 2, 71));
            Test.TestTime = 1;
            Panel.Tests.Add(Test);
            Panel.ChartProperties.Title = "Bench run";
            Panel.ChartProperties.ManualYRange = true;
            Panel.ChartProperties.MaxY = 14;
            NoteData Note = new NoteData(new System.Drawing.Font("DejaVu Sans", 9F));
            Note.Text = "knee";
            // Index 1 is the second sample; after reopening, the note must point at series 0 by
            // data index, so it follows that sample rather than a fixed spot.
            Note.PointIndex = 1;
            Test.Notes.Add(Note);
            return Panel;
        }

        [Fact]
        public void SavedDocumentOpensWithTheSameTests()
        {
            string File = Path.Combine(Path.GetTempPath(), "roundtrip.bt2");
            frmCBAPanel Panel = Document();
            Panel.Write(File);
            Assert.True(Panel.Saved);
            // Write leaves the document marked saved, titled with the bare file name and recorded
            // as the last file.
            Assert.Equal("roundtrip.bt2", Panel.Text);
            Assert.Equal(File, Program.g_AppSettings.LastFile);

            frmCBAPanel Opened = new frmCBAPanel(File, 0);
            Assert.Equal(1, Opened.Tests.Count);
            TestInfo Test = Opened.Tests[0];
            Assert.Equal("Run 1", Test.Name);
            Assert.Equal(2, Test.Samples.Count);
            Assert.Equal(12.5, Test.Samples[1].Voltage);
            Assert.Equal("Bench run", Opened.ChartProperties.Title);
            Assert.Equal(14, Opened.ChartProperties.MaxY);
            NoteData Note = Assert.Single(Test.Notes);
            Assert.Equal("knee", Note.Text);
            Assert.Equal(1, Note.PointIndex);
            Assert.Equal(0, Note.SeriesIndex);
            Assert.Equal(C1.Win.C1Chart.AttachMethodEnum.DataIndex, Note.ChartLabel.AttachMethod);
            Assert.True(Opened.Saved);
        }

        [Fact]
        public void OldFileOpensAsANewDocument()
        {
            Fixture.Init(0);
            string File = Path.Combine(Path.GetTempPath(), "old.bt1");
            System.IO.File.WriteAllBytes(File, CoreTests.OldFile());
            frmCBAPanel Opened = new frmCBAPanel(File, 0);
            Assert.Equal(1, Opened.Tests.Count);
            TestInfo Test = Opened.Tests[0];
            Assert.Equal("Old test", Test.Name);
            Assert.Equal(2, Test.Samples.Count);
            // Bytes in the old format open as an unsaved document with an empty Filename, unlike a
            // .bt2 file.
            Assert.False(Opened.Saved);
            Assert.Equal("", Opened.Filename);
        }

        [Fact]
        public void FileOfNeitherKindIsRefused()
        {
            Fixture.Init(0);
            string File = Path.Combine(Path.GetTempPath(), "notes.bt2");
            System.IO.File.WriteAllText(File, "just some text");
            // Text that is neither format gets the same message the old-format reader gives for
            // cut-short bytes.
            ApplicationException Ex = Assert.Throws<ApplicationException>(() => new frmCBAPanel(File, 0));
            Assert.Equal("Not a recognized file format.", Ex.Message);
        }

        [Fact]
        public void ExportWritesEachSampleAsARow()
        {
            string File = Path.Combine(Path.GetTempPath(), "export.csv");
            frmCBAPanel Panel = Document();
            Panel.Export(File, true);
            string Text = System.IO.File.ReadAllText(File);
            // The start time from Document is written month first, then day and a two-digit year,
            // a comma, and then hours, minutes and seconds.
            Assert.Contains("01/02/26,03:04:05", Text);
            Assert.Contains("12.5", Text);
        }
    }
}
