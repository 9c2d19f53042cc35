/*
 * Holds the validated license keys as a list of KeyInfo entries and converts that list to and from
 * a tab-separated string of licensee, key and name triples. Parse validates each triple and keeps
 * only the triples that pass. ToString writes the kept entries back in the same order and format.
 * A string built by ToString therefore parses back to the same entries, as long as no field
 * contains a tab.
 */
using System;
using System.Text;

namespace IXMENEX
{
  class RegisteredKeys : System.Collections.CollectionBase
  {
    public RegisteredKeys(string Buffer)
    {
      Parse(Buffer);
    }

    public RegisteredKeys()
    {
    }

    public KeyInfo Add(KeyInfo NewKeyInfo)
    {
      List.Add(NewKeyInfo);
      return NewKeyInfo;
    }

    public void Remove(KeyInfo RemoveKeyInfo)
    {
      List.Remove(RemoveKeyInfo);
    }

    public KeyInfo this[int index]
    {
      get { return (KeyInfo)List[index]; }
      set { List[index] = value; }
    }

    public bool MultiCBA
    {
      get
      {
        // Locks on the collection itself while it scans, and returns true as soon as any entry was
        // validated under the second product code.
        lock (this)
        {
          foreach (KeyInfo ki in this)
          {
            if (ki.MultiCBA)
            {
              return true;
            }
          }
        }
        return false;
      }
    }


    public void Parse(string Buffer)
    {
      // Replaces the list rather than adding to it. An empty buffer splits into one empty field,
      // so the loop never runs and the list ends up empty.
      List.Clear();

      string[] FieldArray = Buffer.Split('\t');
      int i;
      KeyInfo ki;

      // Steps three fields at a time; trailing fields that don't make up a full triple are
      // ignored, and triples that fail validation are dropped.
      for (i = 0; i + 2 < FieldArray.Length; i += 3)
      {
        ki = ValidateCBALicense(FieldArray[i], FieldArray[i + 1], FieldArray[i + 2]);
        if (ki != null)
        {
          List.Add(ki);
        }
      }
    }

    public override string ToString()
    {
      StringBuilder sb = new StringBuilder();
      foreach (KeyInfo ki in List)
      {
        if (sb.Length != 0)
        {
          sb.Append('\t');
        }
        sb.Append(ki.Licensee);
        sb.Append('\t');
        sb.Append(ki.LicenseKey);
        sb.Append('\t');
        sb.Append(ki.Name);
      }
      return sb.ToString();
    }

    public static KeyInfo ValidateCBALicense(string Licensee, string LicenseKey, string Name)
    {
      LicenseKey lk = new LicenseKey();
      lk.AddSwapBits(0, 2, 2, 4);
      lk.AddSwapBits(0, 4, 1, 6);

      DateTime dt = DateTime.MinValue;
      ushort Serial=0;
      ushort ProductCode = 0;

      for (ProductCode = 1001; ProductCode <= 1002; ProductCode++)
      {
        // Product codes 1001 and 1002 are tried in that order, and the first one that validates
        // sets the MultiCBA flag. A null result means neither code validated.
        if (lk.ValidateKey(LicenseKey, "GarlaZo CBA II", Licensee, "", ProductCode, out dt, out Serial))
        {
          return new KeyInfo(Licensee, Name, dt, Serial, LicenseKey, ProductCode == 1002);
        }
      }
      return null;
    }
  }

  class KeyInfo
  {
    private string m_Licensee;
    private string m_Name;
    private DateTime m_LicenseDate;
    private ushort m_Serial;
    private string m_LicenseKey;
    private bool m_MultiCBA;

    public KeyInfo(string Licensee, string Name, DateTime LicenseDate, ushort Serial, string LicenseKey, bool MultiCBA)
    {
      m_Licensee = Licensee;
      m_Name = Name;
      m_Serial = Serial;
      m_LicenseKey = LicenseKey;
      m_LicenseDate = LicenseDate;
      m_MultiCBA = MultiCBA;
    }

    public string Licensee
    {
      get { return m_Licensee; }
    }

    public string Name
    {
      get { return m_Name; }
      set { m_Name = value;}
    }

    public DateTime LicenseDate
    {
      get { return m_LicenseDate; }
    }

    public ushort Serial
    {
      get { return m_Serial; }
    }

    public string LicenseKey
    {
      get { return m_LicenseKey; }
    }

    public bool MultiCBA
    {
      get { return m_MultiCBA; }
    }
  }
}
