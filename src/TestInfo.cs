/*
 * Holds one battery test's record (name, description, start date, battery figures, test-type
 * settings, timed samples and chart notes) and moves it between XML, a V1 test object, a CSV
 * export and a plain-text report. Each constructor allocates the note and sample lists first, then
 * fills fields from a name, an XML node or a V1 test. FromXml reads child elements in any order
 * and hands the Notes and Samples containers to LoadNotes and LoadSamples; ToXml writes them back
 * in a fixed order, with samples always in the short "S" form. Clone is a round trip through a
 * fresh XmlDocument. The nested TestTypeData subclasses each read their own element and write
 * through ToXml, which calls OnToXml; the duty-cycle subclass also runs an on/off timer.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Drawing;
using System.IO;

namespace IXMENEX
{
    public class TestInfo : IXMENEX.XmlStore, ICloneable
    {
        /// <summary>
        /// Element and attribute names for the XML form; FromXml matches most of them ignoring
        /// case, but LoadNotes and LoadSamples compare exactly, so changing a value here stops
        /// existing files from loading those parts.
        /// </summary>
        private const string mc_Name = "Name";
        private const string mc_Description = "Description";
        private const string mc_DateStarted = "DateStarted";
        private const string mc_DateEnded = "DateEnded";
        private const string mc_BatteryType = "BatteryType";
        private const string mc_BatteryCapacity = "BatteryCapacity";
        private const string mc_BatteryVoltage = "BatteryVoltage";
        private const string mc_BatteryCells = "BatteryCells";
        private const string mc_BatteryWeight = "BatteryWeight";
        private const string mc_TestType = "TestType";
        private const string mc_TestCutoffV = "TestCutoffV";
        private const string mc_TestedCapacity = "TestedCapacity";
        private const string mc_TestTime = "TestTime";
        private const string mc_PowerAmpType = "PowerAmpType";
        private const string mc_Notes = "Notes";
        private const string mc_Note = "Note";
        private const string mc_NoteAttachPoint = "NoteAttachPoint";
        private const string mc_NoteText = "NoteText";
        private const string mc_NoteFont = "NoteFont";
        private const string mc_NoteFontName = "Name";
        private const string mc_NoteFontSize = "Size";
        private const string mc_NoteFontStyle = "Style";
        private const string mc_NoteForeColor = "ForeColor";
        private const string mc_NoteBackColor = "BackColor";
        private const string mc_NoteRounding = "Rounding";
        private const string mc_NoteCompass = "Compass";
        private const string mc_NoteOffset = "Offset";
        private const string mc_Samples = "Samples";
        private const string mc_Sample = "Sample";
        /// <summary>
        /// Short sample names: ToXml only ever writes these, while LoadSamples still accepts both
        /// the long and the short forms.
        /// </summary>
        private const string mc_Sample2 = "S";
        private const string mc_SampleTime = "Time";
        private const string mc_SampleTime2 = "T";
        private const string mc_SampleVoltage = "Voltage";
        private const string mc_SampleVoltage2 = "V";
        private const string mc_SampleCurrent = "Current";
        private const string mc_SampleCurrent2 = "C";
        private const string mc_SampleTemp = "Temperature";
        private const string mc_SampleTemp2 = "Tp";
        /// <summary>
        /// Attribute on the TestType element that TestTypeData.FromXml reads to choose which
        /// subclass to build.
        /// </summary>
        private const string mc_TestTypeName = "Name";
        private string m_Name = null;
        private string m_Description = null;
        /// <summary>
        /// Stored and read in XmlDateTimeSerializationMode.Local, so the saved text carries the
        /// local offset.
        /// </summary>
        private DateTime m_DateStarted;
        private BatteryType m_BatteryType;
        private float m_BatteryVoltage;
        private float m_BatteryCapacity;
        private int m_BatteryCells;
        private double m_BatteryWeight;
        private float m_TestCutoffVolts;
        private float m_TestedCapacity;
        /// <summary>
        /// Test length in seconds; both exports turn it into hours, minutes and seconds with new
        /// TimeSpan(0, 0, m_TestTime).
        /// </summary>
        private int m_TestTime;
        private PowerAmpType m_PowerAmpType;
        /// <summary>
        /// Null after the name-only constructor until TypeData is set; ToXml, and therefore Clone,
        /// call straight into it.
        /// </summary>
        private TestInfo.TestTypeData m_TestTypeData;
        /// <summary>
        /// Created in every constructor and never replaced, so the Samples and Notes getters always
        /// return the same live list.
        /// </summary>
        private List<CBASample> m_Samples;
        private List<NoteData> m_Notes;

        /// <summary>
        /// Only the name is set; every other field keeps its default value and TypeData stays null.
        /// </summary>
        public TestInfo(String Name)
        {
            m_Samples = new List<CBASample>();
            m_Notes = new List<NoteData>();
            m_Name = Name;
        }

        /// <summary>
        /// The lists must exist before FromXml runs, because LoadNotes and LoadSamples append to
        /// them.
        /// </summary>
        public TestInfo(XmlNode FromNode)
        {
            m_Samples = new List<CBASample>();
            m_Notes = new List<NoteData>();
            FromXml(FromNode);
        }

        /// <summary>
        /// Lists are allocated first because FromV1 adds one sample per V1 sample.
        /// </summary>
        public TestInfo(V1Doc.V1Test t)
        {
            m_Samples = new List<CBASample>();
            m_Notes = new List<NoteData>();
            FromV1(t);
        }

        public String Name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        public String Description
        {
            get { return m_Description; }
            set { m_Description = value; }
        }

        public TestInfo.TestTypeData TypeData
        {
            get { return m_TestTypeData; }
            set { m_TestTypeData = value; }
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

        public float BatteryVoltage
        {
            get { return m_BatteryVoltage; }
            set { m_BatteryVoltage = value; }
        }

        public float BatteryCapacity
        {
            get { return m_BatteryCapacity; }
            set { m_BatteryCapacity = value; }
        }

        public int BatteryCells
        {
            get { return m_BatteryCells; }
            set { m_BatteryCells = value; }
        }

        public double BatteryWeight
        {
            get { return m_BatteryWeight; }
            set { m_BatteryWeight = value; }
        }

        public float TestCutoffVolts
        {
            get { return m_TestCutoffVolts; }
            set { m_TestCutoffVolts = value; }
        }

        public float TestedCapacity
        {
            get { return m_TestedCapacity; }
            set { m_TestedCapacity = value; }
        }

        public PowerAmpType PowerAmpType
        {
            get { return m_PowerAmpType; }
            set { m_PowerAmpType = value; }
        }

        public int TestTime
        {
            get { return m_TestTime; }
            set { m_TestTime = value; }
        }

        /// <summary>
        /// Returns the internal list itself, so callers add or remove notes in place and ToXml
        /// saves whatever the list holds.
        /// </summary>
        public List<NoteData> Notes
        {
            get { return m_Notes; }
        }

        public List<CBASample> Samples
        {
            get { return m_Samples; }
        }

        /// <summary>
        /// Writes a spreadsheet-style report: header and value row pairs padded to five columns
        /// with trailing commas and separated by ",,,," blank rows, an optional block for the test
        /// type, then one row per sample. The date and time on the second row are both formatted
        /// from m_DateStarted.
        /// </summary>
        public void ExportCSV(StreamWriter sw)
        {
            sw.WriteLine("\"Date\",\"Time\",\"Test Total Time\",,");
            // The seconds count is shown as total hours, minutes and seconds; for example 90000 s
            // gives TotalHours 25, so the row reads 25:00:00, not 1:00:00.
            TimeSpan tsTestTime = new TimeSpan(0, 0, m_TestTime);
            sw.WriteLine("{0:MM/dd/yy},{0:HH:mm:ss},(hh:mm:ss): {1:0}:{2:00}:{3:00},,", m_DateStarted, (int)tsTestTime.TotalHours, tsTestTime.Minutes, tsTestTime.Seconds);
            sw.WriteLine(",,,,");
            sw.WriteLine("\"Rated Capacity\",\"Tested Capacity\",,,");
            sw.WriteLine("{0:0.00} Ah,{1:0.00} Ah,,,", m_BatteryCapacity, m_TestedCapacity);
            sw.WriteLine(",,,,");
            sw.WriteLine("\"Cells\",\"Battery Type\",\"Battery Weight\",,");
            // The Battery instance is used only for GetTypeName; the name written comes from
            // m_BatteryType, not from the LeadAcid value passed to the constructor.
            Battery batt = new Battery(BatteryType.LeadAcid);
            sw.WriteLine("{0:0},{1},{2:0.000} kg,,", m_BatteryCells, batt.GetTypeName(m_BatteryType), m_BatteryWeight);
            // Exactly one of four subclasses gets an extra block; null type data or any other
            // subclass adds nothing before the sample table.
            if (m_TestTypeData is TestInfo.DischargeTestTypeData)
            {
                sw.WriteLine(",,,,");
                TestInfo.DischargeTestTypeData data  = (TestInfo.DischargeTestTypeData)m_TestTypeData;
                sw.WriteLine("\"Test Current\",\"Graph Type\",,,");
                // Enum.GetName returns null for a value with no name, which prints as an empty
                // field.
                sw.WriteLine("{0:0.000} Amps,{1},,,", data.Current, Enum.GetName(typeof(GraphType), data.GraphType));
            }
            else if (m_TestTypeData is TestInfo.ChargeMonitorTestTypeData)
            {
                sw.WriteLine(",,,,");
                TestInfo.ChargeMonitorTestTypeData data = (TestInfo.ChargeMonitorTestTypeData)m_TestTypeData;
                sw.WriteLine("\"Max Time\",\"Graph Type\",,,");
                sw.WriteLine("{0:0.000} Minutes,{1},,,", data.MaxTime, Enum.GetName(typeof(GraphType), data.GraphType));
            }
            else if (m_TestTypeData is TestInfo.DutyCycleTestTypeData)
            {
                sw.WriteLine(",,,,");
                TestInfo.DutyCycleTestTypeData data = (TestInfo.DutyCycleTestTypeData)m_TestTypeData;
                sw.WriteLine("\"Test Current\",\"Graph Type\",\"Period On\",\"Period Off\",");
                sw.WriteLine("{0:0.000} Amps,{1},{2:0} sec,{3:0} sec,", data.Current,
                    Enum.GetName(typeof(GraphType), data.GraphType), data.PeriodOn, data.PeriodOff);
            }
            else if (m_TestTypeData is TestInfo.ConstantPowerTestTypeData)
            {
                sw.WriteLine(",,,,");
                TestInfo.ConstantPowerTestTypeData data = (TestInfo.ConstantPowerTestTypeData)m_TestTypeData;
                sw.WriteLine("\"Test Power\",\"Graph Type\",,,");
                sw.WriteLine("{0:0.000} Watts,{1},,,", data.Power, Enum.GetName(typeof(GraphType), data.GraphType));
            }
            sw.WriteLine(",,,,");

            // Read once per export, so every row shares the same unit. Raw temperatures are
            // written as they are when Fahrenheit is shown and passed through Program.FToC
            // otherwise.
            bool bFahr = Program.g_AppSettings.DisplayFahrenheit;
            double dTemp;

            if (bFahr)
            {
                sw.WriteLine("\"Test\",\"Time\",\"Voltage\",\"Current\",\"Temp (F)\"");
            }
            else
            {
                sw.WriteLine("\"Test\",\"Time\",\"Voltage\",\"Current\",\"Temp (C)\"");
            }

            foreach (TestInfo.CBASample C in m_Samples)
            {
                // 999 marks a sample with no temperature reading (set by FromV1 and by LoadSamples
                // when the attribute is missing) and is written as 0.00 instead of being
                // converted.
                if (C.Temperature == 999)
                    dTemp = 0.0;
                else
                    dTemp = (bFahr ? C.Temperature : Program.FToC(C.Temperature));
                // Every row repeats the quoted test name in the first column; the time is printed
                // with no decimals, voltage with two, current with three.
                sw.WriteLine("\"{0}\",{1:0},{2:0.00},{3:0.000},{4:0.00}", m_Name, C.Time, C.Voltage, C.Current, dTemp);
            }
            sw.WriteLine(",,,,");
        }

        /// <summary>
        /// Writes a fixed-width plain-text report: title lines, start and end voltage, total time,
        /// then a column table with one line per sample.
        /// </summary>
        public void ExportText(StreamWriter sw)
        {
            sw.WriteLine("Contoso Electronics CBA III");
            sw.WriteLine("Test Report: {0}", m_Name);
            sw.WriteLine("");
            sw.WriteLine("Description: {0}", m_Description);
            sw.WriteLine("Started At: {0:MM/dd/yy HH:mm:ss}", m_DateStarted);
            // With no samples both voltages stay 0.0; otherwise they are the first and last
            // samples' voltages, which assumes the list is in time order.
            double dStartV = 0.0;
            double dEndV = 0.0;
            if (m_Samples.Count > 0)
            {
                dStartV = m_Samples[0].Voltage;
                dEndV = m_Samples[m_Samples.Count - 1].Voltage;
            }
            sw.WriteLine("Starting Voltage: {0:0.00} V", dStartV);
            sw.WriteLine("Ending Voltage: {0:0.00} V", dEndV);
            // Same hours:minutes:seconds split as in ExportCSV; 3725 s prints as 1:02:05.
            TimeSpan tsTestTime = new TimeSpan(0, 0, m_TestTime);
            sw.WriteLine("Total Time (hh:mm:ss): {0:0}:{1:00}:{2:00}", (int)tsTestTime.TotalHours, tsTestTime.Minutes, tsTestTime.Seconds);
            sw.WriteLine("");
            bool bFahr = Program.g_AppSettings.DisplayFahrenheit;
            String strTempLbl = (bFahr ? "Temp (F)" : "Temp (C)");
            // The widths line up with the data rows below: the left-aligned 15-character time
            // label plus one space is 16 characters, the same as "hh:mm:ss" plus eight spaces.
            sw.WriteLine("{0,-15:G} {1,14:G} {2,12:G} {3,12:G}",
                "Time (hh:mm:ss)", "Voltage (V)", mc_SampleCurrent, strTempLbl);
            sw.WriteLine("");
            foreach(TestInfo.CBASample cSample in m_Samples)
            {
                // Sample time is taken as whole seconds from the start; 3725 prints as 01:02:05,
                // and more than 99 hours widens the hour field.
                TimeSpan tsTime = new TimeSpan(0, 0, (int)cSample.Time);
                double dTemp = 0.0;
                // The 999 no-reading marker is printed as 0.00, as in ExportCSV.
                if (cSample.Temperature == 999)
                    dTemp = 0.0;
                else
                    dTemp = (bFahr ? cSample.Temperature : Program.FToC(cSample.Temperature));
                sw.WriteLine("{0:00}:{1:00}:{2:00}        {3,14:0.00} {4,12:0.000} {5,12:0.00}",
                    (int)tsTime.TotalHours, tsTime.Minutes, tsTime.Seconds, cSample.Voltage, cSample.Current, dTemp);
            }
        }

        /// <summary>
        /// Populates test from V1 format test file
        /// </summary>
        /// <param name="test">V1 test object</param>
        private void FromV1(V1Doc.V1Test test)
        {
            // Copies the V1 test's identity fields directly; the V1 object is only read.
            m_Name = test.Name;
            m_Description = test.Description;
            m_DateStarted = test.TestDate;

            // The cast keeps the numeric value, so it relies on the V1 battery type values lining
            // up with BatteryType.
            m_BatteryType = (IXMENEX.BatteryType)test.Battery.Type;
            m_BatteryCapacity = (float)test.Battery.Capacity;
            m_BatteryVoltage = (float)test.Battery.NominalVoltage;
            m_BatteryCells = test.Battery.NumCells;
            // Weight is set to 0.0 here.
            m_BatteryWeight = 0.0;

            // A V1 test always becomes a discharge test at the V1 discharge rate, graphed by
            // AmpHrs, with no temperature graph and no recovery period.
            m_TestTypeData = new IXMENEX.TestInfo.DischargeTestTypeData(
                (double)test.DischargeRate, GraphType.AmpHrs, false, false, 0);
            m_TestCutoffVolts = (float)test.Battery.MinDischargeVoltage;
            m_TestedCapacity = (float)test.CalcCapacity;
            // Test time is set to the number of V1 samples.
            m_TestTime = test.Samples.Count;

            foreach (V1Doc.V1Sample sample in test.Samples)
            {
                // Each V1 sample keeps its Num as the time and its voltage rounded to 3 places,
                // uses the test's discharge rate as a constant current, and gets the 999
                // no-temperature marker.
                m_Samples.Add(new IXMENEX.TestInfo.CBASample(
                    sample.Num, Math.Round(sample.Voltage, 3), Math.Round((double)test.DischargeRate, 3), 999.0));
            }
        }

        /// <summary>
        /// Populates test from XML node
        /// </summary>
        /// <param name="FromNode">XML node</param>
        public void FromXml(XmlNode FromNode)
        {
            // Get attribute
            XmlAttribute att = FromNode.Attributes[mc_Name];
            // The Name attribute is required: when it is absent, att is null and reading Value
            // throws.
            m_Name = att.Value;

            // Get nodes
            foreach (XmlNode node in FromNode)
            {
                if (node.Name.Equals(mc_Description, StringComparison.OrdinalIgnoreCase))
                {
                    m_Description = node.InnerText;
                }
                else if (node.Name.Equals(mc_DateStarted, StringComparison.OrdinalIgnoreCase))
                {
                    // Read in Local mode to match the way ToXml writes it.
                    m_DateStarted = XmlConvert.ToDateTime(node.InnerText, XmlDateTimeSerializationMode.Local);
                }
                else if (node.Name.Equals(mc_BatteryType, StringComparison.OrdinalIgnoreCase))
                {
                    // Enum.Parse is case-sensitive here and throws on an unknown name, which
                    // aborts the whole load.
                    m_BatteryType = (IXMENEX.BatteryType)Enum.Parse(typeof(IXMENEX.BatteryType), node.InnerText);
                }
                else if (node.Name.Equals(mc_BatteryCapacity, StringComparison.OrdinalIgnoreCase))
                {
                    m_BatteryCapacity = XmlConvert.ToSingle(node.InnerText);
                }
                else if (node.Name.Equals(mc_BatteryVoltage, StringComparison.OrdinalIgnoreCase))
                {
                    m_BatteryVoltage = XmlConvert.ToSingle(node.InnerText);
                }
                else if (node.Name.Equals(mc_BatteryCells, StringComparison.OrdinalIgnoreCase))
                {
                    m_BatteryCells = XmlConvert.ToInt32(node.InnerText);
                }
                else if (node.Name.Equals(mc_BatteryWeight, StringComparison.OrdinalIgnoreCase))
                {
                    m_BatteryWeight = XmlConvert.ToDouble(node.InnerText);
                }
                else if (node.Name.Equals(mc_TestType, StringComparison.OrdinalIgnoreCase))
                {
                    // Delegates to the factory, which returns null for an unrecognised type name,
                    // leaving m_TestTypeData null.
                    m_TestTypeData = TestInfo.TestTypeData.FromXml(node);
                }
                else if (node.Name.Equals(mc_TestCutoffV, StringComparison.OrdinalIgnoreCase))
                {
                    m_TestCutoffVolts = XmlConvert.ToSingle(node.InnerText);
                }
                else if (node.Name.Equals(mc_TestedCapacity, StringComparison.OrdinalIgnoreCase))
                {
                    m_TestedCapacity = XmlConvert.ToSingle(node.InnerText);
                }
                else if (node.Name.Equals(mc_TestTime, StringComparison.OrdinalIgnoreCase))
                {
                    m_TestTime = XmlConvert.ToInt32(node.InnerText);
                }
                else if (node.Name.Equals(mc_PowerAmpType, StringComparison.OrdinalIgnoreCase))
                {
                    // Unlike the battery type, a bad power-amp name does not abort the load; it
                    // falls back to NoAmp. If the element is missing altogether, the field keeps
                    // its default value.
                    try
                    {
                        m_PowerAmpType = (IXMENEX.PowerAmpType)Enum.Parse(typeof(IXMENEX.PowerAmpType), node.InnerText);
                    }
                    catch
                    {
                        m_PowerAmpType = IXMENEX.PowerAmpType.NoAmp;
                    }
                }
                else if (node.Name.Equals(mc_Notes, StringComparison.OrdinalIgnoreCase))
                {
                    LoadNotes(node);
                }
                else if (node.Name.Equals(mc_Samples, StringComparison.OrdinalIgnoreCase))
                {
                    LoadSamples(node);
                }
            }
        }

        /// <summary>
        /// Loads notes from notes node
        /// </summary>
        /// <param name="NotesNode">XML node</param>
        private void LoadNotes(XmlNode NotesNode)
        {
            // Only children named exactly "Note", case included, are loaded; anything else inside
            // Notes is skipped.
            foreach (XmlNode child in NotesNode.ChildNodes)
            {
                if (child.Name != mc_Note)
                    continue;

                m_Notes.Add(LoadNote(child));
            }
        }

        /// <summary>
        /// Loads a single note node
        /// </summary>
        /// <param name="NoteNode">XML node</param>
        /// <returns>Loaded note data</returns>
        private NoteData LoadNote(XmlNode NoteNode)
        {
            // Fields with no matching element keep whatever NoteData's constructor gave them.
            NoteData newNote = new NoteData(null);

            foreach (XmlNode node in NoteNode.ChildNodes)
            {
                if (node.Name.Equals(mc_NoteAttachPoint, StringComparison.OrdinalIgnoreCase))
                {
                    newNote.PointIndex = XmlConvert.ToInt32(node.InnerText);
                }
                else if (node.Name.Equals(mc_NoteText, StringComparison.OrdinalIgnoreCase))
                {
                    newNote.Text = node.InnerText;
                }
                else if (node.Name.Equals(mc_NoteFont, StringComparison.OrdinalIgnoreCase))
                {
                    // Each font attribute is optional and falls back separately: the default face
                    // name, 9 points, or style 0. The size is read through XmlConvert, so it must
                    // use invariant number text.
                    String strFontName = (node.Attributes[mc_NoteFontName] != null ? node.Attributes[mc_NoteFontName].Value : "Segoe UI");
                    float fltFontSize = (node.Attributes[mc_NoteFontSize] != null ? XmlConvert.ToSingle(node.Attributes[mc_NoteFontSize].Value) : 9.0f);
                    // The stored integer is cast straight to FontStyle flags, so combined styles
                    // round-trip as their summed flag value.
                    FontStyle fstyFontStyle = (FontStyle)(node.Attributes[mc_NoteFontStyle] != null ? XmlConvert.ToInt32(node.Attributes[mc_NoteFontStyle].Value) : 0);
                    // This Font overload measures size in points, which matches ToXml saving
                    // SizeInPoints.
                    Font fNew = new Font(strFontName, fltFontSize, fstyFontStyle);
                    newNote.Font = fNew;
                }
                else if (node.Name.Equals(mc_NoteForeColor, StringComparison.OrdinalIgnoreCase))
                {
                    // Colours are eight hex digits in R, G, B, A order, as written by
                    // ColorToString.
                    newNote.ForeColor = this.StringToColor(node.InnerText);
                }
                else if (node.Name.Equals(mc_NoteBackColor, StringComparison.OrdinalIgnoreCase))
                {
                    newNote.BackColor = this.StringToColor(node.InnerText);
                }
                else if (node.Name.Equals(mc_NoteRounding, StringComparison.OrdinalIgnoreCase))
                {
                    newNote.Rounding = XmlConvert.ToInt32(node.InnerText);
                }
                else if (node.Name.Equals(mc_NoteCompass, StringComparison.OrdinalIgnoreCase))
                {
                    // The label compass direction is stored as its integer value and cast back
                    // with no range check.
                    newNote.Compass = (C1.Win.C1Chart.LabelCompassEnum)XmlConvert.ToInt32(node.InnerText);
                }
                else if (node.Name.Equals(mc_NoteOffset, StringComparison.OrdinalIgnoreCase))
                {
                    newNote.Offset = XmlConvert.ToInt32(node.InnerText);
                }
            }

            return newNote;
        }

        /// <summary>
        /// Accepts two sample encodings, matched by exact element name. The long form has required
        /// Time and Voltage attributes and optional Current (default 0) and Temperature (default
        /// 999). The short form, which ToXml writes, requires all four attributes.
        /// </summary>
        private void LoadSamples(XmlNode SamplesNode)
        {
            foreach (XmlNode child in SamplesNode.ChildNodes)
            {
                if (child.Name == mc_Sample)
                {
                    long lTime = XmlConvert.ToInt64(child.Attributes[mc_SampleTime].Value);
                    double dVolts = XmlConvert.ToDouble(child.Attributes[mc_SampleVoltage].Value);
                    double dCurrent = (child.Attributes[mc_SampleCurrent] != null ? XmlConvert.ToDouble(child.Attributes[mc_SampleCurrent].Value) : 0.0);
                    double dTemp = (child.Attributes[mc_SampleTemp] != null ? XmlConvert.ToDouble(child.Attributes[mc_SampleTemp].Value) : 999.0);

                    // For the long form only, a first sample later than time 0 is preceded by a
                    // copy at time 0. For example, a first sample with Time=30 and Voltage=12.6
                    // yields (0, 12.6, ...) and then (30, 12.6, ...). Because of the Count check
                    // this happens only while the list is still empty.
                    if ((m_Samples.Count == 0) && (lTime > 0))
                    {
                        // Add a starting sample at zero
                        m_Samples.Add(new TestInfo.CBASample(0, dVolts, dCurrent, dTemp));
                    }

                    m_Samples.Add(new TestInfo.CBASample(lTime, dVolts, dCurrent, dTemp));
                }
                else if (child.Name == mc_Sample2)
                {
                    // A missing short-form attribute gives a null Attributes entry and throws;
                    // there are no defaults here.
                    long lTime = XmlConvert.ToInt64(child.Attributes[mc_SampleTime2].Value);
                    double dVolts = XmlConvert.ToDouble(child.Attributes[mc_SampleVoltage2].Value);
                    double dCurrent = XmlConvert.ToDouble(child.Attributes[mc_SampleCurrent2].Value);
                    double dTemp = XmlConvert.ToDouble(child.Attributes[mc_SampleTemp2].Value);

                    m_Samples.Add(new TestInfo.CBASample(lTime, dVolts, dCurrent, dTemp));
                }
            }
        }

        /// <summary>
        /// Saves test to XML node
        /// </summary>
        /// <param name="ToNode">XML node</param>
        public void ToXml(XmlNode ToNode)
        {
            // Writes every field as an attribute or child element in a fixed order. FromXml does
            // not depend on that order, so reordering is harmless for loading.
            XmlAttribute att = ToNode.OwnerDocument.CreateAttribute(mc_Name);
            att.Value = m_Name;
            ToNode.Attributes.Append(att);

            // A null or empty description produces an empty element, which FromXml reads back as
            // an empty string, not null.
            CreateChildNode(ToNode, mc_Description, m_Description);
            // Every number goes through XmlConvert, so the text is culture-invariant and matches
            // the XmlConvert readers in FromXml.
            CreateChildNode(ToNode, mc_DateStarted, XmlConvert.ToString(m_DateStarted, XmlDateTimeSerializationMode.Local));
            CreateChildNode(ToNode, mc_BatteryType, Enum.GetName(typeof(IXMENEX.BatteryType), m_BatteryType));
            CreateChildNode(ToNode, mc_BatteryCapacity, XmlConvert.ToString(m_BatteryCapacity));
            CreateChildNode(ToNode, mc_BatteryVoltage, XmlConvert.ToString(m_BatteryVoltage));
            CreateChildNode(ToNode, mc_BatteryCells, XmlConvert.ToString(m_BatteryCells));
            CreateChildNode(ToNode, mc_BatteryWeight, XmlConvert.ToString(m_BatteryWeight));
            // TypeData must be set before ToXml, because PopTestType calls it directly.
            PopTestType(CreateChildNode(ToNode, mc_TestType, null));
            CreateChildNode(ToNode, mc_TestCutoffV, XmlConvert.ToString(m_TestCutoffVolts));
            CreateChildNode(ToNode, mc_TestedCapacity, XmlConvert.ToString(m_TestedCapacity));
            CreateChildNode(ToNode, mc_TestTime, XmlConvert.ToString(m_TestTime));
            CreateChildNode(ToNode, mc_PowerAmpType, Enum.GetName(typeof(IXMENEX.PowerAmpType), m_PowerAmpType));
            // The Notes and Samples containers are always written, even when empty, so a reload
            // simply finds no children.
            CreateNotes(CreateChildNode(ToNode, mc_Notes, null));
            CreateSamples(CreateChildNode(ToNode, mc_Samples, null));
        }

        /// <summary>
        /// Creates an element with no namespace and appends it to the parent. The text is set only
        /// when the value is non-empty, and the node is returned so callers can fill nested
        /// content.
        /// </summary>
        private XmlNode CreateChildNode(XmlNode ParentNode, String NodeName, String NodeValue)
        {
            XmlNode node = ParentNode.OwnerDocument.CreateNode(XmlNodeType.Element, NodeName, null);
            if (!String.IsNullOrEmpty(NodeValue))
            {
                node.InnerText = NodeValue;
            }
            ParentNode.AppendChild(node);
            return node;
        }

        /// <summary>
        /// The TestType element is already attached here, so the type data writes its Name
        /// attribute and children into the saved tree.
        /// </summary>
        private void PopTestType(XmlNode TestTypeNode)
        {
            m_TestTypeData.ToXml(TestTypeNode);
        }

        private void CreateNotes(XmlNode NotesNode)
        {
            foreach (NoteData note in m_Notes)
            {
                CreateNoteNode(NotesNode, note);
            }
        }

        // Create a note node
        private XmlNode CreateNoteNode(XmlNode NotesNode, NoteData Note)
        {
            // The Note element is attached first and then given one child per field, in the same
            // set of names LoadNote looks for.
            XmlNode noteNode = NotesNode.OwnerDocument.CreateNode(XmlNodeType.Element, mc_Note, null);
            NotesNode.AppendChild(noteNode);

            XmlNode attPointNode = NotesNode.OwnerDocument.CreateNode(XmlNodeType.Element, mc_NoteAttachPoint, null);
            attPointNode.InnerText = XmlConvert.ToString(Note.PointIndex);
            noteNode.AppendChild(attPointNode);

            XmlNode txtNode = NotesNode.OwnerDocument.CreateNode(XmlNodeType.Element, mc_NoteText, null);
            txtNode.InnerText = Note.Text;
            noteNode.AppendChild(txtNode);

            XmlNode fontNode = NotesNode.OwnerDocument.CreateNode(XmlNodeType.Element, mc_NoteFont, null);
            noteNode.AppendChild(fontNode);

            XmlAttribute attName = NotesNode.OwnerDocument.CreateAttribute(mc_NoteFontName);
            // Font name, size and style are attributes on the NoteFont element, not child
            // elements, matching how LoadNote reads them.
            attName.Value = Note.Font.Name;
            fontNode.Attributes.Append(attName);

            XmlAttribute attSize = NotesNode.OwnerDocument.CreateAttribute(mc_NoteFontSize);
            // Saved in points whatever unit the Font was built with, so a note font made in
            // another unit is reloaded as the same visual size in points.
            attSize.Value = XmlConvert.ToString(Note.Font.SizeInPoints);
            fontNode.Attributes.Append(attSize);

            XmlAttribute attStyle = NotesNode.OwnerDocument.CreateAttribute(mc_NoteFontStyle);
            // Style is written as its integer flag value; LoadNote casts it straight back.
            attStyle.Value = XmlConvert.ToString((int)Note.Font.Style);
            fontNode.Attributes.Append(attStyle);

            XmlNode foreNode = NotesNode.OwnerDocument.CreateNode(XmlNodeType.Element, mc_NoteForeColor, null);
            foreNode.InnerText = ColorToString(Note.ForeColor);
            noteNode.AppendChild(foreNode);

            XmlNode backNode = NotesNode.OwnerDocument.CreateNode(XmlNodeType.Element, mc_NoteBackColor, null);
            backNode.InnerText = ColorToString(Note.BackColor);
            noteNode.AppendChild(backNode);

            XmlNode roundNode = NotesNode.OwnerDocument.CreateNode(XmlNodeType.Element, mc_NoteRounding, null);
            roundNode.InnerText = XmlConvert.ToString(Note.Rounding);
            noteNode.AppendChild(roundNode);

            XmlNode compassNode = NotesNode.OwnerDocument.CreateNode(XmlNodeType.Element, mc_NoteCompass, null);
            // The compass is written as an integer, to pair with the cast in LoadNote.
            compassNode.InnerText = XmlConvert.ToString((int)Note.Compass);
            noteNode.AppendChild(compassNode);

            XmlNode offsetNode = NotesNode.OwnerDocument.CreateNode(XmlNodeType.Element, mc_NoteOffset, null);
            offsetNode.InnerText = XmlConvert.ToString(Note.Offset);
            noteNode.AppendChild(offsetNode);

            return noteNode;
        }

        /// <summary>
        /// Packs the colour as two uppercase hex digits each for R, G, B, then A; opaque red gives
        /// "FF0000FF".
        /// </summary>
        private String ColorToString(Color c)
        {
            return String.Format("{0:X2}{1:X2}{2:X2}{3:X2}", c.R, c.G, c.B, c.A);
        }

        /// <summary>
        /// Reverses ColorToString. Fewer than eight characters returns Black, only the first eight
        /// are read, and a non-hex pair makes Byte.Parse throw.
        /// </summary>
        private Color StringToColor(String s)
        {
            if (s.Length < 8)
                return Color.Black;

            byte R = Byte.Parse(s.Substring(0, 2), System.Globalization.NumberStyles.AllowHexSpecifier);
            byte G = Byte.Parse(s.Substring(2, 2), System.Globalization.NumberStyles.AllowHexSpecifier);
            byte B = Byte.Parse(s.Substring(4, 2), System.Globalization.NumberStyles.AllowHexSpecifier);
            byte A = Byte.Parse(s.Substring(6, 2), System.Globalization.NumberStyles.AllowHexSpecifier);

            // FromArgb takes alpha first, so the trailing AA pair from the string moves to the
            // front here.
            return Color.FromArgb(A, R, G, B);
        }

        /// <summary>
        /// Writes samples in list order, and LoadSamples appends them in document order, so the
        /// order survives a save and reload.
        /// </summary>
        private void CreateSamples(XmlNode SamplesNode)
        {
            foreach (TestInfo.CBASample sample in m_Samples)
            {
                CreateSampleNode(SamplesNode, sample);
            }
        }

        private XmlNode CreateSampleNode(XmlNode SamplesNode, TestInfo.CBASample Sample)
        {
            // Always writes the short "S" form with all four attributes, including 999 for a
            // missing temperature, so a reloaded file never triggers the extra time-0 sample.
            XmlNode sampleNode = SamplesNode.OwnerDocument.CreateNode(XmlNodeType.Element, mc_Sample2, null);

            XmlAttribute attTime = SamplesNode.OwnerDocument.CreateAttribute(mc_SampleTime2);
            attTime.Value = XmlConvert.ToString(Sample.Time);
            sampleNode.Attributes.Append(attTime);

            XmlAttribute attVolts = SamplesNode.OwnerDocument.CreateAttribute(mc_SampleVoltage2);
            attVolts.Value = XmlConvert.ToString(Sample.Voltage);
            sampleNode.Attributes.Append(attVolts);

            XmlAttribute attCurrent = SamplesNode.OwnerDocument.CreateAttribute(mc_SampleCurrent2);
            attCurrent.Value = XmlConvert.ToString(Sample.Current);
            sampleNode.Attributes.Append(attCurrent);

            XmlAttribute attTemp = SamplesNode.OwnerDocument.CreateAttribute(mc_SampleTemp2);
            attTemp.Value = XmlConvert.ToString(Sample.Temperature);
            sampleNode.Attributes.Append(attTemp);

            SamplesNode.AppendChild(sampleNode);

            return sampleNode;
        }

        #region ICloneable Members

        /// <summary>
        /// Makes a deep copy by writing this test into a new in-memory document and parsing it
        /// back, so the copy shares no lists, notes or fonts with the original. It inherits every
        /// ToXml precondition (TypeData non-null) and keeps only what the XML form holds, so
        /// duty-cycle timer state is not copied.
        /// </summary>
        public object Clone()
        {
            XmlDocument xmlStore = new XmlDocument();
            xmlStore.AppendChild(xmlStore.CreateXmlDeclaration(
                "1.0",
                "utf-8",
                "yes"));
            XmlNode rootNode = xmlStore.AppendChild(xmlStore.CreateElement(
                "Root"));

            ToXml(rootNode);
            return new TestInfo(rootNode);
        }

        #endregion

        /// <summary>
        /// A single reading: elapsed time (used as seconds by the exports), voltage, current and
        /// temperature, with 999 as the no-reading temperature. Values are set only in the
        /// constructor and are read-only afterwards.
        /// </summary>
        public class CBASample
        {
            long m_Time;
            double m_Voltage;
            double m_Current;
            double m_Temperature;

            public CBASample(long Time, double Voltage, double Current, double Temperature)
            {
                m_Time = Time;
                m_Voltage = Voltage;
                m_Current = Current;
                m_Temperature = Temperature;
            }

            public long Time
            {
                get { return m_Time; }
            }

            public double Voltage
            {
                get { return m_Voltage; }
            }

            public double Current
            {
                get { return m_Current; }
            }

            public double Temperature
            {
                get { return m_Temperature; }
            }
        }

        /// <summary>
        /// Base for the per-test-type settings. It stores the TestType and owns both the XML
        /// dispatch (FromXml, which picks a subclass) and the XML write, which sets the Name
        /// attribute and then lets the subclass add its children through OnToXml.
        /// </summary>
        public abstract class TestTypeData
        {
            private const string mc_Discharge = "Discharge";
            private const string mc_ChargeMonitor = "ChargeMonitor";
            private const string mc_DutyCycle = "DutyCycle";
            private const string mc_ConstantPower = "ConstantPower";
            private const string mc_Ragone = "Ragone";
            private TestType m_TestType;

            public TestTypeData(TestType Type)
            {
                m_TestType = Type;
            }

            public TestType Type
            {
                get { return m_TestType; }
            }

            /// <summary>
            /// Protected setter lets a subclass change the stored type, while the public Type
            /// property stays read-only.
            /// </summary>
            protected TestType BaseTestType
            {
                get { return m_TestType; }
                set { m_TestType = value; }
            }

            /// <summary>
            /// Chooses the subclass from the Name attribute, which must be present or the lookup
            /// throws.
            /// </summary>
            public static TestInfo.TestTypeData FromXml(XmlNode FromNode)
            {
                String strTestType = FromNode.Attributes[mc_TestTypeName].Value;
                // Exact, case-sensitive match; any other name, including "Ragone", returns null.
                switch (strTestType)
                {
                    case mc_Discharge:
                        return new TestInfo.DischargeTestTypeData(FromNode);
                    case mc_ChargeMonitor:
                        return new TestInfo.ChargeMonitorTestTypeData(FromNode);
                    case mc_DutyCycle:
                        return new TestInfo.DutyCycleTestTypeData(FromNode);
                    case mc_ConstantPower:
                        return new TestInfo.ConstantPowerTestTypeData(FromNode);
                }
                return null;
            }

            public void ToXml(XmlNode ToNode)
            {
                XmlAttribute attName = ToNode.OwnerDocument.CreateAttribute(mc_TestTypeName);
                // The tag is chosen from the runtime class name, so renaming a subclass leaves its
                // Name attribute unset, and FromXml then cannot recognise the saved element.
                switch (GetType().Name)
                {
                    case "DischargeTestTypeData":
                        attName.Value = TestInfo.TestTypeData.mc_Discharge;
                        break;
                    case "ChargeMonitorTestTypeData":
                        attName.Value = TestInfo.TestTypeData.mc_ChargeMonitor;
                        break;
                    case "DutyCycleTestTypeData":
                        attName.Value = TestInfo.TestTypeData.mc_DutyCycle;
                        break;
                    case "ConstantPowerTestTypeData":
                        attName.Value = TestInfo.TestTypeData.mc_ConstantPower;
                        break;
                    case "RagoneTestTypeData":
                        attName.Value = TestInfo.TestTypeData.mc_Ragone;
                        break;
                }
                ToNode.Attributes.Append(attName);

                // Runs after the attribute is added, so subclasses only append child elements.
                OnToXml(ToNode);
            }

            /// <summary>
            /// Base hook that writes nothing; each override writes its own elements and then calls
            /// this.
            /// </summary>
            protected virtual void OnToXml(XmlNode ToNode)
            {
            }
        }

        /// <summary>
        /// Discharge settings: test current, graph type, whether to graph temperature, and an
        /// optional recovery phase with its duration.
        /// </summary>
        public class DischargeTestTypeData : TestInfo.TestTypeData
        {
            private const string mc_Current = "Current";
            private const string mc_Graph = "Graph";
            private const string mc_GraphTemp = "GraphTemp";
            private const string mc_Recovery = "Recovery";
            private const string mc_RecoveryDur = "RecoveryDur";
            private double m_Current;
            private GraphType m_GraphType;
            private bool m_GraphTemp;
            private bool m_Recovery;
            private int m_RecoveryDur;

            public DischargeTestTypeData()
                : base(TestType.Discharge)
            {
                m_Current = 0.0;
                m_GraphType = IXMENEX.GraphType.AmpHrs;
                m_GraphTemp = false;
                m_Recovery = false;
                m_RecoveryDur = 0;
            }

            public DischargeTestTypeData(double Current, GraphType GraphType, bool GraphTemp, 
                bool Recovery, int RecoveryDur)
                : base(TestType.Discharge)
            {
                m_Current = Current;
                m_GraphType = GraphType;
                m_GraphTemp = GraphTemp;
                m_Recovery = Recovery;
                m_RecoveryDur = RecoveryDur;
            }

            /// <summary>
            /// Reads child elements in any order, ignoring case. A missing element leaves that
            /// field at its C# default (0, false, or the enum's zero value) rather than the values
            /// the parameterless constructor sets.
            /// </summary>
            public DischargeTestTypeData(XmlNode FromNode)
                : base(TestType.Discharge)
            {
                foreach (XmlNode node in FromNode)
                {
                    if (node.Name.Equals(mc_Current, StringComparison.OrdinalIgnoreCase))
                    {
                        m_Current = XmlConvert.ToDouble(node.InnerText);
                    }
                    else if (node.Name.Equals(mc_Graph, StringComparison.OrdinalIgnoreCase))
                    {
                        // An unknown graph name makes Enum.Parse throw, which aborts the enclosing
                        // TestInfo load.
                        m_GraphType = (GraphType)Enum.Parse(typeof(GraphType), node.InnerText);
                    }
                    else if (node.Name.Equals(mc_GraphTemp, StringComparison.OrdinalIgnoreCase))
                    {
                        m_GraphTemp = XmlConvert.ToBoolean(node.InnerText);
                    }
                    else if (node.Name.Equals(mc_Recovery, StringComparison.OrdinalIgnoreCase))
                    {
                        m_Recovery = XmlConvert.ToBoolean(node.InnerText);
                    }
                    else if (node.Name.Equals(mc_RecoveryDur, StringComparison.OrdinalIgnoreCase))
                    {
                        m_RecoveryDur = XmlConvert.ToInt32(node.InnerText);
                    }
                }
            }

            /// <summary>
            /// Writes all five fields every time, so a reload restores each of them.
            /// </summary>
            protected override void OnToXml(XmlNode ToNode)
            {
                XmlNode currNode = ToNode.OwnerDocument.CreateNode(XmlNodeType.Element, mc_Current, null);
                currNode.InnerText = XmlConvert.ToString(m_Current);
                ToNode.AppendChild(currNode);

                XmlNode graphNode = ToNode.OwnerDocument.CreateNode(XmlNodeType.Element, mc_Graph, null);
                graphNode.InnerText = Enum.GetName(typeof(GraphType), m_GraphType);
                ToNode.AppendChild(graphNode);

                XmlNode graphtempNode = ToNode.OwnerDocument.CreateNode(XmlNodeType.Element, mc_GraphTemp, null);
                graphtempNode.InnerText = XmlConvert.ToString(m_GraphTemp);
                ToNode.AppendChild(graphtempNode);

                XmlNode recoveryNode = ToNode.OwnerDocument.CreateNode(XmlNodeType.Element, mc_Recovery, null);
                recoveryNode.InnerText = XmlConvert.ToString(m_Recovery);
                ToNode.AppendChild(recoveryNode);

                XmlNode recdurNode = ToNode.OwnerDocument.CreateNode(XmlNodeType.Element, mc_RecoveryDur, null);
                recdurNode.InnerText = XmlConvert.ToString(m_RecoveryDur);
                ToNode.AppendChild(recdurNode);

                base.OnToXml(ToNode);
            }

            public double Current
            {
                get
                {
                    return m_Current;
                }
                set
                {
                    m_Current = value;
                }
            }

            public GraphType GraphType
            {
                get
                {
                    return m_GraphType;
                }
                set
                {
                    m_GraphType = value;
                }
            }

            public bool GraphTemp
            {
                get
                {
                    return m_GraphTemp;
                }
                set
                {
                    m_GraphTemp = value;
                }
            }

            public bool Recovery
            {
                get
                {
                    return m_Recovery;
                }
                set
                {
                    m_Recovery = value;
                }
            }

            public int RecoveryDur
            {
                get
                {
                    return m_RecoveryDur;
                }
                set
                {
                    m_RecoveryDur = value;
                }
            }
        }

        /// <summary>
        /// Charge-monitor settings: a maximum time, the graph type and the temperature-graph flag.
        /// </summary>
        public class ChargeMonitorTestTypeData : TestInfo.TestTypeData
        {
            private const string mc_MaxTime = "MaxTime";
            private const string mc_Graph = "Graph";
            private const string mc_GraphTemp = "GraphTemp";
            private double m_MaxTime;
            private GraphType m_GraphType;
            private bool m_GraphTemp;

            /// <summary>
            /// GraphTemp is not set here and stays false.
            /// </summary>
            public ChargeMonitorTestTypeData()
                : base(TestType.ChargeMonitor)
            {
                m_MaxTime = 0.0;
                m_GraphType = GraphType.Minutes;
            }

            public ChargeMonitorTestTypeData(double MaxTime, GraphType GraphType, bool GraphTemp)
                : base(TestType.ChargeMonitor)
            {
                m_MaxTime = MaxTime;
                m_GraphType = GraphType;
                m_GraphTemp = GraphTemp;
            }

            /// <summary>
            /// Same lenient, case-insensitive reading as the other subclasses; missing elements
            /// keep C# defaults.
            /// </summary>
            public ChargeMonitorTestTypeData(XmlNode FromNode)
                : base(TestType.ChargeMonitor)
            {
                foreach (XmlNode node in FromNode)
                {
                    if (node.Name.Equals(mc_MaxTime, StringComparison.OrdinalIgnoreCase))
                    {
                        m_MaxTime = XmlConvert.ToDouble(node.InnerText);
                    }
                    else if (node.Name.Equals(mc_Graph, StringComparison.OrdinalIgnoreCase))
                    {
                        m_GraphType = (GraphType)Enum.Parse(typeof(GraphType), node.InnerText);
                    }
                    else if (node.Name.Equals(mc_GraphTemp, StringComparison.OrdinalIgnoreCase))
                    {
                        m_GraphTemp = XmlConvert.ToBoolean(node.InnerText);
                    }
                }
            }

            protected override void OnToXml(XmlNode ToNode)
            {
                XmlNode timeNode = ToNode.OwnerDocument.CreateNode(XmlNodeType.Element, mc_MaxTime, null);
                timeNode.InnerText = XmlConvert.ToString(m_MaxTime);
                ToNode.AppendChild(timeNode);

                XmlNode graphNode = ToNode.OwnerDocument.CreateNode(XmlNodeType.Element, mc_Graph, null);
                graphNode.InnerText = Enum.GetName(typeof(GraphType), m_GraphType);
                ToNode.AppendChild(graphNode);

                XmlNode graphtempNode = ToNode.OwnerDocument.CreateNode(XmlNodeType.Element, mc_GraphTemp, null);
                graphtempNode.InnerText = XmlConvert.ToString(m_GraphTemp);
                ToNode.AppendChild(graphtempNode);

                base.OnToXml(ToNode);
            }

            public double MaxTime
            {
                get
                {
                    return m_MaxTime;
                }
                set
                {
                    m_MaxTime = value;
                }
            }
            
            public GraphType GraphType
            {
                get
                {
                    return m_GraphType;
                }
                set
                {
                    m_GraphType = value;
                }
            }

            public bool GraphTemp
            {
                get
                {
                    return m_GraphTemp;
                }
                set
                {
                    m_GraphTemp = value;
                }
            }
        }

        /// <summary>
        /// Duty-cycle settings (current, on and off periods in seconds, graph type) plus a timer
        /// that UpdateDutyCycle steps through on, switch-off, off and switch-on.
        /// </summary>
        public class DutyCycleTestTypeData : TestInfo.TestTypeData
        {
            private const string mc_Current = "Current";
            private const string mc_PeriodOn = "PeriodOn";
            private const string mc_PeriodOff = "PeriodOff";
            private const string mc_Graph = "Graph";
            private double m_Current;
            private int m_PeriodOn;
            private int m_PeriodOff;
            private GraphType m_GraphType;
            /// <summary>
            /// Timer state is kept in memory only: it is never written by OnToXml, so clones and
            /// reloaded tests start with default values until ResetDutyCycle runs.
            /// </summary>
            private DateTime m_PeriodStartTime;
            private TestInfo.DutyCycleTestTypeData.DutyCycleState m_LastState;

            /// <summary>
            /// Off and On are steady phases; SwitchOff and SwitchOn are each returned for exactly
            /// one UpdateDutyCycle call, at the point where the phase changes.
            /// </summary>
            public enum DutyCycleState { Off, SwitchOff, On, SwitchOn }

            public DutyCycleTestTypeData()
                : base(TestType.DutyCycle)
            {
                m_Current = 0.0;
                m_PeriodOn = 0;
                m_PeriodOff = 0;
                m_GraphType = GraphType.AmpHrs;
            }

            public DutyCycleTestTypeData(double Current, int PeriodOn, int PeriodOff, GraphType GraphType)
                : base(TestType.DutyCycle)
            {
                m_Current = Current;
                m_PeriodOn = PeriodOn;
                m_PeriodOff = PeriodOff;
                m_GraphType = GraphType;
            }

            public DutyCycleTestTypeData(XmlNode FromNode)
                : base(TestType.DutyCycle)
            {
                foreach (XmlNode node in FromNode)
                {
                    if (node.Name.Equals(mc_Current, StringComparison.OrdinalIgnoreCase))
                    {
                        m_Current = XmlConvert.ToDouble(node.InnerText);
                    }
                    else if (node.Name.Equals(mc_PeriodOn, StringComparison.OrdinalIgnoreCase))
                    {
                        m_PeriodOn = XmlConvert.ToInt32(node.InnerText);
                    }
                    else if (node.Name.Equals(mc_PeriodOff, StringComparison.OrdinalIgnoreCase))
                    {
                        m_PeriodOff = XmlConvert.ToInt32(node.InnerText);
                    }
                    else if (node.Name.Equals(mc_Graph, StringComparison.OrdinalIgnoreCase))
                    {
                        m_GraphType = (GraphType)Enum.Parse(typeof(GraphType), node.InnerText);
                    }
                }
            }

            protected override void OnToXml(XmlNode ToNode)
            {
                XmlNode currNode = ToNode.OwnerDocument.CreateNode(XmlNodeType.Element, mc_Current, null);
                currNode.InnerText = XmlConvert.ToString(m_Current);
                ToNode.AppendChild(currNode);

                XmlNode onNode = ToNode.OwnerDocument.CreateNode(XmlNodeType.Element, mc_PeriodOn, null);
                onNode.InnerText = XmlConvert.ToString(m_PeriodOn);
                ToNode.AppendChild(onNode);

                XmlNode offNode = ToNode.OwnerDocument.CreateNode(XmlNodeType.Element, mc_PeriodOff, null);
                offNode.InnerText = XmlConvert.ToString(m_PeriodOff);
                ToNode.AppendChild(offNode);

                XmlNode graphNode = ToNode.OwnerDocument.CreateNode(XmlNodeType.Element, mc_Graph, null);
                graphNode.InnerText = Enum.GetName(typeof(GraphType), m_GraphType);
                ToNode.AppendChild(graphNode);

                base.OnToXml(ToNode);
            }

            public double Current
            {
                get
                {
                    return m_Current;
                }
                set
                {
                    m_Current = value;
                }
            }

            public int PeriodOn
            {
                get
                {
                    return m_PeriodOn;
                }
                set
                {
                    m_PeriodOn = value;
                }
            }

            public int PeriodOff
            {
                get
                {
                    return m_PeriodOff;
                }
                set
                {
                    m_PeriodOff = value;
                }
            }

            public GraphType GraphType
            {
                get
                {
                    return m_GraphType;
                }
                set
                {
                    m_GraphType = value;
                }
            }

            /// <summary>
            /// Starts the cycle in the On phase from the current time. If it is skipped, the start
            /// time is DateTime's default and the state is Off, so the first update returns
            /// SwitchOn at once.
            /// </summary>
            public void ResetDutyCycle()
            {
                m_LastState = DutyCycleState.On;
                m_PeriodStartTime = DateTime.Now;
            }

            /// <summary>
            /// Meant to be polled repeatedly. Each call measures the whole seconds since the
            /// current phase began and may move to the next state. For example, with PeriodOn=10
            /// and PeriodOff=5 and a reset at t=0: a call at t=10.3 returns SwitchOff, the next
            /// returns Off, a call at t=15.2 returns SwitchOn, and the next returns On.
            /// </summary>
            public DutyCycleState UpdateDutyCycle()
            {
                double dTime = (DateTime.Now - m_PeriodStartTime).TotalSeconds;

                switch (m_LastState)
                {
                    case DutyCycleState.Off:
                        // The elapsed time is truncated, so 4.9 s counts as 4 and the phase ends
                        // only when a whole PeriodOff has passed.
                        if ((int)dTime >= m_PeriodOff)
                        {
                            // Increment time
                            m_PeriodStartTime = m_PeriodStartTime.AddSeconds(m_PeriodOff);
                            return (m_LastState = DutyCycleState.SwitchOn);
                        }
                        return m_LastState;
                    // A switch state turns into its steady phase on the next call, with no time
                    // check.
                    case DutyCycleState.SwitchOff:
                        return (m_LastState = DutyCycleState.Off);
                    case DutyCycleState.On:
                        // Same check for the on phase against PeriodOn; a PeriodOn of 0 switches
                        // off on the first call after a reset.
                        if ((int)dTime >= m_PeriodOn)
                        {
                            // Increment time
                            m_PeriodStartTime = m_PeriodStartTime.AddSeconds(m_PeriodOn);
                            return (m_LastState = DutyCycleState.SwitchOff);
                        }
                        return m_LastState;
                    case DutyCycleState.SwitchOn:
                        return (m_LastState = DutyCycleState.On);
                }

                return m_LastState;
            }
        }

        /// <summary>
        /// Constant-power settings: the target power, which ExportCSV labels in watts, and the
        /// graph type.
        /// </summary>
        public class ConstantPowerTestTypeData : TestInfo.TestTypeData
        {
            private const string mc_Power = "Power";
            private const string mc_Graph = "Graph";
            private double m_Power;
            private GraphType m_GraphType;

            public ConstantPowerTestTypeData()
                : base(TestType.ConstantPower)
            {
                m_Power = 0.0;
                m_GraphType = GraphType.AmpHrs;
            }

            public ConstantPowerTestTypeData(double Power, GraphType GraphType)
                : base(TestType.ConstantPower)
            {
                m_Power = Power;
                m_GraphType = GraphType;
            }

            /// <summary>
            /// Reads Power and Graph ignoring case; a missing element leaves that field at its C#
            /// default.
            /// </summary>
            public ConstantPowerTestTypeData(XmlNode FromNode)
                : base(TestType.ConstantPower)
            {
                foreach (XmlNode node in FromNode)
                {
                    if (node.Name.Equals(mc_Power, StringComparison.OrdinalIgnoreCase))
                    {
                        m_Power = XmlConvert.ToDouble(node.InnerText);
                    }
                    else if (node.Name.Equals(mc_Graph, StringComparison.OrdinalIgnoreCase))
                    {
                        m_GraphType = (GraphType)Enum.Parse(typeof(GraphType), node.InnerText);
                    }
                }
            }

            /// <summary>
            /// Writes Power and then Graph, the two names the XML constructor reads back.
            /// </summary>
            protected override void OnToXml(XmlNode ToNode)
            {
                XmlNode wattsNode = ToNode.OwnerDocument.CreateNode(XmlNodeType.Element, mc_Power, null);
                wattsNode.InnerText = XmlConvert.ToString(m_Power);
                ToNode.AppendChild(wattsNode);

                XmlNode graphNode = ToNode.OwnerDocument.CreateNode(XmlNodeType.Element, mc_Graph, null);
                graphNode.InnerText = Enum.GetName(typeof(GraphType), m_GraphType);
                ToNode.AppendChild(graphNode);

                base.OnToXml(ToNode);
            }

            public double Power
            {
                get
                {
                    return m_Power;
                }
                set
                {
                    m_Power = value;
                }
            }

            public GraphType GraphType
            {
                get
                {
                    return m_GraphType;
                }
                set
                {
                    m_GraphType = value;
                }
            }
        }
    }
}
