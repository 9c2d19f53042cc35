using System;
using System.Drawing;
using System.IO;
using System.Text;

namespace IXMENEX
{
	/// <summary>
	/// Field readers for the old .bt1 archive layout: little-endian numbers, MFC archive strings,
	/// OLE Automation dates and COLORREF colours. A file that ends early is not a test file.
	/// </summary>
	public static class V1File
	{
		public static int ReadInt(Stream FileStream)
		{
			return BitConverter.ToInt32(ReadBytes(FileStream, 4), 0);
		}

		public static double ReadDouble(Stream FileStream)
		{
			return BitConverter.ToDouble(ReadBytes(FileStream, 8), 0);
		}

		/// <summary>
		/// A length byte; 0xFF then a 16-bit length; 0xFFFF then a 32-bit length; then that many
		/// ANSI bytes.
		/// </summary>
		public static string ReadString(Stream FileStream)
		{
			int Length = ReadBytes(FileStream, 1)[0];
			if (Length == 0xFF)
			{
				Length = BitConverter.ToUInt16(ReadBytes(FileStream, 2), 0);
				if (Length == 0xFFFF)
				{
					Length = ReadInt(FileStream);
				}
			}
			if (Length < 0)
			{
				throw new ApplicationException("Not a recognized file format.");
			}
			return Encoding.Default.GetString(ReadBytes(FileStream, Length));
		}

		public static DateTime ReadDateTime(Stream FileStream)
		{
			try
			{
				return DateTime.FromOADate(ReadDouble(FileStream));
			}
			catch (ArgumentException)
			{
				throw new ApplicationException("Not a recognized file format.");
			}
		}

		/// <summary>
		/// COLORREF: 0x00BBGGRR.
		/// </summary>
		public static Color ReadColor(Stream FileStream)
		{
			byte[] Bytes = ReadBytes(FileStream, 4);
			return Color.FromArgb(Bytes[0], Bytes[1], Bytes[2]);
		}

		private static byte[] ReadBytes(Stream FileStream, int Count)
		{
			byte[] Buffer = new byte[Count];
			int Offset = 0;
			while (Offset < Count)
			{
				int Read = FileStream.Read(Buffer, Offset, Count - Offset);
				if (Read <= 0)
				{
					throw new ApplicationException("Not a recognized file format.");
				}
				Offset += Read;
			}
			return Buffer;
		}
	}
}
