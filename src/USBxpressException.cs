using System;

namespace IXMENEX
{
    /// <summary>
    /// A USB driver call that returned a status other than success.
    /// </summary>
    public class USBxpressException : Exception
    {
        private int m_Status;

        public USBxpressException(int Status)
            : base("USB driver error " + Status.ToString() + ".")
        {
            m_Status = Status;
        }

        public int Status
        {
            get { return m_Status; }
        }
    }
}
