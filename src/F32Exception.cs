/*
 * Turns the numeric status codes defined as constants on Device_Cygnal into an exception that
 * carries a readable message, and keeps the raw code alongside it.
 */
using System;
using System.Collections.Generic;

namespace IXMENEX
{
    public class F32Exception : Exception
    {
        int m_ErrorCode;
        /// <summary>
        /// The message has to be chosen in the base constructor call, before the instance exists,
        /// which is why GetMessage is static.
        /// </summary>
        public F32Exception(int ErrorCode)
            : base (GetMessage(ErrorCode))
        {
            m_ErrorCode = ErrorCode;
        }

        /// <summary>
        /// Maps each F32x_ and USER_ status code to fixed text. For example, 0x81 gives "Incorrect
        /// number of bytes written."
        /// </summary>
        static string GetMessage(int ErrorCode)
        {
            switch (ErrorCode)
            {
                case IXMENEX.Device_Cygnal.F32x_INVALID_HANDLE:
                    return "Invalid Handle.";
                case IXMENEX.Device_Cygnal.F32x_READ_ERROR:
                    return "Read Error.";
                case IXMENEX.Device_Cygnal.F32x_RX_QUEUE_NOT_READY:
                    return "RX Queue Not Ready.";
                case IXMENEX.Device_Cygnal.F32x_WRITE_ERROR:
                    return "Write Error.";
                case IXMENEX.Device_Cygnal.F32x_RESET_ERROR:
                    return "Reset Error.";
                case IXMENEX.Device_Cygnal.F32x_INVALID_PARAMETER:
                    return "Invalid Parameter.";
                case IXMENEX.Device_Cygnal.F32x_INVALID_REQUEST_LENGTH:
                    return "Invalid Request Length.";
                case IXMENEX.Device_Cygnal.F32x_DEVICE_IO_FAILED:
                    return "Device IO Failed.";
                case IXMENEX.Device_Cygnal.USER_INCORRECT_BYTES_RECEIVED:
                    return "Incorrect number of bytes received.";
                case IXMENEX.Device_Cygnal.USER_INCORRECT_BYTES_WRITTEN:
                    return "Incorrect number of bytes written.";
                case IXMENEX.Device_Cygnal.F32x_DEVICE_NOT_FOUND:
                    return "Device Not found.";
                // Any code not listed lands here, including 0x00, which is F32x_SUCCESS.
                default:
                    return "Unknown error.";
            }
        }

        
    }
}
