// Stand-in for the licence-key library, which is not served. It keeps the calls that
// RegisteredKeys makes and refuses every key: the licence check stays in force.
using System;

namespace IXMENEX
{
	public class LicenseKey
	{
		public void AddSwapBits(int FromByte, int FromBit, int ToByte, int ToBit)
		{
		}

		public bool ValidateKey(string Key, string Product, string Licensee, string Extra, ushort ProductCode, out DateTime LicenseDate, out ushort Serial)
		{
			LicenseDate = DateTime.MinValue;
			Serial = 0;
			return false;
		}
	}
}
