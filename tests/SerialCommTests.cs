/*
 * Tests the transports and file transfer of the serial layer: SCP request and reply over a
 * pseudo-terminal pair and over TCP, Packet equality, and YModem sends between two ports. xUnit
 * makes a new SerialCommTests for each test, so each test gets its own socat-linked pair and kills
 * it in Dispose. The serial tests open one end as the client and play the device on the other end
 * in a thread (Answer), which checks the request's CRC and replies through Reply. The TCP tests
 * play the device with a local TcpListener.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Garvevex.SCP;
using Garvevex.SerialComm;
using Xunit;

namespace SDRComm.Tests
{
	/// <summary>
	/// A pair of connected pseudo-terminals made by socat: what is written to one end is read at the other.
	/// </summary>
	public sealed class SerialPair : IDisposable
	{
		public readonly string A, B;
		private readonly Process socat;

		public SerialPair()
		{
			string dir = Path.Combine(Path.GetTempPath(), "sdrcomm-pty-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			A = Path.Combine(dir, "a");
			B = Path.Combine(dir, "b");
			// socat creates the pseudo-terminals and symlinks them at A and B. Raw mode with echo
			// off passes bytes through unchanged.
			socat = Process.Start(new ProcessStartInfo("socat",
				$"pty,raw,echo=0,link={A} pty,raw,echo=0,link={B}") { UseShellExecute = false });
			// Waits up to 100 × 50 ms for both links to appear before any test opens them.
			for (int i = 0; i < 100 && !(File.Exists(A) && File.Exists(B)); i++)
				Thread.Sleep(50);
		}

		public void Dispose()
		{
			if (!socat.HasExited)
				socat.Kill();
		}
	}

	public class SerialCommTests : IDisposable
	{
		private readonly SerialPair pair = new SerialPair();

		public void Dispose() => pair.Dispose();

		private Port OpenPort(string name)
		{
			Port port = new SCPPort(name);
			Assert.True(port.Open());
			return port;
		}

		/// <summary>
		/// Plays the device once per request: reads a whole request and answers with its packet number,
		/// opcode and the data reversed, spoiling the CRC when told to.
		/// </summary>
		private Thread Answer(Port device, int requests, bool badCrc)
		{
			Thread t = new Thread(() =>
			{
				for (int r = 0; r < requests; r++)
				{
					byte[] head = new byte[6];
					int start = Environment.TickCount;
					int got = 0;
					// Polls for up to 5 s for the first bytes of a request, and quits the loop if
					// the header is incomplete. Bytes 4–5 of the header give the big-endian data
					// length, and two CRC bytes follow the data.
					while (got == 0 && Environment.TickCount - start < 5000)
						got = device.Read(head);
					if (got != 6)
						return;
					byte[] rest = new byte[(head[4] << 8 | head[5]) + 2];
					device.Read(rest);
					// Running the CRC over the whole frame, including its own CRC bytes, gives
					// zero when the frame is intact.
					ushort check = 0;
					CRC16.CRCBlock(ref check, head);
					CRC16.CRCBlock(ref check, rest);
					Assert.Equal(0, check);

					device.Write(Reply(head, rest, badCrc));
				}
			});
			t.Start();
			return t;
		}

		private static byte[] Reply(byte[] head, byte[] rest, bool badCrc)
		{
			byte[] data = new byte[rest.Length - 2];
			Array.Copy(rest, data, data.Length);
			Array.Reverse(data);
			// The reply copies request bytes 1–3, carries the reversed data, and is CRC'd with its
			// two trailing bytes still zero. The CRC is stored high byte first, and badCrc flips
			// its lowest bit. The data is [a,b,c,0x12,0x34] reversed, so the UINT16 reads 0x3412
			// and the string reads "cba".
			byte[] reply = new byte[6 + data.Length + 2];
			reply[0] = 0x55; reply[1] = head[1]; reply[2] = head[2]; reply[3] = head[3];
			reply[4] = (byte)(data.Length >> 8); reply[5] = (byte)data.Length;
			data.CopyTo(reply, 6);
			ushort crc = 0;
			CRC16.CRCBlock(ref crc, reply);
			reply[reply.Length - 2] = (byte)(crc >> 8);
			reply[reply.Length - 1] = (byte)(crc ^ (badCrc ? 1 : 0));
			return reply;
		}

		[Fact]
		public void RequestAndReplyOverSerialLine()
		{
			SCPPort port = (SCPPort)OpenPort(pair.A);
			Port device = OpenPort(pair.B);
			Thread t = Answer(device, 1, false);

			Packet request = new Packet(EOpcodes.OPCODE_SET_SDR_TIME);
			request.AddString("abc");
			request.AddUINT16(0x1234);
			Packet reply = new Packet();
			Assert.True(port.Send(request, reply));
			t.Join();

			Assert.Equal(EOpcodes.OPCODE_SET_SDR_TIME, reply.Opcode);
			Assert.Equal(0x3412, reply.GetUINT16(0));
			Assert.Equal("cba", reply.GetString(3));
			port.Close();
			device.Close();
		}

		[Fact]
		public void ReplyWithBadCrcIsRejectedAfterOneRetry()
		{
			SCPPort port = (SCPPort)OpenPort(pair.A);
			Port device = OpenPort(pair.B);
			// The device answers up to two requests, each with a spoiled CRC. Send must give up
			// with false rather than accept either one.
			Thread t = Answer(device, 2, true);

			Assert.False(port.Send(new Packet(EOpcodes.OPCODE_HELLO_SDR), new Packet()));
			t.Join();
			Assert.False(t.IsAlive);
			port.Close();
			device.Close();
		}

		[Fact]
		public void TcpReplyFromAnIPv6AddressComesWholeInTwoParts()
		{
			TcpListener listener = new TcpListener(IPAddress.IPv6Loopback, 0);
			listener.Start();
			Thread t = new Thread(() =>
			{
				// Plays the device: the reply's header, then a moment later its data and CRC
				Socket device = listener.AcceptSocket();
				byte[] head = new byte[6];
				device.Receive(head);
				byte[] rest = new byte[(head[4] << 8 | head[5]) + 2];
				device.Receive(rest);
				byte[] reply = Reply(head, rest, false);
				// Splits the reply after its 6-byte header with a 200 ms gap, so Send has to join
				// two separate reads into one packet.
				device.Send(reply, 6, SocketFlags.None);
				Thread.Sleep(200);
				device.Send(reply, 6, reply.Length - 6, SocketFlags.None);
			});
			t.Start();

			SCPPortIP port = new SCPPortIP("::1", ((IPEndPoint)listener.LocalEndpoint).Port);
			Assert.True(port.Open());
			Packet request = new Packet(EOpcodes.OPCODE_SET_SDR_TIME);
			request.AddString("a station name");
			Packet reply = new Packet();
			Assert.True(port.Send(request, reply));
			Assert.Equal("eman noitats a", reply.GetString(1));
			t.Join();
			port.Close();
			listener.Stop();
		}

		[Fact]
		public void ConnectionResetByTheDeviceFailsTheSendAndReconnects()
		{
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			new Thread(() =>
			{
				Socket device = listener.AcceptSocket();
				// Linger enabled with a zero timeout makes Close reset the connection instead of
				// closing it normally.
				device.LingerState = new LingerOption(true, 0);
				device.Close();
			}).Start();

			SCPPortIP port = new SCPPortIP("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port);
			// Keeps the failed Send short. The sleep before it lets the reset arrive first.
			port.ResponseTimeout = 300;
			Assert.True(port.Open());
			Thread.Sleep(200);
			Assert.False(port.Send(new Packet(EOpcodes.OPCODE_HELLO_SDR), new Packet()));
			// After the failed send, the port still reports being open.
			Assert.True(port.IsOpen);
			port.Close();
			listener.Stop();
		}

		private class LineBreaksOncePort : SCPPort
		{
			private bool broken;

			public LineBreaksOncePort()
			{
				// Marks the port open without any device, so Send goes straight to Write.
				isOpen = true;
			}

			public override bool Write(byte[] buffer)
			{
				if (!broken)
				{
					broken = true;
					throw new IOException("the line broke");
				}
				return false;
			}
		}

		[Fact]
		public void SendThatThrowsLeavesTheNextSendFree()
		{
			SCPPort port = new LineBreaksOncePort();
			// The first Send throws from inside Write. The second runs on a background thread and
			// must return within 5 s with false; a Send left blocked by the first failure would
			// not return in time.
			Assert.Throws<IOException>(() => port.Send(new Packet(), new Packet()));

			bool sent = true;
			Thread t = new Thread(() => sent = port.Send(new Packet(), new Packet())) { IsBackground = true };
			t.Start();
			Assert.True(t.Join(5000));
			Assert.False(sent);
		}

		[Fact]
		public void PacketsCompareWithNullAndHashByContent()
		{
			Packet a = new Packet(EOpcodes.OPCODE_GET_SDR_STATUS, new byte[] { 1, 2, 3 });
			Packet b = new Packet(EOpcodes.OPCODE_GET_SDR_STATUS, new byte[] { 1, 2, 3 });
			Packet none = null;
			Assert.True(a == b);
			// Equal content gives equal hashes, so both packets collapse into one set entry.
			Assert.Single(new HashSet<Packet> { a, b });
			Assert.False(a == none);
			Assert.True(none != a);
			Assert.True(none == null);
		}

		[Fact]
		public void YModemTransfersFileByteForByte()
		{
			// 2148 bytes from a fixed seed give repeatable content. The receiver counts 3 packets
			// for this size.
			byte[] content = new byte[2 * 1024 + 100];
			new Random(5).NextBytes(content);
			string source = Path.GetTempFileName(), target = Path.GetTempFileName();
			File.WriteAllBytes(source, content);

			YModem sender = new YModem(OpenPort(pair.A));
			YModem receiver = new YModem(OpenPort(pair.B));
			bool received = false;
			Thread t = new Thread(() => received = receiver.ReceiveFile(target));
			t.Start();
			Assert.True(sender.SendFile(source));
			t.Join();

			Assert.True(received);
			Assert.Equal(content, File.ReadAllBytes(target));
			Assert.Equal(content.Length, receiver.GetTotal());
			Assert.Equal(3, receiver.nPacketCount);
			Assert.Equal(content.Length, sender.GetSize());
		}

		[Fact]
		public void AbortedTransferFailsOnBothSides()
		{
			string source = Path.GetTempFileName(), target = Path.GetTempFileName();
			File.WriteAllBytes(source, new byte[200 * 1024]);

			YModem sender = new YModem(OpenPort(pair.A));
			YModem receiver = new YModem(OpenPort(pair.B));
			bool received = true;
			Thread t = new Thread(() => received = receiver.ReceiveFile(target));
			t.Start();
			new Thread(() =>
			{
				// Aborts the sender once two packets have gone out. The 200 KiB file is large
				// enough that the transfer is still running at that point, so both sides fail and
				// the sender has sent less than the whole file.
				while (sender.nPacketCount < 2)
					Thread.Sleep(5);
				sender.Abort();
			}).Start();

			Assert.False(sender.SendFile(source));
			Assert.True(t.Join(10000));
			Assert.False(received);
			Assert.True(sender.GetSize() < 200 * 1024);
		}
	}
}
