/*
 * Holds the tests of a document and the named test profiles, and moves both to and from XML. The
 * Tests collection reads and writes one Test element for each TestInfo. TestProfile serializes a
 * single TestInfo through IXmlSerializable by using the same Test layout and moving its attributes
 * and children onto the serializer's own element. ChartProperties is a plain settings holder whose
 * title starts empty and whose flags and ranges start at false and 0.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace IXMENEX
{
  class Tests : System.Collections.CollectionBase, XmlStore
  {
    private const string mc_Test = "Test";
    
    public Tests()
    {
    }

    public Tests(XmlNode FromNode)
    {
      FromXml(FromNode);
    }

    public TestInfo Add(TestInfo NewTest)
    {
      List.Add(NewTest);
      return NewTest;
    }

    public TestInfo this[int index]
    {
      get { return (TestInfo)List[index]; }
      set { List[index] = value; }
    }

    public bool Contains(TestInfo ContainsTest)
    {
      return List.Contains(ContainsTest);
    }

    public int IndexOf(TestInfo IndexTest)
    {
      return List.IndexOf(IndexTest);
    }

    public void Remove(TestInfo RemoveTest)
    {
      List.Remove(RemoveTest);
    }

    public void FromV1(V1Doc doc)
    {
      // Converts each test of an older V1Doc and appends it, in the order the document lists them.
      foreach (V1Doc.V1Test t in doc.Tests)
      {
        Add(new TestInfo(t));
      }
    }

    public void FromXml(XmlNode FromNode)
    {
      // Adds to whatever the collection already holds; only child elements named Test are read,
      // and any other node is skipped.
      foreach (XmlNode node in FromNode.ChildNodes)
      {
        if (node.Name == mc_Test)
        {
          Add(new TestInfo(node));
        }
      }
    }

    public void ToXml(XmlNode TestsNode)
    {
      XmlNode node;
      foreach (TestInfo test in List)
      {
        // The target node must belong to a document, since new elements are created through its
        // OwnerDocument; entries are written in list order.
        node = TestsNode.AppendChild(TestsNode.OwnerDocument.CreateNode(XmlNodeType.Element, mc_Test, null));
        test.ToXml(node);
      }
    }
  }

  public class ChartProperties
  {
    private string m_sTitle;
    private bool m_ShowLegend, m_ShowGridLines, m_ShowCutoffVoltage;
    private bool m_ShowXAxisScrollbar, m_ShowYAxisScrollbar;
    private bool m_ManualXRange;
    private double m_MinX, m_MaxX;
    private bool m_ManualYRange;
    private double m_MinY, m_MaxY;

    public ChartProperties()
    {
      m_sTitle = "";
    }

    public string Title
    {
      get {return m_sTitle;}
      set { m_sTitle = value; }

    }

    public bool ShowLegend
    {
      get { return m_ShowLegend; }
      set { m_ShowLegend = value; }
    }

    public bool ShowGridLines
    {
      get { return m_ShowGridLines; }
      set { m_ShowGridLines = value; }
    }

    public bool ShowCutoffVoltage
    {
      get { return m_ShowCutoffVoltage; }
      set { m_ShowCutoffVoltage = value; }
    }

    public bool ShowXAxisScrollbar
    {
      get { return m_ShowXAxisScrollbar; }
      set { m_ShowXAxisScrollbar = value; }
    }

    public bool ShowYAxisScrollbar
    {
      get { return m_ShowYAxisScrollbar; }
      set { m_ShowYAxisScrollbar = value; }
    }

    public bool ManualXRange
    {
      get { return m_ManualXRange; }
      set { m_ManualXRange = value; }
    }

    public double MinX
    {
      get { return m_MinX; }
      set { m_MinX = value; }
    }

    public double MaxX
    {
      get { return m_MaxX; }
      set { m_MaxX = value; }
    }

    public bool ManualYRange
    {
      get { return m_ManualYRange; }
      set { m_ManualYRange = value; }
    }

    public double MinY
    {
      get { return m_MinY; }
      set { m_MinY = value; }
    }

    public double MaxY
    {
      get { return m_MaxY; }
      set { m_MaxY = value; }
    }
  }

  /// <summary>
  /// Named test settings that fill the test properties dialog. They are stored as a Test element
  /// the way a document stores its tests, with no samples.
  /// </summary>
  public class TestProfile : IXmlSerializable
  {
    private string m_Name;
    private TestInfo m_Settings;

    public TestProfile()
    {
    }

    public TestProfile(string Name, TestInfo Settings)
    {
      m_Name = Name;
      m_Settings = Settings;
    }

    public string Name
    {
      get { return m_Name; }
      set { m_Name = value; }
    }

    public TestInfo Settings
    {
      get { return m_Settings; }
      set { m_Settings = value; }
    }

    public XmlSchema GetSchema()
    {
      return null;
    }

    public void ReadXml(XmlReader Reader)
    {
      m_Name = Reader.GetAttribute("Profile");
      // ReadNode consumes the whole current element, with its attributes and children, and leaves
      // the reader after it. TestInfo is therefore built from the same element that carried the
      // Profile attribute.
      XmlNode Node = new XmlDocument().ReadNode(Reader);
      m_Settings = new TestInfo(Node);
    }

    public void WriteXml(XmlWriter Writer)
    {
      Writer.WriteAttributeString("Profile", m_Name);
      // The test is first written into a scratch Test element, because TestInfo.ToXml needs an
      // XmlNode and the serializer has already opened its own element.
      XmlDocument Doc = new XmlDocument();
      XmlNode Node = Doc.AppendChild(Doc.CreateElement("Test"));
      m_Settings.ToXml(Node);
      // Attributes are copied before any child is written, because an XmlWriter accepts attributes
      // only before the element's content.
      foreach (XmlAttribute Att in Node.Attributes)
      {
        Writer.WriteAttributeString(Att.Name, Att.Value);
      }
      foreach (XmlNode Child in Node.ChildNodes)
      {
        Child.WriteTo(Writer);
      }
    }
  }
}
