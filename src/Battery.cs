/*
 * Describes a battery pack as a chemistry, a cell count and a capacity in Ah, and derives its
 * voltages, peak load current, cell counts and display strings from a per-chemistry table. Each
 * instance fills its own table in the constructor, indexed by the BatteryType value. Every derived
 * member looks up the row for the current type and scales it by the cell count or the capacity.
 * The type is fixed at construction, while cell count and capacity can be changed later and count
 * from the next read.
 */
using System;

namespace IXMENEX
{
  class Battery
  {
    private BatteryProp[] m_BatteryData;
    private BatteryType m_BatteryType;
    private int m_NumCells;
    private double m_Capacity;

    public Battery(BatteryType Type)
    {
      // The table must be filled before any derived member is read; a new pack starts as 4 cells
      // of 1.0 Ah.
      InitBatteryData();
      m_BatteryType = Type;
      m_NumCells = 4;
      m_Capacity = 1.0;
    }

    private void InitBatteryData()
    {
      // Nine slots, one for each BatteryType value from 0 to 8; a type cast from any other number
      // throws IndexOutOfRangeException on lookup.
      m_BatteryData = new BatteryProp[9];

      // The arguments are the name, the nominal cell voltage, the minimum cell voltage and the
      // peak load current per Ah of capacity.
      m_BatteryData[(int)BatteryType.LeadAcid] = new BatteryProp("Lead Acid", 2.20, 1.75, 5.0);
      m_BatteryData[(int)BatteryType.NiCd] = new BatteryProp("NiCd", 1.35, 0.90, 20.0);
      m_BatteryData[(int)BatteryType.NiMh] = new BatteryProp("NiMH", 1.35, 0.90, 5.0);
      m_BatteryData[(int)BatteryType.LiIon] = new BatteryProp("Li-ion", 3.60, 2.8, 2.0);
      m_BatteryData[(int)BatteryType.CarbonZinc] = new BatteryProp("Carbon-Zinc", 1.50, 0.90, 20.0);
      m_BatteryData[(int)BatteryType.Alkaline] = new BatteryProp("Alkaline", 1.50, 1.10, .5);
      m_BatteryData[(int)BatteryType.LiPoly] = new BatteryProp("Li-poly", 3.70, 2.8, 2.0);
      m_BatteryData[(int)BatteryType.LiFePO4] = new BatteryProp("LiFePO4", 3.30, 2.0, 10.0);
      m_BatteryData[(int)BatteryType.Other] = new BatteryProp("Other/Custom", 3.70, 2.8, 2.0);
    }

    public double Capacity
    {
      get { return m_Capacity; }
      set { m_Capacity = value; }
    }

    public double PeakLoadCurrent
    {
      get
      {
        BatteryProp bp = m_BatteryData[(int)m_BatteryType];
        // Scales the per-Ah figure by capacity: Lead Acid at 2.0 Ah gives 5.0 * 2.0 = 10.0.
        return bp.PeakLoadCurrent * m_Capacity;
      }
    }

    public string ShortSummaryString
    {
      get
      {
        BatteryProp bp = m_BatteryData[(int)m_BatteryType];
        return m_NumCells.ToString("0") + " " + bp.Name + " " +
          ((m_NumCells == 1) ? "cell" : "cells") + ", " + m_Capacity.ToString("0.0") + " Ah";

      }
    }

    public string SummaryString
    {
      get
      {
        BatteryProp bp = m_BatteryData[(int)m_BatteryType];
        // With 4 NiMH cells at 1.0 Ah this reads "4 NiMH cells (5.40 V), 1.00 Ah", formatted in
        // the current culture; a single cell switches to the singular.
        return m_NumCells.ToString("0") + " " + bp.Name + " " +
          ((m_NumCells == 1) ? "cell" : "cells") + " (" + NominalVoltage.ToString("0.00") + " V), " +
          m_Capacity.ToString("0.00") + " Ah";
      }
    }

    public string BatteryTypeName
    {
      get { return m_BatteryData[(int)m_BatteryType].Name; }
    }

    public string GetTypeName(BatteryType Type)
    {
      return m_BatteryData[(int)Type].Name;
    }

    public BatteryType Type
    {
      get { return m_BatteryType; }
    }

    public double MinDischargeVoltage
    {
      get 
      {
        BatteryProp bp = m_BatteryData[(int)m_BatteryType];
        return bp.MinCellVoltage * m_NumCells;
      }
    }

    public double NominalVoltage
    {
      get
      {
        BatteryProp bp = m_BatteryData[(int)m_BatteryType];
        return bp.CellVoltage * m_NumCells;
      }
    }

    public int NumCells
    {
      get { return m_NumCells; }
      set { m_NumCells = value; }
    }

    public int CalculatedCells(double Voltage)
    {
      BatteryProp bp = m_BatteryData[(int)m_BatteryType];
      // Rounds to the nearest whole cell count and never returns less than 1: Lead Acid at 12.0 V
      // gives 12.0 / 2.20 + 0.5 = 5.95, which truncates to 5, while 0 V gives 1.
      return Math.Max((int)(Voltage / bp.CellVoltage + 0.5), 1);
    }

    private class BatteryProp
    {
      private string m_Name;
      private double m_CellVoltage;
      private double m_MinCellVoltage;
      private double m_PeakLoadCurrent;

      public BatteryProp(string Name, double CellVoltage, double MinCellVoltage, double PeakLoadCurrent)
      {
        m_Name = Name;
        m_CellVoltage = CellVoltage;
        m_MinCellVoltage = MinCellVoltage;
        m_PeakLoadCurrent = PeakLoadCurrent;
      }

      public string Name
      {
        get { return m_Name; }
      }

      public double CellVoltage
      {
        get { return m_CellVoltage; }
      }

      public double MinCellVoltage
      {
        get { return m_MinCellVoltage; }
      }

      public double PeakLoadCurrent
      {
        get { return m_PeakLoadCurrent; }
      }
    }
  }
}
