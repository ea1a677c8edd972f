/*
 * Declares the shared vocabulary for this namespace: numeric codes for log entry kinds, device
 * setup choices (wheel size, sensor, units, intervals, battery, discharge equations, rating
 * tables), download and export options, and a callback type for connection state. Most enums start
 * at 0 and count up by one, and several end with a Num member that equals the count of real values
 * before it.
 */
using System.Text;

namespace Garvevex.SDRComm
{
	/// <summary>
	/// Codes fall into three groups based at 0x0100, 0x0200 and 0x0400, and each code has only its
	/// own group's bit among these three set, so ANDing with a mask shows the group (297 &amp;
	/// 0x0100 is nonzero, 297 &amp; 0x0200 is zero).
	/// </summary>
	public enum ELogEntryTypes : ushort
	{
		NULL				= 0,
		MEAS_MASK				= 0x0100,
		/// <summary>
		/// Values after each mask are implicit, so inserting a member renumbers every later one in
		/// that group: one added before FLOW would move FLOW from 294 to 295.
		/// </summary>
		STAGE,								// 257
		DAILY_STAGE,						// 258 
		DISCHARGE,							// 259 
		DAILY_VOLUME,						// 260 
		BATTERY_VOLTAGE,					// 261 
		ANALOG_RAW,							// 262 
		ANALOG_AVG,							// 263 
		ANALOG_MIN,							// 264 
		ANALOG_MAX,							// 265 
		ANALOG_RMS,							// 266 
		ANALOG_1,							// 267 
		ANALOG_2,							// 268 
		ANALOG_3,							// 269 
		DISTANCE_TO_WATER,					// 270 
		WATERLEVEL,							// 271 
		DAILY_WATERLEVEL,					// 272 
		STAGE_TWO,							// 273 
		DAILY_STAGE_TWO,					// 274 
		DISTANCE_TO_WATER_TWO,				// 275 
		WATERLEVEL_TWO,						// 276 
		DAILY_WATERLEVEL_TWO,				// 277 
		GATE_POSITION_PERCENT,				// 278 
		DITCH_LEVEL,						// 279 
		DAILY_DITCH,						// 280 
		CANAL_LEVEL,						// 281 
		DAILY_CANAL,						// 282 
		DEBUG_1,							// 283 
		DEBUG_2,							// 284 
		DEBUG_3,							// 285 
		TARGET_WATER,						// 286 
		DAILY_DISCHARGE,					// 287 
		GATE_RUN_TIME,						// 288 
		GATE_ERROR,							// 289 
		GATE_TARGET_PERCENT,				// 290 
		VOLUME_DELIVERED,					// 291 
		TARGET_LEVEL,						// 292 
		TARGET_DISCHARGE,					// 293 
		FLOW,								// 294 
		FLOW_COUNTS,						// 295 
		FLOW_CUMULATIVE_VOLUME,				// 296 
		FLOW_VOL_SO_FAR_TODAY,				// 297 
		/// <summary>
		/// The explicit reset keeps event codes fixed however many measurement codes exist, as long
		/// as they stay below 0x0200.
		/// </summary>
		EVENT_MASK				= 0x0200,  
		POWERUP_RESET,						// 513
		WATCHDOG_RESET,						// 514
		CLOCK_MONITOR_RESET,				// 515
		UPGRADE_RESET,						// 516
		PRE_TIME_CHANGE_VALUE,				// 517
		POST_TIME_CHANGE_VALUE,				// 518
		PRE_CALIBRATION_VALUE,				// 519
		POST_CALIBRATION_VALUE,				// 520
		LOG_DOWNLOADED,						// 521
		SETUP_CHANGED,						// 522
		OVERSPEED,							// 523
		HARDWARE_ERROR,						// 524
		DISPLAY_ON,							// 525
		DISPLAY_OFF,						// 526
		PASSWORD_FAILURE,					// 527
		PASSWORD_LOGIN,						// 528
		PASSWORD_CHANGE,					// 529
		RESET_ILLEGAL,						// 530
		RESET_UNIMPLEMENTED,				// 531
		RESET_UNKNOWN,						// 532
		GPS_SIGNAL_PROBLEMS,				// 533
		GPS_COMM_PROBLEMS,					// 534
		GATE_MOVING,						// 535
		GATE_STOPPED,						// 536
		CONTROL_OVERRIDE,					// 537
		CONTROL_AUTO,						// 538
		CONTROL_SHUTOFF,					// 539
		CONTROL_IDLE,						// 540
		CONTROL_STARTUP,					// 541
		CONTROL_MAINTAIN,					// 542
		GPRS_REGISTERED,					// 543
		GPRS_CONNECTED,						// 544
		GPRS_DISCONNECTED,					// 545
		GPRS_COMMUNICATION,					// 546
		GPRS_SIGNAL_STRENGTH,				// 547
		GPRS_BYTES_TX_TOTAL,				// 548
		GPRS_BYTES_RX_TOTAL,				// 549
		GPRS_BYTES_TX_TODAY,				// 550
		GPRS_BYTES_RX_TODAY,				// 551
		DEBUG_MASK				= 0x0400,
		LOG_TEST,							// 1025
		SATELLITES_USED,					// 1026
		GPS_TIME_TO_FIX,					// 1027
		DEBUG_ASSERT						// 1028
	};

	public enum EWheelSizes : byte
	{
		_18IN = 0, 
		_12IN, 
		_375MM,
		CustomInches,
		CustomMillimeters,
		/// <summary>
		/// Equals 5, so a value below NumWheelSizes is one of the five real sizes.
		/// </summary>
		NumWheelSizes
	};

	public enum ESensorTypes : byte
	{
		Encoder	= 0,
		_5VA, 
		_4_20ma,
		DiffC,
		_5VB, 
		DiffD, 
		DiffE,
		SDI12,
		NumSensorTypes,
		/// <summary>
		/// Lies above NumSensorTypes (8), so a check for values below that count also rejects
		/// Unset.
		/// </summary>
		Unset = 0xFF	// no sensor type programmed (erased setup byte)
	};

	public enum EStageIntervals : ushort
	{
		_1_MIN = 0, 
		_5_MIN,
		_10_MIN,
		_15_MIN,
		_30_MIN,
		_60_MIN,
		NumIntervals
	};

	public enum EStageUnits : byte
	{
		Feet = 0, 
		Meters,
		NumUnits
	};

	public enum EGateMovements : byte
	{
		Stopped = 0, 
		Moving,
	}; 

	public enum ERotationDirections : byte
	{
		Clockwise = 0, 
		CounterCW
	}; 

	public enum EGateControlFailureActions : ushort
	{
		CloseGate = 0,
		Nothing,
		NumControlFailureActions
	};

	public enum EBatteryTypes : ushort
	{
		Gell = 0, 
		Alkaline,
		Other,
		NumBatteryTypes
	};

	public enum EDischargeEquations : byte
	{
		ParshallFlume = 0, 
		Weir, 
		Generic,
		Dual,
		RatingTable,
		/// <summary>
		/// Has no count member; Disabled, at 5, is the highest value.
		/// </summary>
		Disabled
	};

	public enum ERatingTableTypes : ushort
	{
		Linear = 0, 
		LogLinear,
		LinearLog,
		Log,
		NumRatingTableTypes,
	};

	public enum EDeviceTypes : byte
	{
		SDR = 0,
		WaterMonitor,
		DitchMaster,
		/// <summary>
		/// Equals 3 and is distinct from ESensorTypes.NumSensorTypes (8), so it needs the enum name
		/// to tell them apart.
		/// </summary>
		NumSensorTypes
	};

	public enum EDownloadContents
	{
		DATA = 0,
		EVENTS,
		DATA_AND_EVENTS
	}

	public enum EDownloadSpans
	{
		SINCE_LAST = 0,
		WHOLE_LOG,
		START_TIME_TO_END_TIME,
		START_TIME_TO_END_LOG,
		START_LOG_TO_END_TIME
	}

	public enum EExportFormats
	{
		GROUP_CSV = 0,
		FLAT_CSV
	}


	/// <summary>
	/// Receives true or false for the connected state.
	/// </summary>
	public delegate void UpdateConnectStatusDelegate(bool connected);

}
