/*
 * Drives a Cygnal v2 battery discharge device through the CBAEngine base. Connect reads the device
 * state and leaves its outputs idle, TestStart sets targets and switches on the fan and current,
 * and Update turns each report packet into calibrated voltage, current and temperature readings
 * for the base averages. Current is set either by a pulse width interpolated from the lab
 * calibration table or, for positive requests up to 3 A on supporting hardware, from the DA
 * calibration, and readings choose the DA or AD path by the same threshold. An optional CSV log
 * records each packet, and OpenLog, WriteLog and Update keep the same 27 columns in step.
 */
using System;
using System.Threading;
using System.IO;

namespace IXMENEX {
  /// <summary>
  /// Battery discharge engine for Cygnal v2 hardware
  /// </summary>
  internal class Engine_Cygnal : CBAEngine {

    #region member declarations

    /// <summary>
    /// Amps at or below which current is set and read through the DA calibration instead of the
    /// pulse-width table and AD readings.
    /// </summary>
    private const double DA_AD_SWITCHOVER_THRESHOLD = 3.0;
    private CBAEngine.VRange m_VRange;
    /// <summary>
    /// DA calibration slope and offset, decoded in Update from lo_i_gain and lo_i_offset.
    /// SetCurrentDirect uses them directly and IBatteryDA uses them inverted.
    /// </summary>
    private double m_CalDaStepsPerAmp;
    private float m_CalDaXIntercept;

    #endregion

    #region constructors

    public Engine_Cygnal( frmCBAPanel Parent, int VoltageQueueSize, int CurrentQueueSize,
                          int PollingInterval, int SampleInterval ) :
      base( Parent, VoltageQueueSize, CurrentQueueSize, PollingInterval, SampleInterval ) {

      BaseDevice = new Device_Cygnal();
      // Starts in the 10 V range; Update only switches from 5 V to 10 V, never back.
      m_VRange = CBAEngine.VRange.VRange_10V;
    }

    #endregion

    #region public methods

    /// <summary>
    /// Connects to a Cygnal device
    /// </summary>
    /// <param name="Device">Connect info</param>
    public override void Connect( ConnectInfo Device ) {
      if ( Device.DeviceType != typeof( Device_Cygnal ) ) {
        throw new ArgumentException( "Cygnal device not specified." );
      }

      // Reading the state right after connecting fills the version, serial and calibration
      // properties through Update before any output is changed.
      BaseDevice.Connect( Device.Index, Device.Serial );
      CBAPacket RptData = BaseDevice.ReadState();
      Update( RptData );

      BaseDevice.SetCurrent( 0 );
      BaseDevice.SwitchOn( (ushort)Device_Cygnal.CBASwitchState.Voltage_Protection );
      BaseDevice.SwitchOff( (ushort)Device_Cygnal.CBASwitchState.Blue_LED );
      // Make sure we turn the fan off, otherwise it will not go off until we run a test.
      BaseDevice.SwitchOff( (ushort)Device_Cygnal.CBASwitchState.Fan );
      BasePulseWidthSetting = 0;
      BaseTargetCurrent = 0;
      BaseConnectTime = DateTime.Now;
    }

    /// <summary>
    /// Disconnects from a Cygnal device
    /// </summary>
    public override void Disconnect() {
      Stop();
      if ( ( BaseDevice != null ) && ( BaseDevice.Connected ) ) {
        BaseDevice.SetCurrent( 0 );
        BasePulseWidthSetting = 0;
        BaseTargetCurrent = 0;
        BaseDevice.SwitchOff( (ushort)Device_Cygnal.CBASwitchState.Voltage_Protection );
        BaseDevice.SwitchOff( (ushort)Device_Cygnal.CBASwitchState.Blue_LED );
        BaseDevice.SwitchOff( (ushort)Device_Cygnal.CBASwitchState.Fan );
        Thread.Sleep( 10 );
        BaseDevice.Disconnect();
      }
    }

    /// <summary>
    /// Starts a Cygnal-based test
    /// </summary>
    /// <param name="NewTestInfo">Test parameters</param>
    [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.Synchronized )]
    public override void TestStart( TestInfo NewTestInfo ) {
      // Synchronized locks the instance, so concurrent calls run one at a time. A test that is
      // Started or in Recovery cannot be started again.
      if ( ( BaseTestState == TestState.Started ) || ( BaseTestState == TestState.Recovery ) ) {
        throw new ApplicationException( "Test is already started." );
      }

      // If device was closed
      if ( BaseDevice == null ) {
        return;
      }

      // Only a Stopped test takes new parameters. Any other state that reaches this point is
      // treated as recovery and keeps its times and targets.
      if ( BaseTestState == TestState.Stopped ) {
        // Just starting a new test
        BaseTestInfo = NewTestInfo;

        // Charge monitor tests skip fan, LED, PID and target setup, so SetDischargeCurrent below
        // uses whatever BaseTargetCurrent already holds.
        if ( BaseTestInfo.TypeData.Type != TestType.ChargeMonitor ) {
          BaseFanTimer.Change( Timeout.Infinite, Timeout.Infinite );

          // Turn on fan
          BaseDevice.SwitchOn( (ushort)Device_Cygnal.CBASwitchState.Fan );
          DateTime FanStartTime = DateTime.Now;
          // Fan reads bit 0x04 of BasePort2, which Update writes from device packets. If the bit
          // is not seen within about 1000 ms of polling every 10 ms, the start aborts with an
          // exception before the LED or current are touched.
          while ( !Fan ) {
            Thread.Sleep( 10 );
            TimeSpan ts = DateTime.Now - FanStartTime;
            if (ts.TotalMilliseconds > 1000)
            {
              throw new ApplicationException("The CBA tried to turn on the fan, but the fan does not seem to have started.\r\n\r\nPlease double-check the connection between the PC and the device.");
            }
          }

          // Turn on the blue LED (battery connected) and full-speed fan
          BaseDevice.SwitchOn( (ushort)Device_Cygnal.CBASwitchState.Blue_LED );

          double TargetCurrent = 0.0;
          double TargetPower = 0.0;
          switch ( BaseTestInfo.TypeData.Type ) {
            case TestType.Discharge:
              TargetCurrent = ( (TestInfo.DischargeTestTypeData)BaseTestInfo.TypeData ).Current;
              if ( ( BaseTestInfo.PowerAmpType == PowerAmpType.Amp1 )
                || ( BaseTestInfo.PowerAmpType == PowerAmpType.Amp2 ) ) {
                // For Amp1 and Amp2 the requested value is divided by ten, e.g. 25 A becomes 2.5
                // A.
                TargetCurrent /= 10;
              }
              break;
            case TestType.DutyCycle:
              TestInfo.DutyCycleTestTypeData TD = (TestInfo.DutyCycleTestTypeData)BaseTestInfo.TypeData;
              TargetCurrent = TD.Current;
              TD.ResetDutyCycle();
              if ( ( BaseTestInfo.PowerAmpType == PowerAmpType.Amp1 )
                || ( BaseTestInfo.PowerAmpType == PowerAmpType.Amp2 ) ) {
                TargetCurrent /= 10;
              }
              break;
            case TestType.ConstantPower:
              TargetPower = ( (TestInfo.ConstantPowerTestTypeData)BaseTestInfo.TypeData ).Power;
              if ( ( BaseTestInfo.PowerAmpType == PowerAmpType.Amp1 )
                || ( BaseTestInfo.PowerAmpType == PowerAmpType.Amp2 ) ) {
                TargetPower /= 10;
              }
              // Constant power becomes a starting current from the present average voltage, e.g.
              // 20 W at 4 V gives 5 A.
              TargetCurrent = TargetPower / AvgVoltage;
              break;
            default:
              break;
          }

          // Create a PID controller
          BasePid = new Pid( 40.0, 4.0, 0.0 );
          BasePIDDelay = 5000;

          BaseTargetCurrent = TargetCurrent;
          BaseTargetPower = TargetPower;
          // New tests start from pulse width 34, with PID gains 40, 4 and 0 and a delay of 5000.
          BasePulseWidthSetting = 34;
          BaseAvgCurrent.Reset();
        }

        // Start logging
        if (Program.g_AppSettings.LogCBAData)
        {
          // Log failures are swallowed, so a log file that cannot be created only leaves logging
          // off and the test still starts.
          try
          {
            // Generate filename
            string pathtofile = System.IO.Path.GetDirectoryName(Program.g_AppSettings.Filename);
            // The log goes in the directory of the settings file and is named
            // yyyyMMddHHmmss_log.csv from the current time.
            string filename = System.IO.Path.Combine(pathtofile, DateTime.Now.ToString("yyyyMMddHHmmss") + "_log.csv");
            OpenLog(filename);
          }
          catch{}
        }

        // The feedback lock makes the current setting, start times and state change one step
        // relative to other code that uses BaseFeedbackSyncObj.
        lock ( BaseFeedbackSyncObj ) {
          SetDischargeCurrent(BaseTargetCurrent);
          // The initial pulse width is whatever SetDischargeCurrent stored; on the DA path that is
          // the DA step value.
          BaseInitialPulseWidth = BasePulseWidthSetting;
          BaseTestStartTime = DateTime.Now.AddSeconds( 0 );
          BaseIntervalStartTime = BaseTestStartTime;
          BaseTestEndTime = BaseTestStartTime;
          BaseTestElapsedSeconds = -1;
          BaseTestState = TestState.Started;
          UpdateCurrentFeedback();
        }
      } else {
        // Recovering from power loss -- don't set BaseTestStartTime or BaseTestEndTime.
        lock ( BaseFeedbackSyncObj ) {
          // Recovery only resets the PID and pulse width to 34 before marking the test Started
          // again.
          BasePid.Reset();
          BasePulseWidthSetting = 34;
          BaseTestState = TestState.Started;
        }
      }
    }

    protected override void OpenLog(string Filename)
    {
      FileStream fs = null;
      // bFail stays true unless the stream, writer and header line all succeed. Otherwise the
      // finally block closes what was opened and nulls BaseLogWriter, and the exception still
      // reaches the caller.
      bool bFail = true;
      try
      {
        fs = new FileStream(Filename, FileMode.Create, FileAccess.Write, FileShare.Read);
        BaseLogWriter = new StreamWriter(fs);
        // The 27 header columns match the 27 placeholders in WriteLog and the 27 values Update
        // passes, in the same order.
        BaseLogWriter.WriteLine("Time,MajorV,MinorV,ModuleV,SN,CalibSN,Date,Time,VCurrent,BatDis5,BatDis10,BatDis50,CalIGain,CalIInt,CalLoIGain,CalLoInt,DASteps,DAXInt,TempVOff,CalV5Step,CalV10Step,CalV50Step,VTempInt,VTempExt,VAux,Switch,GateDrive");
        bFail = false;
      }
      finally
      {
        if (bFail)
        {
          if (BaseLogWriter != null)
          {
            BaseLogWriter.Close();
            BaseLogWriter.Dispose();
            BaseLogWriter = null;
          }
          if (fs != null)
          {
            fs.Dispose();
          }
        }
      }
    }

    protected override void WriteLog(object[] LogData)
    {
      if (BaseLogWriter == null)
      {
        return;
      }
      // Placeholders 12 to 21, the calibration values, are written with three decimals, and the
      // time column includes milliseconds.
      string format = "{0:HH:mm:ss.fff},{1},{2},{3},{4},{5},{6},{7},{8},{9},{10},{11},{12:0.000},{13:0.000},{14:0.000},{15:0.000},{16:0.000},{17:0.000},{18:0.000},{19:0.000},{20:0.000},{21:0.000},{22},{23},{24},{25},{26}";
      BaseLogWriter.WriteLine(format, LogData);
    }

    #endregion

    #region Methods: private

    private void SetDischargeCurrent( double Amps )
    {
      // LabCalCurrentOffset is divided by 1000 and added to the requested current, e.g. 50 adds
      // 0.05 A.
      double CurrentOffset = Program.g_AppSettings.LabCalCurrentOffset / 1000.0f;
      short PW = 0;
      // Requests are capped at 40 A. A zero request forces pulse width 0, whatever the offset
      // gives.
      double setamps = Math.Min( Amps, 40.0 );
      PW = CalculatePulseWidthForCurrent(setamps + CurrentOffset);
      if ( setamps == 0.0 ) PW = 0;

      // Positive requests up to 3 A take the DA path when the device supports it. Everything else,
      // including zero, sends the table pulse width.
      if ( SupportsDACurrentMode && Amps <= DA_AD_SWITCHOVER_THRESHOLD && Amps > 0.0 )
      {
        SetCurrentDirect(Convert.ToSingle(Amps + CurrentOffset));
      }
      else
      {
        BaseDevice.SetCurrent((ushort)PW);
        BasePulseWidthSetting = PW;
      }
    }

    protected override short CalculatePulseWidthForCurrent(double Amps)
    {
      // Below the first table entry the result is 0. At or above the last entry it follows a fixed
      // line, 66.67 times the amps plus 61.163, truncated.
      if (Amps < Program.g_CurrentLookup[0].Amps)
      {
        return 0;
      }
      else if (Amps >= Program.g_CurrentLookup[Program.g_CurrentLookup.Length - 1].Amps)
      {
        return (short)(66.67 * Amps + 61.163);
      }
      else
      {
        // loop the 19-CurrentStep while searching for the target current based on the input Amperage
        // This should only loop once through the thousands of data points taken during the lab calibration.
        for (int i = 0; i < Program.g_CurrentLookup.Length - 1; i++)
        {
          // Between entries the pulse width is linearly interpolated, e.g. entries of 1.0 A at 100
          // and 2.0 A at 160 give 130 for 1.5 A. The table must be sorted by Amps for the first
          // matching pair to be the right one.
          if (Amps >= Program.g_CurrentLookup[i].Amps && Amps <= Program.g_CurrentLookup[i + 1].Amps)
          {
            // Assign the two adjacent amp values to these doubles
            double LeftAmp = Program.g_CurrentLookup[i].Amps;
            double RightAmp = Program.g_CurrentLookup[i + 1].Amps;
            // Assign the correct pulsewidth values to these shorts
            short LeftPWValue = Program.g_CurrentLookup[i].PWValue;
            short RightPWValue = Program.g_CurrentLookup[i + 1].PWValue;
            // Compute the difference in pulse width values
            short PWInterval = Convert.ToInt16(RightPWValue - LeftPWValue);
            // Compute the difference in amperage
            double AmpsInterval = RightAmp - LeftAmp;
            // Now return the pulsewidth value that will write this final calculated amperage to the machine
            return Convert.ToInt16(LeftPWValue + (short)(((Amps - LeftAmp) / AmpsInterval) * PWInterval));
          }
        }
        // Should never reach here
        return 0;
      }
    }

    /// <summary>
    /// Sets the current
    /// </summary>
    /// <param name="Amps">Current in A</param>
    private void SetCurrentDirect(float Amps) {
      // With DA calibration mode off, nothing is sent and the pulse width is unchanged.
      if ( BaseDACalCurrentMode == 0 ) {
        return;
      }

      // Adding 0.5 before the cast rounds positive values, e.g. 2 A at 50 steps per amp with
      // intercept 10.6 gives 110.6 + 0.5 = 111.1, sent as 111.
      short PW = (short)( Amps * m_CalDaStepsPerAmp + m_CalDaXIntercept + 0.5 );
      BaseDevice.SetCurrent( (ushort)PW );
      BasePulseWidthSetting = PW;
    }

    /// <summary>
    /// Updates properties based on a packet from the device
    /// </summary>
    /// <param name="RptData">Packet</param>
    protected override void Update( CBAPacket RptData ) {
      Device_Cygnal.CBARptBlock RptBlock = ( (CygnalPacket)RptData ).RptBlock;

      BaseMajorVersion = RptBlock.major_version;
      BaseMinorVersion = RptBlock.minor_version;
      BaseModuleVersion = RptBlock.module_version;
      BaseSerial = RptBlock.sn;
      BaseCalibSerial = RptBlock.calib_sn;

      BaseDate = RptBlock.idate;
      BaseTime = RptBlock.itime;
      // If software version is svn 2246 or higher, use new current control.
      if ( ( RptBlock.idate & 0x3F ) > 4 ) {
        // DA current mode is on when the low six bits of idate exceed 4 or the serial is above
        // 1420. Further down it is switched off again if the decoded DA slope is negative.
        BaseDACalCurrentMode = 1;
      }
      else if ( RptBlock.sn > 1420 ) {
        BaseDACalCurrentMode = 1;
      } else {
        BaseDACalCurrentMode = 0;
      }

      // Each analog reading is a 16-bit value at a fixed byte offset in dat, reduced to 12 bits by
      // To12Bit.
      BaseVCurrent = To12Bit( BitConverter.ToUInt16( RptBlock.dat, 0 ) );
      BaseVBatMed = To12Bit( BitConverter.ToUInt16( RptBlock.dat, 2 ) );
      BaseVBatLo = To12Bit( BitConverter.ToUInt16( RptBlock.dat, 10 ) );
      BaseVBatHi = To12Bit( BitConverter.ToUInt16( RptBlock.dat, 12 ) );

      BaseCalIGain = RptBlock.i_gain / 100.0f;
      BaseCalIIntercept = (short)RptBlock.i_offset / 100.0f;
      BaseCalLoIGain = RptBlock.lo_i_gain / 100.0f;
      BaseCalLoIIntercept = (short)RptBlock.lo_i_offset / 100.0f;
      // Both DA values are read as signed 16-bit and divided by 100, and the slope's sign is
      // inverted. A raw lo_i_gain of -500 gives 5.0 steps per amp, while a positive raw value
      // gives a negative slope and disables DA mode.
      m_CalDaStepsPerAmp = (short)RptBlock.lo_i_gain / -100.0f;
      if ( m_CalDaStepsPerAmp < 0.0 ) {
        BaseDACalCurrentMode = 0;
      }
      m_CalDaXIntercept = (short)RptBlock.lo_i_offset / 100.0f;
      BaseCalTempVOffset = RptBlock.temp_offset * 0.001f;
      // The voltmeter gains are 2.5, 8 and 40 divided by the device's step values for the 5, 10
      // and 50 V channels.
      BaseCalVLoGain = 2.5f / RptBlock.v5_gain;
      BaseCalVMedGain = 8.0f / RptBlock.v10_gain;
      BaseCalVHiGain = 40.0f / RptBlock.v50_gain;
      BaseVTempInt = To12Bit( BitConverter.ToUInt16( RptBlock.dat, 4 ) );
      BaseVTempExt = To12Bit( BitConverter.ToUInt16( RptBlock.dat, 6 ) );
      BaseVAux = To12Bit( BitConverter.ToUInt16( RptBlock.dat, 8 ) );
      BasePort2 = RptBlock.switches;
      BaseGateDrive = BitConverter.ToUInt16(RptBlock.gate_drive, 0);

      // Examples Voltmeter cal gains:
      // #1231: 5: 0.008436158192090;    10: 0.031231231231231;
      // #1249: 5: 0.006459948320413;    10: 0.031027931961598
      // #1252: 5: 0.006433915007040;    10: 0.031411484695203

      // If 5V gain factor is unusually high, switch to 10V range as default
      if ( ( BaseCalVLoGain > 0.007 ) && ( m_VRange == VRange.VRange_5V ) ) {
        m_VRange = VRange.VRange_10V;
      }

      if (BaseLogWriter != null)
      {
        WriteLog(new object[] {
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
          m_CalDaStepsPerAmp,
          m_CalDaXIntercept,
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

      double CurrentOffset;
      double Current = CalcCurrent();
      // The lab offset added when setting a DA current is subtracted from the reading while the
      // target is at or below 3 A, without going below zero.
      if (BaseDACalCurrentMode > 0 && BaseTargetCurrent <= DA_AD_SWITCHOVER_THRESHOLD)
      {
        CurrentOffset = Program.g_AppSettings.LabCalCurrentOffset / 1000.0f;
        Current = Current - CurrentOffset;
        Current = Math.Max(Current, 0.0);
      }
      BaseAvgCurrent.Add(Current);

      float Volts = (float)CalcVoltage();
      // Battery voltage adds Current times 0.0036 and Current times TestLeadResistance, e.g. 10 A
      // with a lead value of 0.01 adds 0.036 plus 0.1.
      double mOhmLossVoltage = Current * 0.0036; // Program-Defined
      double TestLeadLossVoltage = Current * Program.g_AppSettings.TestLeadResistance;

      BaseVBattery = Volts + mOhmLossVoltage + TestLeadLossVoltage;

      // Voltage, current and both temperatures enter the base averages once per packet.
      BaseAvgVoltage.Add(BaseVBattery);
      BaseAvgInternalTemp.Add(CalcTempInt());
      BaseAvgExternalTemp.Add(CalcTempExt());
    }

    /// <summary>
    /// Calculates a battery voltage from raw data
    /// </summary>
    /// <returns>Battery voltage</returns>
    protected override double CalcVoltage() {
      // Range cutoffs

      const double LOW = 889.2;
      const double HIGH = 988.0;

      // A 5 V gain above 0.007 skips the 5 V channel. Up to 889.2 counts one channel is used
      // alone, and between 889.2 and 988 it blends into the next, e.g. 938.6 gives x = 0.5, an
      // even mix.
      bool bZeroCalFive = !( BaseCalVLoGain > 0.007 );
      if ( bZeroCalFive && BaseVBatLo <= LOW ) {
        return BaseVBatLo * BaseCalVLoGain;
      }
      else if ( bZeroCalFive && BaseVBatLo < HIGH ) {
        double x = ( BaseVBatLo - LOW ) / ( HIGH - LOW );
        return BaseVBatLo * BaseCalVLoGain * ( 1.0 - x ) +
               BaseVBatMed * BaseCalVMedGain * x;
      }
      else if ( BaseVBatMed <= LOW ) {
        return BaseVBatMed * BaseCalVMedGain;
      }
      else if ( BaseVBatMed < HIGH ) {
        double x = ( BaseVBatMed - LOW ) / ( HIGH - LOW );
        return BaseVBatMed * BaseCalVMedGain * ( 1.0 - x ) +
               BaseVBatHi * BaseCalVHiGain * x;
      }
      else if ( BaseVBatHi >= 1024 ) {
        // A high-channel count of 1024 or more returns -1.
        return -1;
      }
      else {
        return BaseVBatHi * BaseCalVHiGain;
      }
    }

    /// <summary>
    /// Converts a 16-bit integer into 12-bit
    /// </summary>
    /// <param name="val">16-bit integer</param>
    /// <returns>Corresponding 12-bit integer</returns>
    private ushort To12Bit( ushort val ) {
      // Drops the low four bits and keeps twelve, e.g. 0x1234 becomes 0x123.
      return (ushort)( ( val >> 4 ) & 0x0FFF );
    }

    /// <summary>
    /// Calculates a current from raw data
    /// </summary>
    /// <returns>Current in A</returns>
    protected override double CalcCurrent() {

      if ( BaseDACalCurrentMode > 0 ) {
        // In DA mode, near-zero low-voltage and current counts read as 0 A, and a DA estimate
        // above 3 A is replaced by the AD reading.
        if ( BaseVBatLo < 2 && BaseVCurrent < 20 ) {
          return 0.0;
        }
        double Current = IBatteryDA();
        if (Current > DA_AD_SWITCHOVER_THRESHOLD) {
          Current = IBatteryAD();
        }
        return Current;
      }
      else {
        return IBatteryAD();
      }
    }

    /// <summary>
    /// Calculates an AD battery current
    /// </summary>
    /// <returns>Current in A</returns>
    private double IBatteryAD() {
      double temp_i_cur = BaseVCurrent;
      // Two AD estimates come from the high and low current calibrations; the larger is used and
      // negatives clamp to 0, e.g. 100 counts with intercept 0 and gain 50 give 2 A.
      double ihi = ( temp_i_cur + BaseCalIIntercept ) / BaseCalIGain;
      double ilo = ( temp_i_cur + BaseCalLoIIntercept ) / BaseCalLoIGain;

      double i_bat = Math.Max( ilo, ihi );
      return Math.Max( i_bat, 0.0 );
    }

    /// <summary>
    /// Calculates an DA battery current
    /// </summary>
    /// <returns>Current in A</returns>
    private double IBatteryDA() {
      // Inverts the SetCurrentDirect formula, turning the reported gate drive back into amps.
      double i_bat = ( BaseGateDrive - m_CalDaXIntercept ) / m_CalDaStepsPerAmp;
      return Math.Max( i_bat, 0.0 );
    }

    /// <summary>
    /// Calculatesa a temperature
    /// </summary>
    /// <returns>Temperature in C</returns>
    protected override double CalcTempInt() {
      return ( BaseVTempInt * 2.5 / 1023 - BaseCalTempVOffset ) / 0.00286;
    }

    /// <summary>
    /// Calculates an external temperature
    /// </summary>
    /// <returns>Raw data</returns>
    protected override double CalcTempExt() {
      // Returned as the raw count, not converted.
      return (double)BaseVTempExt;
    }

    /// <summary>
    /// Is the fan on?
    /// </summary>
    public override bool Fan {
      get {
        // Fan, Led0 and Led1 read bits 0x04, 0x08 and 0x20 of the switch byte from the last
        // packet.
        return ( BasePort2 & 0x04 ) > 0;
      }
    }

    /// <summary>
    /// Is LED 0 on?
    /// </summary>
    public override bool Led0 {
      get {
        return ( BasePort2 & 0x08 ) > 0;
      }
    }

    /// <summary>
    /// Is LED 1 on?
    /// </summary>
    public override bool Led1 {
      get {
        return ( BasePort2 & 0x20 ) > 0;
      }
    }

    #endregion
  }
}
