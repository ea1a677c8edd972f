/*
 * Holds one device setup record and converts it to and from an SCP packet. Set reads each field at
 * a fixed byte offset from the idx constants, taking later groups only when the record's version
 * byte is at least 2, 16, 17, 32, 33, 34, 35 or 36. Get appends the same fields in the same order
 * behind the same version tests, so the two must change together. Fields that a version lacks keep
 * their current values. Every property and operation locks the instance, and CopyTo, the equality
 * operators and GetHashCode work field by field over the same state.
 */
#region Imports

using System;
using System.Text;

#endregion

namespace Garvevex.SDRComm
{
	/// <summary>
	/// Every property, Set, Get, CopyTo, Equals, GetHashCode and ToString lock on the instance
	/// itself. A caller can therefore lock the object to read several properties as one consistent
	/// set. Without that, a Set on another thread can land between two property reads.
	/// </summary>
	public class Setup
	{
		#region public enum types 

		/// <summary>
		/// Members take the values 0 to 6 in declaration order. CUSTOM_CIRCUMFERENCE is 6 and
		/// EIGHT_INCH is 3, after the three larger sizes. Inserting a member shifts the value of
		/// every member after it.
		/// </summary>
		public enum EWheelSizes
		{
			TWELVE_INCH,
			FIFTEEN_INCH,
			EIGHTEEN_INCH,
			EIGHT_INCH,
			FOUR_INCH_VERTICAL,
			FOUR_INCH_HORIZONTAL,
			CUSTOM_CIRCUMFERENCE
		}

		/// <summary>
		/// Values are 0, 1 and 2 in declaration order.
		/// </summary>
		public enum ERotationDirections
		{
			POSITIVE,
			NEGATIVE,
			EXTREME_NEGATIVE
		}

        /// <summary>
        /// RETRIEVE_USGS_RATING_TABLE takes the value 3, after the three table versions numbered 0
        /// to 2.
        /// </summary>
        public enum ERatingTableTypes
		{
			VERSION_2_5,
			VERSION_3_0,
			VERSION_3_3,
            RETRIEVE_USGS_RATING_TABLE
		}

		/// <summary>
		/// Values run from NO_DISCHARGE at 0 to USBR_WEIR_WITH_VELOCITY at 14. FUTURE_1 holds 11,
		/// so THOMSON stays at 12. Removing FUTURE_1 would renumber the last three members.
		/// </summary>
		public enum EDischargeEquations
		{
			NO_DISCHARGE,
			PARSHALL,
			CUSTOM,
			SCS_NATIONAL_ENG_HANDBOOK,
            CIPOLETTI,
            ISCO_FLUMES_AND_WEIRS,
            HCONCORDIA_FLIP_BUCKET_SPILLWAY,
            HCONCORDIA_VALVE_GATE,
            BROAD_CRESTED,
            V_NOTCH,
            RECTANGULAR,
            FUTURE_1,
            THOMSON,
            USBR_WEIR,
            USBR_WEIR_WITH_VELOCITY
		}

		/// <summary>
		/// INCHES is 0, the same as the zero that stageUnits starts with.
		/// </summary>
		public enum EStageUnits
		{
			INCHES,
			FEET,
			METERS,
            MILLIMETERS            
		}
        
        /// <summary>
        /// Each value is the interval in seconds, e.g. FIVE_MINUTES is 5 × 60 = 300. CHOOSE_AUTO is
        /// 0 and is the only member that is not a duration.
        /// </summary>
        public enum EStageIntervals
		{
			FIVE_SECONDS = 5,
			TEN_SECONDS = 10,
			THIRTY_SECONDS = 30,
			ONE_MINUTE = 60,
			FIVE_MINUTES = 300,
			TEN_MINUTES = 600,
			CHOOSE_AUTO = 0
		}

		/// <summary>
		/// Values are 0 to 3 in declaration order, ending with SDI at 3.
		/// </summary>
		public enum ESensorTypes
		{
			ROTATION,
			VOLTAGE,
			N4_TO_N20mA,
			SDI
		}

		/// <summary>
		/// NONE is 0 and GO_TO_STARTUP_LEVEL is 1. gateControlFailureAction holds such a value in a
		/// ushort at offset 161.
		/// </summary>
		public enum EGateControlFailureActions
		{
			NONE,
			GO_TO_STARTUP_LEVEL
		}

		/// <summary>
		/// SLA is 0 and LI_ION is 1. batteryType keeps the value as a ushort, written at offset 56.
		/// </summary>
		public enum EBatteryTypes
		{
			SLA,
			LI_ION
		}

		public enum EPidDirections
		{
			CLOSE_CONTROLS_RAISE,
			OPEN_CONTROLS_RAISE
		}

		/// <summary>
		/// UNCONFIGURED is 0, the value deviceType holds on a new instance until a version 16 or
		/// later record is read or copied in.
		/// </summary>
		public enum EDeviceTypes
		{
			UNCONFIGURED,
			LTELMT1,
			LTEVZ,
			IRIDIUM9523,
			IRIDIUM9603,
			SBD9603
		}

		/// <summary>
		/// MODBUS_PARITY_EVEN is 2, which is the value e_cModbusParity starts with below.
		/// </summary>
		public enum EModbusParity
		{
			MODBUS_PARITY_NONE,
			MODBUS_PARITY_ODD,
            MODBUS_PARITY_EVEN
		}

		#endregion

		#region private vars (not to be accessed directly by user of this class)

        /// <summary>
        /// Starts at defaultValidityTag, so Get on a new instance writes the tag that Set checks
        /// for.
        /// </summary>
        private ushort validityTag = defaultValidityTag;
 		/// <summary>
 		/// Starts at defaultEEPROMVersion, so Get on a new instance writes every version group
 		/// through the two circumference fields. That ends at offset 232.
 		/// </summary>
 		private byte version = defaultEEPROMVersion;
		private byte rotationDirection = 0;
		private string stationName = "";
		private byte wheelSize = 1;
		private byte stageUnits = 0;
		private ushort stageInterval = 3;
		private string wdid = "";
		private bool enableDischarge = false;
		private byte dischargeEquation;
		private ushort parshallFlumeThroatWidthInches = 12;
		private float dischargeCoefficientA = 1.0f;
		private float dischargeCoefficientB = 1.5f; 
		private float gaugeHeightShift = 0.0f;
		private float weirCoefficient = 1.0f;
		private ushort batteryType;
		/// <summary>
		/// The default of 2 is the same value Set falls back to for a version 1 record that stops
		/// before this byte.
		/// </summary>
		private byte stageRightDigits = 2;
		private byte sensorType;
		private float slope = 1.0f;
		private float offset;
		private ushort analogWarmup = 1000;
		private ushort analogNumSamples = 1;
		/// <summary>
		/// Eight bytes at offsets 72 to 79. Set refills this array in place, reading as many bytes
		/// as it is long. == compares indices 0 to 7.
		/// </summary>
		private byte[] analogAD7794Setup = { 0xA5, 0x00, 10, 7, 0x10, 0xFF, 0xFF, 0xFF };
		private float measuringPoint;
		private float referencePoint;
		private byte deviceType;
		private bool logDailyValues = true;
		/// <summary>
		/// The Modbus fields here, together with startControlNow, the 4–20 mA output fields,
		/// localTimeOffset, enableAdvancedMenus, reserved, e_fGateStuckTravel and
		/// e_cEnableDitchMasterDiag, have no property. They change only through Set or CopyTo, and
		/// Get writes them back.
		/// </summary>
		private byte e_cModbusEnable;
		private byte e_cModbusDeviceID = 1 ;
		private ushort e_uiModbusBaudRate = 4;
		private byte e_cModbusProtocol;
		private byte e_cModbusParity = (byte)EModbusParity.MODBUS_PARITY_EVEN;
		private ushort e_uiModbusDelayBeforeTx = 10;
		private ushort e_uiModbusDelayAfterTx = 10;
		/// <summary>
		/// Holds the address character's code, so the default '1' is stored as 49. SDISensorAddress
		/// converts it back to a char.
		/// </summary>
		private byte sdiSensorAddress = Convert.ToByte('1');
		private bool autoShutoffEnable;
		private bool autoStartEnable;
		private bool targetWaterLevel = true;
		private int gateControlInterval = 30;
		/// <summary>
		/// The two times are seconds after midnight, e.g. 61200 = 17 × 3600 and 28800 = 8 × 3600.
		/// </summary>
		private int autoShutoffTime = 61200;	// 5:00 PM
		private int autoStartTime = 28800;	// 8:00 AM
		private float deadband = 0.25f;
		private float kFactor = 1.0f;
		private float minDitchLevel;
		private float dischargeCoefficientC = 0.6f;
		private float gateWidth = 2.0f;
		private float maxGateHeight = 2.0f;
		private float gateArea = 4.0f;
		private string sdiSensorCommand = "M!";
		private float targetLevel = 0.2f;
		private float targetDischarge = 0.2f;
		private byte startupGateHeight = 75;
		private ushort gateControlFailureAction;
		private byte sdiSensorParam = 1;
		private int sensorAveragingTime;
		private bool secondarySensorEnable;
		private byte rotationDirection2;
		private ushort analogWarmup2 = 1000;
		private float slope2 = 1.0f;
		private float offset2;
		private int sensorAveragingTime2;
		private string sdiSensorCommand2 = "M!";
		private byte wheelSize2 = 1;
		private byte sensorType2;
		private byte sdiSensorParam2 = 1;
		private byte sdiSensorAddress2 = Convert.ToByte('1');
		private bool repeatDaily;
		private bool startControlNow;
		private bool fixedGateArea;
		private float e_f420OutUpdateInterval = 1.0f;
		private float e_f420OutEgu_Hi = 10.0f;
		private float e_f420OutEgu_Lo;
		private byte e_c420OutEnable;
		private ushort localTimeOffset;
		private byte ratingTableType;
		private bool enableAdvancedMenus;
		private byte e_c420OutSensor;
		/// <summary>
		/// Read at offset 217 and written back by Get and CopyTo. == does not compare it, so two
		/// setups that differ only here compare equal.
		/// </summary>
		private ushort reserved;
        private float e_fGateStuckTravel;
        private byte e_cEnableDitchMasterDiag;

		/* added in SETUP v36 */
		private float wheelCircumference1 = 18; // 18 inches is the default for the 6-bit wheel.
		private float wheelCircumference2 = 18; // 18 inches is the default for the 6-bit wheel.

		#endregion

		#region public props/methods

		/// <summary>
		/// The setter casts to byte without a range check, so 300 is stored as 300 − 256 = 44.
		/// Every version test in Set and Get uses this byte. Lowering it to 1 makes Get stop after
		/// stageRightDigits, 59 bytes in.
		/// </summary>
		public int Version {get {lock(this) {return version;}} set {lock(this) {version=(byte)value;}} }

		public Garvevex.SDRComm.ERotationDirections RotationDirection
		{
			get {lock(this) {return (Garvevex.SDRComm.ERotationDirections)rotationDirection;}}
			set {lock(this) {rotationDirection=(byte)value;}}
		}

		/// <summary>
		/// Keeps at most stationNameFieldWidth − 1 = 19 characters, e.g. a 25-character name keeps
		/// its first 19. A null value throws when its Length is read.
		/// </summary>
		public string StationName 
		{
			get {lock(this) {return stationName;}} 
			set
			{
				lock(this)
				{
					if (value.Length>stationNameFieldWidth-1)
						stationName=value.Substring(0, stationNameFieldWidth-1);
					else
						stationName=value;
				}
			}
		}	

		/// <summary>
		/// Each enum setter casts to the stored width without a check, so a value above 255 keeps
		/// only its low byte, e.g. 260 becomes 4.
		/// </summary>
		public Garvevex.SDRComm.EStageUnits StageUnits { get { lock(this) { return (Garvevex.SDRComm.EStageUnits)stageUnits; } } set { lock(this) { stageUnits=(byte)value; } } }
		public Garvevex.SDRComm.EWheelSizes WheelSize { get { lock(this) { return (Garvevex.SDRComm.EWheelSizes)wheelSize; } } set { lock(this) { wheelSize=(byte)value; } } }
		/// <summary>
		/// The interval is kept in a ushort rather than a byte, so values above 255, such as 600,
		/// survive the cast.
		/// </summary>
		public Garvevex.SDRComm.EStageIntervals Interval { get { lock(this) { return (Garvevex.SDRComm.EStageIntervals)stageInterval; } } set { lock(this) { stageInterval=(ushort)value; } } }
		/// <summary>
		/// Keeps at most WDIDFieldWidth − 1 = 7 characters, e.g. a 10-character id keeps its first
		/// 7. A null value throws when its Length is read.
		/// </summary>
		public string WDID
		{
			get {lock(this) {return wdid;}}
			set
			{
				lock(this)
				{
					if (value.Length>WDIDFieldWidth-1)
						wdid=value.Substring(0, WDIDFieldWidth-1);
					else
						wdid=value;
				}
			}
		}

		public bool DischargeCalcEnabled {get {lock(this) {return enableDischarge;}} set {lock(this) {enableDischarge=value;}}}
		public Garvevex.SDRComm.EDischargeEquations DischargeEquation {get {lock(this) {return (Garvevex.SDRComm.EDischargeEquations)dischargeEquation;}} set {lock(this) {dischargeEquation=(byte)value;}}}
		/// <summary>
		/// Stored as a ushort without a range check, so 70000 becomes 70000 − 65536 = 4464.
		/// </summary>
		public int ParshallFlumeWidth {get {lock(this) {return parshallFlumeThroatWidthInches;}} set {lock(this) {parshallFlumeThroatWidthInches=(ushort)value;}}}
		public float DischargeCoefficientA {get {lock(this) {return dischargeCoefficientA;}} set {lock(this) {dischargeCoefficientA=value;}}}
		public float DischargeCoefficientB {get {lock(this) {return dischargeCoefficientB;}} set {lock(this) {dischargeCoefficientB=value;}}}
		public float GaugeHeightShift {get {lock(this) {return gaugeHeightShift;}} set {lock(this) {gaugeHeightShift=value;}}}
		public float WeirCoefficient {get {lock(this) {return weirCoefficient;}} set {lock(this) {weirCoefficient=value;}}}

		public Garvevex.SDRComm.EBatteryTypes BatteryType {get {lock(this) {return (Garvevex.SDRComm.EBatteryTypes)batteryType;}} set {lock(this) {batteryType=(ushort)value;}}}
		/// <summary>
		/// Stored as a byte. Get writes it at offset 58 for every version, including version 1.
		/// </summary>
		public int StageRightDigits { get { lock(this) { return stageRightDigits; } } set { lock(this) { stageRightDigits = (byte)value; } } }
		public Garvevex.SDRComm.ESensorTypes SensorType {get {lock(this) {return (Garvevex.SDRComm.ESensorTypes)sensorType;}} set {lock(this) {sensorType=(byte)value;}}}
		public float Slope { get { lock(this) { return slope; } } set { lock(this) { slope = value; } } }
		public float Offset { get { lock(this) { return offset; } } set { lock(this) { offset = value; } } }
		public int AnalogWarmup {get {lock(this) {return analogWarmup;}} set {lock(this) {analogWarmup=(ushort)value;}}}
		public int AnalogNumSamples {get {lock(this) {return analogNumSamples;}} set {lock(this) {analogNumSamples=(ushort)value;}}}
		/// <summary>
		/// The getter hands out the stored array itself, so writes through it reach Get and ==
		/// without taking the lock. The setter keeps the caller's array. An array shorter than
		/// eight makes == throw IndexOutOfRangeException. Get appends the whole array, so any
		/// length other than eight moves every later field off its offset.
		/// </summary>
		public byte[] AnalogAD7794Setup {get {lock(this) {return analogAD7794Setup;}} set {lock(this) {analogAD7794Setup=value;}}}

		public float MeasuringPoint {get {lock(this) {return measuringPoint;}} set {lock(this) {measuringPoint=value;}}}
		public float ReferencePoint {get {lock(this) {return referencePoint;}} set {lock(this) {referencePoint=value;}}}
		public Garvevex.SDRComm.EDeviceTypes DeviceType {get {lock(this) {return(Garvevex.SDRComm.EDeviceTypes)deviceType;}} set {lock(this) {deviceType=(byte)value;}}}
		public bool LogDailyValues {get {lock(this) {return logDailyValues;}} set {lock(this) {logDailyValues=value;}}}
		/// <summary>
		/// Convert.ToByte(char) throws OverflowException for a character above U+00FF, so only
		/// single-byte codes can be stored.
		/// </summary>
		public char SDISensorAddress {get {lock(this) {return Convert.ToChar(sdiSensorAddress);}} set {lock(this) {sdiSensorAddress=Convert.ToByte(value);}}}
		public bool AutoShutoffEnable {get {lock(this) {return autoShutoffEnable;}} set {lock(this) {autoShutoffEnable=value;}}}
		public bool AutoStartEnable {get {lock(this) {return autoStartEnable;}} set {lock(this) {autoStartEnable=value;}}}
		public bool TargetWaterLevel {get {lock(this) {return targetWaterLevel;}} set {lock(this) {targetWaterLevel=value;}}}
		public int GateControlInterval {get {lock(this) {return gateControlInterval;}} set {lock(this) {gateControlInterval=value;}}}
		/// <summary>
		/// Stored as whole seconds. The setter truncates fractions, so 17:00:00.75 stores 61200.
		/// Spans of a day or more are kept as they are, not wrapped.
		/// </summary>
		public TimeSpan AutoShutoffTime {get {lock(this) {return new TimeSpan(0, 0, 0, autoShutoffTime);}} set {lock(this) {autoShutoffTime=(int)value.TotalSeconds;}}}
		public TimeSpan AutoStartTime {get {lock(this) {return new TimeSpan(0, 0, 0, autoStartTime);}} set {lock(this) {autoStartTime=(int)value.TotalSeconds;}}}
		public float Deadband {get {lock(this) {return deadband;}} set {lock(this) {deadband=value;}}}
		public float KFactor {get {lock(this) {return kFactor;}} set {lock(this) {kFactor=value;}}}
		public float MinDitchLevel {get {lock(this) {return minDitchLevel;}} set {lock(this) {minDitchLevel=value;}}}
		public float DischargeCoefficientC {get {lock(this) {return dischargeCoefficientC;}} set {lock(this) {dischargeCoefficientC=value;}}}
		public float GateWidth {get {lock(this) {return gateWidth;}} set {lock(this) {gateWidth=value;}}}
		public float MaxGateHeight {get {lock(this) {return maxGateHeight;}} set {lock(this) {maxGateHeight=value;}}}
		public float GateArea {get {lock(this) {return gateArea;}} set {lock(this) {gateArea=value;}}}
		/// <summary>
		/// Keeps at most sdiCommandFieldWidth − 1 = 7 characters. A null value throws when its
		/// Length is read.
		/// </summary>
		public string SDISensorCommand
		{
			get {lock(this) {return sdiSensorCommand;}}
			set
			{
				lock(this)
				{
					if (value.Length>sdiCommandFieldWidth-1)
						sdiSensorCommand=value.Substring(0, sdiCommandFieldWidth-1);
					else
						sdiSensorCommand=value;
				}
			}
		}
		public float TargetLevel {get {lock(this) {return targetLevel;}} set {lock(this) {targetLevel=value;}}}
		public float TargetDischarge {get {lock(this) {return targetDischarge;}} set {lock(this) {targetDischarge=value;}}}
		public byte StartupGateHeight {get {lock(this) {return startupGateHeight;}} set {lock(this) {startupGateHeight=value;}}}
		public Garvevex.SDRComm.EGateControlFailureActions GateControlFailureAction {get {lock(this) {return(Garvevex.SDRComm.EGateControlFailureActions)gateControlFailureAction;}} set {lock(this) {gateControlFailureAction=(ushort)value;}}}
		public byte SDISensorParam {get {lock(this) {return sdiSensorParam;}} set {lock(this) {sdiSensorParam=value;}}}
		public int SensorAveragingTime {get {lock(this) {return sensorAveragingTime;}} set {lock(this) {sensorAveragingTime=value;}}}
		public bool SecondarySensorEnable {get {lock(this) {return secondarySensorEnable;}} set {lock(this) {secondarySensorEnable=value;}}}
		public Garvevex.SDRComm.ERotationDirections RotationDirection2
		{
			get {lock(this) {return (Garvevex.SDRComm.ERotationDirections)rotationDirection2;}}
			set {lock(this) {rotationDirection2=(byte)value;}}
		}
		public int AnalogWarmup2 {get {lock(this) {return analogWarmup2;}} set {lock(this) {analogWarmup2=(ushort)value;}}}
		public float Slope2 {get {lock(this) {return slope2;}} set {lock(this) {slope2=value;}}}
		public float Offset2 {get {lock(this) {return offset2;}} set {lock(this) {offset2=value;}}}
		public int SensorAveragingTime2 {get {lock(this) {return sensorAveragingTime2;}} set {lock(this) {sensorAveragingTime2=value;}}}
	
		/// <summary>
		/// Uses the same 8-byte field width as the first command, so it also keeps at most 7
		/// characters.
		/// </summary>
		public string SDISensorCommand2
		{
			get {lock(this) {return sdiSensorCommand2;}}
			set
			{
				lock(this)
				{
					if (value.Length > sdiCommandFieldWidth-1)
						sdiSensorCommand2 = value.Substring(0, sdiCommandFieldWidth-1);
					else
						sdiSensorCommand2 = value;
				}
			}
		}
		
		public Garvevex.SDRComm.EWheelSizes WheelSize2 { get { lock(this) { return (Garvevex.SDRComm.EWheelSizes)wheelSize2; } } set { lock(this) { wheelSize2=(byte)value; } } }
		public Garvevex.SDRComm.ESensorTypes SensorType2 {get {lock(this) {return (Garvevex.SDRComm.ESensorTypes)sensorType2;}} set {lock(this) {sensorType2=(byte)value;}}}
		public byte SDISensorParam2 {get {lock(this) {return sdiSensorParam2;}} set {lock(this) {sdiSensorParam2=value;}}}
		public char SDISensorAddress2 {get {lock(this) {return Convert.ToChar(sdiSensorAddress2);}} set {lock(this) {sdiSensorAddress2=Convert.ToByte(value);}}}
		public bool RepeatDaily {get {lock(this) {return repeatDaily;}} set {lock(this) {repeatDaily=value;}}}
		public bool FixedGateArea {get {lock(this) {return fixedGateArea;}} set {lock(this) {fixedGateArea=value;}}}
		public Garvevex.SDRComm.ERatingTableTypes RatingTableType { get { lock(this) { return (Garvevex.SDRComm.ERatingTableTypes)ratingTableType; } } set { lock(this) { ratingTableType = (byte)value; } } }
		/// <summary>
		/// Carried in packets only when version is 36 or more. For older records Set leaves the
		/// current value in place.
		/// </summary>
		public float WheelCircumference1 { get { lock(this) { return wheelCircumference1; } } set { lock(this) { wheelCircumference1 = value; } } }
		public float WheelCircumference2 { get { lock(this) { return wheelCircumference2; } } set { lock(this) { wheelCircumference2 = value; } } }

		/// <summary>
		/// sets the values in the setup class from data in a SCP packet
		/// </summary>
		public void Set(Garvevex.SCP.Packet packet)
		{
			// Holds the lock for the whole parse, so property reads on other threads wait until it
			// ends. There is no rollback: when an exception is thrown, fields assigned before it
			// keep their new values.
			lock(this)
			{
				try 
				{
					// The tag is assigned before the comparison, so a rejected packet still leaves
					// its tag in validityTag while all other fields keep their old values.
					validityTag=packet.GetUINT16(idxValidityTag);

					if (validityTag!=defaultValidityTag)
						throw new InvalidSetupException("Bad validity flag.");

					version=packet.GetUINT8(idxVersion);
					rotationDirection=packet.GetUINT8(idxStageDirection);
					stationName=packet.GetString(idxStationName);
					wheelSize=packet.GetUINT8(idxWheelSize);
					stageUnits=packet.GetUINT8(idxStageUnits);
					stageInterval=packet.GetUINT16(idxStageInterval);
					wdid=packet.GetString(idxWDID);
					enableDischarge=packet.GetBool(idxEnableDischarge);
					dischargeEquation = packet.GetUINT8(idxDischargeEquation);
					parshallFlumeThroatWidthInches=packet.GetUINT16(idxParshallWidth);
					dischargeCoefficientA=packet.GetFloat(idxCoefficientA);
					dischargeCoefficientB=packet.GetFloat(idxCoefficientB);
					gaugeHeightShift=packet.GetFloat(idxGaugeHeightShift);
					weirCoefficient=packet.GetFloat(idxWeirCoefficient);
					batteryType=packet.GetUINT16(idxBatteryType);

					// A version 1 record may end before offset 58; a missing digits byte then
					// becomes 2. For any other version, a record that short throws
					// InvalidSetupException here. That exception is not a PacketIndexException, so
					// it passes the outer catch unchanged.
					try
					{
						stageRightDigits=packet.GetUINT8(idxStageRightDigits);
					}
					catch (Garvevex.SCP.PacketIndexException) 
					{
						if (version!=1) 
							throw new InvalidSetupException("Too little data.");

						// do not fail if version==1
						stageRightDigits=2;
					}

					// Each nested group exists only from its version on. A version 16 record, for
					// example, is read through deviceType at offset 88 and no further, so
					// logDailyValues and everything after it keep their current values.
					if (version>=2)
					{
						sensorType = packet.GetUINT8(idxSensorType);
						slope = packet.GetFloat(idxSlope);
						offset = packet.GetFloat(idxOffset);
						analogWarmup = packet.GetUINT16(idxAnalogWarmup);
						analogNumSamples = packet.GetUINT16(idxAnalogNumSamples);

						// The loop length comes from the current array. With the default eight
						// bytes it reads offsets 72 to 79.
						for (int i=0; i<analogAD7794Setup.Length; i++)
							analogAD7794Setup[i] = packet.GetUINT8(idxAnalogAD7794Setup+i);

						if (version>=16)
						{
							measuringPoint=packet.GetFloat(idxMeasuringPoint);
							referencePoint=packet.GetFloat(idxReferencePoint);
							deviceType=packet.GetUINT8(idxDeviceType);

							if (version>=17)
							{
								logDailyValues=packet.GetBool(idxLogDailyValues);

								// Version 32 adds one block: the Modbus, gate control, SDI and
								// secondary sensor fields at offsets 90 through 198.
								if (version>=32)
								{
									e_cModbusEnable=packet.GetUINT8(idxE_cModbusEnable);
	                                e_cModbusDeviceID=packet.GetUINT8(idxE_cModbusDeviceID);
									e_uiModbusBaudRate=packet.GetUINT16(idxE_uiModbusBaudRate);
									e_cModbusProtocol=packet.GetUINT8(idxE_cModbusProtocol);
									e_cModbusParity=packet.GetUINT8(idxE_cModbusParity);
									e_uiModbusDelayBeforeTx=packet.GetUINT16(idxE_uiModbusDelayBeforeTx);
									e_uiModbusDelayAfterTx=packet.GetUINT16(idxE_uiModbusDelayAfterTx);
									sdiSensorAddress=packet.GetUINT8(idxSdiSensorAddress);
									autoShutoffEnable=packet.GetBool(idxAutoShutoffEnable);
									autoStartEnable=packet.GetBool(idxAutoStartEnable);
									targetWaterLevel=packet.GetBool(idxTargetWaterLevel);
									gateControlInterval=packet.GetINT32(idxGateControlInterval);
									autoShutoffTime=packet.GetINT32(idxAutoShutoffTime);
									autoStartTime=packet.GetINT32(idxAutoStartTime);
									deadband=packet.GetFloat(idxDeadband);
									kFactor=packet.GetFloat(idxKFactor);
									minDitchLevel=packet.GetFloat(idxMinDitchLevel);
									dischargeCoefficientC=packet.GetFloat(idxDischargeCoefficientC);
									gateWidth=packet.GetFloat(idxGateWidth);
									maxGateHeight=packet.GetFloat(idxMaxGateHeight);
									gateArea=packet.GetFloat(idxGateArea);
									sdiSensorCommand=packet.GetString(idxSdiSensorCommand);
									targetLevel=packet.GetFloat(idxTargetLevel);
									targetDischarge=packet.GetFloat(idxTargetDischarge);
									startupGateHeight=packet.GetUINT8(idxStartupGateHeight);
									gateControlFailureAction=packet.GetUINT16(idxGateControlFailureAction);
									sdiSensorParam=packet.GetUINT8(idxSdiSensorParam);
									sensorAveragingTime=packet.GetINT32(idxSensorAveragingTime);
									secondarySensorEnable=packet.GetBool(idxSecondarySensorEnable);
									rotationDirection2=packet.GetUINT8(idxRotationDirection2);
									analogWarmup2=packet.GetUINT16(idxAnalogWarmup2);
									slope2=packet.GetFloat(idxSlope2);
									offset2=packet.GetFloat(idxOffset2);
									sensorAveragingTime2=packet.GetINT32(idxSensorAveragingTime2);
									sdiSensorCommand2=packet.GetString(idxSdiSensorCommand2);
									wheelSize2=packet.GetUINT8(idxWheelSize2);
									sensorType2=packet.GetUINT8(idxSensorType2);
									sdiSensorParam2=packet.GetUINT8(idxSdiSensorParam2);
									sdiSensorAddress2=packet.GetUINT8(idxSdiSensorAddress2);
									repeatDaily=packet.GetBool(idxRepeatDaily);
									startControlNow=packet.GetBool(idxStartControlNow);
									fixedGateArea=packet.GetBool(idxFixedGateArea);

									// Version 33 adds offsets 199 to 218, ending with the ushort
									// reserved field.
									if (version>=33)
									{
										e_f420OutUpdateInterval=packet.GetFloat(idxE_f420OutUpdateInterval);
										e_f420OutEgu_Hi=packet.GetFloat(idxE_f420OutEgu_Hi);
										e_f420OutEgu_Lo=packet.GetFloat(idxE_f420OutEgu_Lo);
										e_c420OutEnable=packet.GetUINT8(idxE_c420OutEnable);
										localTimeOffset=packet.GetUINT16(idxLocalTimeOffset);
										ratingTableType=packet.GetUINT8(idxRatingTableType);
										enableAdvancedMenus=packet.GetBool(idxEnableAdvancedMenus);
										e_c420OutSensor=packet.GetUINT8(idxE_c420OutSensor);
										reserved=packet.GetUINT16(idxReserved);

	                                    // Versions 34, 35 and 36 each add one step: a float at
	                                    // 219, then a byte at 223, then two floats at 224 and 228.
	                                    if (version >= 34)
	                                    {
	                                        e_fGateStuckTravel = packet.GetFloat(idxE_fGateStuckTravel);

	                                        if (version >= 35)
	                                        {

	                                            e_cEnableDitchMasterDiag = packet.GetUINT8(idxE_cEnableDitchMasterDiag);

	                                            if (version >= 36)
	                                            {

	                                                wheelCircumference1 = packet.GetFloat(idxWheelCircumference1);
	                                                wheelCircumference2 = packet.GetFloat(idxWheelCircumference2); 
	                                            }
	                                        }
	                                    }
									}
								}
							}
						}
					}

					// The check comes after parsing. A record newer than 36 is read up to the v36
					// fields and stored before NewerSetupException is thrown, so the instance
					// holds those values when the caller catches it.
					if (version>defaultEEPROMVersion)
						throw new NewerSetupException(version.ToString());
				}	
				catch (Garvevex.SCP.PacketIndexException) 
				{
					// Any field read past the end of the packet, i.e. a record shorter than its
					// version requires, is reported as InvalidSetupException. Fields read before
					// that point keep their new values.
					throw new InvalidSetupException("Too little data.");
				}
			}
		}

		/// <summary>
		/// Gets setup class variable data in a format that will be accepted by an SCP device
		/// </summary>
		public Garvevex.SCP.Packet Get() 
		{
			// Reads every field under one lock, so the packet reflects a single state, even if
			// other threads are writing properties.
			lock(this)
			{
				// Fields are appended in the order of the idx constants. Each Add lands at its
				// offset only while each write has the size the offsets are spaced by: 1 for UINT8
				// and bool, 2 for UINT16, 4 for float and INT32. Adding a field means adding it at
				// the same place in Set, CopyTo and ==.
				Garvevex.SCP.Packet packet=new Garvevex.SCP.Packet(Garvevex.SCP.EOpcodes.OPCODE_SET_SDR_SETUP);
				packet.AddUINT16(validityTag);
				packet.AddUINT8(version);
				packet.AddUINT8(rotationDirection);
				// The name is given stationNameFieldWidth, the 20-byte gap between offsets 4 and
				// 24. The same holds for the WDID's 8 bytes between 28 and 36.
				packet.AddString(stationName, stationNameFieldWidth);
				packet.AddUINT8(wheelSize);
				packet.AddUINT8(stageUnits);
				packet.AddUINT16(stageInterval);
				packet.AddString(wdid, WDIDFieldWidth);
				packet.AddBool(enableDischarge);
				packet.AddUINT8(dischargeEquation);
				packet.AddUINT16(parshallFlumeThroatWidthInches);
				packet.AddFloat(dischargeCoefficientA);
				packet.AddFloat(dischargeCoefficientB);
				packet.AddFloat(gaugeHeightShift);
				packet.AddFloat(weirCoefficient);
				packet.AddUINT16(batteryType);
				// Written for every version, even though Set accepts a version 1 record without
				// it.
				packet.AddUINT8(stageRightDigits);

				// These gates mirror Set. A version 17 setup ends after logDailyValues at offset
				// 89, so its field data is 90 bytes long.
				if (version>=2)
				{
					packet.AddUINT8(sensorType);
					packet.AddFloat(slope);
					packet.AddFloat(offset);
					packet.AddUINT16(analogWarmup);
					packet.AddUINT16(analogNumSamples);
					// Appends the whole array whatever its length. Only the default eight bytes
					// keep measuringPoint at offset 80.
					packet.AddData(analogAD7794Setup);

					if (version>=16)
					{
						packet.AddFloat(measuringPoint);
						packet.AddFloat(referencePoint);
						packet.AddUINT8(deviceType);

						if (version>=17)
						{
							packet.AddBool(logDailyValues);

							if (version>=32)
							{
								packet.AddUINT8(e_cModbusEnable);
								packet.AddUINT8(e_cModbusDeviceID);
								packet.AddUINT16(e_uiModbusBaudRate);
								packet.AddUINT8(e_cModbusProtocol);
								packet.AddUINT8(e_cModbusParity);
								packet.AddUINT16(e_uiModbusDelayBeforeTx);
								packet.AddUINT16(e_uiModbusDelayAfterTx);
								packet.AddUINT8(sdiSensorAddress);
								packet.AddBool(autoShutoffEnable);
								packet.AddBool(autoStartEnable);
								packet.AddBool(targetWaterLevel);
								packet.AddINT32(gateControlInterval);
								packet.AddINT32(autoShutoffTime);
								packet.AddINT32(autoStartTime);
								packet.AddFloat(deadband);
								packet.AddFloat(kFactor);
								packet.AddFloat(minDitchLevel);
								packet.AddFloat(dischargeCoefficientC);
								packet.AddFloat(gateWidth);
								packet.AddFloat(maxGateHeight);
								packet.AddFloat(gateArea);
								packet.AddString(sdiSensorCommand, sdiCommandFieldWidth);
								packet.AddFloat(targetLevel);
								packet.AddFloat(targetDischarge);
								packet.AddUINT8(startupGateHeight);
								packet.AddUINT16(gateControlFailureAction);
								packet.AddUINT8(sdiSensorParam);
								packet.AddINT32(sensorAveragingTime);
								packet.AddBool(secondarySensorEnable);
								packet.AddUINT8(rotationDirection2);
								packet.AddUINT16(analogWarmup2);
								packet.AddFloat(slope2);
								packet.AddFloat(offset2);
								packet.AddINT32(sensorAveragingTime2);
								packet.AddString(sdiSensorCommand2, sdiCommandFieldWidth);
								packet.AddUINT8(wheelSize2);
								packet.AddUINT8(sensorType2);
								packet.AddUINT8(sdiSensorParam2);
								packet.AddUINT8(sdiSensorAddress2);
								packet.AddBool(repeatDaily);
								packet.AddBool(startControlNow);
								packet.AddBool(fixedGateArea);

								if (version>=33)
								{
									packet.AddFloat(e_f420OutUpdateInterval);
									packet.AddFloat(e_f420OutEgu_Hi);
									packet.AddFloat(e_f420OutEgu_Lo);
									packet.AddUINT8(e_c420OutEnable);
									packet.AddUINT16(localTimeOffset);
									packet.AddUINT8(ratingTableType);
									packet.AddBool(enableAdvancedMenus);
									packet.AddUINT8(e_c420OutSensor);
									packet.AddUINT16(reserved);
	                                if (version >= 34)
	                                {
	                                    packet.AddFloat(e_fGateStuckTravel);
	                                    if (version >= 35)
	                                    {

	                                        packet.AddUINT8(e_cEnableDitchMasterDiag);
	                                        if( version >= 36 )
	                                        {

	                                            packet.AddFloat(wheelCircumference1);
	                                            packet.AddFloat(wheelCircumference2);
	                                        }
	                                    }
	                                }
								}
							}
						}
					}
				}

				return packet;
			}
		}

		/// <summary>
		/// Copies every field, including version, validityTag and reserved, whatever the version,
		/// so afterwards each field == compares holds the same value in both. A null s2 throws at
		/// the first assignment.
		/// </summary>
		public void CopyTo(Setup s2)
		{
			// Only this instance is locked. s2 is written without its own lock, so other threads
			// reading s2 during the copy can see a mix of old and new values.
			lock(this)
			{
				s2.validityTag=validityTag;
				s2.version=version;
				s2.rotationDirection=rotationDirection;
				// string.Copy gives s2 its own string instances rather than references to these.
				s2.stationName=string.Copy(stationName);
				s2.wheelSize=wheelSize;
				s2.stageUnits=stageUnits;
				s2.stageInterval=stageInterval;
				s2.wdid=string.Copy(wdid);
				s2.enableDischarge=enableDischarge;
				s2.dischargeEquation=dischargeEquation;
				s2.parshallFlumeThroatWidthInches=parshallFlumeThroatWidthInches;
				s2.dischargeCoefficientA=dischargeCoefficientA;
				s2.dischargeCoefficientB=dischargeCoefficientB;
				s2.gaugeHeightShift=gaugeHeightShift;
				s2.weirCoefficient=weirCoefficient;
				s2.batteryType=batteryType;
				s2.stageRightDigits=stageRightDigits;
				s2.sensorType=sensorType;
				s2.slope=slope;
				s2.offset=offset;
				s2.analogWarmup=analogWarmup;
				s2.analogNumSamples=analogNumSamples;
				// Copies the bytes into s2's existing array instead of sharing this array. s2's
				// array must be at least as long as this one, or Array.CopyTo throws
				// ArgumentException.
				analogAD7794Setup.CopyTo(s2.analogAD7794Setup, 0);
				s2.measuringPoint=measuringPoint;
				s2.referencePoint=referencePoint;
				s2.deviceType=deviceType;
				s2.logDailyValues=logDailyValues;
				s2.e_cModbusEnable=e_cModbusEnable;
				s2.e_cModbusDeviceID = e_cModbusDeviceID;
				s2.e_uiModbusBaudRate=e_uiModbusBaudRate;
				s2.e_cModbusProtocol=e_cModbusProtocol;
				s2.e_cModbusParity=e_cModbusParity;
				s2.e_uiModbusDelayBeforeTx=e_uiModbusDelayBeforeTx;
				s2.e_uiModbusDelayAfterTx=e_uiModbusDelayAfterTx;
				s2.sdiSensorAddress=sdiSensorAddress;
				s2.autoShutoffEnable=autoShutoffEnable;
				s2.autoStartEnable=autoStartEnable;
				s2.targetWaterLevel=targetWaterLevel;
				s2.gateControlInterval=gateControlInterval;
				s2.autoShutoffTime=autoShutoffTime;
				s2.autoStartTime=autoStartTime;
				s2.deadband=deadband;
				s2.kFactor=kFactor;
				s2.minDitchLevel=minDitchLevel;
				s2.dischargeCoefficientC=dischargeCoefficientC;
				s2.gateWidth=gateWidth;
				s2.maxGateHeight=maxGateHeight;
				s2.gateArea=gateArea;
				s2.sdiSensorCommand=string.Copy(sdiSensorCommand);
				s2.targetLevel=targetLevel;
				s2.targetDischarge=targetDischarge;
				s2.startupGateHeight=startupGateHeight;
				s2.gateControlFailureAction=gateControlFailureAction;
				s2.sdiSensorParam=sdiSensorParam;
				s2.sensorAveragingTime=sensorAveragingTime;
				s2.secondarySensorEnable=secondarySensorEnable;
				s2.rotationDirection2=rotationDirection2;
				s2.analogWarmup2=analogWarmup2;
				s2.slope2=slope2;
				s2.offset2=offset2;
				s2.sensorAveragingTime2=sensorAveragingTime2;
				s2.sdiSensorCommand2=string.Copy(sdiSensorCommand2);
				s2.wheelSize2 = wheelSize2;
				s2.sensorType2=sensorType2;
				s2.sdiSensorParam2=sdiSensorParam2;
				s2.sdiSensorAddress2=sdiSensorAddress2;
				s2.repeatDaily=repeatDaily;
				s2.startControlNow=startControlNow;
				s2.fixedGateArea=fixedGateArea;
				s2.e_f420OutUpdateInterval=e_f420OutUpdateInterval;
				s2.e_f420OutEgu_Hi=e_f420OutEgu_Hi;
				s2.e_f420OutEgu_Lo=e_f420OutEgu_Lo;
				s2.e_c420OutEnable=e_c420OutEnable;
				s2.localTimeOffset=localTimeOffset;
				s2.ratingTableType=ratingTableType;
				s2.enableAdvancedMenus=enableAdvancedMenus;
				s2.e_c420OutSensor=e_c420OutSensor;
				s2.reserved=reserved;

	            s2.e_fGateStuckTravel = e_fGateStuckTravel;
	            s2.e_cEnableDitchMasterDiag = e_cEnableDitchMasterDiag;

	            s2.wheelCircumference1 = wheelCircumference1;
	            s2.wheelCircumference2 = wheelCircumference2;
			}
		}

		/// <summary>
		/// Compares every field except reserved. Strings are compared by content, numbers by value,
		/// and the AD7794 bytes at indices 0 to 7.
		/// </summary>
		public static bool operator == (Setup s1, Setup s2)
		{
			// With either side null the result is true only when both are null. The casts to
			// object keep this test from calling the operator again.
			if ((object)s1 == null || (object)s2 == null)
				return (object)s1 == (object)s2;

			// Lock the two in one order, whichever side each is on, so that two comparisons do not wait on each other
			bool inOrder = System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(s1) <= System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(s2);
			// When s1 and s2 are the same instance, the second lock re-enters the monitor this
			// thread already holds, so comparing an object with itself does not block.
			lock(inOrder ? s1 : s2)
			{
				lock(inOrder ? s2 : s1)
				{
					// The && chain stops at the first differing field, so the order of the tests
					// affects only speed, not the result.
					if (s1.validityTag==s2.validityTag &&
						s1.version==s2.version &&
						s1.rotationDirection==s2.rotationDirection &&
						s1.stationName==s2.stationName &&
						s1.wheelSize==s2.wheelSize &&
						s1.stageUnits==s2.stageUnits &&
						s1.stageInterval==s2.stageInterval &&
						s1.wdid==s2.wdid &&
						s1.enableDischarge==s2.enableDischarge &&
						s1.dischargeEquation==s2.dischargeEquation &&
						s1.parshallFlumeThroatWidthInches==s2.parshallFlumeThroatWidthInches &&
						s1.dischargeCoefficientA==s2.dischargeCoefficientA &&
						s1.dischargeCoefficientB==s2.dischargeCoefficientB &&
						s1.gaugeHeightShift==s2.gaugeHeightShift &&
						s1.weirCoefficient==s2.weirCoefficient &&
						s1.batteryType==s2.batteryType &&
						s1.stageRightDigits==s2.stageRightDigits &&
						s1.sensorType==s2.sensorType &&
						s1.slope==s2.slope &&
						s1.offset==s2.offset &&
						s1.analogWarmup==s2.analogWarmup &&
						s1.analogNumSamples==s2.analogNumSamples &&
						s1.analogAD7794Setup[0]==s2.analogAD7794Setup[0] &&
						s1.analogAD7794Setup[1]==s2.analogAD7794Setup[1] &&
						s1.analogAD7794Setup[2]==s2.analogAD7794Setup[2] &&
						s1.analogAD7794Setup[3]==s2.analogAD7794Setup[3] &&
						s1.analogAD7794Setup[4]==s2.analogAD7794Setup[4] &&
						s1.analogAD7794Setup[5]==s2.analogAD7794Setup[5] &&
						s1.analogAD7794Setup[6]==s2.analogAD7794Setup[6] &&
						s1.analogAD7794Setup[7]==s2.analogAD7794Setup[7] &&
						s1.measuringPoint==s2.measuringPoint &&
						s1.referencePoint==s2.referencePoint &&
						s1.deviceType==s2.deviceType &&
						s1.logDailyValues==s2.logDailyValues &&
						s1.e_cModbusEnable==s2.e_cModbusEnable &&
						s1.e_cModbusDeviceID == s2.e_cModbusDeviceID &&
						s1.e_uiModbusBaudRate==s2.e_uiModbusBaudRate &&
						s1.e_cModbusProtocol==s2.e_cModbusProtocol &&
						s1.e_cModbusParity==s2.e_cModbusParity &&
						s1.e_uiModbusDelayBeforeTx==s2.e_uiModbusDelayBeforeTx &&
						s1.e_uiModbusDelayAfterTx==s2.e_uiModbusDelayAfterTx &&
						s1.sdiSensorAddress==s2.sdiSensorAddress &&
						s1.autoShutoffEnable==s2.autoShutoffEnable &&
						s1.autoStartEnable==s2.autoStartEnable &&
						s1.targetWaterLevel==s2.targetWaterLevel &&
						s1.gateControlInterval==s2.gateControlInterval &&
						s1.autoShutoffTime==s2.autoShutoffTime &&
						s1.autoStartTime==s2.autoStartTime &&
						s1.deadband==s2.deadband &&
						s1.kFactor==s2.kFactor &&
						s1.minDitchLevel==s2.minDitchLevel &&
						s1.dischargeCoefficientC==s2.dischargeCoefficientC &&
						s1.gateWidth==s2.gateWidth &&
						s1.maxGateHeight==s2.maxGateHeight &&
						s1.gateArea==s2.gateArea &&
						s1.sdiSensorCommand==s2.sdiSensorCommand &&
						s1.targetLevel==s2.targetLevel &&
						s1.targetDischarge==s2.targetDischarge &&
						s1.startupGateHeight==s2.startupGateHeight &&
						s1.gateControlFailureAction==s2.gateControlFailureAction &&
						s1.sdiSensorParam==s2.sdiSensorParam &&
						s1.sensorAveragingTime==s2.sensorAveragingTime &&
						s1.secondarySensorEnable==s2.secondarySensorEnable &&
						s1.rotationDirection2==s2.rotationDirection2 &&
						s1.analogWarmup2==s2.analogWarmup2 &&
						s1.slope2==s2.slope2 &&
						s1.offset2==s2.offset2 &&
						s1.sensorAveragingTime2==s2.sensorAveragingTime2 &&
						s1.sdiSensorCommand2==s2.sdiSensorCommand2 &&
	                    s1.wheelSize2 == s2.wheelSize2 &&
						s1.sensorType2==s2.sensorType2 &&
						s1.sdiSensorParam2==s2.sdiSensorParam2 &&
						s1.sdiSensorAddress2==s2.sdiSensorAddress2 &&
						s1.repeatDaily==s2.repeatDaily &&
						s1.startControlNow==s2.startControlNow &&
						s1.fixedGateArea==s2.fixedGateArea &&
						s1.e_f420OutUpdateInterval==s2.e_f420OutUpdateInterval &&
						s1.e_f420OutEgu_Hi==s2.e_f420OutEgu_Hi &&
						s1.e_f420OutEgu_Lo==s2.e_f420OutEgu_Lo &&
						s1.e_c420OutEnable==s2.e_c420OutEnable &&
						s1.localTimeOffset==s2.localTimeOffset &&
						s1.ratingTableType==s2.ratingTableType &&
						s1.enableAdvancedMenus==s2.enableAdvancedMenus &&
						s1.e_c420OutSensor==s2.e_c420OutSensor &&
	                    s1.e_fGateStuckTravel == s2.e_fGateStuckTravel &&
	                    s1.e_cEnableDitchMasterDiag == s2.e_cEnableDitchMasterDiag &&
	                    s1.wheelCircumference1 == s2.wheelCircumference1 &&
	                    s1.wheelCircumference2 == s2.wheelCircumference2)
					    return true;
					else
						return false;
				}
			}
		}

        /// <summary>
        /// Negates ==, so it has the same null handling and takes the same locks.
        /// </summary>
        public static bool operator != (Setup s1, Setup s2)
		{
			if (s1==s2)
				return false;
			else
				return true;
		}

		/// <summary>
		/// A non-Setup argument makes the cast throw InvalidCastException, and the catch turns that
		/// into false. A null argument casts without error, and == then returns false because this
		/// is not null.
		/// </summary>
		public override bool Equals(object obj) 
		{
			lock(this)
			{
				try {return this==(Setup)obj;}
				catch {return false;}
			}
		}
	
		/// <summary>
		/// Mixes only three fields that == also compares, so equal setups always hash alike. Setups
		/// differing elsewhere collide. When the name and WDID are the same text their hashes
		/// cancel, leaving the throat width's hash, e.g. 12.
		/// </summary>
		public override int GetHashCode() 
		{
			lock(this)
			{
				return stationName.GetHashCode()^wdid.GetHashCode()^parshallFlumeThroatWidthInches.GetHashCode();
			}
		}

		/// <summary>
		/// Shows only the station name, so two different setups can print the same.
		/// </summary>
		public override string ToString()
		{
			lock(this)
			{
				return String.Format("Setup (name={0})", stationName);
			}
		}
		#endregion

		#region defines
		/// <summary>
		/// Bytes the name takes in the packet. The StationName setter keeps one fewer character
		/// than this.
		/// </summary>
		internal const int stationNameFieldWidth = 20;
		/// <summary>
		/// Bytes the WDID takes, offsets 28 to 35. The WDID setter keeps at most 7 characters.
		/// </summary>
		internal const int WDIDFieldWidth = 8;
		/// <summary>
		/// Set throws InvalidSetupException for any other value at offset 0.
		/// </summary>
		internal const ushort defaultValidityTag = 0xA5B5;
		/// <summary>
		/// Bytes each SDI command takes, e.g. offsets 144 to 151 for the first. Both command
		/// setters keep at most 7 characters.
		/// </summary>
		internal const int sdiCommandFieldWidth = 8;
        /// <summary>
        /// The highest version Set reads without throwing NewerSetupException, and the version a
        /// new Setup writes. Raising it needs new reads in Set, appends in Get, copies in CopyTo,
        /// tests in == and index constants.
        /// </summary>
        public const byte defaultEEPROMVersion = 36;
		#endregion

		#region field indices

		/// <summary>
		/// Byte offsets of each field in the packet data. Each offset is the previous one plus the
		/// previous field's size, e.g. idxCoefficientA 40 = idxParshallWidth 38 + 2 for its UINT16.
		/// </summary>
		internal const int idxValidityTag =							0;
		internal const int idxVersion =								2;
		internal const int idxStageDirection =						3;
		/// <summary>
		/// The name occupies offsets 4 to 23, so wheelSize follows at 24.
		/// </summary>
		internal const int idxStationName =							4;
		internal const int idxWheelSize =							24;
		internal const int idxStageUnits =							25;
		internal const int idxStageInterval =						26;
		internal const int idxWDID =								28;
		internal const int idxEnableDischarge =						36;
        // Added a field for discharge equation type
        // Several fields were added between the equation type
        // and what was previously the Parshall width at EEPROM v13
		internal const int idxDischargeEquation =					37;
		/// <summary>
		/// Offset 37 holds the one-byte equation, so the ushort width sits at 38.
		/// </summary>
		internal const int idxParshallWidth =						38;
		internal const int idxCoefficientA =						40;
		internal const int idxCoefficientB =						44;
		internal const int idxGaugeHeightShift =					48;
		internal const int idxWeirCoefficient =						52;
		internal const int idxBatteryType =							56;
		/// <summary>
		/// Last field present in every version. A version 1 record may end just before it.
		/// </summary>
		internal const int idxStageRightDigits =					58;
		internal const int idxSensorType =							59;
		internal const int idxSlope =								60;
		internal const int idxOffset =								64;
		internal const int idxAnalogWarmup =						68;
		internal const int idxAnalogNumSamples =					70;
		/// <summary>
		/// Eight bytes, 72 to 79, so measuringPoint starts at 80.
		/// </summary>
		internal const int idxAnalogAD7794Setup =					72;
		internal const int idxMeasuringPoint =						80;
		internal const int idxReferencePoint =						84;
		internal const int idxDeviceType =							88;
		internal const int idxLogDailyValues =						89;
		/// <summary>
		/// First field of the version 32 block, which follows the version 17 flag at 89.
		/// </summary>
		internal const int idxE_cModbusEnable =						90;
		internal const int idxE_cModbusDeviceID =					91;
		internal const int idxE_uiModbusBaudRate =					92;
		internal const int idxE_cModbusProtocol =					94;
		internal const int idxE_cModbusParity =						95;
		internal const int idxE_uiModbusDelayBeforeTx =				96;
		internal const int idxE_uiModbusDelayAfterTx =				98;
		internal const int idxSdiSensorAddress =					100;
		internal const int idxAutoShutoffEnable =					101;
		internal const int idxAutoStartEnable =						102;
		internal const int idxTargetWaterLevel =					103;
		/// <summary>
		/// The three INT32 values take 104 to 115, so deadband starts at 116.
		/// </summary>
		internal const int idxGateControlInterval =					104;
		internal const int idxAutoShutoffTime =						108;
		internal const int idxAutoStartTime =						112;
		internal const int idxDeadband =							116;
		internal const int idxKFactor =								120;
		internal const int idxMinDitchLevel =						124;
		internal const int idxDischargeCoefficientC =				128;
		internal const int idxGateWidth =							132;
		internal const int idxMaxGateHeight =						136;
		internal const int idxGateArea =							140;
		internal const int idxSdiSensorCommand =					144;
		internal const int idxTargetLevel =							152;
		internal const int idxTargetDischarge =						156;
		internal const int idxStartupGateHeight =					160;
		/// <summary>
		/// A ushort at 161 and 162, so the one-byte SDI parameter lands at 163.
		/// </summary>
		internal const int idxGateControlFailureAction =			161;
		internal const int idxSdiSensorParam =						163;
		internal const int idxSensorAveragingTime =					164;
		internal const int idxSecondarySensorEnable =				168;
		internal const int idxRotationDirection2 =					169;
		internal const int idxAnalogWarmup2 =						170;
		internal const int idxSlope2 =								172;
		internal const int idxOffset2 =								176;
		internal const int idxSensorAveragingTime2 =				180;
		internal const int idxSdiSensorCommand2 =					184;
		internal const int idxWheelSize2 =							192;
		internal const int idxSensorType2 =							193;
		internal const int idxSdiSensorParam2 =						194;
		internal const int idxSdiSensorAddress2 =					195;
		internal const int idxRepeatDaily =							196;
		internal const int idxStartControlNow =						197;
		internal const int idxFixedGateArea =						198;
		/// <summary>
		/// Version 33 fields start right after the one-byte fixedGateArea at 198, so these floats
		/// sit at the odd offsets 199, 203 and 207 with no padding.
		/// </summary>
		internal const int idxE_f420OutUpdateInterval =				199;
		internal const int idxE_f420OutEgu_Hi =						203;
		internal const int idxE_f420OutEgu_Lo =						207;
		internal const int idxE_c420OutEnable =						211;

        // this value is stored in the EEPROM to keep
        // track of the offset between the time in the
        // RXSDR's clock and the local time in the selected
        // time zone (which may or may not be the same thing)
		internal const int idxLocalTimeOffset =						212;
		internal const int idxRatingTableType =						214;
		internal const int idxEnableAdvancedMenus =					215;
		internal const int idxE_c420OutSensor =						216;
		/// <summary>
		/// A ushort at 217 and 218, the last of the version 33 fields, so the version 34 float
		/// starts at 219.
		/// </summary>
		internal const int idxReserved =							217;

        // fGateStuckTravel was added with version SETUP 34
		internal const int idxE_fGateStuckTravel =					219;

        // cEnableDitchMasterDiag was added with version SETUP 35 and moved from the LOGGER class.
        internal const int idxE_cEnableDitchMasterDiag = 223;

        // wheelCircumference1 was added with version SETUP 36.
        internal const int idxWheelCircumference1 = 224;

        // wheelCircumference2 was added with version SETUP 36.
        internal const int idxWheelCircumference2 = 228;

		#endregion
	}
}
