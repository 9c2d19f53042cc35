/*
 * Holds one detected device's index, serial and device class type; ConnectEngine uses them to
 * match existing engines and to choose which engine to build.
 */
using System;

namespace IXMENEX
{
	class ConnectInfo
	{
		private int m_Index;
		private string m_Serial;
		private Type m_DeviceType;

		public ConnectInfo(int Index, string Serial, Type DeviceType)
		{
			m_Index = Index;
			m_Serial = Serial;
			m_DeviceType = DeviceType;
		}

		public int Index
		{
			get { return m_Index; }
		}

		public string Serial
		{
			get { return m_Serial; }
		}

		public Type DeviceType
		{
			get { return m_DeviceType; }
		}
	}
}
