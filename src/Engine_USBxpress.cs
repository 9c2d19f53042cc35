/*
 * Runs one USBxpress device for the CBAEngine base. Connect opens the device and sets current to
 * zero, port-1a power on, and discharge and fan off. Start sets the sample timing and requests the
 * calibration block. OnPoll reads packets: calibration packets are stored in m_Calib, and data
 * packets, at most once per sample interval, update raw fields and averaged voltage, current and
 * temperatures. TestStart turns on the fan and discharge path, converts the test target into a
 * current and seeds the PID and pulse width under BaseFeedbackSyncObj, the same lock OnPoll holds
 * while it runs feedback. Calibrated readings stay unchanged until a calibration packet has
 * arrived.
 */
using System;
using System.IO;
using System.Threading;

namespace IXMENEX
{
	internal class Engine_USBxpress : CBAEngine
	{
		private USBxpressCalibPacket m_Calib;
		/// <summary>
		/// OnPoll sets this when a calibration packet arrives; ReadCalibBlock resets it before each
		/// request and waits on it.
		/// </summary>
		private ManualResetEvent m_evtReadCalib = new ManualResetEvent(false);

		private DateTime m_timStart;
		private DateTime m_timLastRead;
		private int m_LastInterval;
		private int m_CurrentInterval;

		public Engine_USBxpress(frmCBAPanel Parent, int VoltageQueueSize,
			int CurrentQueueSize, int PollingInterval, int SampleInterval)
			: base(Parent, VoltageQueueSize, CurrentQueueSize, PollingInterval, SampleInterval)
		{
			BaseDevice = new Device_USBxpress();
			BaseDACalCurrentMode = frmState.eDACalCurrentMode.USBxpress_CBA;
		}

		public override void Connect(ConnectInfo Device)
		{
			if (Device.DeviceType != typeof(Device_USBxpress))
				throw new ArgumentException("USBxpress device not specified.");

			BaseDevice.Connect(Device.Index, Device.Serial);

			CBAPacket Pkt = BaseDevice.ReadState();
			Update(Pkt);

			BaseDevice.SetCurrent(0);
			BaseDevice.SwitchOn((ushort)eUSBxpressPorts1.Port1aPower);
			BaseDevice.SwitchOff((ushort)eUSBxpressPorts2.DischargeOn);
			BaseDevice.SwitchOff((ushort)eUSBxpressPorts2.FanOn);
			if (BaseDevice is Device_USBxpress)
				((Device_USBxpress)BaseDevice).SwitchOn((ushort)eUSBxpressPorts2.NoTest);
			BasePulseWidthSetting = 0;
			BaseTargetCurrent = 0;
			BaseConnectTime = DateTime.Now;
		}

		public override void Disconnect()
		{
			// Polling stops first. The outputs are cleared only if the device is still connected,
			// so on a closed device this only stops the engine.
			Stop();

			if ((BaseDevice != null) && (BaseDevice.Connected))
			{
				BaseDevice.SetCurrent(0);
				BasePulseWidthSetting = 0;
				BaseTargetCurrent = 0;
				BaseDevice.SwitchOff((ushort)eUSBxpressPorts1.Port1aPower);
				BaseDevice.SwitchOff((ushort)eUSBxpressPorts2.DischargeOn);
				BaseDevice.SwitchOff((ushort)eUSBxpressPorts2.FanOn);

				if (BaseDevice is Device_USBxpress)
					((Device_USBxpress)BaseDevice).SwitchOff((ushort)eUSBxpressPorts2.NoTest);

				Thread.Sleep(100);
				BaseDevice.Disconnect();
			}
		}

		public override void Start()
		{
			// Starting one second in the past makes the first poll compute a nonzero interval, for
			// example 1000 ms / 100 = 10, which differs from the initial m_LastInterval of 0, so
			// the first packet is processed at once.
			m_timStart = DateTime.Now.AddSeconds(-1);
			m_timLastRead = DateTime.Now;

			base.Start();
			// The calibration reply is recognised only in OnPoll, which signals the event that
			// ReadCalibBlock waits on.
			ReadCalibBlock();
		}

		protected override void OnPoll()
		{
			CBAPacket Pkt = BaseDevice.ReadState();

			if (Pkt == null)
				return;

			// Calibration packets do not count as a sample and do not advance the interval.
			if (Pkt is USBxpressCalibPacket)
			{
				Update(Pkt);
				m_evtReadCalib.Set();
				return;
			}

			// This is the integer index of the sample interval, for example 2550 ms elapsed / 100
			// = 25; later packets in the same interval are skipped.
			m_CurrentInterval = (int)(DateTime.Now - m_timStart).TotalMilliseconds / BaseSampleInterval;

			if (m_LastInterval != m_CurrentInterval)
			{
				// Past a million intervals the start time is reset and the last index is shifted
				// down, for example 1000005 becomes 5. The next index, counted from the new start,
				// then differs from 5 and is processed.
				if (m_CurrentInterval > 1000000)
				{
					m_timStart = DateTime.Now;
					m_LastInterval = m_CurrentInterval - 1000000;
				}
				else
				{
					m_LastInterval = m_CurrentInterval;
				}

				Update(Pkt);

				lock (BaseFeedbackSyncObj)
				{
					if (BaseTestState == TestState.Started)
					{
						UpdateCurrentFeedback();
					}
				}
				// Elapsed seconds change once per whole second. TestStart sets them to -1, so the
				// first second, 0, also notifies the parent.
				if (DateTime.Now >= BaseTestStartTime)
				{
					long TestSeconds = (long)(DateTime.Now - BaseTestStartTime).TotalSeconds;
					if (BaseTestElapsedSeconds != TestSeconds)
					{
						BaseTestElapsedSeconds = TestSeconds;
						if (BaseParent != null)
							BaseParent._UpdateState(this);
					}
				}

				if (BaseTestState != TestState.Ready)
				{
					// The temperature checks run in every state except Ready and repeat on each
					// interval. Engines built by ConnectEngine have no parent, so they call
					// TestStop directly.
					if (AvgInternalTempC >= 65)
					{
						if (BaseParent != null)
							BaseParent._StopTest("The test has been stopped because the internal temperature of the CBA device is too high. \r\n\r\n" + "Please allow the device to cool off before re-testing.");
						else
							TestStop();
					}

					// The external limit applies only when it is enabled in the settings and a
					// probe is detected.
					if ((Program.g_AppSettings.TempLimit) && (IsTempProbeConnected()))
					{
						if (AvgExternalTempC >= Program.g_AppSettings.TempLimitC)
						{
							if (BaseParent != null)
								BaseParent._StopTest("The test has been stopped because the specified battery temperature limit has been reached.");
							else
								TestStop();
						}
					}
				}
			}
		}

		/// <summary>
		/// Synchronized locks the instance, so concurrent TestStart calls run one after another.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			public override void TestStart(TestInfo NewTestInfo)
		{
			if ((BaseTestState == TestState.Started) || (BaseTestState == TestState.Recovery))
				throw new ApplicationException("Test is already started.");

			if (BaseDevice == null)
				return;

			if (BaseTestState == TestState.Ready)
			{
				BaseTestInfo = NewTestInfo;

				// A ChargeMonitor test skips the fan, discharge and target setup and keeps
				// whatever BaseTargetCurrent already holds; Connect sets it to 0.
				if (BaseTestInfo.TypeData.Type != TestType.ChargeMonitor)
				{
					// The fan timer is disabled before the fan is switched on directly.
					BaseFanTimer.Change(-1, -1);
					BaseDevice.SwitchOn((ushort)eUSBxpressPorts2.FanOn);

					DateTime time = DateTime.Now;
					// This waits up to about one second in 10 ms steps. Fan reads the port bits
					// from the last data packet, so it becomes true only after OnPoll has read a
					// packet showing the fan on.
					while (!this.Fan)
					{
						Thread.Sleep(10);
						TimeSpan t = DateTime.Now - time;
						if (t.TotalMilliseconds > 1000)
							throw new ApplicationException("The CBA tried to turn on the fan, but the fan does not seem to have started.\r\n\r\n"
								+ "Please double-check the connection between the PC and the device.");
					}

					BaseDevice.SwitchOn((ushort)eUSBxpressPorts2.DischargeOn);

					if (BaseDevice is Device_USBxpress)
						((Device_USBxpress)BaseDevice).SwitchOff((ushort)eUSBxpressPorts2.NoTest);

					double TargetCurrent = 0;
					double TargetPower = 0;

					switch (BaseTestInfo.TypeData.Type)
					{
						case TestType.Discharge:
							TargetCurrent = ((TestInfo.DischargeTestTypeData)BaseTestInfo.TypeData).Current;
							// For Amp1 and Amp2 the target is divided by ten, for example 50 A
							// becomes 5 A.
							if ((BaseTestInfo.PowerAmpType == PowerAmpType.Amp1) || (BaseTestInfo.PowerAmpType == PowerAmpType.Amp2))
								TargetCurrent /= 10;
							break;

						case TestType.DutyCycle:
							TestInfo.DutyCycleTestTypeData ProcData = (TestInfo.DutyCycleTestTypeData)BaseTestInfo.TypeData;
							TargetCurrent = ProcData.Current;

							ProcData.ResetDutyCycle();

							if ((BaseTestInfo.PowerAmpType == PowerAmpType.Amp1) || (BaseTestInfo.PowerAmpType == PowerAmpType.Amp2))
								TargetCurrent /= 10;
							break;

						case TestType.ConstantPower:
							TargetPower = ((TestInfo.ConstantPowerTestTypeData)BaseTestInfo.TypeData).Power;
							if ((BaseTestInfo.PowerAmpType == PowerAmpType.Amp1) || (BaseTestInfo.PowerAmpType == PowerAmpType.Amp2))
								TargetPower /= 10;
							// Power is turned into current using the present average voltage, for
							// example 20 W at 12 V gives about 1.667 A.
							TargetCurrent = TargetPower / AvgVoltage;
							break;
					}

					BasePid = new Pid(40, 4, 0);
					BaseTargetCurrent = TargetCurrent;
					BaseTargetPower = TargetPower;
					// SetDischargeCurrent below overwrites this 34 with the width computed from
					// the target current.
					BasePulseWidthSetting = 34;

					BaseAvgCurrent.Reset();
				}

				// The log file is named from the local time and placed next to the settings file;
				// any failure leaves the test running without a log.
				if (Program.g_AppSettings.LogCBAData)
				{
					try
					{
						string LogDir = Path.GetDirectoryName(Program.g_AppSettings.Filename);
						string LogFile = Path.Combine(LogDir, DateTime.Now.ToString("yyyyMMddHHmmss") + "_log.csv");
						OpenLog(LogFile);
					}
					catch
					{
						/* not a critical error */
					}
				}

				lock (BaseFeedbackSyncObj)
				{
					SetDischargeCurrent(BaseTargetCurrent);
					BaseInitialPulseWidth = BasePulseWidthSetting;

					BasePIDDelay = 5000;

					BaseTestStartTime = DateTime.Now.AddSeconds(0);
					BaseIntervalStartTime = DateTime.Now;
					BaseTestEndTime = BaseTestStartTime;
					// -1 makes the first poll see a change in elapsed seconds.
					BaseTestElapsedSeconds = -1;
					BaseTestState = TestState.Started;
					UpdateCurrentFeedback();
				}
			}
			else
			{
				// When resuming, the PID is reset and the previous target is kept.
				// BaseTestStartTime is untouched, so elapsed time continues from the original
				// start.
				lock (BaseFeedbackSyncObj)
				{
					BasePid.Reset();
					SetDischargeCurrent(BaseTargetCurrent);
					BaseInitialPulseWidth = BasePulseWidthSetting;
					BaseIntervalStartTime = DateTime.Now;
					BaseTestState = TestState.Started;
				}
			}
		}

		protected override void OpenLog(string Filename)
		{
			FileStream fs = null;
			// This stays true until the header is written. On any exception the finally block
			// closes the writer and the stream, and the exception still propagates.
			bool bDisposed = true;
			try
			{
				fs = new FileStream(Filename, FileMode.Create, FileAccess.Write, FileShare.Read);
				BaseLogWriter = new StreamWriter(fs);
				BaseLogWriter.WriteLine("Time,MajorV,MinorV,ModuleV,SN,CalibSN,Date,Time,VCurrent,BatDis5,BatDis10,"
					+ "BatDis50,CalIGain,CalIInt,CalLoIGain,CalLoInt,DASteps,DAXInt,TempVOff,CalV5Step,CalV10Step,CalV50Step," +
					"VTempInt,VTempExt,VAux,Switch,GateDrive");
				bDisposed = false;
			}
			finally
			{
				if (bDisposed)
				{
					if (BaseLogWriter != null)
					{
						BaseLogWriter.Close();
						BaseLogWriter.Dispose();
						BaseLogWriter = null;
					}

					if (fs != null)
					{
						// This covers a stream whose writer was never created; disposing a stream
						// a second time has no effect.
						fs.Dispose();
					}
				}
			}
		}

		protected override void WriteLog(object[] LogData)
		{
			if (BaseLogWriter == null)
				return;

			// There are 27 placeholders, matching the 27 header columns and the 27 values Update
			// passes; items 12 to 21 are written with three decimals.
			const string Fmt =
					"{0:HH:mm:ss.fff}," + // time
					"{1},{2},{3}," +      // major,minor,module
					"{4},{5}," +          // serial,calib serial
					"{6},{7}," +          // date, time
					"{8},{9},{10},{11}," + // data
					"{12:0.000},{13:0.000},{14:0.000},{15:0.000}," +
					"{16:0.000},{17:0.000},{18:0.000},{19:0.000}," +
					"{20:0.000},{21:0.000}," +
					"{22},{23},{24},{25},{26}";
			// The object array binds to the params argument, so each element fills one placeholder
			// in order.
			BaseLogWriter.WriteLine(Fmt, LogData);
		}

		private void SetDischargeCurrent(double Current)
		{
			// Calculate pulse width setting from current
			double w = ((Current - BaseCalLoIIntercept) / BaseCalLoIGain);
			BasePulseWidthSetting = (short)w;
			BaseDevice.SetCurrent((UInt16)w);
		}

		protected override void Update(CBAPacket RptData)
		{
			// cast to the appropriate packet type and update the engine
			USBxpressPacket Packet = (USBxpressPacket)RptData;
			if (Packet is USBxpressDataPacket)
				Update((USBxpressDataPacket)Packet);
			else if (Packet is USBxpressCalibPacket)
				Update((USBxpressCalibPacket)Packet);
		}

		private void Update(USBxpressDataPacket Data)
		{
			// update the engine
			BasePort0 = Data.Port0;
			BasePort1 = Data.Port1;
			BasePort2 = Data.Port2;
			BaseGateDrive = Data.GateDrive;
			BaseVCurrent = Data.VCurrentSense;
			BaseVBatMed = Data.VBatMed;
			BaseVBatLo = Data.VBatLo;
			BaseVBatHi = Data.VBatHi;
			BaseVTempInt = Data.VTempInt;
			BaseVTempExt = Data.VTempExt;
			BaseVAux = Data.VAux;
			// Before a calibration packet arrives, only the raw fields change and the averages are
			// not fed.
			if (m_Calib != null)
			{
				// update calibration data
				BaseCalLoIGain = ((double)(m_Calib.LoIGain) / 100000);
				BaseCalLoIIntercept = ((double)(m_Calib.LoIOffset) / 10000);
				BaseCalIGain = ((double)(m_Calib.HiIGain) / 1000000);
				BaseCalIIntercept = ((double)(m_Calib.HiIOffset) / 10000);
				BaseCalTempVOffset = ((double)(m_Calib.TempGain) / 1000);

				BaseCalVLoGain = ((double)(m_Calib.LoVGain) / 10000000);
				BaseCalVMedGain = ((double)(m_Calib.MedVGain) / 10000000);
				BaseCalVHiGain = ((double)(m_Calib.HiVGain) / 1000000);
				double Current = CalcCurrent();
				BaseAvgCurrent.Add(Current);
				double VB = CalcVoltage();
				double StapV = Current * 0.002;
				double LeadResV = Current * Program.g_AppSettings.TestLeadResistance;

				// For example, 10 A, a measured 12.0 V and a lead resistance of 0.01 give 12.0 +
				// 0.02 + 0.1 = 12.12 V.
				BaseVBattery = VB+StapV+LeadResV;
				BaseAvgVoltage.Add(BaseVBattery);
				BaseAvgInternalTemp.Add(CalcTempInt());
				BaseAvgExternalTemp.Add(CalcTempExt());
			}

			if (BaseLogWriter != null)
			{
				WriteLog(new object[]{
					DateTime.Now,
					BaseMajorVersion, 
					BaseMinorVersion, 
					BaseModuleVersion, 
					BaseSerial, 
					BaseCalibSerial, 
					BaseDate, 
					BaseTime,
					BaseVCurrent, 
					BaseVBatLo, 
					BaseVBatMed, 
					BaseVBatHi, 
					BaseCalIGain, 
					BaseCalIIntercept, 
					BaseCalLoIGain, 
					BaseCalLoIIntercept, 
					0.0,
					0.0,
					BaseCalTempVOffset, 
					BaseCalVLoGain, 
					BaseCalVMedGain, 
					BaseCalVHiGain, 
					BaseVTempInt, 
					BaseVTempExt, 
					BaseVAux, 
					BasePort2,
					BaseGateDrive
				});
			}
		}

		private void Update(USBxpressCalibPacket Calib)
		{
			// Storing the packet lets later data packets compute calibrated values; the module
			// version is fixed at 127.
			m_Calib = Calib;
			BaseSerial = m_Calib.SerialNumber;
			BaseCalibSerial = m_Calib.CalibSerialNumber;
			BaseDate = m_Calib.Date;
			BaseTime = m_Calib.Time;
			BaseMajorVersion = m_Calib.MajorVersion;
			BaseMinorVersion = m_Calib.MinorVersion;
			BaseModuleVersion = 127;
		}

		/// <summary>
		/// This picks the low, medium or high range reading and blends across a 1580-count gap
		/// between ranges. A low count of 15010 gives Pr = 0.5, an even mix of low and medium.
		/// </summary>
		protected override double CalcVoltage()
		{
			if (BaseVBatLo <= RANGE1_MAX)
				return BaseVBatLo * BaseCalVLoGain;

			if (BaseVBatLo < (RANGE1_MAX + GAP))
			{
				double Pr = (BaseVBatLo - RANGE1_MAX) / GAP;
				return ((BaseVBatLo * BaseCalVLoGain) * (1 - Pr)) + ((BaseVBatMed * BaseCalVMedGain) * Pr);
			}

			// This is reached only once the low count is 15800 or more.
			if (BaseVBatMed <= RANGE1_MAX)
				return BaseVBatMed * BaseCalVMedGain;

			if (BaseVBatMed < (RANGE1_MAX + GAP))
			{
				double Pr = (BaseVBatMed - RANGE1_MAX) / GAP;
				return ((BaseVBatMed * BaseCalVMedGain) * (1 - Pr)) + ((BaseVBatHi * BaseCalVHiGain) * Pr);
			}

			// A high-range count at or above 16368 returns -1.
			if (BaseVBatHi >= RANGE_LIMIT)
				return -1; // OUT OF RANGE
			else
				return BaseVBatHi * BaseCalVHiGain;
		}

		#region CAL CONSTANTS
		private const double RANGE1_MAX = 14220;
		private const double GAP = 1580;
		private const double RANGE_LIMIT = 16368;
		private const double CURRENT_RANGE_MAX = 2.7;
		private const double CURRENT_RANGE_END = 3;
		#endregion

		protected override double CalcCurrent()
		{
			// Both estimates are clamped at zero. The low one is used up to 2.7, the high one from
			// 3, and between them they are blended; 2.85 gives Pr = 0.5.
			double LowCurrent = Math.Max((BaseCalLoIGain * BaseGateDrive) + BaseCalLoIIntercept, 0);
			double HighCurrent = Math.Max((BaseCalIGain * BaseVCurrent) + BaseCalIIntercept, 0);

			if (LowCurrent <= CURRENT_RANGE_MAX)
				return LowCurrent;

			if (LowCurrent < CURRENT_RANGE_END)
			{
				double Pr = (LowCurrent - CURRENT_RANGE_MAX) / (CURRENT_RANGE_END - CURRENT_RANGE_MAX);
				return (LowCurrent * (1 - Pr)) + (HighCurrent * Pr);
			}
			else
			{
				return HighCurrent;
			}
		}

		protected override double CalcTempInt()
		{
			// Within this class it is called only from the calibrated branch of Update, after
			// BaseCalTempVOffset has been set.
			return ((BaseVTempInt / BaseCalTempVOffset) - 776) / 2.86;
		}

		protected override double CalcTempExt()
		{
			// For example, a raw 400 gives 25.0.
			return ((double)BaseVTempExt / 16);
		}

		public override bool Fan
		{
			get
			{
				return (BasePort2 & (UInt16)eUSBxpressPorts2.FanOn) > 0;
			}
		}

		public override bool Led0
		{
			get
			{
				return (BasePort2 & (UInt16)eUSBxpressPorts2.Led1) > 0;
			}
		}

		public override bool Led1
		{
			get
			{
				return (BasePort2 & (UInt16)eUSBxpressPorts2.Led2) > 0;
			}
		}

		public bool Charger
		{
			get
			{
				return (BasePort2 & (UInt16)eUSBxpressPorts2.ChargerDetect) > 0;
			}
		}

		public bool NoTest
		{
			get { return (BasePort2 & (UInt16)eUSBxpressPorts2.NoTest) > 0; }
		}

		public int Amp
		{
			// This is the low four bits of port 0, for example 0x2A gives 10.
			get { return (BasePort0 & 0x0F); }
		}
		
		protected override void OnStart()
		{
			// The direct cast throws on a different device type; d is null only when BaseDevice is
			// null.
			Device_USBxpress d = (Device_USBxpress)BaseDevice;
			if (d != null)
			{
				d.SetTimeouts(500, 500);
			}

			base.OnStart();
		}

		public bool ReadCalibBlock()
		{
			Device_USBxpress d = (Device_USBxpress)BaseDevice;
			// There are up to three requests, each waiting 2 s, so about 6 s at most; buffers are
			// flushed before each retry.
			for (int i = 0; i < 3; i++)
			{
				if (i > 0)
					d.FlushBuffers();
				// Resetting before each request keeps an earlier signal from counting as this
				// reply.
				m_evtReadCalib.Reset();
				d.ReadCalibBlock();
				if (m_evtReadCalib.WaitOne(2000, false))
					return true;
			}
			return false;
		}
	}
}
