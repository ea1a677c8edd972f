/*
 * Runs SDRCore calls against a DeviceServer on a loopback TCP port, as the dialogs make them. Each
 * test instance builds its own Device, server and opened core in the constructor and closes both
 * in Dispose, so tests do not share a setup, log or clock. SendChangedSetup reads the device's
 * setup, changes a copy and sends it. Download runs a LogDownload and then a LogConvert, polling
 * each one's busy flag until it finishes. Every SDRCore here is given a callback that appends to
 * the connected list, which tests read to see what was reported. One test repeats hello, status
 * and setup over a socat serial pair.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using DeviceStandIn;
using Garvevex.SCP;
using Garvevex.SDRComm;
using Garvevex.SerialComm;
using Microsoft.Win32;
using Xunit;

namespace SDRComm.Tests
{
	/// <summary>
	/// Every SDRCore call, as the dialogs make it, against the device stand-in over TCP on 127.0.0.1
	/// (a fresh device per test), and hello, status and setup over a socat serial pair.
	/// </summary>
	public class DeviceTests : IDisposable
	{
		/// <summary>
		/// Owns the port the core connects to; Dispose closes the core before disposing this.
		/// </summary>
		private readonly DeviceServer server;
		private readonly SDRCore core;
		/// <summary>
		/// Each value the SDRCore connection callback has reported, in order; shared by cores from
		/// NewCore and by the serial test's core.
		/// </summary>
		private readonly List<bool> connected = new List<bool>();

		/// <summary>
		/// Runs once before any instance is built, so TestHome.Use takes effect before the first
		/// SDRCore or registry access.
		/// </summary>
		static DeviceTests()
		{
			TestHome.Use();
		}

		/// <summary>
		/// The constructor xUnit calls: an SDR device with an 86-byte status, the largest size
		/// FetchStatusReadsEachStatusSize reads.
		/// </summary>
		public DeviceTests() : this(EDeviceTypes.SDR, 86) { }

		/// <summary>
		/// Also used directly by the theory, which needs another device type and status size than
		/// the xUnit-built instance has.
		/// </summary>
		private DeviceTests(EDeviceTypes type, int statusSize)
		{
			Device device = new Device(type, 2);
			device.StatusSize = statusSize;
			// The server is given port 0, and the port it actually listens on is read back from
			// TcpPort.
			server = new DeviceServer(device, 0);
			core = NewCore(server.TcpPort);
			// Every test starts with an open core; tests that need a fresh Open call it again or
			// build their own core.
			Assert.True(core.Open());
		}

		public void Dispose()
		{
			core.Close();
			server.Dispose();
		}

		private SDRCore NewCore(int tcpPort)
		{
			// The callback is handed the connection outcome, which is recorded for assertions.
			SDRCore c = new SDRCore(ok => connected.Add(ok));
			// "TCP/IP" makes the core use IPAddress and IPPort; the serial test sets a device path
			// here instead.
			c.PortName = "TCP/IP";
			c.IPAddress = "127.0.0.1";
			c.IPPort = tcpPort;
			return c;
		}

		/// <summary>
		/// Reads the setup straight from the device into a new object, so it can be compared with
		/// what was sent.
		/// </summary>
		private Setup DeviceSetup()
		{
			Setup s = new Setup();
			Assert.True(core.FetchSetup(s));
			return s;
		}

		/// <summary>
		/// Starts from the device's current setup so unchanged fields keep their values, and edits
		/// a copy rather than core.Setup itself; returns the copy that was sent.
		/// </summary>
		private Setup SendChangedSetup(Action<Setup> change)
		{
			Assert.True(core.UpdateSetupFromDevice());
			Setup s = new Setup();
			core.Setup.CopyTo(s);
			change(s);
			Assert.True(core.SendSetup(s));
			return s;
		}

		[Fact]
		public void OpenTakesTimeoutFromRegistryAndSaysHello()
		{
			// The value is written before the second Open, which is where the timeout is picked
			// up; finally removes it so later tests do not inherit it.
			RegistryKey key = Registry.CurrentUser.CreateSubKey(core.strRegKey);
			key.SetValue(core.strResponseTimeoutIP, 4321);
			try
			{
				Assert.True(core.Open());
				Assert.Equal(4321, core.Port.ResponseTimeout);
			}
			finally
			{
				key.DeleteValue(core.strResponseTimeoutIP);
				key.Close();
			}
			// After Open, a hello must succeed and the latest reported connection state must be
			// true.
			Assert.True(core.SayHello());
			Assert.True(connected.Last());
		}

		[Fact]
		public void OpenWhereNothingListensReportsDisconnected()
		{
			// Listens on port 0 to learn a free port and then stops, so nothing is listening there
			// when Open tries it.
			System.Net.Sockets.TcpListener probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
			probe.Start();
			int free = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();

			// The constructor's Open already recorded a result, so the list is cleared to expect
			// exactly one false.
			connected.Clear();
			SDRCore c = NewCore(free);
			Assert.False(c.Open());
			Assert.Equal(new[] { false }, connected);
		}

		[Theory]
		[InlineData(52)]
		[InlineData(54)]
		[InlineData(86)]
		public void FetchStatusReadsEachStatusSize(int size)
		{
			// A separate instance with its own device of the wanted status size; the xUnit-built
			// instance stays open alongside it.
			using (DeviceTests t = new DeviceTests(EDeviceTypes.DitchMaster, size))
			{
				Assert.True(t.core.FetchStatus());
				Status s = t.core.Status;
				Assert.Equal("DitchMaster", s.StationName);
				Assert.True(s.TimeNotSet && s.StageNotSet && s.DischargeCalcEnabled);
				Assert.InRange(s.Stage, 1.4, 2.6);
				Assert.InRange(s.BatteryVoltage, 12.2, 13.0);
				Assert.True(s.Volume > 0);
				// The device clock should agree with this machine's to within two seconds.
				Assert.InRange(s.TimeDelta.TotalSeconds, -2, 2);
				// A 52-byte status reports the type as SDR; 54 and 86 bytes report DitchMaster.
				Assert.Equal(size >= 54 ? EDeviceTypes.DitchMaster : EDeviceTypes.SDR, s.DeviceType);
				// Only the 86-byte status carries a positive secondary sensor reading.
				Assert.Equal(size >= 86, s.SecondarySensorReading > 0);
			}
		}

		[Fact]
		public void SendSetupComesBackAndDefaultsRestoreIt()
		{
			Assert.True(core.UpdateSetupFromDevice());
			Assert.Equal("SDR", core.Setup.StationName);

			Setup sent = SendChangedSetup(s =>
			{
				s.StationName = "Creek";
				s.WDID = "4711";
				s.Interval = EStageIntervals._5_MIN;
				s.WeirCoefficient = 3.5f;
				s.SecondarySensorEnable = true;
			});
			// The setup read back from the device must match the one that was sent.
			Assert.True(sent == DeviceSetup());
			Assert.True(core.FetchStatus());
			Assert.Equal("Creek", core.Status.StationName);

			// Defaults keep the station name ("Creek") but return the weir coefficient to 1.0 and
			// turn the secondary sensor off.
			Assert.True(core.SetSetupToDefaults());
			Setup d = DeviceSetup();
			Assert.Equal("Creek", d.StationName);
			Assert.Equal(1.0f, d.WeirCoefficient);
			Assert.False(d.SecondarySensorEnable);
		}

		[Fact]
		public void SetTimeMovesTheClockAndGetVersion()
		{
			DateTime t = new DateTime(2031, 7, 8, 9, 10, 11);
			Assert.True(core.SetTime(t));
			Assert.True(core.FetchStatus());
			// The status is fetched a moment after the clock is set, so it may read up to three
			// seconds later than t.
			Assert.InRange((core.Status.Time - t).TotalSeconds, 0, 3);
			Assert.False(core.Status.TimeNotSet);

			string version = null;
			Assert.True(core.GetVersion(ref version));
			Assert.Equal("SDR firmware 1.00", version);
		}

		[Fact]
		public void CalibrateSetsBothSensorsToTheValueEntered()
		{
			// The secondary sensor is enabled first, so calibrating sensor 2 shows in
			// SecondarySensorReading.
			SendChangedSetup(s => s.SecondarySensorEnable = true);
			Assert.True(core.Calibrate(4.25, 1));
			Assert.True(core.Calibrate(0.75, 2));
			Assert.True(core.FetchStatus());
			Assert.InRange(core.Status.Stage, 4.24, 4.26);
			Assert.InRange(core.Status.SecondarySensorReading, 0.74, 0.76);
			Assert.False(core.Status.StageNotSet);
		}

		[Fact]
		public void FactoryDefaultsAcceleratedModeAndPasswordReset()
		{
			SendChangedSetup(s => s.StationName = "Production");
			Assert.True(core.SetAcceleratedMode());
			Assert.True(core.FetchStatus());
			Assert.Equal(1, core.Status.OperatingMode);
			Assert.True(core.ResetPassword());
			// ResetPassword leaves a PASSWORD_CHANGE entry in the device log.
			Assert.Contains(Download(EDownloadSpans.WHOLE_LOG).Cast<LogEntry>(), e => e.Type == ELogEntryTypes.PASSWORD_CHANGE);

			// SetToFactoryDefaults tells the user not to power down: close that message box
			Thread closer = new Thread(() =>
			{
				// Polls every 100 ms for up to about 10 s, closing any open MessageBoxForm through
				// Invoke on its own thread, and stops once the status station name reads "SDR"
				// again.
				for (int i = 0; i < 100 && core.Status.StationName != "SDR"; i++)
				{
					Thread.Sleep(100);
					foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToArray())
						f.Invoke(new MethodInvoker(f.Close));
				}
			});
			// A background thread, so a closer still polling cannot keep the test process alive.
			closer.IsBackground = true;
			closer.Start();
			Assert.True(core.SetToFactoryDefaults());
			Assert.True(core.FetchStatus());
			Assert.Equal("SDR", core.Status.StationName);
			Assert.Equal(0, core.Status.OperatingMode);
			// After factory defaults the log begins with a POWERUP_RESET entry.
			Assert.Equal(ELogEntryTypes.POWERUP_RESET, Download(EDownloadSpans.WHOLE_LOG).Cast<LogEntry>().First().Type);
		}

		[Fact]
		public void UpgradeSendsFileTheVersionThenReports()
		{
			// A unique folder holds a 3000-byte file; afterwards the reported version echoes that
			// file's name and size.
			string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			string file = Path.Combine(dir, "sdr-4.2.upg");
			File.WriteAllBytes(file, new byte[3000]);

			// ActivateUpgrade comes first, then the YModem transfer runs over the same port.
			Assert.True(core.ActivateUpgrade());
			Assert.True(new YModem(core.Port).SendFile(file));
			string version = null;
			Assert.True(core.GetVersion(ref version));
			Assert.Equal("sdr-4.2.upg (3000 bytes)", version);
		}

		[Fact]
		public void GetAndClearAsserts()
		{
			Assert.Equal("", core.GetAsserts());
			// a request with a spoilt CRC is one thing the device asserts on
			core.Port.Write(new byte[] { 0xAA, 1, 0x70, 0x00, 0, 0, 0x12, 0x34 });
			// Gives the device time to handle the spoilt request before the asserts are read.
			Thread.Sleep(200);
			Assert.Contains("bad CRC", core.GetAsserts());
			Assert.True(core.ClearAsserts());
			Assert.Equal("", core.GetAsserts());
		}

		[Fact]
		public void GateControlAndAGateThatMovesToItsTarget()
		{
			Assert.True(core.SetGateControl(true));
			Assert.True(core.FetchStatus());
			Assert.True(core.Status.GateControlEnable);
			Assert.Equal("Gate closed", core.GetGatePosition(true));

			// The gate moves toward 50 over time: just after the call it reports Moving, and after
			// 2.5 s it is Stationary at its target.
			Assert.True(core.SetGatePosition(50));
			Assert.EndsWith(" Moving", core.GetGatePosition(true));
			Thread.Sleep(2500);
			Assert.Equal("Gate open 50% 1.00ft Stationary", core.GetGatePosition(true));

			Assert.True(core.SetGateControl(false));
			Assert.True(core.FetchStatus());
			Assert.False(core.Status.GateControlEnable);
			// Turning gate control off leaves the last position (50) in the status.
			Assert.Equal(50f, core.Status.GatePosition);
		}

		[Fact]
		public void RatingTableIsDeletedSentReadBackAndFills()
		{
			// Rows are pairs: three pairs, two floats each.
			float[,] table = { { 0.5f, 1f }, { 1f, 3.25f }, { 2f, 9.5f } };
			Assert.True(core.DeleteRatingTable());
			Assert.True(core.SendRatingTable(table, 3));
			Assert.True(core.GetRatingTable(out float[,] back, out int pairs));
			Assert.Equal(3, pairs);
			Assert.Equal(table, back);

			Assert.True(core.DeleteRatingTable());
			Assert.True(core.GetRatingTable(out back, out pairs));
			Assert.Equal(0, pairs);

			// the device answers 255 once its table is full
			float[,] big = new float[40, 2];
			// Of the 40 pairs sent, the send reports failure and the device holds 32.
			Assert.False(core.SendRatingTable(big, 40));
			Assert.True(core.GetRatingTable(out back, out pairs));
			Assert.Equal(32, pairs);
		}

		[Fact]
		public void ResetVolumeDelivered()
		{
			Assert.True(core.FetchStatus());
			// The device starts with some volume delivered, so a reset to 0 is visible.
			Assert.True(core.Status.Volume > 1);
			Assert.True(core.ResetVolumeDelivered());
			Assert.True(core.FetchStatus());
			Assert.Equal(0, core.Status.Volume);
		}

		// A download and conversion as DownloadDlg runs them; returns the converted entries.
		private LogEntryCollection Download(EDownloadSpans span, DateTime start = default(DateTime), DateTime end = default(DateTime), bool real = true)
		{
			// Runs to completion by polling IsDownloading every 50 ms; ErrorDescription becomes
			// the failure message.
			LogDownload downloader = new LogDownload(core.Port);
			downloader.Span = span;
			downloader.StartTime = start;
			downloader.EndTime = end;
			// Passing false requests a download that does not move the SINCE_LAST mark, as
			// LogDownloadSinceLastCountsOnlyRealDownloads shows.
			downloader.RealDownload = real;
			downloader.Start();
			while (downloader.IsDownloading)
				Thread.Sleep(50);
			Assert.False(downloader.Error, downloader.ErrorDescription);

			LogConvert converter = new LogConvert();
			converter.InputFileName = downloader.FileName;
			converter.OutputFileName = Path.GetTempFileName();
			converter.ExportToCSV = true;
			converter.Content = EDownloadContents.DATA_AND_EVENTS;
			converter.ConvertToLogEntryCollection = true;
			// The converter needs the device setup to convert the entries.
			converter.Setup = DeviceSetup();
			converter.WriteHeader = true;
			converter.Start();
			while (converter.IsConverting)
				Thread.Sleep(50);
			Assert.False(converter.Error, converter.ErrorDescription);
			// Each raw entry of SizeOfLogEntry bytes must give exactly one converted entry.
			Assert.Equal(new FileInfo(downloader.FileName).Length / LogEntry.SizeOfLogEntry, converter.LogEntries.Count);
			return converter.LogEntries;
		}

		private static List<DateTime> StageTimes(LogEntryCollection entries)
		{
			return entries.Cast<LogEntry>().Where(e => e.Type == ELogEntryTypes.STAGE).Select(e => e.Time).ToList();
		}

		[Fact]
		public void LogDownloadHonoursEachSpan()
		{
			DateTime now = DateTime.Now;
			List<DateTime> all = StageTimes(Download(EDownloadSpans.WHOLE_LOG, real: false));
			Assert.InRange(all.Count, 190, 193);	// two days at 15 minutes
			Assert.InRange((now - all.Last()).TotalMinutes, 0, 15);

			// The window runs from 30 h to 6 h ago; the expected set allows entries one second
			// before from.
			DateTime from = now.AddHours(-30), to = now.AddHours(-6);
			List<DateTime> span = StageTimes(Download(EDownloadSpans.START_TIME_TO_END_TIME, from, to, false));
			Assert.Equal(all.Where(t => t >= from.AddSeconds(-1) && t <= to), span);
			span = StageTimes(Download(EDownloadSpans.START_TIME_TO_END_LOG, from, real: false));
			// Entries logged after the whole-log download ended are dropped before comparing.
			Assert.Equal(all.Where(t => t >= from.AddSeconds(-1)), span.Where(t => t <= all.Last()));
			span = StageTimes(Download(EDownloadSpans.START_LOG_TO_END_TIME, end: to, real: false));
			Assert.Equal(all.Where(t => t <= to), span);
		}

		[Fact]
		public void LogDownloadSinceLastCountsOnlyRealDownloads()
		{
			// A download with real set to false returns the whole log for SINCE_LAST; the first
			// real one also returns it all, the next real one returns nothing, and the log then
			// holds a LOG_DOWNLOADED entry.
			int whole = StageTimes(Download(EDownloadSpans.WHOLE_LOG, real: false)).Count;
			Assert.Equal(whole, StageTimes(Download(EDownloadSpans.SINCE_LAST, real: false)).Count);
			Assert.Equal(whole, StageTimes(Download(EDownloadSpans.SINCE_LAST)).Count);
			Assert.Empty(Download(EDownloadSpans.SINCE_LAST));
			Assert.Contains(Download(EDownloadSpans.WHOLE_LOG).Cast<LogEntry>(), e => e.Type == ELogEntryTypes.LOG_DOWNLOADED);
		}

		[Fact]
		public void HelloStatusAndSetupOverSerialPair()
		{
			if (!File.Exists("/usr/bin/socat") && !File.Exists("/bin/socat"))
				return;	// no socat, no serial pair
			// Device server on end B, core on end A of the pair.
			using (SerialPair pair = new SerialPair())
			using (DeviceServer serial = new DeviceServer(new Device(EDeviceTypes.WaterMonitor, 1), 0, pair.B))
			{
				SDRCore c = new SDRCore(ok => connected.Add(ok));
				c.PortName = pair.A;
				try
				{
					// AppInit opens the serial connection here in place of Open.
					Assert.True(c.AppInit());
					Assert.True(c.FetchStatus());
					Assert.Equal(EDeviceTypes.WaterMonitor, c.Status.DeviceType);
					Assert.True(c.UpdateSetupFromDevice());
					Assert.Equal("WaterMonitor", c.Setup.StationName);
				}
				finally
				{
					c.Close();
				}
			}
		}
	}
}
