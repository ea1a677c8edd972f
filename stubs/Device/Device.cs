/*
 * Stand-in playing the device: an SDR stage/discharge logger, a water monitor or a DitchMaster gate
 * controller, so that SDRComm has something to talk to. It is no part of the program.
 *
 *   mono DeviceStandIn.exe <tcp-port> [--serial <pty path>] [--type SDR|WaterMonitor|DitchMaster]
 *                          [--history <days>] [--status 52|53|54|86]
 *
 * It listens on 127.0.0.1:<tcp-port> and, with --serial, on one end of a pseudo-terminal pair
 * (socat -d -d pty,raw,echo=0,link=/tmp/devA pty,raw,echo=0,link=/tmp/devB; give it /tmp/devB and
 * the program /tmp/devA). It answers SCP request packets with reply packets built by the project's
 * own Packet and Setup classes, and keeps its state: setup, clock, calibration, operating mode,
 * asserts, gate, volume, rating table, version and a log generated at the setup's interval from its
 * own readings (backdated by --history days, 2 by default). Logs and upgrades go by the project's
 * YModem. --status gives the size of the status reply (older firmware sent 52, 53 or 54 bytes).
 * A water monitor reports, in the status's discharge slot, its distance to water: the setup's
 * measuring point less its level; calibrating it takes that distance and sets the level to match.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Garvevex.SCP;
using Garvevex.SDRComm;
using Garvevex.SerialComm;

namespace DeviceStandIn
{
	/// <summary>
	/// Main parses the arguments (any other word is the TCP port; a bad or missing value prints the
	/// usage and returns 2), builds one Device and a DeviceServer, then sleeps forever. The server
	/// gives each accepted socket and the optional serial line its own DevicePort and background
	/// thread running Device.Serve, so all connections share one Device, guarded by locking it.
	/// Serve checks each frame's length and CRC and gets the reply from Handle, which first runs
	/// Update to move the gate and log due intervals. It writes the reply as one frame, and only
	/// then runs any deferred step, such as the YModem log send.
	/// </summary>
	public class Program
	{
		public static int Main(string[] args)
		{
			int tcpPort = -1, statusSize = 86;
			string serial = null;
			double history = 2;
			EDeviceTypes type = EDeviceTypes.SDR;
			try
			{
				for (int i = 0; i < args.Length; i++)
				{
					switch (args[i])
					{
						case "--serial": serial = args[++i]; break;
						case "--type": type = (EDeviceTypes)Enum.Parse(typeof(EDeviceTypes), args[++i], true); break;
						case "--history": history = double.Parse(args[++i]); break;
						case "--status": statusSize = int.Parse(args[++i]); break;
						default: tcpPort = int.Parse(args[i]); break;
					}
				}
			}
			catch (Exception)
			{
				tcpPort = -1;
			}
			if (tcpPort < 0)
			{
				Console.Error.WriteLine("usage: DeviceStandIn <tcp-port> [--serial <pty path>] [--type SDR|WaterMonitor|DitchMaster] [--history <days>] [--status 52|53|54|86]");
				return 2;
			}

			Device device = new Device(type, history);
			device.StatusSize = statusSize;
			DeviceServer server = new DeviceServer(device, tcpPort, serial);
			Console.WriteLine("{0} stand-in on 127.0.0.1:{1}{2}", type, server.TcpPort, serial == null ? "" : " and " + serial);
			Thread.Sleep(Timeout.Infinite);
			return 0;
		}
	}

	/// <summary>
	/// Serves one Device on a TCP port at 127.0.0.1 and optionally on a serial (pseudo-terminal) path.
	/// </summary>
	public class DeviceServer : IDisposable
	{
		public readonly Device Device;
		public readonly int TcpPort;
		private readonly TcpListener listener;
		private readonly List<DevicePort> ports = new List<DevicePort>();
		private volatile bool running = true;

		public DeviceServer(Device device, int tcpPort, string serialPath = null)
		{
			Device = device;
			listener = new TcpListener(IPAddress.Loopback, tcpPort);
			listener.Start();
			TcpPort = ((IPEndPoint)listener.LocalEndpoint).Port;
			Run(Accept);
			if (serialPath != null)
			{
				DevicePort line = new DevicePort(serialPath);
				if (!line.Open())
					throw new IOException("cannot open " + serialPath);
				Serve(line);
			}
		}

		private void Accept()
		{
			while (running)
			{
				Socket s;
				try
				{
					s = listener.AcceptSocket();
				}
				catch (Exception)
				{
					return;
				}
				s.NoDelay = true;
				Serve(new DevicePort(new NetworkStream(s, true)));
			}
		}

		private void Serve(DevicePort port)
		{
			lock (ports)
				ports.Add(port);
			Run(() => Device.Serve(port, () => running));
		}

		private static void Run(ThreadStart body)
		{
			Thread t = new Thread(body);
			t.IsBackground = true;
			t.Start();
		}

		public void Dispose()
		{
			running = false;
			listener.Stop();
			lock (ports)
				foreach (DevicePort p in ports)
					p.Close();
		}
	}

	/// <summary>
	/// The project's Port on a serial line, or over a TCP connection: there a reader thread queues
	/// what arrives, and reads return at once with what has arrived, as SCPPortIP's do.
	/// </summary>
	public class DevicePort : Port
	{
		private readonly Stream stream;		// null on a serial line
		private readonly Queue<byte> received = new Queue<byte>();

		/// <summary>
		/// When set, the first bytes read are copied here (the upgrade takes the file name from block 0).
		/// </summary>
		public MemoryStream Tap;

		public DevicePort(string serialPath)
		{
			PortName = serialPath;
			DetailedSettings = new PortSettings();
		}

		public DevicePort(Stream stream)
		{
			this.stream = stream;
			isOpen = true;
			Thread t = new Thread(ReadLoop);
			t.IsBackground = true;
			t.Start();
		}

		private void ReadLoop()
		{
			byte[] buffer = new byte[4096];
			try
			{
				int n;
				while ((n = stream.Read(buffer, 0, buffer.Length)) > 0)
					lock (received)
						for (int i = 0; i < n; i++)
							received.Enqueue(buffer[i]);
			}
			catch (Exception)
			{
			}
			isOpen = false;
		}

		public override bool Open()
		{
			return stream == null ? base.Open() : isOpen;
		}

		public override bool Close()
		{
			if (stream == null)
				return base.Close();
			isOpen = false;
			stream.Close();
			return true;
		}

		public override int Read(byte[] buffer)
		{
			int n = 0;
			if (stream == null)
				n = base.Read(buffer);
			else
				lock (received)
					while (n < buffer.Length && received.Count > 0)
						buffer[n++] = received.Dequeue();
			if (Tap != null && Tap.Length < 256)
				Tap.Write(buffer, 0, n);
			return n;
		}

		public override bool Write(byte[] buffer)
		{
			if (stream == null)
				return base.Write(buffer);
			try
			{
				stream.Write(buffer, 0, buffer.Length);
				return true;
			}
			catch (Exception)
			{
				isOpen = false;
				return false;
			}
		}

		public override uint NumberBytesInputBuffer()
		{
			if (stream == null)
				return base.NumberBytesInputBuffer();
			lock (received)
				return (uint)received.Count;
		}

		public override void FlushInput()
		{
			if (stream == null)
				base.FlushInput();
			else
				lock (received)
					received.Clear();
		}
	}

	/// <summary>
	/// The device's state and its answers to SCP requests.
	/// </summary>
	public class Device
	{
		private struct Entry
		{
			public DateTime Time;
			public ELogEntryTypes Type;
			public float Reading;
			public byte Quality;
		}

		private const byte header = 0xAA, respHeader = 0x55, ESC = 27;
		private const float gateSpeed = 25f;		// percent per second
		private const int ratingTableSize = 32;
		private const int logSize = 100000;
		private static readonly int[] intervalMinutes = { 1, 5, 10, 15, 30, 60 };	// EStageIntervals

		/// <summary>
		/// Bytes of the status reply: 86, or 52, 53 or 54 as older firmware sent.
		/// </summary>
		public int StatusSize = 86;

		private Setup setup;
		private TimeSpan clockOffset;
		private bool timeSet, calibrated1, bootloader, gateControl;
		private readonly bool analogBoard;	// a DitchMaster has the analog option whatever its sensor
		private float offset1, offset2, gatePosition, gateTarget;
		private ushort operatingMode;
		private double volume;
		private string version;
		private readonly List<string> asserts = new List<string>();
		private readonly List<float[]> ratingTable = new List<float[]>();
		private readonly List<Entry> log = new List<Entry>();
		private DateTime lastLog, lastDownload = DateTime.MinValue, lastUpdate = DateTime.Now;
		private double daySum1, daySum2, dayDischarge, dayVolume;
		private int dayCount;

		public Device(EDeviceTypes type, double historyDays)
		{
			setup = Defaults(type);
			analogBoard = type == EDeviceTypes.DitchMaster;
			version = type + " firmware 1.00";
			lastLog = Now - TimeSpan.FromDays(historyDays);
			Add(lastLog, ELogEntryTypes.POWERUP_RESET, 0);
		}

		private DateTime Now { get { return DateTime.Now + clockOffset; } }

		private static Setup Defaults(EDeviceTypes type)
		{
			Setup s = new Setup();
			s.DeviceType = type;
			s.StationName = type.ToString();
			s.DischargeCalcEnabled = true;
			return s;
		}

		#region Serving a port

		public void Serve(DevicePort port, Func<bool> running)
		{
			while (running() && port.IsOpen)
			{
				int b = ReadByte(port);
				if (b < 0)
				{
					Thread.Sleep(5);
					continue;
				}
				if (bootloader)
				{
					if (b == ESC)
						Upgrade(port);
					continue;
				}
				if (b != header)
					continue;

				byte[] head = ReadBytes(port, 5);
				byte[] rest = head.Length == 5 ? ReadBytes(port, ((head[3] << 8) | head[4]) + 2) : new byte[0];
				if (rest.Length < 2 || rest.Length != ((head[3] << 8) | head[4]) + 2)
				{
					lock (this) Assert("SCP: packet cut short");
					continue;
				}
				ushort crc = 0;
				CRC16.CRCByte(ref crc, header);
				CRC16.CRCBlock(ref crc, head);
				CRC16.CRCBlock(ref crc, rest);
				EOpcodes opcode = (EOpcodes)((head[1] << 8) | head[2]);
				if (crc != 0)
				{
					lock (this) Assert("SCP: bad CRC on packet " + head[0]);
					continue;
				}

				byte[] data = new byte[rest.Length - 2];
				Array.Copy(rest, data, data.Length);
				Action<DevicePort> after = null;
				Packet reply;
				lock (this)
				{
					try
					{
						reply = Handle(new Packet(opcode, data), ref after);
						if ((object)reply == null)
							Assert("SCP: unknown opcode 0x" + ((ushort)opcode).ToString("X4"));
					}
					catch (Exception e)
					{
						reply = null;
						Assert("SCP: bad data for " + opcode + ": " + e.Message);
					}
				}
				if ((object)reply == null)
					continue;

				// one write: header, packet number, opcode, count, data and the CRC (taken over two
				// zero bytes in its place, as SCPPort.SendPacket does)
				byte[] replyData = Bytes(reply, reply.ByteCount);
				byte[] frame = new byte[8 + replyData.Length];
				frame[0] = respHeader;
				frame[1] = head[0];
				frame[2] = head[1];
				frame[3] = head[2];
				frame[4] = (byte)(replyData.Length >> 8);
				frame[5] = (byte)replyData.Length;
				replyData.CopyTo(frame, 6);
				crc = 0;
				CRC16.CRCBlock(ref crc, frame);
				frame[frame.Length - 2] = (byte)(crc >> 8);
				frame[frame.Length - 1] = (byte)crc;
				port.Write(frame);

				if (after != null)
					after(port);
			}
			port.Close();
		}

		private static int ReadByte(Port port)
		{
			byte b;
			return port.Read(out b) ? b : -1;
		}

		private static byte[] ReadBytes(Port port, int count)
		{
			byte[] buffer = new byte[count];
			int got = 0, start = Environment.TickCount;
			while (got < count && Environment.TickCount - start < 1000)
			{
				byte[] part = new byte[count - got];
				int n = port.Read(part);
				Array.Copy(part, 0, buffer, got, n);
				got += n;
				if (n == 0)
					Thread.Sleep(2);
			}
			byte[] result = new byte[got];
			Array.Copy(buffer, result, got);
			return result;
		}

		private static byte[] Bytes(Packet p, int count)
		{
			byte[] b = new byte[count];
			for (int i = 0; i < count; i++)
				b[i] = p.GetUINT8(i);
			return b;
		}

		/// <summary>
		/// Bootloader: answers ESC with 'C' until the line is quiet, then receives the file by YModem;
		/// afterwards the version names the file received.
		/// </summary>
		private void Upgrade(DevicePort port)
		{
			port.Write((byte)'C');
			int quiet = Environment.TickCount;
			while (Environment.TickCount - quiet < 700)
			{
				int b = ReadByte(port);
				if (b == ESC)
				{
					port.Write((byte)'C');
					quiet = Environment.TickCount;
				}
				else if (b < 0)
					Thread.Sleep(10);
			}

			string file = Path.GetTempFileName();
			port.Tap = new MemoryStream();
			bool ok = new YModem(port).ReceiveFile(file);
			byte[] tap = port.Tap.ToArray();
			port.Tap = null;
			lock (this)
			{
				bootloader = false;
				if (ok)
				{
					string name = "?";
					for (int i = 0; i + 3 < tap.Length; i++)
					{
						if (tap[i] == 0x01 && tap[i + 1] == 0 && tap[i + 2] == 0xFF)
						{
							int end = Array.IndexOf(tap, (byte)0, i + 3);
							name = Encoding.ASCII.GetString(tap, i + 3, (end < 0 ? tap.Length : end) - i - 3);
							break;
						}
					}
					version = string.Format("{0} ({1} bytes)", name, new FileInfo(file).Length);
					Add(Now, ELogEntryTypes.UPGRADE_RESET, 0);
				}
				else
					Assert("bootloader: upgrade transfer failed");
			}
			File.Delete(file);
		}

		private void SendLog(DevicePort port, byte[] records)
		{
			string dir = Path.Combine(Path.GetTempPath(), "DeviceStandIn-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			string file = Path.Combine(dir, "SDRLOG.BIN");
			File.WriteAllBytes(file, records);
			if (!new YModem(port).SendFile(file))
				lock (this) Assert("log: transfer failed");
			Directory.Delete(dir, true);
		}

		#endregion

		#region Requests

		private Packet Handle(Packet req, ref Action<DevicePort> after)
		{
			Update();
			DateTime now = Now;
			Packet reply = new Packet(req.Opcode);
			switch (req.Opcode)
			{
				case EOpcodes.OPCODE_HELLO_SDR:
				case EOpcodes.OPCODE_GET_SDR_STATUS:
					if (req.Opcode == EOpcodes.OPCODE_GET_SDR_STATUS)
						reply = new Packet(req.Opcode, Bytes(Status(), StatusSize));
					break;

				case EOpcodes.OPCODE_GET_SDR_SETUP:
					Packet s = setup.Get();
					reply = new Packet(req.Opcode, Bytes(s, s.ByteCount));
					break;

				case EOpcodes.OPCODE_SET_SDR_SETUP:
					Setup sent = new Setup();
					try
					{
						sent.Set(req);
					}
					catch (Exception e)
					{
						Assert("setup rejected: " + e.Message);
						sent = null;
					}
					if ((object)sent != null)
					{
						setup = sent;
						Add(now, ELogEntryTypes.SETUP_CHANGED, 0);
					}
					reply.AddBool((object)sent != null);
					break;

				case EOpcodes.OPCODE_SET_DEFAULT_SETUP:
					Setup d = Defaults(setup.DeviceType);
					d.StationName = setup.StationName;
					d.WDID = setup.WDID;
					setup = d;
					Add(now, ELogEntryTypes.SETUP_CHANGED, 0);
					break;

				case EOpcodes.OPCODE_SET_FACTORY_DEFAULTS:
					setup = Defaults(setup.DeviceType);
					log.Clear();
					ratingTable.Clear();
					asserts.Clear();
					offset1 = offset2 = 0;
					calibrated1 = gateControl = false;
					operatingMode = 0;
					volume = 0;
					lastDownload = DateTime.MinValue;
					lastLog = now;
					Add(now, ELogEntryTypes.POWERUP_RESET, 0);
					break;

				case EOpcodes.OPCODE_SET_SDR_TIME:
					DateTime? t = TimeAt(req, 0);
					if (t.HasValue && t.Value.Year >= 2000)
					{
						Add(now, ELogEntryTypes.PRE_TIME_CHANGE_VALUE, Level1(now));
						clockOffset = t.Value - DateTime.Now;
						timeSet = true;
						lastLog = Now;
						Add(Now, ELogEntryTypes.POST_TIME_CHANGE_VALUE, Level1(Now));
					}
					else
						Assert("time rejected");
					reply.AddBool(t.HasValue && t.Value.Year >= 2000);
					break;

				case EOpcodes.OPCODE_GET_SDR_VERSION:
					reply.AddString(version);
					break;

				case EOpcodes.OPCODE_SET_SDR_STAGE:
				case EOpcodes.OPCODE_SET_SECONDARY_SENSOR:
					bool second = req.Opcode == EOpcodes.OPCODE_SET_SECONDARY_SENSOR;
					float v = req.GetFloat(0);
					if (setup.DeviceType == EDeviceTypes.WaterMonitor)
						v = setup.MeasuringPoint - v;	// the distance to water entered, as a level
					bool ok = !float.IsNaN(v) && !float.IsInfinity(v) && (!second || setup.SecondarySensorEnable);
					if (ok)
					{
						Add(now, ELogEntryTypes.PRE_CALIBRATION_VALUE, second ? Level2(now) : Level1(now));
						if (second)
							offset2 = v - Raw2(now);
						else
						{
							offset1 = v - Raw1(now);
							calibrated1 = true;
						}
						Add(now, ELogEntryTypes.POST_CALIBRATION_VALUE, v);
					}
					else
						Assert("calibration rejected");
					reply.AddBool(ok);
					break;

				case EOpcodes.OPCODE_SET_OPERATING_MODE:
					operatingMode = req.GetUINT16(0);
					break;

				case EOpcodes.OPCODE_SET_SDR_PASSWORD:
					Add(now, ELogEntryTypes.PASSWORD_CHANGE, 0);
					break;

				case EOpcodes.OPCODE_UPGRADE_SDR:
					bootloader = true;
					break;

				case EOpcodes.OPCODE_GET_ASSERTS:
					string text = string.Join("\r\n", asserts.ToArray());
					reply.AddString(text.Length > 1000 ? text.Substring(text.Length - 1000) : text);
					break;

				case EOpcodes.OPCODE_CLEAR_ASSERTS:
					asserts.Clear();
					break;

				case EOpcodes.OPCODE_ENABLE_GATE_CONTROL:
					gateControl = req.GetBool(0);
					Add(now, gateControl ? ELogEntryTypes.CONTROL_AUTO : ELogEntryTypes.CONTROL_OVERRIDE, 0);
					reply.AddBool(gateControl);
					break;

				case EOpcodes.OPCODE_READ_GATE_POSITION:
					reply.AddFloat(gatePosition);
					reply.AddBool(gatePosition != gateTarget);
					break;

				case EOpcodes.OPCODE_MOVE_GATE:
					gateTarget = Math.Max(0f, Math.Min(100f, req.GetFloat(0)));
					if (gatePosition != gateTarget)
						Add(now, ELogEntryTypes.GATE_MOVING, gatePosition);
					reply.AddBool(true);
					break;

				case EOpcodes.OPCODE_DELETE_RTABLE:
					bool delete = req.GetUINT8(0) == 0x12;
					if (delete)
						ratingTable.Clear();
					reply.AddBool(delete);
					break;

				case EOpcodes.OPCODE_ADD_RTABLE_ENTRY:
					if (ratingTable.Count >= ratingTableSize)
						reply.AddUINT8(255);
					else
					{
						ratingTable.Add(new float[] { req.GetFloat(0), req.GetFloat(4) });
						reply.AddUINT8((byte)ratingTable.Count);
					}
					break;

				case EOpcodes.OPCODE_GET_NUM_RTABLE_ENTRIES:
					reply.AddUINT8((byte)ratingTable.Count);
					break;

				case EOpcodes.OPCODE_READ_RTABLE_ENTRY:
					int i = req.GetUINT8(0);
					reply.AddBool(i < ratingTable.Count);
					reply.AddFloat(i < ratingTable.Count ? ratingTable[i][0] : 0f);
					reply.AddFloat(i < ratingTable.Count ? ratingTable[i][1] : 0f);
					break;

				case EOpcodes.OPCODE_RESET_VOLUME_DELIVERED:
					volume = 0;
					break;

				case EOpcodes.OPCODE_DOWNLOAD_SDR_LOG:
					// two times (zero: open end), since-last flag, baud rate, real-download flag
					DateTime? start = TimeAt(req, 0), end = TimeAt(req, 7);
					bool sinceLast = req.GetBool(14), real = req.GetBool(19);
					int baud = req.GetINT32(15);
					MemoryStream records = new MemoryStream();
					foreach (Entry e in log)
					{
						if ((sinceLast && e.Time <= lastDownload) || (start.HasValue && e.Time < start.Value) || (end.HasValue && e.Time > end.Value))
							continue;
						Packet r = new Packet(req.Opcode);
						r.AddUINT32(SDRCore.CTimeFromDateTime(e.Time));
						r.AddUINT16((ushort)e.Type);
						r.AddFloat(e.Reading);
						r.AddUINT8(e.Quality);
						records.Write(Bytes(r, LogEntry.SizeOfLogEntry), 0, LogEntry.SizeOfLogEntry);
					}
					if (real)
					{
						lastDownload = now;
						Add(now, ELogEntryTypes.LOG_DOWNLOADED, 0);
					}
					reply.AddINT32(baud);
					byte[] file = records.ToArray();
					after = port => SendLog(port, file);
					break;

				default:
					return null;
			}
			return reply;
		}

		/// <summary>
		/// A 7-byte time at idx; null if all zero (an open end) or not a date.
		/// </summary>
		private static DateTime? TimeAt(Packet p, int idx)
		{
			byte[] b = new byte[7];
			for (int i = 0; i < 7; i++)
				b[i] = p.GetUINT8(idx + i);
			try
			{
				return new DateTime((b[0] << 8) | b[1], b[2], b[3], b[4], b[5], b[6]);
			}
			catch (ArgumentException)
			{
				return null;
			}
		}

		/// <summary>
		/// The status reply in Status.cs's layout (86 bytes; the older sizes are its beginning).
		/// </summary>
		private Packet Status()
		{
			DateTime now = Now;
			float level = Level1(now);
			Packet p = new Packet(EOpcodes.OPCODE_GET_SDR_STATUS);
			p.AddTime(now);
			p.AddFloat(level);
			p.AddFloat(setup.DeviceType == EDeviceTypes.WaterMonitor ? setup.MeasuringPoint - level : Discharge(level));
			p.AddFloat((float)volume);
			p.AddFloat(Battery(now));
			p.AddUINT16((ushort)(Battery(now) >= 11.5f ? 1 : 0));	// battery life: 1 while the battery is good
			p.AddBool(false);							// overspeed
			p.AddBool(!calibrated1);
			p.AddBool(!timeSet);
			p.AddBool(setup.DischargeCalcEnabled);
			p.AddString(setup.StationName, 20);
			p.AddBool(false);							// hardware malfunction
			p.AddUINT16(operatingMode);
			p.AddBool(analogBoard || setup.SensorType != ESensorTypes.Encoder);	// analog option
			p.AddUINT8((byte)setup.DeviceType);
			p.AddBool(setup.SecondarySensorEnable);
			p.AddFloat(Level2(now));
			p.AddBool(gateControl);
			p.AddFloat(gatePosition);
			p.AddBool(setup.TargetWaterLevel);
			p.AddFloat(setup.TargetWaterLevel ? setup.TargetLevel : setup.TargetDischarge);
			p.AddUINT8((byte)setup.StageRightDigits);
			p.AddBool(setup.AutoStartEnable);
			p.AddINT32((int)setup.AutoStartTime.TotalSeconds);
			p.AddBool(setup.AutoShutoffEnable);
			p.AddINT32((int)setup.AutoShutoffTime.TotalSeconds);
			p.AddFloat(setup.MaxGateHeight);
			p.AddUINT8((byte)setup.StageUnits);
			p.AddUINT8((byte)(gatePosition != gateTarget ? EGateMovements.Moving : EGateMovements.Stopped));
			return p;
		}

		private void Assert(string text)
		{
			asserts.Add(text);
			Add(Now, ELogEntryTypes.DEBUG_ASSERT, asserts.Count);
		}

		#endregion

		#region Readings and the log

		// daily tides on the sensors, a sun-charged battery
		private static float Raw1(DateTime t) { return (float)(2.0 + 0.5 * Math.Sin(2 * Math.PI * t.TimeOfDay.TotalHours / 24)); }
		private static float Raw2(DateTime t) { return (float)(3.0 + 0.3 * Math.Cos(2 * Math.PI * t.TimeOfDay.TotalHours / 24)); }
		private static float Battery(DateTime t) { return (float)(12.6 + 0.3 * Math.Sin(2 * Math.PI * (t.TimeOfDay.TotalHours - 6) / 24)); }
		private float Level1(DateTime t) { return Raw1(t) + offset1; }
		private float Level2(DateTime t) { return Raw2(t) + offset2; }

		private float Discharge(float level)
		{
			if (!setup.DischargeCalcEnabled)
				return 0;
			double h = level + setup.GaugeHeightShift;
			switch (setup.DischargeEquation)
			{
				case EDischargeEquations.Disabled:
					return 0;
				case EDischargeEquations.RatingTable:
					for (int i = 1; i < ratingTable.Count; i++)
					{
						float[] a = ratingTable[i - 1], b = ratingTable[i];
						if (h <= b[0] || i == ratingTable.Count - 1)
							return b[0] == a[0] ? b[1] : (float)(a[1] + (b[1] - a[1]) * (h - a[0]) / (b[0] - a[0]));
					}
					return ratingTable.Count == 1 ? ratingTable[0][1] : 0;
				case EDischargeEquations.Weir:
					return h > 0 ? (float)(setup.WeirCoefficient * Math.Pow(h, 1.5)) : 0;
				default:
					return h > 0 ? (float)(setup.DischargeCoefficientA * Math.Pow(h, setup.DischargeCoefficientB)) : 0;
			}
		}

		private void Add(DateTime t, ELogEntryTypes type, float reading)
		{
			Entry e = new Entry();
			e.Time = t;
			e.Type = type;
			e.Reading = reading;
			e.Quality = (byte)((calibrated1 ? 0 : LogEntry.QualityStageNotSet) | (timeSet ? 0 : LogEntry.QualityTimeNotSet));
			log.Add(e);
			if (log.Count > logSize)
				log.RemoveRange(0, log.Count - logSize);
		}

		/// <summary>
		/// Moves the gate and logs every interval that has passed on the device clock.
		/// </summary>
		private void Update()
		{
			DateTime real = DateTime.Now;
			float step = (float)(real - lastUpdate).TotalSeconds * gateSpeed;
			lastUpdate = real;
			if (gatePosition != gateTarget)
			{
				if (Math.Abs(gateTarget - gatePosition) <= step)
				{
					gatePosition = gateTarget;
					Add(Now, ELogEntryTypes.GATE_STOPPED, gatePosition);
				}
				else
					gatePosition += Math.Sign(gateTarget - gatePosition) * step;
			}

			int index = (int)setup.Interval;
			int minutes = index < intervalMinutes.Length ? intervalMinutes[index] : 15;
			TimeSpan interval = operatingMode != 0 ? TimeSpan.FromSeconds(minutes) : TimeSpan.FromMinutes(minutes);
			DateTime now = Now;
			for (DateTime t = new DateTime((lastLog.Ticks / interval.Ticks + 1) * interval.Ticks); t <= now; t += interval)
			{
				LogInterval(t, interval);
				lastLog = t;
			}
		}

		private void LogInterval(DateTime t, TimeSpan interval)
		{
			EDeviceTypes type = setup.DeviceType;
			bool two = setup.SecondarySensorEnable;
			if (t.TimeOfDay.Ticks == 0 && dayCount > 0)
			{
				if (setup.LogDailyValues)
				{
					Add(t, type == EDeviceTypes.WaterMonitor ? ELogEntryTypes.DAILY_WATERLEVEL : type == EDeviceTypes.DitchMaster ? ELogEntryTypes.DAILY_DITCH : ELogEntryTypes.DAILY_STAGE, (float)(daySum1 / dayCount));
					if (two)
						Add(t, type == EDeviceTypes.WaterMonitor ? ELogEntryTypes.DAILY_WATERLEVEL_TWO : type == EDeviceTypes.DitchMaster ? ELogEntryTypes.DAILY_CANAL : ELogEntryTypes.DAILY_STAGE_TWO, (float)(daySum2 / dayCount));
					if (type != EDeviceTypes.WaterMonitor && setup.DischargeCalcEnabled)
					{
						Add(t, ELogEntryTypes.DAILY_DISCHARGE, (float)(dayDischarge / dayCount));
						Add(t, ELogEntryTypes.DAILY_VOLUME, (float)dayVolume);
					}
				}
				daySum1 = daySum2 = dayDischarge = dayVolume = 0;
				dayCount = 0;
			}

			float h1 = Level1(t), h2 = Level2(t), q = Discharge(h1);
			double v = q * interval.TotalSeconds / 43560.0;		// cubic feet to acre-feet
			volume += v;
			dayVolume += v;
			daySum1 += h1;
			daySum2 += h2;
			dayDischarge += q;
			dayCount++;

			switch (type)
			{
				case EDeviceTypes.WaterMonitor:
					Add(t, ELogEntryTypes.WATERLEVEL, h1);
					if (two)
						Add(t, ELogEntryTypes.WATERLEVEL_TWO, h2);
					break;
				case EDeviceTypes.DitchMaster:
					Add(t, ELogEntryTypes.DITCH_LEVEL, h1);
					if (two)
						Add(t, ELogEntryTypes.CANAL_LEVEL, h2);
					Add(t, ELogEntryTypes.DISCHARGE, q);
					Add(t, ELogEntryTypes.GATE_POSITION_PERCENT, gatePosition);
					Add(t, ELogEntryTypes.VOLUME_DELIVERED, (float)volume);
					break;
				default:
					Add(t, ELogEntryTypes.STAGE, h1);
					if (two)
						Add(t, ELogEntryTypes.STAGE_TWO, h2);
					if (setup.DischargeCalcEnabled)
						Add(t, ELogEntryTypes.DISCHARGE, q);
					break;
			}
			Add(t, ELogEntryTypes.BATTERY_VOLTAGE, Battery(t));
		}

		#endregion
	}
}
