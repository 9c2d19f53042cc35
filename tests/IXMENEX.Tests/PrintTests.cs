using System;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Reflection;
using Xunit;

namespace IXMENEX.Tests
{
    [Collection("Units")]
    public class PrintTests
    {
        private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

        private static int DarkPixels(Bitmap Page, Rectangle Area)
        {
            int Count = 0;
            for (int x = Area.Left; x < Area.Right; x++)
                for (int y = Area.Top; y < Area.Bottom; y++)
                    if (Page.GetPixel(x, y).GetBrightness() < 0.5)
                        Count++;
            return Count;
        }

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
                Panel.PrintPage(null, Args);
                Assert.False(Args.HasMorePages);
                Assert.True(DarkPixels(Bitmap, new Rectangle(50, 50, 300, 45)) > 50);
                Assert.True(DarkPixels(Bitmap, new Rectangle(50, 200, 750, 800)) > 500);
                Assert.Equal(0, DarkPixels(Bitmap, new Rectangle(0, 0, 40, 1100)));
            }
        }

        [Fact]
        public void LabelsOfASavedDocumentArePrinted()
        {
            string Folder = Path.Combine(Path.GetTempPath(), "labels");
            Directory.CreateDirectory(Folder);
            FileTests.Document().Write(Path.Combine(Folder, "first.bt2"));

            frmPrintLabels Labels = new frmPrintLabels();
            typeof(frmPrintLabels).GetField("m_InitialDirectory", Private).SetValue(Labels, Folder);
            object Data = typeof(frmPrintLabels).GetMethod("ParseXml", Private).Invoke(Labels, new object[] { "first.bt2" });
            Assert.Equal(1, ((System.Collections.ICollection)Data).Count);
            object Label = ((System.Collections.IList)Data)[0];
            Assert.Contains("Run 1", (string)Label.GetType().GetProperty("Line2").GetValue(Label, null));
            typeof(frmPrintLabels).GetField("m_Data", Private).SetValue(Labels, Data);
            using (Bitmap Bitmap = new Bitmap(850, 1100))
            using (Graphics g = Graphics.FromImage(Bitmap))
            {
                g.Clear(Color.White);
                typeof(frmPrintLabels).GetMethod("doc_PrintPage", Private).Invoke(Labels, new object[] { null, Page(g) });
                Assert.True(DarkPixels(Bitmap, new Rectangle(30, 55, 260, 90)) > 100);
            }
        }
    }
}
