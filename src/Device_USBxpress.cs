/*
 * Talks to one unit through the native SiUSBXp library. GetDevices lists units by driver index
 * with their serial strings, and Connect opens one of them by that index and stores the handle
 * that every later read and write uses. Commands leave through WriteCommand as three bytes, and
 * ReadState takes fixed-length reports and hands them to USBxpressPacket.FromBytes. Most library
 * calls pass their status through ThrowOnFail, which turns any status other than success into a
 * USBxpressException. Connect must come before any call that uses the handle.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace IXMENEX
{
    /// <summary>
    /// Port 1 outputs. The 0x100 flag tells SwitchOn and SwitchOff that the bit is on port 1.
    /// </summary>
    public enum eUSBxpressPorts1 : ushort
    {
        /// <summary>
        /// Port flag 0x100 plus bit 0x01: WriteCommand sends this value as the argument bytes 0x01,
        /// 0x01.
        /// </summary>
        Port1aPower = 0x101
    }

    /// <summary>
    /// Port 2 bits, as the report's Port2 gives them back.
    /// </summary>
    public enum eUSBxpressPorts2 : ushort
    {
        /// <summary>
        /// Each is a single-bit mask, so several can be tested in one Port2 value; for example,
        /// 0x24 has both FanOn and DischargeOn set.
        /// </summary>
        FanOn = 0x04,
        Led1 = 0x08,
        Led2 = 0x10,
        DischargeOn = 0x20,
        ChargerDetect = 0x40,
        NoTest = 0x80
    }

    /// <summary>
    /// Unit reached through SiUSBXp.dll. Commands are three bytes: a command code and a big-endian
    /// 16-bit argument. Reports are USBxpressPacket.ByteLength bytes, type byte first.
    /// </summary>
    class Device_USBxpress : CBADevice
    {
        /// <summary>
        /// The library's success status, and the option value that makes SI_GetProductString return
        /// the serial string.
        /// </summary>
        const int SI_SUCCESS = 0x00;
        const int SI_RETURN_SERIAL_NUMBER = 0x00;

        /// <summary>
        /// Command codes, each sent as the first of the three command bytes.
        /// </summary>
        const byte CMD_SET_CURRENT = 0x10;
        const byte CMD_SWITCH_ON = 0x11;
        const byte CMD_SWITCH_OFF = 0x12;
        const byte CMD_READ_CALIB = 0x13;

        [DllImport("SiUSBXp.dll")]
        private static extern int SI_GetNumDevices(ref int NumDevices);
        [DllImport("SiUSBXp.dll", CharSet = CharSet.Ansi)]
        private static extern int SI_GetProductString(int DeviceNum, StringBuilder ProductString, int Options);
        [DllImport("SiUSBXp.dll")]
        private static extern int SI_Open(int DeviceNum, ref IntPtr Handle);
        [DllImport("SiUSBXp.dll")]
        private static extern int SI_Close(IntPtr Handle);
        [DllImport("SiUSBXp.dll")]
        private static extern int SI_Read(IntPtr Handle, byte[] Buffer, int BytesToRead, ref int BytesReturned, IntPtr Overlapped);
        [DllImport("SiUSBXp.dll")]
        private static extern int SI_Write(IntPtr Handle, byte[] Buffer, int BytesToWrite, ref int BytesWritten, IntPtr Overlapped);
        [DllImport("SiUSBXp.dll")]
        private static extern int SI_SetTimeouts(int ReadTimeout, int WriteTimeout);
        [DllImport("SiUSBXp.dll")]
        private static extern int SI_FlushBuffers(IntPtr Handle, byte FlushTransmit, byte FlushReceive);
        [DllImport("SiUSBXp.dll")]
        private static extern int SI_CheckRXQueue(IntPtr Handle, ref int NumBytesInQueue, ref int QueueStatus);

        /// <summary>
        /// Filled in by SI_Open in Connect and set back to zero by Disconnect; every other library
        /// call that takes a handle gets this one.
        /// </summary>
        IntPtr m_Handle = IntPtr.Zero;
        bool m_bConnected = false;
        /// <summary>
        /// Index and serial as given to Connect, reported back through DeviceIndex and
        /// DeviceSerial.
        /// </summary>
        int m_Index;
        string m_Serial = "";
        /// <summary>
        /// Held around SI_Write, so commands from different threads go out one whole command at a
        /// time.
        /// </summary>
        object m_ReadWriteLock = new object();

        /// <summary>
        /// Return a list of connected units, each with its serial string.
        /// </summary>
        public static List<ConnectInfo> GetDevices()
        {
            int num = 0;
            ThrowOnFail(SI_GetNumDevices(ref num));

            List<ConnectInfo> dl = new List<ConnectInfo>();
            StringBuilder sb = new StringBuilder(256);
            // A unit whose serial string cannot be read is skipped. List positions can then differ
            // from driver indexes, so each ConnectInfo keeps the driver index loop.
            for (int loop = 0; loop < num; loop++)
            {
                // The buffer is reused, so it is emptied before each unit.
                sb.Length = 0;
                if (SI_GetProductString(loop, sb, SI_RETURN_SERIAL_NUMBER) == SI_SUCCESS)
                {
                    dl.Add(new ConnectInfo(loop, sb.ToString(), typeof(Device_USBxpress)));
                }
            }
            return dl;
        }

        private static void ThrowOnFail(int Status)
        {
            // Any nonzero status throws, and the exception carries the status.
            if (Status != SI_SUCCESS)
            {
                throw new USBxpressException(Status);
            }
        }

        public override bool Connected
        {
            get { return m_bConnected; }
        }

        public override int DeviceIndex
        {
            get { return m_Index; }
        }

        public override string DeviceSerial
        {
            get { return m_Serial; }
        }

        public override void Connect(int DeviceID, string DeviceSerial)
        {
            // A second Connect throws instead of opening another handle.
            if (m_bConnected)
            {
                throw new ApplicationException("Already connected.");
            }
            m_Index = DeviceID;
            m_Serial = DeviceSerial;
            // If the open fails, this throws before the connected flag is set.
            ThrowOnFail(SI_Open(DeviceID, ref m_Handle));
            m_bConnected = true;
            // SI_SetTimeouts takes no handle. Its 500 ms read timeout bounds how long ReadState
            // waits for a report.
            SetTimeouts(500, 500);
        }

        public override void Disconnect()
        {
            // When not connected, this only clears the flag; the status of SI_Close is not passed
            // to ThrowOnFail.
            if (m_bConnected)
            {
                SI_Close(m_Handle);
                m_Handle = IntPtr.Zero;
            }
            m_bConnected = false;
        }

        public override void SetTimeouts(int ReadTimeout, int WriteTimeout)
        {
            ThrowOnFail(SI_SetTimeouts(ReadTimeout, WriteTimeout));
        }

        public override bool BytesAvailable()
        {
            int NumBytesInQueue = 0, QueueStatus = 0;
            ThrowOnFail(SI_CheckRXQueue(m_Handle, ref NumBytesInQueue, ref QueueStatus));
            // True as soon as any byte is queued, even when a whole report has not yet arrived.
            return (NumBytesInQueue > 0);
        }

        public void FlushBuffers()
        {
            // Flushes both directions: the two 1 arguments select the transmit and the receive
            // buffers.
            ThrowOnFail(SI_FlushBuffers(m_Handle, 1, 1));
        }

        /// <summary>
        /// Asks the unit for its calibration packet; it comes through ReadState.
        /// </summary>
        public void ReadCalibBlock()
        {
            // The argument is 0, and the reply arrives as an ordinary report through ReadState.
            WriteCommand(CMD_READ_CALIB, 0);
        }

        /// <summary>
        /// One report, or null when none came within the read timeout.
        /// </summary>
        public override CBAPacket ReadState()
        {
            byte[] Buffer = new byte[USBxpressPacket.ByteLength];
            int BytesRead = 0;
            ThrowOnFail(SI_Read(m_Handle, Buffer, Buffer.Length, ref BytesRead, IntPtr.Zero));
            // A short read returns null and discards the bytes it got. This includes zero bytes
            // after the timeout.
            if (BytesRead < Buffer.Length)
            {
                return null;
            }
            return USBxpressPacket.FromBytes(Buffer);
        }

        public override void SetCurrent(ushort Load)
        {
            WriteCommand(CMD_SET_CURRENT, Load);
        }

        public override void SwitchOn(ushort Switch_Select)
        {
            WriteCommand(CMD_SWITCH_ON, Switch_Select);
        }

        public override void SwitchOff(ushort Switch_Select)
        {
            WriteCommand(CMD_SWITCH_OFF, Switch_Select);
        }

        private void WriteCommand(byte Command, ushort Argument)
        {
            // The argument goes out big-endian: command 0x10 with argument 0x1234 is sent as 0x10,
            // 0x12, 0x34.
            byte[] Bytes = new byte[] { Command, (byte)(Argument >> 8), (byte)(Argument & 0xFF) };
            int BytesWritten = 0;
            lock (m_ReadWriteLock)
            {
                ThrowOnFail(SI_Write(m_Handle, Bytes, Bytes.Length, ref BytesWritten, IntPtr.Zero));
            }
            // A write that returns success but sends fewer than three bytes still throws, using a
            // status of its own.
            if (BytesWritten != Bytes.Length)
            {
                throw new USBxpressException(Device_Cygnal.USER_INCORRECT_BYTES_WRITTEN);
            }
        }
    }
}
