/*
 * Declares the shared enumerations, an event handler delegate, and an interface for objects that
 * save themselves to XML nodes and load themselves from them.
 */
using System;
using System.Xml;

namespace IXMENEX
{
  /// <summary>
  /// These values index Battery's property table, so they must stay contiguous from 0 to 8.
  /// </summary>
  public enum BatteryType
  {
    LeadAcid = 0,
    NiCd = 1,
    NiMh = 2,
    LiIon = 3,
    CarbonZinc = 4,
    Alkaline = 5,
    LiPoly = 6,
    LiFePO4 = 7,
    Other = 8
  }

  public enum GraphType
  {
    AmpHrs = 0,
    WattHrs = 1,
    Minutes = 2,
    Ragone = 3
  }

  public enum LedColor
  {
    Red = 0,
    Green = 1
  }

  public enum LicenseKeyType
  {
    None = 0,
    Professional = 1,
    MultiCBA = 2
  }

  public enum OpMode
  {
    Standard = 0,
    Professional = 1,
    MultiCBA = 2
  }

  public enum PowerAmpType
  {
    NA = 0,
    NoAmp = 1,
    Amp1 = 2,
    Amp2 = 3
  }

  public delegate void TestProfileChangedEventHandler(object sender, EventArgs e);

  public enum TestState
  {
    Stopped = 0,
    /// <summary>
    /// None and Ready are aliases of Stopped, so a value of 0 cannot tell the three apart, and
    /// neither can ToString.
    /// </summary>
    None = Stopped,
    Ready = Stopped,
    Started = 1,
    Paused = 2,
    Recovery = 3
  }

  public enum TestType
  {
    Discharge = 0,
    ChargeMonitor = 1,
    DutyCycle = 2,
    ConstantPower = 3,
    None = 4,
    Monitor = 5
  }

  interface XmlStore
  {
    void ToXml(XmlNode ToNode);
    void FromXml(XmlNode FromNode);
  }
}
