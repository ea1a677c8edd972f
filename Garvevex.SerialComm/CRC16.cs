using System;

namespace Garvevex.SerialComm
{
	/// <summary>
	/// CRC-16 with the CCITT polynomial x^16 + x^12 + x^5 + 1 (0x1021), register starting at 0,
	/// computed as a plain shift-register division, most significant bit first. A sender feeds two
	/// zero bytes after its data and appends the register; a receiver that runs the whole packet,
	/// CRC included, through the register ends at 0.
	/// </summary>
	public static class CRC16
	{
		private const ushort polynomial = 0x1021;

		public static void CRCByte(ref ushort crc, byte b)
		{
			for (int bit = 7; bit >= 0; bit--)
			{
				bool carry = (crc & 0x8000) != 0;
				crc = (ushort)((crc << 1) | ((b >> bit) & 1));
				if (carry)
					crc ^= polynomial;
			}
		}

		public static void CRCBlock(ref ushort crc, byte[] data)
		{
			foreach (byte b in data)
				CRCByte(ref crc, b);
		}
	}
}
