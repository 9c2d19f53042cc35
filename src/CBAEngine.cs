using System;
using System.Threading;
using System.IO;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace IXMENEX
{
    internal abstract partial class CBAEngine : ThreadEngine
    {
        // Instance variables defined in this class that must be
        // initialized in sub-classes.

        public enum VRange
        {
            VRange_5V = 0,
            VRange_10V = 1,
            VRange_50V = 2
        }

        protected CBADevice BaseDevice;
        protected frmCBAPanel BaseParent;
        protected int BaseSampleInterval;
        protected int BaseDACalCurrentMode;
        protected UInt16 BaseVCurrent;
        protected UInt16 BaseVBatLo;
        protected UInt16 BaseVBatMed;
        protected UInt16 BaseVBatHi;
        protected double BaseCalIGain, BaseCalIIntercept;
        protected double BaseCalLoIGain, BaseCalLoIIntercept;
        protected double BaseCalTempVOffset;
        protected double BaseCalVLoGain;
        protected double BaseCalVMedGain;
        protected double BaseCalVHiGain;
        protected UInt16 BaseVTempInt, BaseVTempExt;
        protected UInt16 BaseVAux;
        protected byte BasePort0;
        protected byte BasePort1;
        protected byte BasePort2;
        protected UInt16 BaseGateDrive;
        protected object BaseFeedbackSyncObj = new object();      // Sync obj for update feedback thread, GUI thread, and engine thread interactions
        protected double BaseVBattery;
        protected RollingAverage BaseAvgVoltage;
        protected RollingAverage BaseAvgCurrent;
        protected RollingAverage BaseAvgInternalTemp;
        protected RollingAverage BaseAvgExternalTemp;
        protected DateTime BaseConnectTime;
        protected TestState BaseTestState;
        protected DateTime BaseTestStartTime;
        protected DateTime BaseTestEndTime;
        protected long BaseTestElapsedSeconds;
        protected DateTime BaseIntervalStartTime;
        protected TestInfo BaseTestInfo;
        protected double BaseTargetCurrent;
        protected double BaseTargetPower;
        protected double BasePulseWidthSetting;
        protected DateTime BaseLastFanRunTime;
        protected byte BaseMajorVersion, BaseMinorVersion, BaseModuleVersion;
        protected UInt16 BaseSerial;
        protected UInt16 BaseCalibSerial;
        protected int BaseDate;
        protected int BaseTime;
        protected System.Threading.Timer BaseFanTimer;
        protected System.Threading.Timer BaseIdentifyTimer;
        protected int BaseIdentifyCount;
        protected StreamWriter BaseLogWriter;
        protected Pid BasePid;
        protected double BaseInitialPulseWidth;
        protected int BasePIDDelay;


        // Instance variables used in the base implementation
        private DateTime m_timStart;       // Start time of the process thread.
        private DateTime m_timLastRead;    // Last time a read was attempted.
        private int m_LastInterval;
        private int m_CurrentInterval;     // Current interval.


        internal CBAEngine(frmCBAPanel Parent, int VoltageQueueSize, int CurrentQueueSize, int PollingInterval, int SampleInterval)
        {
            this.BaseParent = Parent;

            this.BaseAvgVoltage = new RollingAverage(VoltageQueueSize);
            this.BaseAvgCurrent = new RollingAverage(CurrentQueueSize);
            this.BaseAvgInternalTemp = new RollingAverage(VoltageQueueSize);
            this.BaseAvgExternalTemp = new RollingAverage(VoltageQueueSize);

            // Start, interval start and end all begin equal until a test sets them.
            this.BaseTestStartTime = DateTime.Now;
            this.BaseIntervalStartTime = this.BaseTestStartTime;
            this.BaseTestEndTime = this.BaseTestStartTime;
            // -1 never equals a real elapsed count, so the first poll always reports state to the
            // panel.
            this.BaseTestElapsedSeconds = -1;

            this.PollingInterval = PollingInterval;
            this.BaseSampleInterval = SampleInterval;

            this.BaseTestState = TestState.Stopped;

            // No due time is given, so the fan timer stays idle until TestStop starts it.
            this.BaseFanTimer = new System.Threading.Timer(m_FanTimer_Tick);
        }

        /// <summary>
        /// Get the license key type of this device.
        /// </summary>
        /// <returns></returns>
        public virtual LicenseKeyType KeyType
        {
            get
            {
                KeyInfo Key = this.Key;

                // A multi-CBA key wins. Any other key, or the multi-CBA operating mode with no
                // key, gives Professional.
                if (Key != null && Key.MultiCBA == true)
                {
                    return LicenseKeyType.MultiCBA;
                }
                else if (Key != null || Program.g_Engines.OperatingMode == OpMode.MultiCBA)
                {
                    return LicenseKeyType.Professional;
                }
                else
                {
                    return LicenseKeyType.None;
                }
            }
        }

        /// <summary>
        /// Get the name of this device.  The following precedence is used:
        /// 1) Registration key name
        /// 2) Customized name as stored in the registry
        /// 3) "CBA #xxxx"
        /// </summary>
        /// <returns></returns>
        public virtual string Name
        {
            get
            {
                KeyInfo Key = this.Key;
                CBAName CName = this.CBAName;

                // Key name first, then custom name, then the serial number, for example "CBA
                // #1234".
                if (Key != null)
                {
                    return Key.Name;
                }
                else if (CName != null)
                {
                    return CName.Name;
                }
                else
                {
                    return "CBA #" + this.BaseSerial.ToString("0");
                }
            }
        }

        /// <summary>
        /// Find the KeyInfo associated with this device.  Returns null if
        /// not registered.
        /// </summary>
        /// <returns>Returns null if not registered.</returns>
        public virtual KeyInfo Key
        {
            get
            {
                KeyInfo Key = null;

                // The first key whose serial matches wins. The shared list is locked while it is
                // searched.
                lock (Program.g_RegisteredKeys)
                {
                    // See if this is a registered unit - and if so, override the name
                    foreach (KeyInfo ThisKey in Program.g_RegisteredKeys)
                    {
                        if (ThisKey.Serial == this.BaseSerial)
                        {
                            Key = ThisKey;
                            break;
                        }
                    }
                }

                return Key;
            }
        }

        /// <summary>
        /// Find the CBAName associated with this device.  Returns null if
        /// the CBA has not been assigned a name.
        /// </summary>
        /// <returns>Returns null if not named.</returns>
        public virtual CBAName CBAName
        {
            get
            {
                CBAName CName = null;

                // The first matching name wins. The shared list is locked while it is searched.
                lock (Program.g_CBANames)
                {
                    // See if this unit has been assigned a custom name
                    foreach (CBAName ThisName in Program.g_CBANames)
                    {
                        if (ThisName.Serial == this.BaseSerial)
                        {
                            CName = ThisName;
                            break;
                        }
                    }
                }

                return CName;
            }
        }

        /// <summary>
        /// Get or set the parent-parent of this object.  The parent-parent of
        /// this object is used by sub-classes to notify the GUI that something
        /// has occured.
        /// </summary>
        public virtual frmCBAPanel ParentPanel
        {
            get { return this.BaseParent; }
            set { this.BaseParent = value; }
        }

        /// <summary>
        /// Identify the CBA device by flashing the LED light.
        /// </summary>
        public virtual void Identify()
        {
            // Identify using a timer
            if (this.BaseIdentifyTimer == null)
            {
                this.BaseIdentifyTimer = new System.Threading.Timer(m_IdentifyTimer_Tick);
            }

            this.BaseIdentifyCount = 0;
            // Restarting resets the count, so a second call during a blink starts a full new
            // sequence.
            this.BaseIdentifyTimer.Change(250, 250);
        }

        /// <summary>
        /// Gets the current state of the test.
        /// </summary>
        public virtual TestState TestState
        {
            // Get the current state of the test
            get { return this.BaseTestState; }
        }

        /// <summary>
        /// Gets or sets the sample interval setting
        /// </summary>
        public virtual int SampleInterval
        {
            get { return this.BaseSampleInterval; }
            set { this.BaseSampleInterval = value; }
        }

        /// <summary>
        /// Gets the base terminal device component so that
        /// it can be addressed directly (Used for configuring/testing unit)
        /// </summary>
        public virtual CBADevice BT
        {
            get { return this.BaseDevice; }
        }

        /// <summary>
        /// Close the log file.
        /// </summary>
        protected virtual void CloseLog()
        {
            // Setting the writer to null makes repeated calls harmless.
            if (this.BaseLogWriter != null)
            {
                this.BaseLogWriter.Close();
                this.BaseLogWriter.Dispose();
                this.BaseLogWriter = null;
            }
        }

        /// <summary>
        /// Pause the test.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public virtual void TestPause()
        {
            // Pause is allowed only from Started or Recovery, and anything else throws. Without a
            // device it returns with the state unchanged.
            if (this.BaseTestState != TestState.Started &&
                this.BaseTestState != TestState.Recovery)
            {
                throw new ApplicationException("Test not started.");
            }

            // Return since the BaseDevice is not connected.
            if (this.BaseDevice == null)
            {
                return;
            }

            // Synchronization for feedback update as state can be 
            // changed anytime in UI thread and feedback thread.
            lock (this.BaseFeedbackSyncObj)
            {
                // Initialize the pulse width.
                this.BaseTestState = TestState.Paused;
                // The state changes under the feedback lock so the poll thread cannot drive the
                // load after the pause.
                this.BaseDevice.SetCurrent(0);
            }
        }

        /// <summary>
        /// Set the test into recovery mode.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public virtual void TestRecovery()
        {
            // Same precondition as TestPause. Recovery may be entered again from Recovery.
            if (this.BaseTestState != TestState.Started &&
                this.BaseTestState != TestState.Recovery)
            {
                throw new ApplicationException("Test not started.");
            }

            // Return since the BaseDevice is not connected.
            if (this.BaseDevice == null)
            {
                return;
            }

            // Synchronization for feedback update as state can be 
            // changed anytime in UI thread and feedback thread.
            lock (this.BaseFeedbackSyncObj)
            {
                // Initialize.
                this.BaseTargetCurrent = 0;
                this.BaseDevice.SetCurrent(0);
                this.BaseTestState = TestState.Recovery;
            }
        }

        /// <summary>
        /// Stop the test and power down the system.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public virtual void TestStop()
        {
            // Synchronization for feedback update as state could be changed anytime in UI thread and feedback thread.
            lock (this.BaseFeedbackSyncObj)
            {
                // Stop is accepted from any state, even with no device. Ending time, state and
                // target are set together under the lock.
                this.BaseTestEndTime = DateTime.Now;
                this.BaseTestState = TestState.Stopped;
                this.BaseTargetCurrent = 0;

                // Turn off load.
                if (this.BaseDevice != null)
                {
                    // The load drops to zero before the switch outputs change.
                    this.BaseDevice.SetCurrent(0);

                    if (this.BaseDevice is Device_Cygnal)
                    {
                        ((Device_Cygnal)this.BaseDevice).SwitchOff(0x20);
                    }
                    else if (this.BaseDevice is Device_USBxpress)
                    {
                        ((Device_USBxpress)this.BaseDevice).SwitchOff(0x20);
                        ((Device_USBxpress)this.BaseDevice).SwitchOn(0x80);
                    }
                }
            }

            // Close the log
            this.CloseLog();

            // Set the last time we were running a test
            this.BaseLastFanRunTime = DateTime.Now;

            // The test has finished, start the fan timer
            this.BaseFanTimer.Change(1000, 1000);
        }

        /// <summary>
        /// Run the fan timer to shut off the fan after 3 minutes
        /// if no test is running.
        /// </summary>
        /// <param name="state"></param>
        private void m_FanTimer_Tick(Object state)
        {
            this.OnFanTimerTick();
        }

        /// <summary>
        /// Run the fan timer to shut off the fan after 3 minutes
        /// if no test is running.
        /// </summary>
        protected virtual void OnFanTimerTick()
        {
            // Check if the test isn't running and the fan is on
            if (this.Fan == true)
            {
                // The fan is switched off only when no test runs, or when the test is a charge
                // monitor. The 180 s are counted from BaseLastFanRunTime, which TestStop sets.
                if (this.BaseTestState == TestState.None ||
                    this.BaseTestInfo.TypeData.Type == TestType.ChargeMonitor)
                {
                    // Check if the length of time since the last run time
                    if (DateTime.Now >= this.BaseLastFanRunTime.AddSeconds(180.0d))
                    {
                        // Check if the Device is connected
                        if (this.BaseDevice != null && this.BaseDevice.Connected == true)
                        {
                            // Switch OFF Switch 3
                            this.BaseDevice.SwitchOff(0x04);
                        }

                        // Set the timer to inactive
                        this.BaseFanTimer.Change(-1, -1);
                    }
                }
            }
        }

        private void m_IdentifyTimer_Tick(Object state)
        {
            this.OnIdentifyTimerTick();
        }

        /// <summary>
        /// Run the identify timer
        /// </summary>
        protected virtual void OnIdentifyTimerTick()
        {
            try
            {
                int Temp = this.BaseIdentifyCount;
                this.BaseIdentifyCount++;

                // Ticks come every 250 ms. Ticks 0 to 9 toggle the LED (ten changes, about 2.5 s),
                // and the 11th tick stops the timer and leaves the LED on.
                if (Temp >= 5 * 2)
                {
                    this.BaseIdentifyCount = 0;
                    this.BaseIdentifyTimer.Change(-1, -1);

                    // Leave the LED on
                    this.BaseDevice.SwitchOn(0x08);
                }
                else if (this.Led0 == true)
                {
                    // Turn the LED off
                    this.BaseDevice.SwitchOff(0x08);
                }
                else
                {
                    // Turn the LED back on
                    this.BaseDevice.SwitchOn(0x08);
                }
            }
            catch
            {
                // Don't do anything if an exception occurs, just get out of the way...
            }
        }

        /// <summary>
        /// Start the polling process loop.
        /// </summary>
        public override void Start()
        {
            // Set the polling start times.
            m_timStart = DateTime.Now.AddSeconds(-1);
            m_timLastRead = DateTime.Now;

            // Call the base class to start the process thread.
            base.Start();
        }

        /// <summary>
        /// Stop the polling process loop.
        /// </summary>
        public override void Stop()
        {
            // Just call the base class to stop the thread.
            base.Stop();
        }

        /// <summary>
        /// Method called on each iteration of the polling loop. Each call
        /// to this method takes up a portion of the poll interval, so make 
        /// short! 
        /// </summary>
        protected override void OnPoll()
        {
            CBAPacket RptData;      // Report Packet

            // If there is no data available and we haven't waited at least
            // 1 second on any data
            if (this.BaseDevice.BytesAvailable() == false && (DateTime.Now - m_timLastRead).TotalMilliseconds <= 1000)
            {
                return;
            }

            // Store read time.
            m_timLastRead = DateTime.Now;

            // Read the CBA USB device.
            RptData = this.BaseDevice.ReadState();

            // Don't update until a packet is available.
            if (RptData == null)
            {
                return;
            }

            // Update the current interval.
            m_CurrentInterval = (int)((DateTime.Now - m_timStart).TotalMilliseconds / this.BaseSampleInterval);

            // If the interval has changed then update the
            // feedback version of target current, and also
            // run the update check. Note that since PID
            // calculations are done at the sample interval
            // there is no point updating them any quicker
            // than that.
            if (m_LastInterval != m_CurrentInterval)
            {
                // Update the check to the current value.
                if (m_CurrentInterval > 1000000)
                {
                    m_timStart = DateTime.Now;
                    m_LastInterval = m_CurrentInterval - 1000000;
                }
                else
                {
                    m_LastInterval = m_CurrentInterval;
                }

                // Update this object with the latest packet.
                this.Update(RptData);

                // Synchronization for feedback update as state could
                // be changed anytime in UI thread and feedback thread.
                lock (this.BaseFeedbackSyncObj)
                {
                    // If the test type is constant current or power
                    // then adjust the load to reach target current.
                    if (this.BaseTestState == TestState.Started)
                    {
                        this.UpdateCurrentFeedback();
                    }
                }

                // Update the test state - Check if it has been more than 1 second since the last update
                if (DateTime.Now >= this.BaseTestStartTime)
                {
                    long Diff = (long)((DateTime.Now - this.BaseTestStartTime).TotalSeconds);
                    if (this.BaseTestElapsedSeconds != Diff)
                    {
                        this.BaseTestElapsedSeconds = Diff;

                        if (this.BaseParent != null)
                        {
                            this.BaseParent._UpdateState(this);
                        }
                    }
                }

                // Internal battery temp for the CBA unit has exceeded the 
                // threshold, it needs time to cool off. 
                if (this.BaseTestState != TestState.None)
                {
                    // The 65 °C internal limit applies in every state except None, including
                    // Stopped. The panel path is used when one exists so the GUI can show the
                    // reason.
                    if (this.AvgInternalTempC >= 65.0d)
                    {
                        if (this.BaseParent != null)
                        {
                            this.BaseParent._StopTest("The test has been stopped because the internal temperature of the CBA device is too high.\r\n\r\nPlease allow the device to cool off before re-testing.");
                        }
                        else
                        {
                            this.TestStop();
                        }
                    }

                    // Runs only when the limit is enabled and a probe is present. A missing probe
                    // reads 999, and without the probe check that value would trip the limit.
                    if (Program.g_AppSettings.TempLimit == true && this.IsTempProbeConnected() == true && this.AvgExternalTempC >= Program.g_AppSettings.TempLimitC)
                    {
                        if (this.BaseParent != null)
                        {
                            this.BaseParent._StopTest("The test has been stopped because the specified battery temperature limit has been reached.");
                        }
                        else
                        {
                            this.TestStop();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// OnShutdown. Called by the polling process when it ends.
        /// </summary>
        protected override void OnShutdown()
        {
            // Disconnect from the device.
            try
            {
                // Errors during disconnect or notification are ignored so base.OnShutdown always
                // runs.
                if (this.BaseDevice != null && this.BaseDevice.Connected == true)
                {
                    this.BaseDevice.Disconnect();
                }

                // Notify the main frame that we're done.
                if (Program.g_frmMain != null)
                {
                    Program.g_frmMain.EngineDisconnected();
                }
            }
            catch
            {
            }

            // Call the base class to log the shutdown.
            base.OnShutdown();
        }

        /// <summary>
        /// Update feedback of this engine.
        /// This is part of the process loop, as such there is no locking,
        /// so do not add anything to this method that doesn't belong there
        /// since it is in the polling loop.  It is called from OnPoll.
        /// </summary>
        protected virtual void UpdateCurrentFeedback()
        {
            switch (this.BaseTestInfo.TypeData.Type)
            {
                case TestType.None:
                case TestType.Monitor:
                case TestType.ChargeMonitor:
                    break;

                // When the Test is Discharge.
                case TestType.Discharge:
                    // Check to see if the target constant current is zero.
                    if (this.BaseTargetCurrent > 0)
                    {
                        this.AdjustCurrentFeedback(this.BaseTargetCurrent);
                    }

                    break;

                // When test is Duty Cycle.
                case TestType.DutyCycle:
                    // Get the duty cycle state.
                    TestInfo.DutyCycleTestTypeData dctd = (TestInfo.DutyCycleTestTypeData)this.BaseTestInfo.TypeData;
                    switch (dctd.UpdateDutyCycle())
                    {
                        case TestInfo.DutyCycleTestTypeData.DutyCycleState.Off:
                            break;

                        case TestInfo.DutyCycleTestTypeData.DutyCycleState.SwitchOff:
                            // Only the load is dropped here. The PID state is kept until the next
                            // switch-on.
                            this.BaseDevice.SetCurrent(0);
                            break;

                        case TestInfo.DutyCycleTestTypeData.DutyCycleState.SwitchOn:
                            // On switch-on the PID restarts and the stored width drops to the 34
                            // floor. Any computed width of 35 or more is then sent on this same
                            // call.
                            this.BasePid.Reset();
                            this.BasePulseWidthSetting = 34.0d;
                            this.AdjustCurrentFeedback(this.BaseTargetCurrent);
                            break;

                        case TestInfo.DutyCycleTestTypeData.DutyCycleState.On:
                            this.AdjustCurrentFeedback(this.BaseTargetCurrent);
                            break;
                    }
                    break;

                // When the Test is Constant Power.
                case TestType.ConstantPower:
                    // Constant power runs every interval, with no zero-target check.
                    this.AdjustPowerFeedback(this.BaseTargetPower);
                    break;
            }
        }

        /// <summary>
        /// Check if it temperature probe is connected.
        /// </summary>
        /// <returns></returns>
        public virtual bool IsTempProbeConnected()
        {
            // Readings of 999 or more count as a missing probe.
            return (this.AvgExternalTempF < 999.0d);
        }

        /// <summary>
        /// Return the hardware version of this unit.
        /// </summary>
        /// <param name="MajorVersion"></param>
        /// <param name="MinorVersion"></param>
        /// <param name="ModuleVersion"></param>
        public virtual void VersionInfo(out byte MajorVersion, out byte MinorVersion, out byte ModuleVersion)
        {
            MajorVersion = this.BaseMajorVersion;
            MinorVersion = this.BaseMinorVersion;
            ModuleVersion = this.BaseModuleVersion;
        }

        /// <summary>
        /// Get the serial number of this unit.
        /// </summary>
        /// <returns></returns>
        public virtual int SerialNumber
        {
            get { return (int)this.BaseSerial; }
        }

        public virtual int CalibSerialNumber
        {
            get { return (int)this.BaseCalibSerial; }
        }

        public virtual DateTime FirmwareDate
        {
            get
            {
                int FmDate = this.BaseDate;
                int FmTime = this.BaseTime;

                // Packed date layout: the low 6 bits are years after 2000, bits 7-10 are the month
                // and bits 11-15 are the day. For example, 0x6316 gives year 2022, month 6 and day
                // 12. Bit 6 is not read.
                int Month = (FmDate >> 7) & 0x0F;
                int Day = (FmDate >> 11) & 0x1F;
                int Year = 2000 + (FmDate & 0x3F);
                // The time word holds the hour in its high byte and the minute in its low byte.
                // For example, 0x0E1E is 14:30.
                int Hour = (FmTime >> 8) & 0xFF;
                int Min = FmTime & 0xFF;
                DateTime Date = DateTime.MinValue;

                // A month or day of zero, or any other impossible field, makes the constructor
                // throw. In that case the property returns DateTime.MinValue instead of failing.
                try
                {
                    Date = new DateTime(Year, Month, Day, Hour, Min, 0);
                }
                catch
                {
                }

                return Date;
            }
        }

        /// <summary>
        /// Adjust the current feedback towards a target current.
        /// </summary>
        /// <param name="TargetCurrent"></param>
        protected virtual void AdjustCurrentFeedback(double TargetCurrent)
        {
            // Get the correct current
            double Current = this.BaseAvgCurrent.Mean;

            // Compute the error.
            double Error = TargetCurrent - Current;

            // Delay PID by 1 sample after the interval has started
            if ((DateTime.Now - this.BaseIntervalStartTime).TotalMilliseconds < this.BasePIDDelay)
            {
                Error = 0.0d;
            }

            // Compute target pulse width.
            double TargetPulseWidth = this.BaseInitialPulseWidth + BasePid.UpdatePID(Error, Current);

            // Limit pulse width to the minimum.
            TargetPulseWidth = Math.Max(34.0d, TargetPulseWidth);

            UInt16 IntTargetPulse = (UInt16)TargetPulseWidth;
            if ((UInt16)this.BasePulseWidthSetting != IntTargetPulse)
            {
                // Save this new pulse width for current
                this.BaseDevice.SetCurrent(IntTargetPulse);
                this.BasePulseWidthSetting = TargetPulseWidth;
                this.BaseTargetCurrent = TargetCurrent;
            }
        }

        /// <summary>
        /// Adjust the power feedback towards a target power.
        /// </summary>
        /// <param name="TargetPower"></param>
        protected virtual void AdjustPowerFeedback(double TargetPower)
        {
            // Get the correct current
            double Current = this.BaseAvgCurrent.Mean;

            // Compute target current with V*I=P.
            double TargetCurrent = TargetPower / this.AvgVoltage;

            // Compute the error.
            double Error = TargetCurrent - Current;

            // Delay PID by 1 sample after the interval has started
            if ((DateTime.Now - this.BaseIntervalStartTime).TotalMilliseconds < this.BasePIDDelay)
            {
                Error = 0.0d;
            }

            // Compute target pulse width.
            double TargetPulseWidth = this.BaseInitialPulseWidth + BasePid.UpdatePID(Error, Current);

            // Limit pulse width to the minimum.
            TargetPulseWidth = Math.Max(34.0d, TargetPulseWidth);

            // If the PW has changed then update the gate drive
            // Note: we only send down the Gate Drive value because that is the only value
            //       that has changed
            UInt16 IntTargetPulse = (UInt16)TargetPulseWidth;
            if ((UInt16)this.BasePulseWidthSetting != IntTargetPulse)
            {
                // Save this new pulse width for current
                this.BaseDevice.SetCurrent(IntTargetPulse);
                this.BasePulseWidthSetting = TargetPulseWidth;
                // The derived current is stored as the target only when a new pulse width is sent.
                this.BaseTargetCurrent = TargetCurrent;
            }
        }

        /// <summary>
        /// Determine if this CBA supports the measurement of current using
        /// a DAC.
        /// </summary>
        /// <returns></returns>
        public virtual bool SupportsDACurrentMode
        {
            // Any nonzero mode value counts as supported.
            get { return (this.BaseDACalCurrentMode == 0 ? false : true); }
        }

        /// <summary>
        /// Get the test elapsed time
        /// </summary>
        /// <returns></returns>
        public virtual long TestElapsedSeconds
        {
            get
            {
                return this.BaseTestElapsedSeconds;
            }
        }

        /// <summary>
        /// Get the average voltage
        /// </summary>
        /// <returns></returns>
        public virtual double AvgVoltage
        {
            get
            {
                return this.BaseAvgVoltage.Mean;
            }
        }

        /// <summary>
        /// Gets the average current (in Amps)
        /// </summary>
        /// <returns></returns>
        public virtual double AvgCurrent
        {
            get
            {
                if (this.BaseTestInfo != null)
                {
                    if (this.BaseTestInfo.PowerAmpType == PowerAmpType.Amp1 || this.BaseTestInfo.PowerAmpType == PowerAmpType.Amp2)
                    {
                        // With amp types Amp1 and Amp2 the raw mean is multiplied by 10. For
                        // example, 0.35 from the device is shown as 3.5 A. The feedback loops use
                        // the raw mean, not this value.
                        return (this.BaseAvgCurrent.Mean * 10);
                    }
                }
                
                return this.BaseAvgCurrent.Mean;
            }
        }

        /// <summary>
        /// Gets the average internal temperature in C
        /// </summary>
        /// <returns></returns>
        public virtual double AvgInternalTempC
        {
            get
            {
                return this.BaseAvgInternalTemp.Mean;
            }
        }

        /// <summary>
        /// Gets the average internal temperature in F
        /// </summary>
        /// <returns></returns>
        public virtual double AvgInternalTempF
        {
            get
            {
                // For example, 25 °C gives 77 °F.
                return (this.BaseAvgInternalTemp.Mean * 9.0f / 5.0f + 32);
            }
        }

        /// <summary>
        /// Gets the average external temperature in C
        /// </summary>
        /// <returns></returns>
        public virtual double AvgExternalTempC
        {
            get
            {
                double DegF = this.AvgExternalTempF;
                // 999 marks "no probe" and passes through unconverted. Real readings convert, for
                // example 98.6 °F to 37 °C.
                if (DegF < 999.0f)
                {
                    return ((DegF - 32) * 5.0f / 9.0f);
                }
                else
                {
                    return 999.0f;
                }
            }
        }

        /// <summary>
        /// Gets the average external temperature in F
        /// </summary>
        /// <returns></returns>
        public virtual double AvgExternalTempF
        {
            get
            {
                // The user offset is added before CalculateExtTemp is applied.
                double Temp = (this.BaseAvgExternalTemp.Mean + Program.g_AppSettings.ExtTempOffset);
                return Program.CalculateExtTemp(Temp);
            }
        }

        /// <summary>
        /// Gets the average external temperature as specified by the user
        /// </summary>
        /// <returns></returns>
        public virtual double AvgExternalTemp
        {
            get
            {
                return this.BaseAvgExternalTemp.Mean;
            }
        }
    }
}
