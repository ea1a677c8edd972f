/*
 * One entry of the device log. A downloaded log is a file of fixed-size records of
 * SizeOfLogEntry (11) bytes each, multi-byte fields big-endian as in an SCP Packet:
 *
 *   offset 0   uint32   time     C time: seconds since 1970-01-01 00:00:00 on the device clock
 *   offset 4   uint16   type     ELogEntryTypes: 0x01xx measurement, 0x02xx event, 0x04xx debug
 *   offset 6   float32  reading  IEEE 754 single; 0 for entries without a reading
 *   offset 10  uint8    quality  0 = good, else flags: 0x01 stage not set, 0x02 time not set,
 *                                0x04 overspeed, 0x08 hardware error
 *
 * A record whose type is 0x0000 or 0xFFFF is an unwritten slot (IsValid is false); any other
 * type that is not an entry of ELogEntryTypes throws LogEntryTypeException.
 * Levels are logged in feet, discharge in cfs, volume in acre-feet, voltages in volts.
 */
using System;
using System.Globalization;
using System.Text;
using System.Windows.Forms;
using Garvevex.SCP;

namespace Garvevex.SDRComm
{
	/// <summary>
	/// A single log entry as read from the binary log file
	/// </summary>
	public class LogEntry
	{
		/// <summary>
		/// Size of one log entry record in bytes
		/// </summary>
		public const int SizeOfLogEntry = 11;

		internal const int idxTime = 0;
		internal const int idxType = 4;
		internal const int idxReading = 6;
		internal const int idxQuality = 10;

		/// <summary>
		/// Quality flags (the same conditions the device reports in its status)
		/// </summary>
		public const byte QualityStageNotSet = 0x01;
		public const byte QualityTimeNotSet = 0x02;
		public const byte QualityOverspeed = 0x04;
		public const byte QualityHardwareError = 0x08;

		protected DateTime time;
		protected ELogEntryTypes type;
		protected float reading;
		protected byte quality;
		protected bool isValid;
		protected int rightDigits;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="raw">One record of SizeOfLogEntry bytes</param>
		/// <param name="stageRightDigits">Digits right of the decimal point for levels</param>
		public LogEntry(byte[] raw, int stageRightDigits)
		{
			Packet packet = new Packet(EOpcodes.OPCODE_DOWNLOAD_SDR_LOG, raw);
			ushort rawType = packet.GetUINT16(idxType);

			rightDigits = stageRightDigits;
			time = SDRCore.DateTimeFromCTime(packet.GetUINT32(idxTime));
			type = (ELogEntryTypes)rawType;
			reading = packet.GetFloat(idxReading);
			quality = packet.GetUINT8(idxQuality);

			isValid = (rawType != 0x0000 && rawType != 0xFFFF);
			if (isValid && (!Enum.IsDefined(typeof(ELogEntryTypes), type) ||
				type == ELogEntryTypes.MEAS_MASK || type == ELogEntryTypes.EVENT_MASK || type == ELogEntryTypes.DEBUG_MASK))
			{
				throw new LogEntryTypeException(string.Format("Unknown log entry type 0x{0:X4}.", rawType));
			}
		}

		public bool IsValid { get { return isValid; } }
		public bool IsMeasurement { get { return ((ushort)type & (ushort)ELogEntryTypes.MEAS_MASK) != 0; } }
		public bool IsEvent { get { return ((ushort)type & (ushort)ELogEntryTypes.EVENT_MASK) != 0; } }
		public bool IsDebug { get { return ((ushort)type & (ushort)ELogEntryTypes.DEBUG_MASK) != 0; } }
		public ELogEntryTypes Type { get { return type; } }
		public DateTime Time { get { return time; } }
		public float Reading { get { return reading; } }

		/// <summary>
		/// True if the entry carries a reading (all measurements and a few events)
		/// </summary>
		public bool HasReading()
		{
			return Digits >= 0;
		}

		/// <summary>
		/// Reading formatted with the digits of its type; empty if there is no reading
		/// </summary>
		public string Value
		{
			get
			{
				if (!HasReading())
					return "";
				return reading.ToString("F" + Digits, CultureInfo.InvariantCulture);
			}
		}

		/// <summary>
		/// True for the level types, which use the stage right digits and feet
		/// </summary>
		protected bool IsLevel
		{
			get
			{
				switch (type)
				{
					case ELogEntryTypes.STAGE:
					case ELogEntryTypes.DAILY_STAGE:
					case ELogEntryTypes.DISTANCE_TO_WATER:
					case ELogEntryTypes.WATERLEVEL:
					case ELogEntryTypes.DAILY_WATERLEVEL:
					case ELogEntryTypes.STAGE_TWO:
					case ELogEntryTypes.DAILY_STAGE_TWO:
					case ELogEntryTypes.DISTANCE_TO_WATER_TWO:
					case ELogEntryTypes.WATERLEVEL_TWO:
					case ELogEntryTypes.DAILY_WATERLEVEL_TWO:
					case ELogEntryTypes.DITCH_LEVEL:
					case ELogEntryTypes.DAILY_DITCH:
					case ELogEntryTypes.CANAL_LEVEL:
					case ELogEntryTypes.DAILY_CANAL:
					case ELogEntryTypes.TARGET_WATER:
					case ELogEntryTypes.TARGET_LEVEL:
					case ELogEntryTypes.PRE_TIME_CHANGE_VALUE:
					case ELogEntryTypes.POST_TIME_CHANGE_VALUE:
					case ELogEntryTypes.PRE_CALIBRATION_VALUE:
					case ELogEntryTypes.POST_CALIBRATION_VALUE:
						return true;
					default:
						return false;
				}
			}
		}

		/// <summary>
		/// Digits right of the decimal point for the reading; -1 if the entry has no reading
		/// </summary>
		protected int Digits
		{
			get
			{
				if (IsLevel)
					return rightDigits;
				switch (type)
				{
					case ELogEntryTypes.GATE_POSITION_PERCENT:
					case ELogEntryTypes.GATE_TARGET_PERCENT:
						return 1;
					case ELogEntryTypes.GATE_RUN_TIME:
					case ELogEntryTypes.FLOW_COUNTS:
					case ELogEntryTypes.GPRS_SIGNAL_STRENGTH:
					case ELogEntryTypes.GPRS_BYTES_TX_TOTAL:
					case ELogEntryTypes.GPRS_BYTES_RX_TOTAL:
					case ELogEntryTypes.GPRS_BYTES_TX_TODAY:
					case ELogEntryTypes.GPRS_BYTES_RX_TODAY:
					case ELogEntryTypes.SATELLITES_USED:
					case ELogEntryTypes.GPS_TIME_TO_FIX:
					case ELogEntryTypes.DEBUG_ASSERT:
						return 0;
					default:
						return IsMeasurement ? 2 : -1;
				}
			}
		}

		/// <summary>
		/// Units of the reading
		/// </summary>
		public string Units
		{
			get
			{
				switch (type)
				{
					case ELogEntryTypes.DISCHARGE:
					case ELogEntryTypes.DAILY_DISCHARGE:
					case ELogEntryTypes.TARGET_DISCHARGE:
					case ELogEntryTypes.FLOW:
						return "cfs";
					case ELogEntryTypes.DAILY_VOLUME:
					case ELogEntryTypes.VOLUME_DELIVERED:
					case ELogEntryTypes.FLOW_CUMULATIVE_VOLUME:
					case ELogEntryTypes.FLOW_VOL_SO_FAR_TODAY:
						return "af";
					case ELogEntryTypes.BATTERY_VOLTAGE:
					case ELogEntryTypes.ANALOG_RAW:
					case ELogEntryTypes.ANALOG_AVG:
					case ELogEntryTypes.ANALOG_MIN:
					case ELogEntryTypes.ANALOG_MAX:
					case ELogEntryTypes.ANALOG_RMS:
					case ELogEntryTypes.ANALOG_1:
					case ELogEntryTypes.ANALOG_2:
					case ELogEntryTypes.ANALOG_3:
						return "V";
					case ELogEntryTypes.GATE_POSITION_PERCENT:
					case ELogEntryTypes.GATE_TARGET_PERCENT:
						return "%";
					case ELogEntryTypes.GATE_RUN_TIME:
					case ELogEntryTypes.GPS_TIME_TO_FIX:
						return "s";
					case ELogEntryTypes.GPRS_BYTES_TX_TOTAL:
					case ELogEntryTypes.GPRS_BYTES_RX_TOTAL:
					case ELogEntryTypes.GPRS_BYTES_TX_TODAY:
					case ELogEntryTypes.GPRS_BYTES_RX_TODAY:
						return "bytes";
					default:
						return IsLevel ? "ft" : "";
				}
			}
		}

		/// <summary>
		/// Name of the entry; measurements use the column labels of the group CSV export
		/// </summary>
		public string Name
		{
			get
			{
				switch (type)
				{
					case ELogEntryTypes.DAILY_VOLUME: return "Volume";
					case ELogEntryTypes.BATTERY_VOLTAGE: return "Batt Voltage";
					case ELogEntryTypes.STAGE_TWO: return "Stage2";
					case ELogEntryTypes.DAILY_STAGE_TWO: return "Daily Stage2";
					case ELogEntryTypes.WATERLEVEL: return "Level";
					case ELogEntryTypes.DAILY_WATERLEVEL: return "Daily Level";
					case ELogEntryTypes.WATERLEVEL_TWO: return "Level2";
					case ELogEntryTypes.DAILY_WATERLEVEL_TWO: return "Daily Level2";
				}

				// the enum name in words, e.g. GPRS_SIGNAL_STRENGTH -> "GPRS Signal Strength"
				StringBuilder sb = new StringBuilder();
				foreach (string word in type.ToString().Split('_'))
				{
					if (sb.Length > 0)
						sb.Append(' ');
					if (word == "GPRS" || word == "GPS" || word == "RMS" || word == "TX" || word == "RX")
						sb.Append(word);
					else
						sb.Append(word.Substring(0, 1) + word.Substring(1).ToLower());
				}
				return sb.ToString();
			}
		}

		/// <summary>
		/// Quality in short form for the data list
		/// </summary>
		public string QualityShort
		{
			get
			{
				if (quality == 0)
					return "G";
				string s = "";
				if ((quality & QualityStageNotSet) != 0) s += "S";
				if ((quality & QualityTimeNotSet) != 0) s += "T";
				if ((quality & QualityOverspeed) != 0) s += "O";
				if ((quality & QualityHardwareError) != 0) s += "H";
				return s;
			}
		}

		/// <summary>
		/// Quality in long form for the CSV export
		/// </summary>
		public string QualityLong
		{
			get
			{
				if (quality == 0)
					return "Good";
				string s = "";
				if ((quality & QualityStageNotSet) != 0) s += "; Stage not set";
				if ((quality & QualityTimeNotSet) != 0) s += "; Time not set";
				if ((quality & QualityOverspeed) != 0) s += "; Overspeed";
				if ((quality & QualityHardwareError) != 0) s += "; Hardware error";
				return s.Length > 0 ? s.Substring(2) : "Unknown";
			}
		}

		/// <summary>
		/// One line of the flat CSV export: date,time,label,value,units,quality
		/// </summary>
		public string ToFlatCSV(bool separateDateTime)
		{
			return string.Format("{0}{1}{2},{3},{4},{5},{6}",
				time.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture),
				separateDateTime ? "," : " ",
				time.ToString("HH:mm:ss", CultureInfo.InvariantCulture),
				Name, Value, Units, QualityLong);
		}

		/// <summary>
		/// Item for the data list: name, value, quality, date/time
		/// </summary>
		public ListViewItem ToListViewItem()
		{
			string value = Value;
			if (Units.Length > 0)
				value += " " + Units;
			return new ListViewItem(new string[] { Name, value, QualityShort,
				time.ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture) });
		}
	}
}
