/*
 * Keeps the last Size values in a ring buffer and gives their mean. Add, Mean and Reset all lock
 * the value array, so they can be called from different threads.
 */
using System;

namespace IXMENEX
{
    /// <summary>
    /// Mean of the last Size values added; 0 before any value.
    /// </summary>
    public class RollingAverage
    {
        private readonly double[] m_Values;
        private int m_Count;
        private int m_Next;

        public RollingAverage(int Size)
        {
            // A Size of zero or less still gets one slot, so Mean is then the last value added.
            m_Values = new double[Math.Max(Size, 1)];
        }

        public void Add(double Value)
        {
            lock (m_Values)
            {
                m_Values[m_Next] = Value;
                // The write position wraps: with Size 3, the fourth value overwrites slot 0.
                m_Next = (m_Next + 1) % m_Values.Length;
                if (m_Count < m_Values.Length)
                {
                    m_Count++;
                }
            }
        }

        public double Mean
        {
            get
            {
                lock (m_Values)
                {
                    if (m_Count == 0)
                    {
                        return 0;
                    }
                    double Sum = 0;
                    // Slots 0 to m_Count - 1 are always the filled ones, because filling starts at
                    // slot 0 and m_Count stops at the array length.
                    for (int i = 0; i < m_Count; i++)
                    {
                        Sum += m_Values[i];
                    }
                    return Sum / m_Count;
                }
            }
        }

        public void Reset()
        {
            lock (m_Values)
            {
                // Old values stay in the array but are hidden, because only m_Count slots are
                // summed.
                m_Count = 0;
                m_Next = 0;
            }
        }
    }
}
