/*
 * Tests three parts of the SDR communication layer against hand-built input: conversion of a
 * binary log to grouped and flat CSV, the round trip of a Setup through its packet form, and
 * parsing of Status packets of every accepted length. The log tests build records byte by byte
 * with Rec, write them to a fresh temporary folder, run LogConvert on its own thread and poll
 * until it stops, then compare the CSV text line by line. The Setup and Status tests build Packets
 * directly and check both the parsed fields and the exception messages for packets that are
 * rejected.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Garvevex.SCP;
using Garvevex.SDRComm;
using Xunit;

namespace SDRComm.Tests
{
	public class SDRCommTests
	{
		#region LogConvert

		/// <summary>
		/// Two timestamps fifteen minutes apart, so the grouped CSV gets exactly two data rows: one
		/// for every record stamped T1 and one for every record stamped T2.
		/// </summary>
		static readonly DateTime T1 = new DateTime(2024, 3, 5, 10, 0, 0);
		static readonly DateTime T2 = new DateTime(2024, 3, 5, 10, 15, 0);

		// One record in the layout LogEntry.cs describes (big-endian)
		static void Rec(List<byte> log, DateTime t, ushort type, float reading, byte quality)
		{
			// Each record is 11 bytes: a 4-byte time, a 2-byte type, a 4-byte float and a quality
			// byte. The time and type are shifted out most significant byte first, and the float
			// bytes are taken in reverse of BitConverter's order.
			uint ct = SDRCore.CTimeFromDateTime(t);
			byte[] f = BitConverter.GetBytes(reading);
			log.AddRange(new byte[] { (byte)(ct >> 24), (byte)(ct >> 16), (byte)(ct >> 8), (byte)ct,
				(byte)(type >> 8), (byte)type, f[3], f[2], f[1], f[0], quality });
		}

		/// <summary>
		/// Ten records mix data and events across both timestamps. They include a Stage2 reading
		/// flagged as not set and an all-ones slot, which appears in none of the expected outputs.
		/// </summary>
		static byte[] SampleLog()
		{
			var log = new List<byte>();
			Rec(log, T1, (ushort)ELogEntryTypes.STAGE, 1.234f, 0);
			Rec(log, T1, (ushort)ELogEntryTypes.DISCHARGE, 5.5f, 0);
			Rec(log, T1, (ushort)ELogEntryTypes.STAGE_TWO, 2.5f, LogEntry.QualityStageNotSet);
			Rec(log, T1, (ushort)ELogEntryTypes.POWERUP_RESET, 0, 0);
			Rec(log, T1, 0xFFFF, 0, 0xFF);	// unwritten slot
			Rec(log, T1, (ushort)ELogEntryTypes.LOG_TEST, 0, 0);
			Rec(log, T2, (ushort)ELogEntryTypes.DITCH_LEVEL, 0.75f, 0);
			Rec(log, T2, (ushort)ELogEntryTypes.CANAL_LEVEL, 1.5f, 0);
			Rec(log, T2, (ushort)ELogEntryTypes.PRE_CALIBRATION_VALUE, 1.1f, 0);
			Rec(log, T2, (ushort)ELogEntryTypes.SETUP_CHANGED, 0, 0);
			return log.ToArray();
		}

		static Setup ConvertSetup(EDeviceTypes device)
		{
			Setup s = new Setup();
			s.StationName = "Site A";
			s.WDID = "4711";
			s.DeviceType = device;
			s.SecondarySensorEnable = true;
			s.SensorType = ESensorTypes.SDI12;
			s.SensorType2 = ESensorTypes._4_20ma;
			s.GateControlFailureAction = EGateControlFailureActions.Nothing;
			return s;
		}

		// Drives LogConvert the way DownloadDlg does and returns the CSV lines
		static string[] Convert(LogConvert lc, Setup setup, EDownloadContents content, EExportFormats format, bool separate, byte[] log)
		{
			// Each call gets its own folder, so repeated calls on one LogConvert never read a
			// previous run's files. The finally block deletes the folder only after the output has
			// been read.
			string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			try
			{
				// With a null log no input file exists, which is how the error test makes the open
				// fail.
				if (log != null)
					File.WriteAllBytes(Path.Combine(dir, "log.bin"), log);
				lc.InputFileName = Path.Combine(dir, "log.bin");
				lc.OutputFileName = Path.Combine(dir, "log.csv");
				lc.Content = content;
				lc.ExportToCSV = true;
				lc.Format = format;
				lc.SeparateDateTime = separate;
				lc.ConvertToLogEntryCollection = true;
				lc.Setup = setup;
				lc.WriteHeader = true;
				lc.Version = "3.3";
				lc.Start();
				// The conversion runs asynchronously, so this waits up to about 10 s (1000 × 10
				// ms) before the assertion below fails the test.
				for (int i = 0; lc.IsConverting && i < 1000; i++)
					Thread.Sleep(10);
				Assert.False(lc.IsConverting);
				return File.Exists(lc.OutputFileName) ? File.ReadAllLines(lc.OutputFileName) : null;
			}
			finally
			{
				Directory.Delete(dir, true);
			}
		}

		[Fact]
		public void LogConvert_GroupCsv_SdrAndDitchMaster()
		{
			LogConvert lc = new LogConvert();
			// For the SDR device Stage and Stage2 get their own columns, while ditch and canal
			// levels fall into the Events column as "label:value". Events sharing a timestamp are
			// joined with "|". Values print with two decimals, so 1.234 becomes 1.23.
			string[] sdr = Convert(lc, ConvertSetup(EDeviceTypes.SDR), EDownloadContents.DATA_AND_EVENTS, EExportFormats.GROUP_CSV, true, SampleLog());
			Assert.False(lc.Error, lc.ErrorDescription);
			Assert.Equal(new[] {
				"' station name, wdid, SW ver, SDI cmd, SDI addr, avg time, warmup2, slope2, offset2, avg time2, disch calc, parshall width, weir coef, coef A, coef B, coef C, gauge height shift, gate area fixed, gate area",
				"' date,time,Stage,units,quality,Discharge,units,quality,Daily Stage,units,quality,Volume,units,quality,Batt Voltage,units,quality,Daily Discharge,units,quality,Stage2,units,quality,Daily Stage2,units,quality,Events",
				"03/05/2024,10:00:00,1.23,ft,Good,5.50,cfs,Good,,,,,,,,,,,,,2.50,ft,Stage not set,,,,Powerup Reset|Log Test",
				"03/05/2024,10:15:00,,,,,,,,,,,,,,,,,,,,,,,,,Ditch Level:0.75|Canal Level:1.50|Pre Calibration Value:1.10|Setup Changed" },
				new[] { sdr[0], sdr[2], sdr[3], sdr[4] });
			// The second line holds the setup values; only its prefix is checked: name, WDID,
			// version, then the SDI fields.
			Assert.StartsWith("Site A, 4711, 3.3, M!, 1, ", sdr[1]);
			Assert.Equal(5, sdr.Length);

			// The same log read as a DitchMaster swaps roles. Ditch and canal levels get columns,
			// while Stage and Stage2 move into Events with their values. Passing false for
			// separate merges date and time into one field.
			string[] dm = Convert(lc, ConvertSetup(EDeviceTypes.DitchMaster), EDownloadContents.DATA_AND_EVENTS, EExportFormats.GROUP_CSV, false, SampleLog());
			Assert.False(lc.Error, lc.ErrorDescription);
			Assert.EndsWith(", target source, min level, start height, k factor, deadband, control interval, gate width, max gate height, failure action", dm[0]);
			Assert.EndsWith(", Nothing", dm[1]);
			Assert.Equal(new[] {
				"' date time,Ditch Level,units,quality,Discharge,units,quality,Daily Ditch,units,quality,Volume,units,quality,Batt Voltage,units,quality,Daily Discharge,units,quality,Canal Level,units,quality,Daily Canal,units,quality,Events",
				"03/05/2024 10:00:00,,,,5.50,cfs,Good,,,,,,,,,,,,,,,,,,,Stage:1.23|Stage2:2.50|Powerup Reset|Log Test",
				"03/05/2024 10:15:00,0.75,ft,Good,,,,,,,,,,,,,,,,1.50,ft,Good,,,,Pre Calibration Value:1.10|Setup Changed" },
				new[] { dm[2], dm[3], dm[4] });

			// Data only: the last record is an event, yet the last group is still written
			string[] data = Convert(lc, ConvertSetup(EDeviceTypes.DitchMaster), EDownloadContents.DATA, EExportFormats.GROUP_CSV, false, SampleLog());
			// The row ends with an empty Events field after the trailing comma.
			Assert.Equal("03/05/2024 10:15:00,0.75,ft,Good,,,,,,,,,,,,,,,,1.50,ft,Good,,,,", data[4]);
		}

		[Theory]
		[InlineData(EDownloadContents.DATA, "Stage,Discharge,Stage2,Log Test,Ditch Level,Canal Level")]
		[InlineData(EDownloadContents.EVENTS, "Powerup Reset,Log Test,Pre Calibration Value,Setup Changed")]
		[InlineData(EDownloadContents.DATA_AND_EVENTS, "Stage,Discharge,Stage2,Powerup Reset,Log Test,Ditch Level,Canal Level,Pre Calibration Value,Setup Changed")]
		public void LogConvert_FlatCsv_ContentFilter(EDownloadContents content, string labels)
		{
			LogConvert lc = new LogConvert();
			string[] lines = Convert(lc, ConvertSetup(EDeviceTypes.SDR), content, EExportFormats.FLAT_CSV, true, SampleLog());
			Assert.False(lc.Error, lc.ErrorDescription);
			Assert.StartsWith("' station name, wdid, SW ver,", lines[0]);
			Assert.Equal("' date,time,label,value,units,quality", lines[2]);
			var got = new List<string>();
			for (int i = 3; i < lines.Length; i++)
				got.Add(lines[i].Split(',')[2]);
			Assert.Equal(labels, string.Join(",", got));
			// LogEntries holds exactly the entries that passed the content filter, one per CSV
			// row.
			Assert.Equal(got.Count, lc.LogEntries.Count);
			// In both data-bearing filters, Stage2 is the third data row, after Stage and
			// Discharge, and keeps its "Stage not set" quality.
			if (content != EDownloadContents.EVENTS)
				Assert.Equal("03/05/2024,10:00:00,Stage2,2.50,ft,Stage not set", lines[5]);
		}

		[Fact]
		public void LogConvert_Errors()
		{
			LogConvert lc = new LogConvert();
			Convert(lc, ConvertSetup(EDeviceTypes.SDR), EDownloadContents.DATA, EExportFormats.FLAT_CSV, true, null);
			Assert.True(lc.Error);
			Assert.StartsWith("Failed opening binary log file", lc.ErrorDescription);

			var log = new List<byte>();
			// A type value outside the known set stops the conversion, and the message gives the
			// type in hex.
			Rec(log, T1, 0x0300, 0, 0);
			Convert(lc, ConvertSetup(EDeviceTypes.SDR), EDownloadContents.DATA, EExportFormats.FLAT_CSV, true, log.ToArray());
			Assert.True(lc.Error);
			Assert.Contains("Unknown log entry type 0x0300", lc.ErrorDescription);
		}

		#endregion

		#region Setup

		static Setup RoundTrip(Setup s)
		{
			// Get serialises the setup into a packet with the SET opcode. Set then parses that
			// packet into a fresh object, so any field Get leaves out keeps the new object's
			// default.
			Packet p = s.Get();
			Assert.Equal(EOpcodes.OPCODE_SET_SDR_SETUP, p.Opcode);
			Setup s2 = new Setup();
			s2.Set(p);
			return s2;
		}

		[Fact]
		public void Setup_RoundTrip_CurrentAndOlderVersion()
		{
			Setup s = ConvertSetup(EDeviceTypes.DitchMaster);
			s.StageUnits = EStageUnits.Meters;
			s.Interval = EStageIntervals._5_MIN;
			s.BatteryType = EBatteryTypes.Alkaline;
			s.WheelSize2 = EWheelSizes._375MM;
			s.RotationDirection = ERotationDirections.CounterCW;
			s.DischargeEquation = EDischargeEquations.RatingTable;
			s.RatingTableType = ERatingTableTypes.Log;
			s.WheelCircumference2 = 20.5f;
			Setup s2 = RoundTrip(s);
			// The Setup equality operators compare by content and accept null on either side.
			Assert.True(s == s2);
			Assert.False(s == null);
			Assert.True(null != s2);
			Assert.Equal(36, s2.Version);
			Assert.Equal(EStageIntervals._5_MIN, s2.Interval);
			Assert.Equal(EGateControlFailureActions.Nothing, s2.GateControlFailureAction);
			Assert.Equal(ERatingTableTypes.Log, s2.RatingTableType);

			// Lowering Version makes Get leave out later fields. The parsed copy then keeps its
			// defaults: Linear for the rating table type and 18 for the second wheel
			// circumference.
			s.Version = 32;
			s2 = RoundTrip(s);
			Assert.Equal(32, s2.Version);
			Assert.Equal(EDeviceTypes.DitchMaster, s2.DeviceType);
			Assert.Equal(ESensorTypes._4_20ma, s2.SensorType2);
			Assert.Equal(ERatingTableTypes.Linear, s2.RatingTableType);	// v33 field not sent
			Assert.Equal(18f, s2.WheelCircumference2);					// v36 field not sent
		}

		[Fact]
		public void Setup_Set_Errors()
		{
			Setup s = new Setup();
			// A version above the highest one Set understands is rejected with a
			// NewerSetupException whose message is the version number.
			s.Version = 37;
			Assert.Equal("37", Assert.Throws<NewerSetupException>(() => new Setup().Set(s.Get())).Message);

			Packet bad = new Packet();
			// The packet opens with a 16-bit validity flag followed by a version byte. A wrong
			// flag is rejected before anything else is read.
			bad.AddUINT16(0x1234);
			bad.AddUINT8(36);
			Assert.Equal("Bad validity flag.", Assert.Throws<InvalidSetupException>(() => new Setup().Set(bad)).Message);

			Packet shortPacket = new Packet();
			// With the accepted flag and version 36, a single extra byte is too little for the
			// setup body.
			shortPacket.AddUINT16(0xA5B5);
			shortPacket.AddUINT8(36);
			shortPacket.AddUINT8(0);
			Assert.Equal("Too little data.", Assert.Throws<InvalidSetupException>(() => new Setup().Set(shortPacket)).Message);
		}

		#endregion

		#region Status

		/// <summary>
		/// The fields up to the last 16-bit value make the base 52-byte status. Each larger size
		/// adds the next optional block: 53 adds the analog flag, 54 the device type, and 86 a
		/// 32-byte block of secondary sensor, gate and schedule fields. 87 adds one byte more than
		/// any accepted layout. The two INT32 values are 8 and 17 hours expressed in seconds.
		/// </summary>
		static Packet StatusPacket(int size)
		{
			Packet p = new Packet(EOpcodes.OPCODE_GET_SDR_STATUS);
			p.AddTime(T1);
			p.AddFloat(1.5f);
			p.AddFloat(2.5f);
			p.AddFloat(3.5f);
			p.AddFloat(12.5f);
			p.AddUINT16(90);
			p.AddBool(true);
			p.AddBool(false);
			p.AddBool(false);
			p.AddBool(true);
			p.AddString("Station A", 20);
			p.AddBool(false);
			p.AddUINT16(0);					// 52 bytes
			if (size > 52) p.AddBool(true);	// analog option
			if (size > 53) p.AddUINT8((byte)EDeviceTypes.DitchMaster);
			if (size > 54)
			{
				p.AddBool(true);
				p.AddFloat(4.5f);
				p.AddBool(true);
				p.AddFloat(50f);
				p.AddBool(true);
				p.AddFloat(0.8f);
				p.AddUINT8(3);
				p.AddBool(true);
				p.AddINT32(8 * 3600);
				p.AddBool(true);
				p.AddINT32(17 * 3600);
				p.AddFloat(2.5f);
				p.AddUINT8((byte)EStageUnits.Meters);
				p.AddUINT8((byte)EGateMovements.Moving);	// 86 bytes
			}
			if (size > 86) p.AddUINT8(0);
			// Guards the byte arithmetic above, so a wrong size would fail here rather than in the
			// test that uses the packet.
			Assert.Equal(size, p.ByteCount);
			return p;
		}

		[Theory]
		[InlineData(52)]
		[InlineData(53)]
		[InlineData(54)]
		[InlineData(86)]
		public void Status_Set_EachPacketSize(int size)
		{
			Status st = new Status();
			st.Set(StatusPacket(size));
			Assert.Equal(T1, st.Time);
			Assert.Equal(1.5, st.Stage);
			Assert.Equal(12.5, st.BatteryVoltage);
			Assert.True(st.Overspeed);
			Assert.Equal("Station A", st.StationName);
			// Fields missing from a shorter packet keep their defaults: no analog option, SDR, a
			// zero secondary reading, feet and a stopped gate.
			Assert.Equal(size > 52, st.AnalogOption);
			Assert.Equal(size > 53 ? EDeviceTypes.DitchMaster : EDeviceTypes.SDR, st.DeviceType);
			Assert.Equal(size > 54 ? 4.5f : 0f, st.SecondarySensorReading);
			Assert.Equal(size > 54 ? EStageUnits.Meters : EStageUnits.Feet, st.Units);
			Assert.Equal(size > 54 ? EGateMovements.Moving : EGateMovements.Stopped, st.GateMovement);
		}

		[Fact]
		public void Status_Set_Errors()
		{
			Assert.Equal("No data.", Assert.Throws<InvalidStatusException>(() => new Status().Set(new Packet())).Message);
			// 51 bytes is one below the smallest accepted status, and 87 is one above the largest.
			Assert.Equal("Too little data.", Assert.Throws<InvalidStatusException>(() => new Status().Set(new Packet(EOpcodes.OPCODE_GET_SDR_STATUS, new byte[51]))).Message);
			Assert.Equal("Too much data.", Assert.Throws<InvalidStatusException>(() => new Status().Set(StatusPacket(87))).Message);
		}

		#endregion
	}
}
