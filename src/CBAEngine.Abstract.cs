using System;

namespace IXMENEX
{
    /// <summary>
    /// The members each engine fills for its own generation of unit.
    /// </summary>
    internal abstract partial class CBAEngine
    {
        /// <summary>
        /// Opens the unit that Device names and reads its first report.
        /// </summary>
        public abstract void Connect(ConnectInfo Device);

        /// <summary>
        /// Stops the polling thread, switches the unit's outputs off and closes it.
        /// </summary>
        public abstract void Disconnect();

        /// <summary>
        /// Starts a new test from Stopped, or resumes a paused one.
        /// </summary>
        public abstract void TestStart(TestInfo NewTestInfo);

        protected abstract void OpenLog(string Filename);

        protected abstract void WriteLog(object[] LogData);

        /// <summary>
        /// Pulse width that draws Amps, from the low-range current calibration.
        /// </summary>
        protected virtual short CalculatePulseWidthForCurrent(double Amps)
        {
            return (short)((Amps - this.BaseCalLoIIntercept) / this.BaseCalLoIGain);
        }

        /// <summary>
        /// Takes one report from the unit into the raw readings and the averages.
        /// </summary>
        protected abstract void Update(CBAPacket RptData);

        protected abstract double CalcVoltage();

        protected abstract double CalcCurrent();

        /// <summary>
        /// Internal temperature in C.
        /// </summary>
        protected abstract double CalcTempInt();

        /// <summary>
        /// External probe reading, raw, as Program.CalculateExtTemp takes it.
        /// </summary>
        protected abstract double CalcTempExt();

        public abstract bool Fan { get; }

        public abstract bool Led0 { get; }

        public abstract bool Led1 { get; }
    }
}
