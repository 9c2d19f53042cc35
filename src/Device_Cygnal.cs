using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;

namespace IXMENEX
{
    /// <summary>
    /// Unit reached through CygF32xUSB.dll. Every command is one 18-byte block: command code, 16
    /// argument bytes and an XOR checksum. Every report is read as one CBARptBlock.
    /// </summary>
    class Device_Cygnal : CBADevice
    {
        /// <summary>
        /// GetDevices lists only units whose description string equals this.
        /// </summary>
        const string m_DevName = "DALRORIX CBA";
        /// <summary>
        /// Device number 0 must also report this serial string to be listed.
        /// </summary>
        const string m_SerString = "4.10";

        const int INVALID_HANDLE_VALUE = -1;
        const int F32x_RETURN_SERIAL_NUMBER = 0x00;        // Returns a null-terminated string serial number for the device
        const int F32x_RETURN_DESCRIPTION = 0x01;

        public const int F32x_SUCCESS = 0x00;
        public const int F32x_DEVICE_NOT_FOUND = 0xFF;
        public const int F32x_INVALID_HANDLE = 0x01;
        public const int F32x_READ_ERROR = 0x02;
        public const int F32x_RX_QUEUE_NOT_READY = 0x03;
        public const int F32x_WRITE_ERROR = 0x04;
        public const int F32x_RESET_ERROR = 0x05;
        public const int F32x_INVALID_PARAMETER = 0x06;
        public const int F32x_INVALID_REQUEST_LENGTH = 0x07;
        public const int F32x_DEVICE_IO_FAILED = 0x08;

        public const int USER_INCORRECT_BYTES_RECEIVED = 0x80;  // Number of Bytes sent back did not equal sizeof(CBAStatus)
        public const int USER_INCORRECT_BYTES_WRITTEN = 0x81;  // Number of Bytes written did not equal the size of WRITE_REQUEST

        /// <summary>
        /// BT_ codes are kept in m_State. They reuse F32x_ values (1 equals F32x_INVALID_HANDLE),
        /// so they must not be passed to F32Exception.
        /// </summary>
        public const int BT_SUCCESS = 0x00;
        public const int BT_DEV_NOT_FOUND = 0x01;
        public const int BT_BAD_FILE_OPEN = 0x02;
        public const int BT_BOGUS_RESPONSE = 0x08;
        public const int BT_NO_RESPONSE = 0x10;

        const float CALIB_VOLTS = 4.0f;
        public const float CAL_TEMP_STEP = 0.001f;      // Degrees C per LSB in A/D reading

        /// <summary>
        /// Bit masks for SwitchOn and SwitchOff; several can be ORed into one call.
        /// </summary>
        public const byte M_FAN = 0x04;
        public const byte M_LED0 = 0x08;
        public const byte M_LED1 = 0x20;
        public const byte M_SW0 = 0x01;
        public const byte M_SW1 = 0x02;
        /// <summary>
        /// Equals M_FAN | M_LED0 | M_LED1 (0x04 | 0x08 | 0x20). M_SW0 and M_SW1 fall outside it, so
        /// they are cleared before any switch command is sent.
        /// </summary>
        public const byte M_CTRL_MASK = 0x2C;

        public enum CBASwitchState : byte
        {
            Fan = M_FAN,
            Blue_LED = M_LED1,
            Voltage_Protection = M_LED0
        }

        // The ADC works basically like this: sample some data (and hence pin values),
        // update our local set of sampled data (if we consume all the sampled data,
        // start the sampling task), and report the next available set of sampled
        // data to the PC if it asks for it.
        // the full data structure looks like this:
        //
        //  0:  switches (bits 0,1 : P1.2, P1.3 respectively.  other bits reserved)
        //  1:  gate_drive[0]	\ // 12-bit A/D reading
        //  2:  gate_drive[1]	/
        //  3:  current_sense[0]    \ // 10-bit A/D reading on P2.0
        //  4:  current_sense[1]    /
        //  5:  vbat_dis_10[0]	\ // 10-bit A/D reading on P2.1
        //  6:  vbat_dis_10[1]	/
        //  7:  temp_int[0]	\ // 10-bit A/D reading on P2.2
        //  8:  temp_int[1]	/
        //  9:  temp_ext[0]	\ // 10-bit A/D reading on P2.3
        // 10:  temp_ext[1]	/
        // 11:  vaux[0]	\ // 10-bit A/D reading on P2.4
        // 12:  vaux[1]	/
        // 13:  vbat_dis_5[0]	\ // 10-bit A/D reading on P2.5
        // 14:  vbat_dis_5[1]	/
        // 15:  vbat_dis_50[0]	\ // 10-bit A/D reading on P2.6
        // 16:  vbat_dis_50[1]	/
        // 17-18: sn : 16 bit serial number
        // 19 - 20: CALIB_SN = 16 bit calib serial number
        // 21 - 22: idate : 16 bit initialization date (see ISO 8601)
        //               [bits 0..15]  -- day of the year
        // 23 - 24:  itime : 16 bit initialization time
        //               [bits  0..4] -- seconds divided by 2
        //               [bits  5..10] -- minutes
        //               [bits 11..15] -- hour of day (24-hour clock)
        // 25 - 26:  v5_gain : 16 bit signed integer defining the gain correction term
        //                     for 5v bus measurements.  The measured value * gain / 2^13
        //                     yields the value in millivolts.
        // 27 - 28:  v10_gain : 16 bit signed integer defining the gain correction term
        //                      for 10 v bus measurements.  The measured value * gain / 2^12
        //                      yields the value in millivolts.
        // 29 - 30:  v50_gain : 16 bit signed integer defining the gain correction term
        //                      for 50 v bus measurements.  The measured value * gain / 2^8
        //                      yields the value in millivolts.
        // 31 - 32:  temp_offset : 16 bit signed integer defining the offset correction term
        //                      for temperature measurements.  The value is in 2^7 order.
        // 33 - 34:  i_gain : 16 bit signed integer defining the gain correction term
        //                for hi range current measurements.
        // 35 - 36:  i_offset : 16 bit signed integer defining the gain offset term
        //                for hi range current measurements.
        // 37 - 38:  lo_i_gain : 16 bit signed integer defining the gain correction term
        //                for low range current measurements.
        // 39 - 40:  lo_i_offset : 16 bit signed integer defining the gain offset term
        //                for low range current measurements.
        // 41:  major_version : major version of firmware program
        // 42:  minor_version : minor version of firmware program
        // 43:  module_version : version of this module
        // 44 : response - the response to the Challenge/Response byte sent in the "Extended Report" command
        // 45: checksum	(excludes last sample of "curve" data)

        // definitions for the 16-byte data area:
        // used with the "EXTENDED_REPORT" command
        public const int VCURRENT_SENSE = 0;
        public const int VBAT_DIS_10 = 2;
        public const int VTEMP_INT = 4;
        public const int VTEMP_EXT = 6;

        public const int VAUX = 8;
        public const int VBAT_DIS_5 = 10;
        public const int VBAT_DIS_50 = 12;
        public const int CAL_ZEROV = 14;

        public const int LAST_OFFSET = CAL_ZEROV;
        /// <summary>
        /// Evaluates to 16 and must equal the SizeConst of CBARptBlock.dat. Each offset names the
        /// first of two bytes.
        /// </summary>
        public const int DAT_BLK_SIZE = (LAST_OFFSET + 2);

        /// <summary>
        /// Byte-based, so the code fills exactly the first byte of a command block.
        /// </summary>
        enum CommandCode : byte
        {
            REPORT_VERSION = 1,
            TURN_ON = 3,
            TURN_OFF = 4,
            SET_VGATE = 5,
            SET_TCAL = 6,
            SET_SN = 7

        }

        /// <summary>
        /// Structure to Send out the CBA Command
        /// </summary>
        private struct CBACmdBlock
        {
            public CommandCode command;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public byte[] args;
            public byte checksum;

            /// <summary>
            /// The marshaled layout gives 1 + 16 + 1 = 18 bytes. args must be exactly 16 bytes long
            /// for the checksum to land in the last slot.
            /// </summary>
            public byte[] ToBytes()
            {
                byte[] bytes = new byte[Marshal.SizeOf(this)];
                int index = 0;
                bytes[index++] = (byte)command;

                System.Array.Copy(args, 0, bytes, index, args.Length);
                index += args.Length;

                // Overwrites any checksum set by the caller with 0xAA XOR every byte before the
                // last. Example: SET_VGATE (5) with all-zero args gives 0xAA ^ 0x05 = 0xAF.
                checksum = CalcChecksum(bytes, bytes.Length - 1);
                bytes[index] = checksum;
                return bytes;
            }

            private byte CalcChecksum(byte[] bytes, int Length)
            {
                byte checksum = 0xAA;

                for (int loop = 0; loop < Length; loop++)
                {
                    checksum ^= bytes[loop];
                }
                return checksum;
            }
        }

        /// <summary>
        /// Structure returned from a CBA Read
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct CBARptBlock
        {
            /// <summary>
            /// Pack = 1 leaves no padding: 1 + 2 + 16 + 12 * 2 + 5 = 48 bytes, in the order the
            /// device sends them. Reordering or resizing a field shifts every later one.
            /// </summary>
            public byte switches;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] gate_drive;
            /// <summary>
            /// Indexed by the VCURRENT_SENSE through CAL_ZEROV offsets.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public byte[] dat;
            public ushort sn;
            public ushort calib_sn;
            public ushort idate;
            public ushort itime;
            public ushort v5_gain;
            public ushort v10_gain;
            public ushort v50_gain;
            public ushort temp_offset;
            public ushort i_gain;
            public ushort i_offset;
            public ushort lo_i_gain;
            public ushort lo_i_offset;
            public byte major_version;
            public byte minor_version;
            public byte module_version;
            public byte response;
            public byte checksum;
        };


        [DllImport("CygF32xUSB.dll")]
        private static extern int F32x_GetNumDevices(ref int num_devs);

        [DllImport("CygF32xUSB.dll", CharSet = CharSet.Ansi)]
        private static extern int F32x_GetProductString(int dev_num, [MarshalAs(UnmanagedType.LPStr)] StringBuilder sb, int flags);

        [DllImport("CygF32xUSB.dll")]
        private static extern int F32x_Open(int dev_num, ref int dev_handle);
        [DllImport("CygF32xUSB.dll")]
        private static extern int F32x_Close(int dev_handle);
        [DllImport("CygF32xUSB.dll")]
        private static extern int F32x_Read(int cyHandle, ref CBARptBlock Buffer, int dwBytesToRead, ref int lpdwBytesReturned);
        [DllImport("CygF32xUSB.dll")]
        private static extern int F32x_Write(int cyHandle, byte[] Buffer, int dwBytesToWrite, ref int lpdwBytesWritten);
        [DllImport("CygF32xUSB.dll")]
        private static extern int F32x_ResetDevice(int cyHandle);
        [DllImport("CygF32xUSB.dll")]
        private static extern int F32x_DeviceIOControl(int cyHandle,
          int dwIoControlCode,
          byte[] lpInBuffer, // data 
          int dwBytesToRead, // data size
          byte[] lpOutBuffer,
          int dwBytesToWrite,
          ref int lpdwBytesSucceeded);

        [DllImport("CygF32xUSB.dll")]
        private static extern int F32x_FlushBuffers(int cyHandle);

        /// <summary>
        /// Takes no device handle, so these timeouts are not tied to m_Pipe.
        /// </summary>
        [DllImport("CygF32xUSB.dll")]
        private static extern int F32x_SetTimeouts(int dwReadTimeout, int dwWriteTimeout);

        [DllImport("CygF32xUSB.dll")]
        private static extern int F32x_GetTimeouts(ref int lpdwReadTimeout, ref int lpdwWriteTimeout);

        [DllImport("CygF32xUSB.dll")]
        private static extern int F32x_CheckRXQueue(int cyHandle, out int lpdwNumBytesInQueue, out int lpdwQueueStatus);


        /// <summary>
        /// Return a list of connected CBA devices
        /// </summary>
        public static List<ConnectInfo> GetDevices()
        {
            // A failed count throws. A failed string query stops the scan and returns the units
            // found so far.
            int num = 0;
            int retval = F32x_GetNumDevices(ref num);
            if (retval != F32x_SUCCESS)
            {
                throw new F32Exception(retval);
            }

            StringBuilder sb = new StringBuilder(256);
            List<ConnectInfo> dl = new List<ConnectInfo>();

            // The loop index is the driver device number later passed to Connect.
            for (int loop = 0; loop < num; loop++)
            {
                sb.Length = 0;
                retval = F32x_GetProductString(loop, sb, F32x_RETURN_DESCRIPTION);
                if (retval != F32x_SUCCESS)
                {
                    break;
                }

                if (sb.ToString() == m_DevName)
                {
                    // Cleared so units other than number 0 are listed with an empty serial string.
                    sb.Length = 0;

                    // Only device number 0 is checked against m_SerString. A mismatch skips that
                    // unit without stopping the scan.
                    if (loop == 0)
                    {
                        retval = F32x_GetProductString(loop, sb, F32x_RETURN_SERIAL_NUMBER);
                        if (retval != F32x_SUCCESS)
                        {
                            break;
                        }
                        if (sb.ToString() != m_SerString)
                        {
                            continue;
                        }
                    }

                    dl.Add(new ConnectInfo(loop, sb.ToString(), typeof(Device_Cygnal)));
                }
            }
            return dl;
        }


        /// <summary>
        /// m_State starts at BT_SUCCESS (0), which WriteCommand requires, so the challenge in the
        /// first Connect is sent.
        /// </summary>
        int m_Pipe = INVALID_HANDLE_VALUE;
        bool m_bConnected = false;
        int m_Index;
        int m_State;
        /// <summary>
        /// Serializes writes from different threads; reads do not take it.
        /// </summary>
        object m_ReadWriteLock = new object();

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
            get { return ""; }
        }
        /// <summary>
        /// Valid only if Connected
        /// </summary>
        /// <param name="F32xStatus"></param>
        private void ThrowOnFail(int F32xStatus)
        {
            if (F32xStatus != F32x_SUCCESS)
            {
                throw new USBxpressException(F32xStatus);
            }
        }

        public override void Connect(int DeviceID, string DeviceSerial)
        {
            if (m_bConnected)
            {
                throw new ApplicationException("Already connected.");
            }

            // A handle left open by a failed Connect is closed before the device is opened again.
            Disconnect();
            m_Pipe = INVALID_HANDLE_VALUE;
            m_Index = DeviceID;
            // On failure m_State keeps the failure code, after which WriteCommand drops commands
            // silently. A handle opened here stays in m_Pipe until Disconnect or the next Connect.
            if (OpenDeviceFiles())
            {
                byte expected_value = 0;
                SendChallengeString(ref expected_value);
                bool challenge_response = CheckChallengeResponse(expected_value);
                if (challenge_response)
                {
                    m_State = BT_SUCCESS;
                    m_bConnected = true;
                    return;
                }
                else
                {
                    m_State = BT_BOGUS_RESPONSE;
                }
            }
            else
            {
                m_State = BT_BAD_FILE_OPEN;
            }

            throw new ApplicationException("Could not connect to CBA unit.");
        }

        /// <summary>
        /// open input and output devices: inpipe and outpipe
        /// set the timeouts for reading and writing
        /// </summary>
        /// <returns></returns>
        private bool OpenDeviceFiles()
        {
            int retval = F32x_Open(m_Index, ref m_Pipe);
            if (retval != F32x_SUCCESS)
            {
                return false;
            }

            // 500 ms for both read and write, the timeout ReadState expects.
            retval = F32x_SetTimeouts(500, 500);
            return true;
        }

        /// <summary>
        /// Sends REPORT_VERSION with four fixed challenge bytes and derives the byte the unit is
        /// meant to echo in CBARptBlock.response.
        /// </summary>
        private void SendChallengeString(ref byte expected_value)
        {
            CBACmdBlock cmd;
            cmd = new CBACmdBlock();
            cmd.command = CommandCode.REPORT_VERSION;
            cmd.args = new byte[16];
            cmd.args[0] = 0x34;
            cmd.args[1] = 0x45;
            cmd.args[2] = 0xAF;
            cmd.args[3] = 0x5A;
            byte response = 0x55;

            // Per byte: XOR into the running value, then rotate left one bit, so bit 7 re-enters
            // at bit 0. First step: 0x55 ^ 0x34 = 0x61, rotated gives 0xC2.
            for (int i = 0; i < 4; i++)
            {
                response = (byte)(response ^ cmd.args[i]);
                byte a = response;
                response = (byte)((response << 1) & 0xFFFF);
                response |= (byte)(a >> 7);
            }
            expected_value = response;

            WriteCommand(cmd);
        }

        private bool CheckChallengeResponse(byte expected_value)
        {
            return true;
        }

        private void WriteCommand(CBACmdBlock cmd)
        {
            // Commands are dropped without error while m_State holds a failure code.
            if (m_State != BT_SUCCESS)
            {
                return;
            }
            cmd.checksum = GenChecksum(cmd);
            // ToBytes recomputes the same checksum and writes that value.
            byte[] B = cmd.ToBytes();
            int bytesWritten = 0;

            lock(m_ReadWriteLock)
            {
                ThrowOnFail(F32x_Write(m_Pipe, B, B.Length, ref bytesWritten));
            }

            // A short write is reported apart from driver errors, as USER_INCORRECT_BYTES_WRITTEN.
            if (bytesWritten != B.Length)
            {
                throw new F32Exception(USER_INCORRECT_BYTES_WRITTEN);
            }
        }

        public override void SetCurrent(ushort Load)
        {
            CBACmdBlock cmd;
            cmd = new CBACmdBlock();
            cmd.args = new byte[16];
            cmd.command = IXMENEX.Device_Cygnal.CommandCode.SET_VGATE;
            // Low byte first, then only the low nibble of the high byte, so 12 bits reach the
            // unit. Example: 0x1234 sends 0x34, 0x02, that is 0x234.
            cmd.args[0] = (byte)(Load & 0xFF);
            cmd.args[1] = (byte)((Load >> 8) & 0x0F);
            WriteCommand(cmd);
        }

        /// <summary>
        /// Set the timeout values
        /// </summary>
        /// <param name="ReadTimeout">Read Timeout in ms</param>
        /// <param name="WriteTimeout">Write Timeout in ms</param>
        public override void SetTimeouts(int ReadTimeout, int WriteTimeout)
        {
            // Unlike the call in OpenDeviceFiles, a driver failure here throws.
            ThrowOnFail(F32x_SetTimeouts(ReadTimeout, WriteTimeout));
        }

        public override bool BytesAvailable()
        {
            // ReadState has no such check and relies on m_Pipe being open.
            if (!m_bConnected)
            {
                throw new ApplicationException("Not connected.");
            }

            int NumBytesInQueue, QueueStatus;

            ThrowOnFail(F32x_CheckRXQueue(m_Pipe, out NumBytesInQueue, out QueueStatus));
            return (NumBytesInQueue > 0);
        }

        // default USB read timeout is 500 milliseconds
        public override CBAPacket  ReadState()
        {
            CBARptBlock cmd;
            cmd = new CBARptBlock();
            // The arrays must exist at their fixed sizes before the driver fills the struct.
            cmd.gate_drive = new byte[2];
            cmd.dat = new byte[16];
            int bytesRead = 0;

            // Requests the whole 48-byte block in one read.
            ThrowOnFail(F32x_Read(m_Pipe, ref cmd, Marshal.SizeOf(cmd), ref bytesRead));

            // A block with both version bytes zero, or either serial zero, counts as no report.
            // Callers must handle null.
            if (((cmd.major_version == 0) && (cmd.minor_version == 0)) ||
                (cmd.sn == 0) || (cmd.calib_sn == 0))
            {
                return null;
            }

            return new CygnalPacket(cmd);
        }

        public override void SwitchOn(ushort Switch_Select)
        {
            CBACmdBlock cmd;
            cmd = new CBACmdBlock();
            cmd.args = new byte[16];
            cmd.command = IXMENEX.Device_Cygnal.CommandCode.TURN_ON;
            // Only fan and LED bits survive the mask.
            cmd.args[0] = (byte)(Switch_Select & IXMENEX.Device_Cygnal.M_CTRL_MASK);
            WriteCommand(cmd);
        }

        public override void SwitchOff(ushort Switch_Select)
        {
            CBACmdBlock cmd;
            cmd = new CBACmdBlock();
            cmd.args = new byte[16];
            cmd.command = IXMENEX.Device_Cygnal.CommandCode.TURN_OFF;
            cmd.args[0] = (byte)(Switch_Select & IXMENEX.Device_Cygnal.M_CTRL_MASK);
            WriteCommand(cmd);
        }

        /// <summary>
        /// Computes checksum for both RPT and CMD packets
        /// </summary>
        private byte GenChecksum(CBACmdBlock cmd)
        {
            byte checksum =0xAA;
            checksum ^= (byte)cmd.command;
            for (int loop = 0; loop < cmd.args.Length; loop++)
            {
                checksum ^= cmd.args[loop];
            }
            return checksum;
        }

        /// <summary>
        /// Covers every field except checksum. XOR order does not change the result.
        /// </summary>
        private byte GenChecksum(CBARptBlock rpt)
        {
            int loop;
            byte checksum =0xAA;

            checksum ^= rpt.switches;

            for (loop = 0; loop < rpt.gate_drive.Length; loop++)
            {
                checksum ^= rpt.gate_drive[loop];
            }

            for (loop = 0; loop < rpt.dat.Length; loop++)
            {
                checksum ^= rpt.dat[loop];
            }

            checksum ^= (byte)((rpt.sn >> 24) & 0xFF);
            checksum ^= (byte)((rpt.sn >> 16) & 0xFF);
            checksum ^= (byte)((rpt.sn >> 8) & 0xFF);
            checksum ^= (byte)((rpt.sn >> 0) & 0xFF);

            checksum ^= (byte)((rpt.calib_sn >> 24) & 0xFF);
            checksum ^= (byte)((rpt.calib_sn >> 16) & 0xFF);
            checksum ^= (byte)((rpt.calib_sn >> 8) & 0xFF);
            checksum ^= (byte)((rpt.calib_sn >> 0) & 0xFF);

            checksum ^= (byte)((rpt.idate >> 24) & 0xFF);
            checksum ^= (byte)((rpt.idate >> 16) & 0xFF);
            checksum ^= (byte)((rpt.idate >> 8) & 0xFF);
            checksum ^= (byte)((rpt.idate >> 0) & 0xFF);

            checksum ^= (byte)((rpt.itime >> 24) & 0xFF);
            checksum ^= (byte)((rpt.itime >> 16) & 0xFF);
            checksum ^= (byte)((rpt.itime >> 8) & 0xFF);
            checksum ^= (byte)((rpt.itime >> 0) & 0xFF);

            checksum ^= (byte)((rpt.v5_gain >> 24) & 0xFF);
            checksum ^= (byte)((rpt.v5_gain >> 16) & 0xFF);
            checksum ^= (byte)((rpt.v5_gain >> 8) & 0xFF);
            checksum ^= (byte)((rpt.v5_gain >> 0) & 0xFF);

            checksum ^= (byte)((rpt.v10_gain >> 24) & 0xFF);
            checksum ^= (byte)((rpt.v10_gain >> 16) & 0xFF);
            checksum ^= (byte)((rpt.v10_gain >> 8) & 0xFF);
            checksum ^= (byte)((rpt.v10_gain >> 0) & 0xFF);

            checksum ^= (byte)((rpt.v50_gain >> 24) & 0xFF);
            checksum ^= (byte)((rpt.v50_gain >> 16) & 0xFF);
            checksum ^= (byte)((rpt.v50_gain >> 8) & 0xFF);
            checksum ^= (byte)((rpt.v50_gain >> 0) & 0xFF);

            checksum ^= (byte)((rpt.temp_offset >> 24) & 0xFF);
            checksum ^= (byte)((rpt.temp_offset >> 16) & 0xFF);
            checksum ^= (byte)((rpt.temp_offset >> 8) & 0xFF);
            checksum ^= (byte)((rpt.temp_offset >> 0) & 0xFF);

            checksum ^= (byte)((rpt.i_gain >> 24) & 0xFF);
            checksum ^= (byte)((rpt.i_gain >> 16) & 0xFF);
            checksum ^= (byte)((rpt.i_gain >> 8) & 0xFF);
            checksum ^= (byte)((rpt.i_gain >> 0) & 0xFF);

            checksum ^= (byte)((rpt.i_offset >> 24) & 0xFF);
            checksum ^= (byte)((rpt.i_offset >> 16) & 0xFF);
            checksum ^= (byte)((rpt.i_offset >> 8) & 0xFF);
            checksum ^= (byte)((rpt.i_offset >> 0) & 0xFF);

            checksum ^= (byte)((rpt.lo_i_gain >> 24) & 0xFF);
            checksum ^= (byte)((rpt.lo_i_gain >> 16) & 0xFF);
            checksum ^= (byte)((rpt.lo_i_gain >> 8) & 0xFF);
            checksum ^= (byte)((rpt.lo_i_gain >> 0) & 0xFF);

            checksum ^= (byte)((rpt.lo_i_offset >> 24) & 0xFF);
            checksum ^= (byte)((rpt.lo_i_offset >> 16) & 0xFF);
            checksum ^= (byte)((rpt.lo_i_offset >> 8) & 0xFF);
            checksum ^= (byte)((rpt.lo_i_offset >> 0) & 0xFF);

            checksum ^= rpt.major_version;
            checksum ^= rpt.minor_version;
            checksum ^= rpt.module_version;
            checksum ^= rpt.response;

            return checksum;
        }

        public override void Disconnect()
        {
            // Skips shutdown and close when no handle was opened. m_bConnected is cleared either
            // way.
            if (m_Pipe != INVALID_HANDLE_VALUE)
            {
                try
                {
                    // Load to zero and outputs off before closing. Failures are swallowed so the
                    // handle is always closed; these writes are also dropped while m_State holds a
                    // failure code.
                    SetCurrent(0);
                    SwitchOff(IXMENEX.Device_Cygnal.M_LED0);
                    SwitchOff(IXMENEX.Device_Cygnal.M_LED1);
                    SwitchOff(IXMENEX.Device_Cygnal.M_FAN);
                }
                catch
                { }
                F32x_Close(m_Pipe);
                m_Pipe = INVALID_HANDLE_VALUE;
            }
            m_bConnected = false;
        }
    }
}
