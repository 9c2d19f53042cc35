/*
 * Decodes raw report buffers into typed, read-only packet objects that share the CBAPacket base.
 * CygnalPacket only wraps a report block that was already read into a struct.
 * USBxpressPacket.FromBytes reads the first byte of a buffer and passes the whole buffer to the
 * matching subclass constructor. Those constructors pull single bytes and big-endian 16-bit fields
 * from fixed offsets through the shared helpers, and the getters just return the stored values.
 */
using System;

namespace IXMENEX
{
    /// <summary>
    /// The protected constructor means only derived packets are ever created, so a caller holding a
    /// CBAPacket has to type-test it to learn which fields it can read.
    /// </summary>
    abstract class CBAPacket
    {
        protected CBAPacket()
        {
        }
    }

    class CygnalPacket : CBAPacket
    {
        /// <summary>
        /// Holds the report block as it was passed in, and the property returns it unchanged.
        /// </summary>
        IXMENEX.Device_Cygnal.CBARptBlock m_RptBlock;

        public CygnalPacket(IXMENEX.Device_Cygnal.CBARptBlock RptBlock)
        {
            m_RptBlock = RptBlock;
        }

        public  IXMENEX.Device_Cygnal.CBARptBlock RptBlock
        {
            get { return m_RptBlock; }
        }
    }

    class USBxpressPacket: CBAPacket
    {
        /// <summary>
        /// Byte 0 selects the subclass: 0x01 builds a data packet, 0x02 builds a calibration
        /// packet, and any other value throws ApplicationException. An empty array throws
        /// IndexOutOfRangeException before the switch runs. The buffer is not copied, so the
        /// subclass decodes from the caller's array and reorders bytes in it.
        /// </summary>
        public static USBxpressPacket FromBytes(byte[] packet)
        {
            switch (packet[0])
            {
                case USBxpressDataPacket.MsgType:
                    return new USBxpressDataPacket(packet);
                case USBxpressCalibPacket.MsgType:
                    return  new USBxpressCalibPacket(packet);
                default:
                    throw new ApplicationException("Unknown packet");
            }
        }


        /// <summary>
        /// Reads two bytes at startindex as a big-endian value, for example 0x12 0x34 gives 0x1234
        /// = 4660. On a little-endian host the two bytes are swapped in place before conversion,
        /// which rewrites the caller's array, so each offset must be decoded only once.
        /// </summary>
        protected ushort BAToUInt16(byte[] packet, int startindex)
        {
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(packet, startindex, 2);
            }

            return BitConverter.ToUInt16(packet, startindex);
        }

        /// <summary>
        /// Works like BAToUInt16 but returns a signed value, so 0xFF 0xFE gives 0xFFFE, which is
        /// -2.
        /// </summary>
        protected short BAToInt16(byte[] packet, int startindex)
        {
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(packet, startindex, 2);
            }

            return BitConverter.ToInt16(packet, startindex);
        }

        /// <summary>
        /// Twenty-seven bytes covers the furthest field read by either subclass: the calibration
        /// packet's last word starts at 25 and ends at 26.
        /// </summary>
        public static int ByteLength = 27;


    }


    class USBxpressDataPacket : USBxpressPacket
    {

        /// <summary>
        /// FromBytes compares byte 0 of the buffer against this value, and it must be const to
        /// serve as a case label there.
        /// </summary>
        public const byte MsgType = 0x01;

        byte m_Port0;
        byte m_Port1;
        byte m_Port2;
        ushort m_GateDrive;
        ushort m_VCurrentSense;
        ushort m_VBatMed;
        ushort m_VTempInt;
        ushort m_VTempExt;
        ushort m_VAux;
        ushort m_VBatLo;
        ushort m_VBatHi;


        /// <summary>
        /// Layout is byte 0 type, bytes 1–3 raw port values, then bytes 4–19 as eight consecutive
        /// big-endian unsigned words. A buffer shorter than 20 bytes makes the reads throw.
        /// </summary>
        public USBxpressDataPacket(byte[] packet)
        {
            m_Port0 = packet[1];
            m_Port1 = packet[2];
            m_Port2 = packet[3];
            m_GateDrive = base.BAToUInt16(packet, 4);
            m_VCurrentSense = base.BAToUInt16(packet, 6);
            m_VBatMed = base.BAToUInt16(packet, 8);
            m_VTempInt = base.BAToUInt16(packet, 10);
            m_VTempExt = base.BAToUInt16(packet, 12);
            m_VAux = base.BAToUInt16(packet, 14);
            m_VBatLo = base.BAToUInt16(packet, 16);
            m_VBatHi = base.BAToUInt16(packet, 18);
        }

        public byte Port0
        {
            get { return m_Port0; }
        }

        public byte Port1
        {
            get { return m_Port1; }
        }

        public byte Port2
        {
            get { return m_Port2; }
        }

        public ushort GateDrive
        {
            get { return m_GateDrive; }
        }

        public ushort VCurrentSense
        {
            get { return m_VCurrentSense; }
        }

        public ushort VBatMed
        {
            get { return m_VBatMed; }
        }

        public ushort VTempInt
        {
            get { return m_VTempInt; }
        }

        public ushort VTempExt
        {
            get { return m_VTempExt; }
        }

        public ushort VAux
        {
            get { return m_VAux; }
        }

        public ushort VBatLo
        {
            get { return m_VBatLo; }
        }

        public ushort VBatHi
        {
            get { return m_VBatHi; }
        }


    }

    class USBxpressCalibPacket : USBxpressPacket
    {
        /// <summary>
        /// FromBytes routes a buffer whose first byte equals this value to the calibration packet.
        /// </summary>
        public const byte MsgType = 0x02;

        ushort m_SerialNumber;
        ushort m_CalibSerialNumber;
        ushort m_Date;
        ushort m_Time;
        short m_LoVGain;
        short m_MedVGain;
        short m_HiVGain;
        short m_TempGain;
        short m_HiIGain;
        short m_HiIOffset;
        short m_LoIGain;
        short m_LoIOffset;
        byte m_MajorVersion;
        byte m_MinorVersion;

        /// <summary>
        /// Layout is bytes 1–8 as four unsigned words, bytes 9–10 as the version bytes, then bytes
        /// 11–26 as eight signed words. It needs the full 27 bytes, and a shorter buffer makes the
        /// reads throw.
        /// </summary>
        public USBxpressCalibPacket(byte[] packet)
        {
            m_SerialNumber = base.BAToUInt16(packet, 1);
            m_CalibSerialNumber = base.BAToUInt16(packet, 3);
            m_Date = base.BAToUInt16(packet, 5);
            m_Time = base.BAToUInt16(packet, 7);

            m_MajorVersion = packet[9];
            m_MinorVersion = packet[10];
            m_LoVGain = base.BAToInt16(packet, 11);
            m_MedVGain = base.BAToInt16(packet, 13);
            m_HiVGain = base.BAToInt16(packet, 15);
            m_TempGain = base.BAToInt16(packet, 17);
            m_HiIGain = base.BAToInt16(packet, 19);
            m_HiIOffset = base.BAToInt16(packet, 21);
            m_LoIGain = base.BAToInt16(packet, 23);
            m_LoIOffset = base.BAToInt16(packet, 25);
        }

        public ushort SerialNumber
        {
            get { return m_SerialNumber; }
        }

        public ushort CalibSerialNumber
        {
            get { return m_CalibSerialNumber; }
        }

        public ushort Date
        {
            get { return m_Date; }
        }

        public ushort Time
        {
            get { return m_Time; }
        }

        public short LoVGain
        {
            get { return m_LoVGain; }
        }

        public short MedVGain
        {
            get { return m_MedVGain; }
        }

        public short HiVGain
        {
            get { return m_HiVGain; }
        }

        public short TempGain
        {
            get { return m_TempGain; }
        }

        public short HiIGain
        {
            get { return m_HiIGain; }
        }

        public short HiIOffset
        {
            get { return m_HiIOffset; }
        }

        public short LoIGain
        {
            get { return m_LoIGain; }
        }

        public short LoIOffset
        {
            get { return m_LoIOffset; }
        }

        public byte MajorVersion
        {
            get { return m_MajorVersion; }
        }

        public byte MinorVersion
        {
            get { return m_MinorVersion; }
        }

    }
}
