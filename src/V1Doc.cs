/*
 * Reads a version-1 binary test file from a stream into objects. V1Doc checks a 12-byte header,
 * then builds the declared number of V1Test objects. Each one reads straight from the shared
 * stream position, in a fixed order: test header, an embedded V1Battery, trace settings, then a
 * counted list of V1Sample records. Each constructor parses as soon as the object is created, so
 * the order of reads must match the file layout exactly; the V1File helpers do the primitive
 * reads.
 */
using System;
using System.IO;
using System.Drawing;
using System.Collections.Generic;

namespace IXMENEX
{
	public class V1Doc
	{
		#region Local Variables

		public int m_DocVersion;
		List<V1Test> m_Tests;

		#endregion

		public V1Doc(Stream FileStream)
		{
			Parse(FileStream);
		}

		#region Public Properties

		public int DocVersion
		{
			get { return m_DocVersion; }
		}

		public List<V1Test> Tests
		{
			get { return m_Tests; }
		}

		#endregion
		#region Local Functions

		/// <summary>
		/// The stream must be seekable, since Position is set after the header. A short header, a
		/// version other than 1, a test count of zero or less, or a third int other than 4 all
		/// throw the same ApplicationException.
		/// </summary>
		private void Parse(Stream FileStream)
		{
			const int c_MaxHeaderLength = 12;
			byte[] HeaderBuffer = new byte[c_MaxHeaderLength];

			//Verify the file format version
			int BytesRead = FileStream.Read(HeaderBuffer, 0, HeaderBuffer.Length);

			//Check header length
			if (BytesRead < HeaderBuffer.Length)
				throw (new ApplicationException("Not a recognized file format."));

			//Get version of file format
			m_DocVersion = BitConverter.ToInt32(HeaderBuffer, 0);
			int TestCount = BitConverter.ToInt32(HeaderBuffer, 4);
			// After the check the stream is moved back to offset 8, so the first V1Test reads this
			// same int again as its TestVersion, which is therefore 4.
			int nStructSize = BitConverter.ToInt32(HeaderBuffer, 8);

			//Make sure we can deal with this file
			if ((m_DocVersion != 1) || (TestCount <= 0) || (nStructSize != 4))
				throw (new ApplicationException("Not a recognized file format."));

			//Reset the read position to just after the file header
			FileStream.Position = 8;

			//Create test objects
			m_Tests = new List<V1Test>();

			// Tests are read back to back with no length prefix, so a layout mismatch in one test
			// shifts every later read.
			for (int i = 0; i < TestCount; i++)
				m_Tests.Add(new V1Test(FileStream));
		}

		#endregion

		#region V1Test Object

		/// <summary>
		/// The battery record nested in each test; Parse reads its nine fields in declaration
		/// order.
		/// </summary>
		public class V1Battery
		{
			#region Local Variables

			private int m_BatteryVersion;
			private string m_Name;
			private string m_Description;

			private int m_Type;
			private int m_NumCells;
			private double m_NominalVoltage;
			private double m_Capacity;
			private double m_PeakLoadCurrent;
			private double m_MinDischargeVoltage;

			#endregion

			public V1Battery(Stream FileStream)
			{
				Parse(FileStream);
			}

			#region Public Properties

			public int BatteryVersion
			{
				get { return m_BatteryVersion; }
			}

			public string Name
			{
				get { return m_Name; }
			}

			public string Description
			{
				get { return m_Description; }
			}

			public int Type
			{
				get { return m_Type; }
			}

			public int NumCells
			{
				get { return m_NumCells; }
			}

			public double NominalVoltage
			{
				get { return m_NominalVoltage; }
			}

			public double Capacity
			{
				get { return m_Capacity; }
			}

			public double PeakLoadCurrent
			{
				get { return m_PeakLoadCurrent; }
			}

			public double MinDischargeVoltage
			{
				get { return m_MinDischargeVoltage; }
			}

			#endregion
			#region Local Functions

			private void Parse(Stream FileStream)
			{
				m_BatteryVersion = V1File.ReadInt(FileStream);
				m_Name = V1File.ReadString(FileStream);
				m_Description = V1File.ReadString(FileStream);
				m_Type = V1File.ReadInt(FileStream);
				m_NumCells = V1File.ReadInt(FileStream);
				m_NominalVoltage = V1File.ReadDouble(FileStream);
				m_Capacity = V1File.ReadDouble(FileStream);
				m_PeakLoadCurrent = V1File.ReadDouble(FileStream);
				m_MinDischargeVoltage = V1File.ReadDouble(FileStream);
			}

			#endregion
		}

		/// <summary>
		/// One sample record: an int Num followed by a double Voltage.
		/// </summary>
		public class V1Sample
		{
			#region Local Variables

			private int m_Num;
			private double m_Voltage;

			#endregion

			public V1Sample(Stream FileStream)
			{
				Parse(FileStream);
			}

			#region Public Properties

			public int Num
			{
				get { return m_Num; }
			}

			public double Voltage
			{
				get { return m_Voltage; }
			}

			#endregion
			#region Local Functions

			private void Parse(Stream FileStream)
			{
				m_Num = V1File.ReadInt(FileStream);
				m_Voltage = V1File.ReadDouble(FileStream);
			}

			#endregion
		}

		public class V1Test
		{
			#region Local Variables

			private int m_TestVersion;
			private string m_Name;
			private string m_Description;
			private DateTime m_Date;

			private V1Battery m_Battery;
			private double m_DischargeRate;
			private double m_CalcCapacity;

			private int m_TraceStyle;
			private int m_TraceWidth;
			private Color m_TraceColor;

			private List<V1Sample> m_Samples;

			#endregion

			public V1Test(Stream FileStream)
			{
				Parse(FileStream);
			}

			#region Public Properties

			public int TestVersion
			{
				get { return m_TestVersion; }
			}

			public string Name
			{
				get { return m_Name; }
			}

			public string Description
			{
				get { return m_Description; }
			}

			public DateTime TestDate
			{
				get { return m_Date; }
			}

			public V1Battery Battery
			{
				get { return m_Battery; }
			}

			public double DischargeRate
			{
				get { return m_DischargeRate; }
			}

			public double CalcCapacity
			{
				get { return m_CalcCapacity; }
			}

			public int TraceStyle
			{
				get { return m_TraceStyle; }
			}

			public int TraceWidth
			{
				get { return m_TraceWidth; }
			}

			public Color TraceColor
			{
				get { return m_TraceColor; }
			}

			public List<V1Sample> Samples
			{
				get { return m_Samples; }
			}

			#endregion
			#region Local Functions

			/// <summary>
			/// The battery sits between the date and the discharge rate, so it must be parsed at
			/// exactly this point.
			/// </summary>
			private void Parse(Stream FileStream)
			{
				//Read test header
				m_TestVersion = V1File.ReadInt(FileStream);
				m_Name = V1File.ReadString(FileStream);
				m_Description = V1File.ReadString(FileStream);
				m_Date = V1File.ReadDateTime(FileStream);

				m_Battery = new V1Battery(FileStream);

				m_DischargeRate = V1File.ReadDouble(FileStream);
				m_CalcCapacity = V1File.ReadDouble(FileStream);

				m_TraceStyle = V1File.ReadInt(FileStream);
				m_TraceWidth = V1File.ReadInt(FileStream);
				m_TraceColor = V1File.ReadColor(FileStream);

				//Read test samples
				int SampleCount = V1File.ReadInt(FileStream);
				m_Samples = new List<V1Sample>();

				// A SampleCount of zero or less gives an empty list.
				for (int i = 0; i < SampleCount; i++)
					m_Samples.Add(new V1Sample(FileStream));

				//Backfill calculated capacity if needed
				if ((m_CalcCapacity == 0) && (m_Samples.Count > 0))
				{
					// Runs only when the stored capacity is exactly 0 and at least one sample
					// exists. The capacity becomes DischargeRate times the last sample's Num
					// divided by 3600: a rate of 2.0 with a last Num of 5400 gives 3.0.
					V1Sample LastSample = m_Samples[m_Samples.Count - 1];
					m_CalcCapacity = m_DischargeRate * LastSample.Num / 3600.0;
				}
			}

			#endregion
		}

		#endregion
	}
}
