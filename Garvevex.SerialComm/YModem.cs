using System;
using System.IO;
using System.Text;
using System.Threading;

namespace Garvevex.SerialComm
{
	/// <summary>
	/// YModem batch transfer of one file over a Port, in CRC mode: block 0 carries the file name and
	/// size, data goes in 1024-byte blocks (128-byte blocks for a short tail), EOT ends the file and an
	/// empty block 0 ends the batch. Reads poll the port, since some ports return at once with what has
	/// arrived.
	/// </summary>
	public class YModem
	{
		private const byte SOH = 0x01;
		private const byte STX = 0x02;
		private const byte EOT = 0x04;
		private const byte ACK = 0x06;
		private const byte NAK = 0x15;
		private const byte CAN = 0x18;
		private const byte CRCMODE = (byte)'C';
		private const byte PAD = 0x1A;
		private const int maxRetries = 10;

		private Port port;
		private volatile bool abort;
		private long total;
		private long size;

		/// <summary>
		/// Number of data blocks transferred so far.
		/// </summary>
		public int nPacketCount;

		public YModem(Port port)
		{
			this.port = port;
			ReceiveTimeoutMS = 3000;
		}

		/// <summary>
		/// How long to wait for an answer or for the rest of a block, in milliseconds.
		/// </summary>
		public int ReceiveTimeoutMS { get; set; }

		/// <summary>
		/// Size of the file being transferred, in bytes.
		/// </summary>
		public long GetTotal()
		{
			return total;
		}

		/// <summary>
		/// Bytes of the file transferred so far.
		/// </summary>
		public long GetSize()
		{
			return size;
		}

		public void Abort()
		{
			abort = true;
		}

		public bool SendFile(string fileName)
		{
			Reset();
			byte[] file;
			try
			{
				file = File.ReadAllBytes(fileName);
			}
			catch (Exception)
			{
				return false;
			}
			total = file.Length;

			if (!WaitFor(CRCMODE))
				return Cancel();
			port.FlushInput();
			byte[] header = new byte[128];
			byte[] info = Encoding.ASCII.GetBytes(Path.GetFileName(fileName) + "\0" + file.Length.ToString() + "\0");
			Array.Copy(info, header, Math.Min(info.Length, header.Length));
			if (!SendBlock(0, header))
				return Cancel();
			if (!WaitFor(CRCMODE))
				return Cancel();

			byte blockNumber = 1;
			for (int offset = 0; offset < file.Length; blockNumber++)
			{
				int blockSize = file.Length - offset > 128 ? 1024 : 128;
				byte[] block = new byte[blockSize];
				for (int i = 0; i < blockSize; i++)
					block[i] = offset + i < file.Length ? file[offset + i] : PAD;
				if (!SendBlock(blockNumber, block))
					return Cancel();
				offset = Math.Min(offset + blockSize, file.Length);
				size = offset;
				nPacketCount++;
			}

			int tries = 0;
			do
			{
				if (abort || ++tries > maxRetries)
					return Cancel();
				port.Write(EOT);
			}
			while (ReadByte() != ACK);

			// an empty block 0 ends the batch
			if (!WaitFor(CRCMODE) || !SendBlock(0, new byte[128]))
				return Cancel();
			return true;
		}

		public bool ReceiveFile(string fileName)
		{
			Reset();
			byte expected = 0;
			bool eotSeen = false;
			int errors = 0;

			using (FileStream fout = new FileStream(fileName, FileMode.Create, FileAccess.Write))
			{
				port.Write(CRCMODE);
				while (true)
				{
					if (abort || errors > maxRetries)
						return Cancel();

					int first = ReadByte();
					if (first == EOT)
					{
						// the first EOT is refused, the repeated one confirms the end of the file
						port.Write(eotSeen ? ACK : NAK);
						if (eotSeen)
						{
							expected = 0;
							port.Write(CRCMODE);
						}
						eotSeen = !eotSeen;
						continue;
					}
					if (first == CAN)
						return false;
					if (first != SOH && first != STX)
					{
						errors++;
						port.Write(expected == 0 ? CRCMODE : NAK);
						continue;
					}

					int length = first == STX ? 1024 : 128;
					byte[] rest = ReadBlock(length + 4);
					ushort crc = 0;
					if (rest.Length == length + 4)
						CRC16.CRCBlock(ref crc, ArraySub(rest, 2));
					if (rest.Length < length + 4 || (byte)(rest[0] ^ rest[1]) != 0xFF || crc != 0)
					{
						errors++;
						Flush();
						port.Write(NAK);
						continue;
					}
					byte[] data = ArraySub(rest, 2, length);

					byte number = rest[0];
					if (number == (byte)(expected - 1) && expected != 0)
					{
						// a repeated block whose ACK was lost
						port.Write(ACK);
						continue;
					}
					if (number != expected)
						return Cancel();
					errors = 0;

					if (expected == 0)
					{
						if (data[0] == 0)
						{
							// empty block 0: end of batch
							port.Write(ACK);
							break;
						}
						string[] fields = Encoding.ASCII.GetString(data).Split('\0');
						string[] sizeField = fields.Length > 1 ? fields[1].Split(' ') : new string[] { "" };
						long.TryParse(sizeField[0], out total);
						port.Write(ACK);
						port.Write(CRCMODE);
						expected = 1;
						continue;
					}

					int count = data.Length;
					if (total > 0 && size + count > total)
						count = (int)(total - size);
					fout.Write(data, 0, count);
					size += count;
					nPacketCount++;
					expected++;
					port.Write(ACK);
				}
			}
			return true;
		}

		private void Reset()
		{
			abort = false;
			total = 0;
			size = 0;
			nPacketCount = 0;
		}

		private bool SendBlock(byte number, byte[] data)
		{
			byte[] packet = new byte[data.Length + 5];
			packet[0] = data.Length == 1024 ? STX : SOH;
			packet[1] = number;
			packet[2] = (byte)~number;
			data.CopyTo(packet, 3);
			ushort crc = 0;
			CRC16.CRCBlock(ref crc, data);
			CRC16.CRCByte(ref crc, 0);
			CRC16.CRCByte(ref crc, 0);
			packet[packet.Length - 2] = (byte)(crc >> 8);
			packet[packet.Length - 1] = (byte)crc;

			for (int tries = 0; tries < maxRetries && !abort; tries++)
			{
				port.Write(packet);
				int answer = ReadByte();
				if (answer == ACK)
					return true;
				if (answer == CAN)
					return false;
			}
			return false;
		}

		/// <summary>
		/// Waits for the given byte from the receiver, passing over anything else.
		/// </summary>
		private bool WaitFor(byte wanted)
		{
			int start = Environment.TickCount;
			while (!abort && Environment.TickCount - start < ReceiveTimeoutMS * maxRetries)
			{
				int b = ReadByte();
				if (b == wanted)
					return true;
				if (b == CAN)
					return false;
			}
			return false;
		}

		/// <summary>
		/// One byte within the receive timeout, or -1.
		/// </summary>
		private int ReadByte()
		{
			byte[] b = ReadBlock(1);
			return b.Length == 1 ? b[0] : -1;
		}

		/// <summary>
		/// Up to count bytes, polling until they have all come, the timeout passes or the transfer is aborted.
		/// </summary>
		private byte[] ReadBlock(int count)
		{
			byte[] buffer = new byte[count];
			int got = 0;
			int start = Environment.TickCount;
			while (got < count && !abort && Environment.TickCount - start < ReceiveTimeoutMS)
			{
				byte[] part = new byte[count - got];
				int n = port.Read(part);
				if (n > 0)
				{
					Array.Copy(part, 0, buffer, got, n);
					got += n;
				}
				else
					Thread.Sleep(5);
			}
			return got == count ? buffer : ArraySub(buffer, 0, got);
		}

		private static byte[] ArraySub(byte[] source, int start, int length = -1)
		{
			if (length < 0)
				length = source.Length - start;
			byte[] result = new byte[length];
			Array.Copy(source, start, result, 0, length);
			return result;
		}

		private void Flush()
		{
			Thread.Sleep(50);
			port.FlushInput();
		}

		private bool Cancel()
		{
			port.Write(new byte[] { CAN, CAN });
			return false;
		}
	}
}
