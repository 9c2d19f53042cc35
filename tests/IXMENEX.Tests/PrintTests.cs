/*
 * Renders print pages into an 850 x 1100 bitmap through the printing handlers, then checks where
 * ink landed by counting dark pixels in chosen rectangles. One test prints the panel's document
 * page. The other writes a readable document, a copy with its TestType elements removed and an
 * unreadable file into a folder, then drives frmPrintLabels through private members to check which
 * files it lists, its counts, its label text and the first label row.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Xunit;

namespace IXMENEX.Tests
{
    [Collection("Units")]
    public class PrintTests
    {
        /// <summary>
        /// Binding flags for the private instance members read by reflection.
        /// </summary>
        private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

        /// <summary>
        /// Counts pixels with brightness below 0.5 inside Area; anti-aliased grey edges count only
        /// when they are darker than mid-grey.
        /// </summary>
        private static int DarkPixels(Bitmap Page, Rectangle Area)
        {
            int Count = 0;
            for (int x = Area.Left; x < Area.Right; x++)
                for (int y = Area.Top; y < Area.Bottom; y++)
                    if (Page.GetPixel(x, y).GetBrightness() < 0.5)
                        Count++;
            return Count;
        }

        /// <summary>
        /// Sets margins of 50 on the left and top inside an 850 x 1100 page, which leaves a 750 x
        /// 1000 printable area.
        /// </summary>
        private static PrintPageEventArgs Page(Graphics g)
        {
            return new PrintPageEventArgs(g, new Rectangle(50, 50, 750, 1000), new Rectangle(0, 0, 850, 1100), new PageSettings());
        }

        [Fact]
        public void DocumentPageHasItsTitleTestsAndChart()
        {
            frmCBAPanel Panel = FileTests.Document();
            Panel.Text = "Battery1";
            Panel.RedrawChart();
            using (Bitmap Bitmap = new Bitmap(850, 1100))
            using (Graphics g = Graphics.FromImage(Bitmap))
            {
                g.Clear(Color.White);
                PrintPageEventArgs Args = Page(g);
                // A null sender is enough for the handler.
                Panel.PrintPage(null, Args);
                // The document fits on one page.
                Assert.False(Args.HasMorePages);
                // The title band at the top-left of the margins needs more than 50 dark pixels,
                // and the chart and test area below it needs more than 500.
                Assert.True(DarkPixels(Bitmap, new Rectangle(50, 50, 300, 45)) > 50);
                Assert.True(DarkPixels(Bitmap, new Rectangle(50, 200, 750, 800)) > 500);
                // The 40-pixel strip left of the margin must stay blank.
                Assert.Equal(0, DarkPixels(Bitmap, new Rectangle(0, 0, 40, 1100)));
            }
        }

        [Fact]
        public void LabelsOfASavedDocumentArePrinted()
        {
            // The folder under the temp path persists between runs; each run overwrites the same
            // three files.
            string Folder = Path.Combine(Path.GetTempPath(), "labels");
            Directory.CreateDirectory(Folder);
            FileTests.Document().Write(Path.Combine(Folder, "first.bt2"));
            string Saved = File.ReadAllText(Path.Combine(Folder, "first.bt2"));
            // Singleline lets . match across lines, and the lazy .*? ends each match at the first
            // closing tag, so every TestType element is removed separately.
            File.WriteAllText(Path.Combine(Folder, "second.bt2"), Regex.Replace(Saved, "<TestType .*?</TestType>", "", RegexOptions.Singleline));
            File.WriteAllText(Path.Combine(Folder, "third.bt2"), "not a test");

            using (Dialogs Dialogs = new Dialogs())
            {
                frmPrintLabels Labels = new frmPrintLabels();
                typeof(frmPrintLabels).GetField("m_InitialDirectory", Private).SetValue(Labels, Folder);
                typeof(frmPrintLabels).GetField("m_PrintDocument", Private).SetValue(Labels, new PrintDocument());
                Labels.Show();
                ListView Files = (ListView)typeof(frmPrintLabels).GetField("lstTests", Private).GetValue(Labels);
                foreach (ListViewItem Item in Files.Items)
                    Item.Checked = true;
                foreach (ListViewItem Item in Files.Items)
                    Assert.Equal(Item.Text != "third.bt2", Item.Checked);
                Assert.Equal("2 files\r\n2 tests", ((Label)typeof(frmPrintLabels).GetField("lblCounts", Private).GetValue(Labels)).Text);

                // ConfigurePrintData fills m_Data, and the first entry's Line2 must mention the
                // run.
                typeof(frmPrintLabels).GetMethod("ConfigurePrintData", Private).Invoke(Labels, null);
                object Label = ((System.Collections.IList)typeof(frmPrintLabels).GetField("m_Data", Private).GetValue(Labels))[0];
                Assert.Contains("Run 1", (string)Label.GetType().GetProperty("Line2").GetValue(Label, null));
                using (Bitmap Bitmap = new Bitmap(850, 1100))
                using (Graphics g = Graphics.FromImage(Bitmap))
                {
                    g.Clear(Color.White);
                    typeof(frmPrintLabels).GetMethod("doc_PrintPage", Private).Invoke(Labels, new object[] { null, Page(g) });
                    // The two rectangles start at x = 30 and x = 305 on the same row, so the first
                    // two labels must print side by side.
                    Assert.True(DarkPixels(Bitmap, new Rectangle(30, 55, 260, 90)) > 100);
                    Assert.True(DarkPixels(Bitmap, new Rectangle(305, 55, 260, 90)) > 100);
                }
                Labels.Close();
            }
        }
    }
}
