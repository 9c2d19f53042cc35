/*
 * Lets the user tick test files in one folder and prints a grid of text labels, one per test, to a
 * chosen printer or to a preview. ShowDialog creates the PrintDocument and hooks doc_PrintPage for
 * the life of the dialog, and OnPopulateForm fills the printer list and the file list. Ticking a
 * file parses it once into LabelData objects kept in the item's Tag, and UpdateCounts totals them.
 * Print and Preview both call ConfigurePrintData to flatten the ticked files' labels into m_Data
 * and reset m_PrintTest, which doc_PrintPage then advances page by page.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace IXMENEX
{
    internal partial class frmPrintLabels : frmOKCancelApplyBase
    {

        #region private class LabelData
        /// <summary>
        /// Holds the fields read from one test element and formats them into the five text lines
        /// drawn on a label; it is built only from XML, through its constructor.
        /// </summary>
        private class LabelData
        {

            #region constants

            private const string mc_Name = "Name";
            private const string mc_Description = "Description";
            private const string mc_DateStarted = "DateStarted";
            private const string mc_DateEnded = "DateEnded";
            private const string mc_BatteryType = "BatteryType";
            private const string mc_BatteryCapacity = "BatteryCapacity";
            private const string mc_BatteryVoltage = "BatteryVoltage";
            private const string mc_BatteryCells = "BatteryCells";
            private const string mc_TestType = "TestType";
            private const string mc_TestCutoffV = "TestCutoffV";
            private const string mc_TestedCapacity = "TestedCapacity";
            private const string mc_TestTime = "TestTime";
            private const string mc_Samples = "Samples";
            private const string mc_Sample = "Sample";
            private const string mc_Sample2 = "S";
            private const string mc_SampleTime = "Time";
            private const string mc_SampleVoltage = "Voltage";
            private const string mc_SampleTime2 = "T";
            private const string mc_SampleVoltage2 = "V";

            #endregion

            #region construction and destruction

            #endregion

            #region private variables

            private string m_Name;
            private DateTime m_DateStarted;
            private BatteryType m_BatteryType;
            private int m_BatteryCells;
            private float m_TestedCapacity;
            private double m_StartVoltage;
            private double m_EndVoltage;
            private TestInfo.TestTypeData m_TestTypeData;
            
            #endregion

            #region public properties

            public string Name
            {
                get { return m_Name; }
                set { m_Name = value; }
            }

            public DateTime DateStarted
            {
                get { return m_DateStarted; }
                set { m_DateStarted = value; }
            }

            public BatteryType BatteryType
            {
                get { return m_BatteryType; }
                set { m_BatteryType = value; }
            }

            public int BatteryCells 
            {
                get { return m_BatteryCells; }
                set { m_BatteryCells = value; }
            }

            public TestInfo.TestTypeData TypeData
            {
                get { return m_TestTypeData; }
                set { m_TestTypeData = value; }
            }

            public float TestedCapacity
            {
                get { return m_TestedCapacity; }
                set { m_TestedCapacity = value; }
            }

            public double StartVoltage
            {
                get { return m_StartVoltage; }
                set { m_StartVoltage = value; }
            }

            public double EndVoltage
            {
                get { return m_EndVoltage; }
                set { m_EndVoltage = value; }
            }

            public string Line1 { get { return "GarlaZo - CBA III"; } }
            /// <summary>
            /// The test name followed by the start date in the current culture's short date
            /// pattern.
            /// </summary>
            public string Line2 { get { return String.Format("{0}   ({1:d})", m_Name, m_DateStarted); } }
            /// <summary>
            /// Picks the suffix from the runtime type of the test data: discharge and duty-cycle
            /// data add the current in amps to one decimal (4 cells at 2.5 gives "4 &lt;type
            /// name&gt; @ 2.5A"), charge-monitor data or no TestType element add nothing, and any
            /// other type is read as constant-power data and adds watts.
            /// </summary>
            public string Line3 
            { 
                get 
                {
                    Battery theBattery = new Battery(m_BatteryType);
                    double theCurrent = 0;
                    if (m_TestTypeData is TestInfo.DischargeTestTypeData)
                    {
                        theCurrent = ((TestInfo.DischargeTestTypeData)m_TestTypeData).Current;

                        return String.Format("{0} {1} @ {2:0.0}A", m_BatteryCells, theBattery.BatteryTypeName, theCurrent);
                    } 
                    else if (m_TestTypeData is TestInfo.ChargeMonitorTestTypeData || m_TestTypeData == null)
                    {
                        return String.Format("{0} {1}", m_BatteryCells, theBattery.BatteryTypeName);
                     } 
                    else if (m_TestTypeData is TestInfo.DutyCycleTestTypeData)
                    {
                        theCurrent = ((TestInfo.DutyCycleTestTypeData)m_TestTypeData).Current;

                        return String.Format("{0} {1} @ {2:0.0}A", m_BatteryCells, theBattery.BatteryTypeName, theCurrent);
                    }
                    else // TestInfo.ConstantPowerTestTypeData
                    {
                        double thePower = ((TestInfo.ConstantPowerTestTypeData)m_TestTypeData).Power;

                        return String.Format("{0} {1} @ {2:0.0}W", m_BatteryCells, theBattery.BatteryTypeName, thePower);
                    }
                }
            }

            /// <summary>
            /// Both voltages come from ParseSamples and stay 0.0 if the file has no readable
            /// samples.
            /// </summary>
            public string Line4 { get { return String.Format("StartV: {0:0.0} EndV: {1:0.0}", m_StartVoltage, m_EndVoltage); } }
            /// <summary>
            /// Capacity to two decimals, so 1.5 prints as 1.50 Ah.
            /// </summary>
            public string Line5 { get { return String.Format("Tested Capacity: {0:0.00} Ah", m_TestedCapacity); } }

            #endregion

            #region public methods/events/delegates

            public LabelData(XmlNode TestNode)
            {
                FromXml(TestNode);
            }
            #endregion

            #region private methods

            /// <summary>
            /// Reads the Name attribute, then walks the child nodes and matches their names
            /// case-insensitively; children with other names are skipped. A missing Name attribute
            /// throws before the loop and ends the parse of the whole file, whereas a bad child
            /// value only leaves that field at its default.
            /// </summary>
            private void FromXml(XmlNode FromNode)
            {
                XmlAttribute theNameAttribute = FromNode.Attributes[mc_Name];
                m_Name = theNameAttribute.Value;

                foreach (XmlNode theNode in FromNode)
                {
                    // Each child is converted in its own try, so one unparsable value, such as an
                    // unknown battery type name, does not stop the later children from being read.
                    try
                    {
                        if (theNode.Name.Equals(mc_DateStarted, StringComparison.OrdinalIgnoreCase))
                        {
                            // Local mode turns the stored time into local time before Line2 shows
                            // its date.
                            m_DateStarted = XmlConvert.ToDateTime(theNode.InnerText, XmlDateTimeSerializationMode.Local);
                        }
                        else if (theNode.Name.Equals(mc_BatteryType, StringComparison.OrdinalIgnoreCase))
                        {
                            m_BatteryType = (BatteryType)Enum.Parse(typeof(BatteryType), theNode.InnerText);
                        }
                        else if (theNode.Name.Equals(mc_BatteryCells, StringComparison.OrdinalIgnoreCase))
                        {
                            m_BatteryCells = XmlConvert.ToInt32(theNode.InnerText);
                        }
                        else if (theNode.Name.Equals(mc_TestType, StringComparison.OrdinalIgnoreCase))
                        {
                            m_TestTypeData = TestInfo.TestTypeData.FromXml(theNode);
                        }
                        else if (theNode.Name.Equals(mc_TestedCapacity, StringComparison.OrdinalIgnoreCase))
                        {
                            m_TestedCapacity = XmlConvert.ToSingle(theNode.InnerText);
                        }
                        else if (theNode.Name.Equals(mc_Samples, StringComparison.OrdinalIgnoreCase))
                        {
                            ParseSamples(theNode);
                        }
                    }
                    catch { }
                }
            }

            /// <summary>
            /// Records the voltage of the first and of the last sample child, in document order.
            /// Two element forms are accepted, Sample with a Voltage attribute or S with a V
            /// attribute, matched case-sensitively; other children are skipped. For samples at
            /// 12.6, 12.1 and 10.5 the start is 12.6 and the end 10.5.
            /// </summary>
            private void ParseSamples(XmlNode SamplesNode)
            {
                bool bFirst = true;
                string theVoltageElement = null;

                foreach (XmlNode theNode in SamplesNode.ChildNodes)
                {
                    if (theNode.Name == mc_Sample)
                    {
                        theVoltageElement = mc_SampleVoltage;
                    }
                    else if (theNode.Name == mc_Sample2) 
                    {
                        theVoltageElement = mc_SampleVoltage2;
                    }
                    else continue;

                    // A sample without the expected attribute throws here; FromXml's catch then
                    // stops the scan, so start and end keep the values read so far.
                    if (bFirst)
                    {
                        bFirst = false;
                        m_StartVoltage = XmlConvert.ToDouble(theNode.Attributes[theVoltageElement].Value);
                    }
                    m_EndVoltage = XmlConvert.ToDouble(theNode.Attributes[theVoltageElement].Value);
                }
            }
            #endregion

            #region event handlers
            #endregion

        }
        #endregion

        #region constants


        /// <summary>
        /// Element names for the absolute paths that ParseXml selects in a test file.
        /// </summary>
        private const string mc_CBATest = "CBATest";
        private const string mc_Version = "Version";
        private const string mc_Type = "Type";
        private const string mc_Tests = "Tests";


        #endregion

        #region construction and destruction

        public frmPrintLabels()
        {
            InitializeComponent();
            InitForm();
        }

        #endregion

        #region private variables

        private string m_InitialDirectory;
        private FolderBrowserDialog m_FolderBrowser;
        private PageSetupDialog m_PageSetupDialog;
        private PrintPreviewDialog m_PrintPreviewDialog;
        private PrintDocument m_PrintDocument;

        /// <summary>
        /// Index of the next label in m_Data to draw; it carries over between PrintPage calls so
        /// each page continues where the last stopped, and returns to 0 after the last page.
        /// </summary>
        private int m_PrintTest = 0;
        /// <summary>
        /// Labels of all ticked files, in list order and then in file order, built by
        /// ConfigurePrintData.
        /// </summary>
        private List<LabelData> m_Data;

        /// <summary>
        /// True while OnPopulateForm refills the printer combo, so the change handler does not copy
        /// the passing selections into the print settings.
        /// </summary>
        private bool m_bCodeUpdating;

        #endregion

        #region public properties

        public string _InitialDirectory { get { return m_InitialDirectory; } }

        #endregion

        #region public methods/events/delegates

        /// <summary>
        /// Creates a fresh PrintDocument for each showing, preset to the given printer, and
        /// attaches doc_PrintPage; the handler is detached in finally even if the modal call
        /// throws.
        /// </summary>
        public DialogResult ShowDialog(Form Parent, string InitialDirectory, string Printer)
        {
            m_InitialDirectory = InitialDirectory;
            m_PrintDocument = new PrintDocument();
            m_PrintDocument.PrinterSettings.PrinterName = Printer;
            m_PrintDocument.PrintPage += new PrintPageEventHandler(doc_PrintPage);

            DialogResult theResult = DialogResult.Cancel;

            try
            {
                theResult = this.ShowDialog(Parent);
            }
            finally 
            {
                m_PrintDocument.PrintPage -= new PrintPageEventHandler(doc_PrintPage);
            }

            return theResult;
        }
        #endregion

        #region private methods

        private void InitForm()
        {

        }

        /// <summary>
        /// Flattens the cached label lists of the ticked items into m_Data and rewinds m_PrintTest
        /// so drawing starts at the first label. It relies on every ticked item's Tag holding a
        /// list, which lstTests_ItemChecked ensures by parsing on the tick.
        /// </summary>
        private void ConfigurePrintData()
        {
            m_Data = new List<LabelData>();
            foreach (ListViewItem theItem in lstTests.Items)
            {
                if (theItem.Checked)
                {
                    foreach (LabelData theData in (List<LabelData>)theItem.Tag)
                    {
                        m_Data.Add(theData);
                    }
                }
            }
            m_PrintTest = 0; 
        }

        #region printing
        /// <summary>
        /// Draws up to 30 labels per page, 3 across and 10 down, each as five lines of text in one
        /// font. Columns step by labelWidth + colGap = 275 units and rows by pageWidth + pageHeight
        /// = 99.5 units. The start is offset by the printer's hard margins, e.g. a hard margin of
        /// 15 gives startX = 25 + 10 - 15 = 20, and a hard margin above 35 clamps it to 0.
        /// </summary>
        private void doc_PrintPage(object sender, PrintPageEventArgs e)
        {
            const float pageWidth = (float)99.5;
            const float pageHeight = (float)0.0;
            const float labelWidth = (float)262.5;
            const float colGap = 12.5f;
            const float rowGap = 10;
            const int labelsPerRow = 3;
            const int rowsPerPage = 10;
            const float marginX = 25;
            const float marginY = 50;
            float hardMarginX = (float)e.PageSettings.HardMarginX;
            float hardMarginY = (float)e.PageSettings.HardMarginY;
            const float inner = (float)10.0;
            // The font is created for each page and disposed in finally.
            Font theFont = new Font("Microsoft Sans Serif", 9, FontStyle.Regular, GraphicsUnit.Point);
            float lineHeight = theFont.GetHeight(e.Graphics);

            try
            {
                float startX = Math.Max(marginX + inner - hardMarginX, 0);
                float curX = startX;
                float startY = Math.Max(marginY + rowGap - hardMarginY, 0);
                float curY = startY;
                int curCol = 0;
                int curRow = 0;

                while (m_PrintTest < m_Data.Count)
                {
                    LabelData thisData = m_Data[m_PrintTest++];

                    // DrawString lays each line out inside this box, one line high and 242.5 units
                    // wide, which is labelWidth less the inner padding on both sides.
                    RectangleF theLayout = new RectangleF(0, 0, labelWidth - (2 * inner), lineHeight);

                    theLayout.Location = new PointF(curX, curY);
                    e.Graphics.DrawString(thisData.Line1, theFont, Brushes.Black, theLayout);

                    theLayout.Location = new PointF(curX, curY + lineHeight*1);
                    e.Graphics.DrawString(thisData.Line2, theFont, Brushes.Black, theLayout);

                    theLayout.Location = new PointF(curX, curY + lineHeight*2);
                    e.Graphics.DrawString(thisData.Line3, theFont, Brushes.Black, theLayout);

                    theLayout.Location = new PointF(curX, curY + lineHeight*3);
                    e.Graphics.DrawString(thisData.Line4, theFont, Brushes.Black, theLayout);

                    theLayout.Location = new PointF(curX, curY + lineHeight*4);
                    e.Graphics.DrawString(thisData.Line5, theFont, Brushes.Black, theLayout);

                    curCol++;
                    // Advance one column; after the third label the row wraps back to startX and
                    // moves down by 99.5.
                    curX += labelWidth + colGap;

                    if (curCol == labelsPerRow)
                    {
                        curCol = 0;
                        curX = startX;
                        curRow++;
                        curY += pageWidth + pageHeight;

                        // After the tenth row the page is full; m_PrintTest already points at the
                        // next undrawn label.
                        if (curRow == rowsPerPage)
                        {
                            break;
                        }
                    }
                }

                // More pages are requested only while labels remain, so exactly 30 labels fill one
                // page with no blank page after it. Resetting to 0 after the last page lets a
                // preview be followed by a print of the same list.
                e.HasMorePages = (m_PrintTest < m_Data.Count);
                if (!e.HasMorePages)
                {
                    m_PrintTest = 0; 
                } 
            }
            finally
            {
                theFont.Dispose();
            }
        }
        #endregion

        #endregion

        #region event handlers

        /// <summary>
        /// Refills the printer combo from the installed printers and selects the document's current
        /// printer, then lists the .bt2 files of the folder unticked and unparsed and updates the
        /// counts. Directory.GetFiles throws if the folder is missing, which leaves the method
        /// before UpdateCounts.
        /// </summary>
        protected override void OnPopulateForm()
        {
            cboPrinter.BeginUpdate();
            try
            {
                m_bCodeUpdating = true;
                cboPrinter.Items.Clear();
                foreach (String printer in System.Drawing.Printing.PrinterSettings.InstalledPrinters)
                {
                    cboPrinter.Items.Add(printer);
                }
            }
            finally
            {
                // Any error here is swallowed, and because m_bCodeUpdating is still true the
                // selection is not written back to the print settings, so the document keeps the
                // name given to ShowDialog.
                try { cboPrinter.Text = m_PrintDocument.PrinterSettings.PrinterName; }
                catch { }
                cboPrinter.EndUpdate();
                m_bCodeUpdating = false;
            }

            txtFolder.Text = m_InitialDirectory;
            ListViewItem theItem;
            try
            {
                lstTests.BeginUpdate();
                lstTests.Items.Clear();

                // Only file names are stored; ParseXml rebuilds the full path from
                // m_InitialDirectory, so the folder must not change between listing and ticking.
                foreach (string file in Directory.GetFiles(m_InitialDirectory, "*.bt2"))
                {
                    theItem = new ListViewItem(Path.GetFileName(file));
                    theItem.Checked = false;
                    lstTests.Items.Add(theItem);
                }
                // A width of -1 sizes the single column to its longest file name.
                lstTests.Columns[0].Width = -1;

            }
            finally
            {
                lstTests.EndUpdate();
            }

            UpdateCounts();
        }

        /// <summary>
        /// Builds the label list, prints it, releases the list and only then closes the dialog
        /// through base.OnOK. If printing throws, the error is reported and the dialog stays open
        /// with its ticks intact.
        /// </summary>
        protected override void OnOK()
        {
            try
            {
                this.Cursor = Cursors.WaitCursor;

                ConfigurePrintData();
                m_PrintDocument.PrintController = new PageImagePrintController();
                m_PrintDocument.Print();
                m_Data.Clear();
                m_Data = null;
                base.OnOK();
            }
            catch (Exception ex)
            {
                Program.ErrorHandler(ex);
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Copies the user's printer choice into the document's settings; it is ignored while the
        /// combo is being refilled or has no selection, and any error is swallowed.
        /// </summary>
        private void cboPrinter_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                if (m_bCodeUpdating) return;

                if (cboPrinter.SelectedIndex > -1)
                {
                    m_PrintDocument.PrinterSettings.PrinterName = cboPrinter.Text;
                }
            }
            catch { }
        }

        /// <summary>
        /// Lets the user pick another folder, starting from the current one; on OK the folder
        /// becomes the new base for ParseXml and the form is repopulated, which clears all ticks
        /// and cached parses.
        /// </summary>
        private void btnFolder_Click(object sender, EventArgs e)
        {
            try
            {
                this.Cursor = Cursors.WaitCursor;
                if (m_FolderBrowser == null) m_FolderBrowser = new FolderBrowserDialog();

                m_FolderBrowser.Reset();
                m_FolderBrowser.ShowNewFolderButton = false;
                m_FolderBrowser.Description = "Select a folder containing CBA test files.";
                m_FolderBrowser.SelectedPath = m_InitialDirectory; 

                if (m_FolderBrowser.ShowDialog(this) == DialogResult.OK)
                {
                    m_InitialDirectory = m_FolderBrowser.SelectedPath;
                    OnPopulateForm();
                }
            }
            catch (Exception ex)
            {
                Program.ErrorHandler(ex);
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Shows page setup for the shared PrintDocument with only the paper choice enabled, so
        /// margins, orientation and printer are left as they are; changes go into the document's
        /// page settings used by the next preview or print.
        /// </summary>
        private void btnSettings_Click(object sender, EventArgs e)
        {
            try
            {
                this.Cursor = Cursors.WaitCursor;
                if (m_PageSetupDialog == null) m_PageSetupDialog = new PageSetupDialog();

                m_PageSetupDialog.Document = m_PrintDocument;
                m_PageSetupDialog.AllowMargins = false;
                m_PageSetupDialog.AllowOrientation = false;
                m_PageSetupDialog.AllowPaper = true;
                m_PageSetupDialog.AllowPrinter = false;

                m_PageSetupDialog.ShowDialog(this);
            }
            catch (Exception ex)
            {
                Program.ErrorHandler(ex);
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Rebuilds the label list and previews it in a window sized from the owner form. A
        /// maximized owner gives a window at 80% of its size placed 10% in from the screen's
        /// top-left, e.g. at (192, 108) on a 1920×1080 screen; otherwise the preview covers the
        /// owner exactly.
        /// </summary>
        private void btnPreview_Click(object sender, EventArgs e)
        {
            try
            {
                this.Cursor = Cursors.WaitCursor;
                if (m_PrintPreviewDialog == null) m_PrintPreviewDialog = new PrintPreviewDialog();

                ConfigurePrintData();

                m_PrintPreviewDialog.Document = m_PrintDocument;
                if (Owner.WindowState == FormWindowState.Maximized)
                {
                    m_PrintPreviewDialog.StartPosition = FormStartPosition.Manual;
                    m_PrintPreviewDialog.Size = new Size((int)(Owner.Size.Width * .8), (int)(Owner.Size.Height * .8));
                    Screen theScreen = Screen.FromControl(Owner);
                    m_PrintPreviewDialog.Location = new Point((int)(theScreen.Bounds.Width * .1), (int)(theScreen.Bounds.Height * .1));
                }
                else
                {
                    m_PrintPreviewDialog.StartPosition = FormStartPosition.Manual;
                    m_PrintPreviewDialog.Size = Owner.Size;
                    m_PrintPreviewDialog.Location = Owner.Location;
                }
                m_PrintPreviewDialog.ShowDialog(this);
            }
            catch (Exception ex)
            {
                Program.ErrorHandler(ex);
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Ticking each item fires lstTests_ItemChecked, so Select All parses every file not yet
        /// cached, and a file that fails to parse is reported and left unticked.
        /// </summary>
        private void btnSelectAll_Click(object sender, EventArgs e)
        {
            try
            {
                this.Cursor = Cursors.WaitCursor;
                for (int i = 0; i < lstTests.Items.Count; i++)
                {
                    lstTests.Items[i].Checked = true;
                }
            }
            catch (Exception ex)
            {
                Program.ErrorHandler(ex);
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }
        }

        private void btnSelectNone_Click(object sender, EventArgs e)
        {
            try
            {
                for (int i = 0; i < lstTests.Items.Count; i++)
                {
                    lstTests.Items[i].Checked = false;
                }
            }
            catch (Exception ex)
            {
                Program.ErrorHandler(ex);
            }
        }

        /// <summary>
        /// Inverting also goes through lstTests_ItemChecked, so newly ticked files are parsed if
        /// they are not yet cached.
        /// </summary>
        private void btnInvert_Click(object sender, EventArgs e)
        {
            try
            {
                this.Cursor = Cursors.WaitCursor;
                for (int i = 0; i < lstTests.Items.Count; i++)
                {
                    lstTests.Items[i].Checked = !lstTests.Items[i].Checked;
                }
            }
            catch (Exception ex)
            {
                Program.ErrorHandler(ex);
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }
        }

        private void lstTests_ItemChecked(object sender, ItemCheckedEventArgs e)
        {
            try
            {
                // Each file is parsed on its first tick, and the result is cached in Tag.
                // Unticking keeps the cache, so ticking again does not reread the file. If parsing
                // throws, the error is reported, Tag stays null and the file is unticked.
                if (e.Item.Checked && e.Item.Tag == null)
                {
                    e.Item.Tag = ParseXml(e.Item.Text);
                }
                UpdateCounts();
            }
            catch (Exception ex)
            {
                Program.ErrorHandler(ex);
                e.Item.Checked = false;
            }
        }

        /// <summary>
        /// Counts the ticked files and sums their cached label lists; e.g. two ticked files holding
        /// 3 and 5 tests show "2 files" and "8 tests" on two lines. It assumes every ticked item
        /// already has its list in Tag.
        /// </summary>
        private void UpdateCounts()
        {
            int checkedCount = 0;
            int testCount = 0;

            foreach (ListViewItem theItem in lstTests.Items)
            {
                if (theItem != null && theItem.Checked) 
                {
                    checkedCount++;
                    testCount += ((List<LabelData>)theItem.Tag).Count;
                }
            }

            lblCounts.Text = checkedCount.ToString("#,##0") + " files\r\n" + testCount.ToString("#,##0") + " tests";
    
        }

        /// <summary>
        /// Loads one test file and returns one LabelData per child node of the root-level
        /// CBATest/Tests element, or an empty list if that element is missing. Load and LabelData
        /// errors propagate to lstTests_ItemChecked, which unticks the file.
        /// </summary>
        private List<LabelData> ParseXml(string ShortFilename)
        {
            string fullFile = System.IO.Path.Combine(m_InitialDirectory, ShortFilename);
            List<LabelData> thePrintData = new List<LabelData>();
            XmlDocument docTests = new XmlDocument();
            // With no resolver, external DTDs and entities named by the file are not fetched.
            docTests.XmlResolver = null;
            docTests.Load(fullFile);

            XmlNode theRoot = docTests.DocumentElement;
            XmlNode theVersionNode = theRoot.SelectSingleNode("/" + mc_CBATest + "/" + mc_Version);
            XmlNode theTypeNode = theRoot.SelectSingleNode("/" + mc_CBATest + "/" + mc_Tests);

            if (theTypeNode != null)
            {
                // Every child node becomes a label, so each must carry a Name attribute or the
                // whole parse fails.
                foreach (XmlNode theNode in theTypeNode)
                {
                    thePrintData.Add(new LabelData(theNode));
                }
            }

            return thePrintData;
        }

        #endregion

    }
}
