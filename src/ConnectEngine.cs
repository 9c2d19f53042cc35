/*
 * Watches for USB device arrivals and keeps the shared engine collection in step with the devices
 * that are plugged in. RegisterForDeviceNotifications asks Windows to send device-interface events
 * to a window, and OnDeviceChange expects that window's WM_DEVICECHANGE messages. On an arrival,
 * CheckDevices first removes engines that are no longer started, then scans Cygnal devices and
 * then USBxpress devices. ConnectTo builds, connects and starts an engine for each device not yet
 * in the collection. Unless ConnectAll is set or the mode is MultiCBA, scanning stops as soon as
 * one engine exists. The main form gets the new engine count whenever the collection changed.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace IXMENEX
{
	internal class ConnectEngine : IDisposable
	{
		/// <summary>
		/// Filter for RegisterDeviceNotification; the constructor fills in the size and
		/// device-interface type that Windows reads.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
		private class DEV_BROADCAST_DEVICEINTERFACE
		{
			internal int dbcc_size;
			internal int dbcc_devicetype;
			internal int dbcc_reserved;
			internal Guid dbcc_classguid;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 255)]
			internal string dbcc_name;

			public DEV_BROADCAST_DEVICEINTERFACE()
			{
				// Marshal.SizeOf measures the marshalled layout, including the 255-character
				// inline name, so the size matches the block that is passed.
				dbcc_size = Marshal.SizeOf(this);
				dbcc_devicetype = DBT_DEVTYP_DEVICEINTERFACE;
			}
		}

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
		private class DEV_BROADCAST_DEVICEINTERFACE_1
		{
			internal int dbcc_size;
			internal int dbcc_devicetype;
			internal int dbcc_reserved;
			internal Guid dbcc_classguid;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 255)]
			internal string dbcc_name;
		}

		[StructLayout(LayoutKind.Sequential)]
		private class DEV_BROADCAST_HDR
		{
			internal int dbch_size;
			internal int dbch_devicetype;
			internal int dbch_reserved;
		}

		private const int DBT_DEVICEARRIVAL = 0x8000;
		private const int DBT_DEVICEREMOVECOMPLETE = 0x8004;
		private const int DBT_DEVTYP_DEVICEINTERFACE = 0x0005;
		private const int DBT_DEVTYP_HANDLE = 0x0006;
		private const int DEVICE_NOTIFY_ALL_INTERFACE_CLASSES = 0x00000004;
		private const int DEVICE_NOTIFY_SERVICE_HANDLE = 0x00000001;
		private const int DEVICE_NOTIFY_WINDOW_HANDLE = 0x00000000;

		public const int WM_DEVICECHANGE = 0x0219;

		[DllImport(@"user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
		private static extern IntPtr RegisterDeviceNotification(
				IntPtr hRecipient, IntPtr NotificationFilter, int Flags);


		/// <summary>
		/// Same Windows function, bound so the managed filter is marshalled as a pointer to a
		/// struct; a zero handle means registration failed.
		/// </summary>
		[DllImport(@"user32.dll", EntryPoint = "RegisterDeviceNotification", CharSet = CharSet.Auto, SetLastError = true)]
		private static extern IntPtr RegisterDeviceNotification_di(
				IntPtr hRecipient, [MarshalAs(UnmanagedType.LPStruct)] DEV_BROADCAST_DEVICEINTERFACE NotificationFilter, int Flags);

		[DllImport(@"user32.dll", SetLastError = true)]
		private static extern bool UnregisterDeviceNotification(IntPtr Handle);

		private CBAEngineCollection m_Engines;

		/// <summary>
		/// Zero means not registered; StopReceivingDeviceNotifications sets it back to zero, so
		/// registration can be repeated afterwards.
		/// </summary>
		private IntPtr m_NotificationHandle = IntPtr.Zero;

		public ConnectEngine(CBAEngineCollection Engines)
		{
			m_Engines = Engines;
			m_bPaused = false;
		}

		~ConnectEngine()
		{
			Dispose(false);
		}

		#region IDisposable Members

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Both explicit disposal and the finalizer end up unregistering the notification handle.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			this.StopReceivingDeviceNotifications();
		}
		#endregion


		/// <summary>
		/// While paused, CheckDevices returns before pruning or connecting, so the form is not
		/// updated either.
		/// </summary>
		private bool m_bPaused = false;
		public bool Paused
		{
			get { return m_bPaused; }
			set { m_bPaused = value; }
		}

		public void OnDeviceChange(ref Message m)
		{
			// WParam carries the event code; every code other than arrival and removal-complete is
			// ignored.
			switch (m.WParam.ToInt32())
			{
				case DBT_DEVICEARRIVAL:
					OnDeviceArrival(ref m);
					break;
				case DBT_DEVICEREMOVECOMPLETE:
					OnDeviceRemoveComplete(ref m);
					break;
			}
		}

		private void OnDeviceArrival(ref Message m)
		{
			DEV_BROADCAST_DEVICEINTERFACE di = new DEV_BROADCAST_DEVICEINTERFACE();
			Marshal.PtrToStructure(m.LParam, di);
			// An arrival triggers a full scan with ConnectAll false, not a connection to the one
			// device reported.
			CheckDevices(false);
		}

		private void OnDeviceRemoveComplete(ref Message m)
		{
		}

		public void RegisterForDeviceNotifications(IntPtr formHandle)
		{
			// A second call without unregistering first throws.
			if (m_NotificationHandle != IntPtr.Zero)
				throw new ApplicationException("Already registered for notifications.");

			DEV_BROADCAST_DEVICEINTERFACE di = new DEV_BROADCAST_DEVICEINTERFACE();
			di.dbcc_classguid = new Guid("A5DCBF10-6530-11D2-901F-00C04FB951ED"); // USB classes

			// The window-handle flag delivers events as WM_DEVICECHANGE messages to formHandle; if
			// registration fails the field stays zero, so a later call can retry.
			m_NotificationHandle = RegisterDeviceNotification_di(formHandle, di, DEVICE_NOTIFY_WINDOW_HANDLE);
		}

		public void StopReceivingDeviceNotifications()
		{
			if (m_NotificationHandle != IntPtr.Zero)
			{
				UnregisterDeviceNotification(m_NotificationHandle);
				// Clearing the handle means a second call, for example from the finalizer after
				// Dispose, does nothing.
				m_NotificationHandle = IntPtr.Zero;
			}
		}

		public void CheckDevices(bool ConnectAll)
		{
			bool bUpdated = false;
			try
			{
				if (m_bPaused)
					return;

				lock (m_Engines.SyncRoot)
				{
					CBAEngine engine;
					// Walking backwards lets Remove shift only indices already visited; with three
					// engines, removing index 2 and then index 0 visits every entry.
					for (int j = m_Engines.Count - 1; j >= 0; j--)
					{
						engine = m_Engines[j];
						if ((engine != null) && (engine.Started == false))
						{
							m_Engines.Remove(engine);
							engine.Dispose();
							bUpdated = true;
						}
					}
				}

				// In single-CBA mode one engine is enough. The same check is repeated after the
				// Cygnal pass because that pass may have added one.
				if ((ConnectAll == false) && (Program.g_Engines.OperatingMode != OpMode.MultiCBA) && (m_Engines.Count > 0))
					return;

				try
				{
					// Exceptions from enumerating or connecting are swallowed so that a failure in
					// one family still lets the other family be tried.
					TryCygnalConnect(Device_Cygnal.GetDevices(), ConnectAll, ref bUpdated);
				}
				catch
				{ }

				if ((ConnectAll == false) && (Program.g_Engines.OperatingMode != OpMode.MultiCBA) && (m_Engines.Count > 0))
					return;

				try
				{
					TryUSBxpressConnect(Device_USBxpress.GetDevices(), ConnectAll, ref bUpdated);
				}
				catch
				{ }

				if (ConnectAll)
				{
					m_Engines.InitialConnect();
				}
			}
			catch
			{ }
			finally
			{
				// The finally block also runs after the early returns, so engines removed before
				// such a return still reach the form's count.
				if (bUpdated)
				{
					if (Program.g_frmMain != null)
					{
						try
						{
							Program.g_frmMain.UpdateConnectState(m_Engines.Count);
						}
						catch
						{ }
					}
				}
			}
		}

		private void TryCygnalConnect(List<ConnectInfo> Devices, bool ConnectAll, ref bool Update)
		{
			bool bFound;
			for (int i = 0; i < Devices.Count; i++)
			{
				ConnectInfo item = Devices[i];
				bFound = false;
				// Cygnal devices are matched to engines by device index; the USBxpress pass
				// matches by serial instead.
				for (int j = 0; j < m_Engines.Count; j++)
				{
					if ((m_Engines[j].BT is Device_Cygnal)
						&& (m_Engines[j].BT.DeviceIndex == item.Index))
					{
						bFound = true;
						break;
					}
				}

				if (bFound == false)
				{
					// A unit that fails to connect is skipped, so the rest of the family is still tried.
					if (!ConnectTo(item))
						continue;
					Update = true;
					// In single-CBA mode this returns after the first successful connection, so at
					// most one engine is added per scan.
					if ((ConnectAll == false)
						&& (Program.g_Engines.OperatingMode != OpMode.MultiCBA)
						&& (m_Engines.Count > 0))
						return;
				}
			}
		}

		private void TryUSBxpressConnect(List<ConnectInfo> Devices, bool ConnectAll, ref bool Update)
		{
			bool bFound;
			for (int i = 0; i < Devices.Count; i++)
			{
				ConnectInfo item = Devices[i];
				bFound = false;
				for (int j = 0; j < m_Engines.Count; j++)
				{
					if ((m_Engines[j].BT is Device_USBxpress)
						&& (m_Engines[j].BT.DeviceSerial == item.Serial))
					{
						bFound = true;
						break;
					}
				}

				if (bFound == false)
				{
					// A unit that fails to connect is skipped, so the rest of the family is still tried.
					if (!ConnectTo(item))
						continue;
					Update = true;
					if ((ConnectAll == false)
						&& (Program.g_Engines.OperatingMode != OpMode.MultiCBA)
						&& (m_Engines.Count > 0))
						return;
				}
			}
		}

		/// <summary>
		/// Engines get no parent form, so OnPoll stops tests through TestStop. If Connect throws,
		/// the engine's device is closed, the engine is never added and false is returned.
		/// </summary>
		private bool ConnectTo(ConnectInfo info)
		{
			CBAEngine engine;
			// Any device type other than Device_Cygnal gets a USBxpress engine. For that engine,
			// 15, 10, 20 and 100 are the voltage queue size, current queue size, polling interval
			// and sample interval.
			if (info.DeviceType == typeof(Device_Cygnal))
				engine = new Engine_Cygnal(null, 10, 10, 20, 100);
			else
				engine = new Engine_USBxpress(null, 15, 10, 20, 100);
			try
			{
				engine.Connect(info);
				engine.Start();
			}
			catch
			{
				engine.BT.Disconnect();
				engine.Dispose();
				return false;
			}
			// The engine is added only after both Connect and Start succeed.
			m_Engines.Add(engine);
			return true;
		}
	}
}
