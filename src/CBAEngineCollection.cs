/*
 * Keeps a list of CBAEngine objects and derives one operating mode from their license key types,
 * recomputing it whenever an engine is added or removed or InitialConnect runs.
 */
using System;
using System.Collections;

namespace IXMENEX
{
	internal class CBAEngineCollection : System.Collections.CollectionBase
	{
		private OpMode	m_OpMode;

		public CBAEngine this[int index]
		{
			get
			{
				return ((CBAEngine)List[index]);
			}
			set
			{
				List[index] = value;
			}
		}

		public CBAEngine Add(CBAEngine NewEngine)
		{
			List.Add(NewEngine);
			CalcOperatingMode();
			return NewEngine;
		}

		public void InitialConnect()
		{
			CalcOperatingMode();
		}

		public int IndexOf(CBAEngine e)
		{
			return List.IndexOf(e);
		}
		public void Remove(CBAEngine RemoveEngine)
		{
			List.Remove(RemoveEngine);
			CalcOperatingMode();
		}
		public bool Contains(CBAEngine e)
		{
			return List.Contains(e);
		}
		public object SyncRoot
		{
			get {return List.SyncRoot;}
		}
		/// <summary>
		/// Counts only engines that are both started and attached to a parent panel.
		/// </summary>
		public int ConnectedCount
		{
			get
			{
				int			n = 0;

				foreach(CBAEngine e in this)
				{
					if(e.Started && (e.ParentPanel != null))
						n++;
				}
				return n;
			}
		}
		/// <summary>
		/// MultiCBA outranks Professional, which outranks Standard: the scan stops at the first
		/// MultiCBA key, and an empty list yields Standard. For keys Standard, Professional,
		/// MultiCBA the result is MultiCBA.
		/// </summary>
		private void CalcOperatingMode()
		{
			OpMode		m;

			m = OpMode.Standard;
			foreach(CBAEngine e in this)
			{
				if(e.KeyType == LicenseKeyType.MultiCBA)
				{
					m = OpMode.MultiCBA;
					break;
				}
				if(e.KeyType == LicenseKeyType.Professional)
					m = OpMode.Professional;
			}
			m_OpMode = m;
		}
		public OpMode OperatingMode
		{
			get
			{
				return m_OpMode;
			}
		}
		#region Retrieve Engine by Serial number
		/// <summary>
		/// Returns the first started engine with the given serial, or null; a stopped engine with
		/// that serial is skipped.
		/// </summary>
		public CBAEngine GetFromSerial(int Serial)
		{
			lock(this)
			{
				foreach(CBAEngine Engine in this)
					if((Engine.SerialNumber == Serial) && Engine.Started)
						return Engine;
			}
			return null;
		}
		#endregion
	}
}
