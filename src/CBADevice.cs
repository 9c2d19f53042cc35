namespace IXMENEX
{
    /// <summary>
    /// Transport-independent view of one analyzer unit. ReadState can return any CBAPacket subtype,
    /// so callers check the concrete type before using it.
    /// </summary>
    abstract class CBADevice
    {

        public CBADevice()
        {
        }

        public abstract bool Connected
        {
            get;
        }

        public abstract int DeviceIndex
        {
            get;
        }

        public abstract string DeviceSerial
        {
            get;
        }


        /// <summary>
        /// DeviceID is the device number from the implementation's device list. Device_Cygnal
        /// passes it straight to F32x_Open.
        /// </summary>
        public abstract void Connect(int DeviceID, string DeviceSerial);

        /// <summary>
        /// Set the electronic current
        /// </summary>
        public abstract void SetCurrent(ushort Load);

        /// <summary>
        /// Set the timeout values
        /// </summary>
        /// <param name="ReadTimeout">Read Timeout in ms</param>
        /// <param name="WriteTimeout">Write Timeout in ms</param>
        public abstract void SetTimeouts(int ReadTimeout, int WriteTimeout);

        /// <summary>
        /// True when the receive queue holds at least one byte, so a report is waiting for
        /// ReadState.
        /// </summary>
        public abstract bool BytesAvailable();

        /// <summary>
        /// Read the CBA Status
        /// </summary>
        /// <returns></returns>
        public abstract CBAPacket ReadState();

        /// <summary>
        /// Turn the specified controls on.
        /// Switch_Select: M_SW0, M_SW1, M_FAN, M_LED0, M_LED1
        /// </summary>
        public abstract void SwitchOn(ushort Switch_Select);


        /// <summary>
        /// Turn the specified controls off.
        /// Switch_Select: M_SW0, M_SW1, M_FAN, M_LED0, M_LED1
        /// </summary>
        public abstract void SwitchOff(ushort Switch_Select);

        /// <summary>
        /// Disconnect
        /// </summary>
        public abstract void Disconnect();
    }
}
