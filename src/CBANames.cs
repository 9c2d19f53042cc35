/*
 * Keeps an ordered list of name and serial-number pairs and converts it to and from one
 * tab-separated string, in which names and serials alternate.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.IO.Ports;

namespace IXMENEX
{
    class CBANames : System.Collections.CollectionBase // Name-Serial pair tuples
    {
        public CBANames(string Buffer)
        {
            Parse(Buffer);
        }

        public CBANames() { }

        public CBAName Add(CBAName NewName)
        {
            List.Add(NewName);
            return NewName;
        }

        public void Remove(CBAName RemoveName)
        {
            List.Remove(RemoveName);
        }

        public CBAName this[int index]
        {
            get
            {
                return (CBAName)List[index];
            }
            set
            {
                List[index] = value;
            }
        }

        /// <summary>
        /// Replaces the contents with the pairs read from Buffer, taking elements two at a time as
        /// name then serial. A pair whose serial is not a UInt16 is skipped and a trailing unpaired
        /// name is dropped, so "A\t1\tB\tx\tC" yields only (A, 1); an empty string yields nothing.
        /// </summary>
        public void Parse(string Buffer)
        {
            List.Clear();

            string[] parts = Buffer.Split('\t');
            for (int i = 0; i + 1 < parts.Length; i = i + 2)
            {
                UInt16 serial;
                if (UInt16.TryParse(parts[i + 1], out serial))
                {
                    Add(new CBAName(parts[i], serial));
                }
            }
        }

        /// <summary>
        /// Writes the pairs back in the form Parse reads, with a tab between every element, so a
        /// list whose names hold no tabs round-trips; an empty list gives an empty string.
        /// </summary>
        public override string ToString()
        {
            StringBuilder theBuilder = new StringBuilder();
            foreach (CBAName theName in List)
            {
                if (theBuilder.Length > 0) theBuilder.Append('\t');
                theBuilder.Append(theName.Name);
                theBuilder.Append('\t');
                theBuilder.Append(theName.Serial.ToString("0"));
            }
            return theBuilder.ToString();
        }

    }

    class CBAName
    {
        private string m_Name;
        private UInt16 m_Serial;

        public CBAName(string Name, UInt16 Serial) 
        {
            m_Name = Name;
            m_Serial = Serial;
        }

        public string Name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        public UInt16 Serial
        {
            get { return m_Serial; }
        }
    }

}
