/*
 * Holds the latest status report from an SDR unit and decodes it from a Packet payload. Set reads
 * fields at fixed byte offsets, taking more of them the longer the payload is, so the payload
 * lengths 52, 53, 54 and 86 mark successively richer layouts. Every field is private and guarded
 * by lock(this). Set writes the fields under that lock and each property copies one field under
 * it, so a property read waits out a running Set, but two separate property reads may fall on
 * either side of a Set.
 */
using System;
using Garvevex.SCP;

namespace Garvevex.SDRComm
{
	public class Status
	{
        /// <summary>
        /// Minimum payload lengths for each layout tier; Set compares ByteCount against them in
        /// ascending order, and Ver0x01 is the floor below which a packet is rejected. Each is the
        /// end of its tier's last field: OperatingMode at 50 plus 2 bytes gives 52, AnalogOption at
        /// 52 plus 1 gives 53, DeviceType at 53 plus 1 gives 54, and GateMovementIndicator at 85
        /// plus 1 gives 86.
        /// </summary>
        private const int StatusPacketDataSizeVer0x01 = 52;
        private const int StatusPacketDataSizeVer0x02 = 53;
        private const int StatusPacketDataSizeVer0x03 = 54;
        private const int StatusPacketDataSizeVer0x04 = 86;

        /// <summary>
        /// Byte offsets into the payload, each chained from the previous one plus that field's
        /// width, so inserting a field shifts every chained offset after it. Time takes 7 bytes (0
        /// to 6), floats and 32-bit integers 4, 16-bit values 2, and flags and single bytes 1.
        /// </summary>
        private const int idxTime = 0;
        private const int idxStage = idxTime + 7;
        private const int idxDischarge = idxStage + 4;
        private const int idxVolume = idxDischarge + 4;
        private const int idxBatteryVoltage = idxVolume + 4;
        private const int idxBatteryLife = idxBatteryVoltage + 4;
        private const int idxOverspeed = idxBatteryLife + 2;
        private const int idxStageNotSet = idxOverspeed + 1;
        private const int idxTimeNotSet = idxStageNotSet + 1;
        private const int idxDischargeCalcEnabled = idxTimeNotSet + 1;
        private const int idxStationName = idxDischargeCalcEnabled + 1;
        /// <summary>
        /// Fixed rather than chained: StationName starts at 29, so 49 leaves it the 20 bytes from
        /// 29 through 48.
        /// </summary>
        private const int idxHardwareMalfunction = 49;
        private const int idxOperatingMode = idxHardwareMalfunction + 1;
        private const int idxAnalogOption = idxOperatingMode + 2;
        /// <summary>
        /// Also fixed; 53 equals AnalogOption at 52 plus one, and the chain resumes from 54.
        /// </summary>
        private const int idxDeviceType = 53;
        private const int idxSecondarySensorEnable = 54;
        private const int idxSecondarySensorReading = idxSecondarySensorEnable + 1;
        private const int idxGateControlEnable = idxSecondarySensorReading + 4;
        private const int idxGatePosition = idxGateControlEnable + 1;
        private const int idxTargetLevel = idxGatePosition + 4;
        private const int idxTarget = idxTargetLevel + 1;
        private const int idxRightDigits = idxTarget + 4;
        private const int idxAutoStartEnable = idxRightDigits + 1;
        private const int idxAutoStartTime = idxAutoStartEnable + 1;
        private const int idxAutoOffEnable = idxAutoStartTime + 4;
        private const int idxAutoOffTime = idxAutoOffEnable + 1;
        private const int idxMaxGateHeight = idxAutoOffTime + 4;
        private const int idxUnits = idxMaxGateHeight + 4;
        private const int idxGateMovementIndicator = idxUnits + 1;

		/// <summary>
		/// These defaults stand until a Set supplies the field, and fields beyond a packet's tier
		/// keep whatever they held before, default or from an earlier longer packet. Time starts as
		/// the construction moment.
		/// </summary>
		private DateTime time = DateTime.Now;
		private float stage = 0.0f;
		private float discharge = 0.0f;
		private float volume = 0.0f;
		private float batteryVoltage = 0.0f;
		private ushort batteryLife = 0;
		private bool overspeed = false;
        private bool stageNotSet = false;
		private bool timeNotSet = false;
		private bool dischargeCalcEnabled = false;
		private string stationName = "Garvevex SDR";
        private bool hardwareMalfunction = false;
		private ushort operatingMode = 0;
        private bool analogOption = false;
        private byte deviceType = 0;
		private bool secondarySensorEnable = false;
		private float secondarySensorReading = 0.0f;
		private bool gateControlEnable = false;
		private float gatePosition = 0.0f;
		private bool targetLevel = true;
		private float target = 0.0f;
		private byte rightDigits = 2;
		private bool autoStartEnable = false;
		/// <summary>
		/// Seconds since midnight: 8 * 3600 = 28800, which AutoStartTime turns into 08:00:00.
		/// </summary>
		private int autoStartTime = (8 * 3600);
		private bool autoOffEnable = false;
		/// <summary>
		/// 17 * 3600 = 61200 seconds, which AutoOffTime turns into 17:00:00.
		/// </summary>
		private int autoOffTime = (17 * 3600);
		private float maxGateHeight = 2.0f;
		private byte units = 0;
		private byte gateMovement = 0;
		/// <summary>
		/// Host clock minus device clock at the moment Set ran; zero until the first Set.
		/// </summary>
		private TimeSpan tsTimeDelta = new TimeSpan();

        /// <summary>
        /// Each property takes the lock only to copy its field into a local, then returns the copy
        /// after releasing it.
        /// </summary>
        public DateTime Time
        {
            get
            {
                DateTime dt;

                lock (this)
                {
                    dt = time;
                }

                return dt;
            }
        }

        /// <summary>
        /// Positive when the device clock is behind the host: a packet stamped 10:00:00 decoded at
        /// host time 10:00:05 gives 5 seconds. It is fixed when Set runs and does not grow
        /// afterwards.
        /// </summary>
        public TimeSpan TimeDelta
        {
            get
            {
                TimeSpan ts;

                lock (this)
                {
                    ts = tsTimeDelta;
                }

                return ts;
            }
        }

        /// <summary>
        /// The stored float is widened to double, so the result carries only float precision.
        /// </summary>
        public double Stage
        {
            get
            {
                double d;

                lock (this)
                {
                    d = stage;
                }

                return d;
            }
        }

        public double Discharge
        {
            get
            {
                double d;

                lock (this)
                {
                    d = discharge;
                }

                return d;
            }
        }

        public double Volume
        {
            get
            {
                double d;

                lock (this)
                {
                    d = volume;
                }

                return d;
            }
        }

        public double BatteryVoltage
        {
            get
            {
                double d;

                lock (this)
                {
                    d = batteryVoltage;
                }

                return d;
            }
        }

        /// <summary>
        /// The stored 16-bit value widened to int, so the range is 0 to 65535.
        /// </summary>
        public int BatteryLife
        {
            get
            {
                int i;

                lock (this)
                {
                    i = batteryLife;
                }

                return i;
            }
        }

        public bool Overspeed
        {
            get
            {
                bool b;

                lock (this)
                {
                    b = overspeed;
                }

                return b;
            }
        }

        public bool StageNotSet
        {
            get
            {
                bool b;

                lock (this)
                {
                    b = stageNotSet;
                }

                return b;
            }
        }

        public bool TimeNotSet
        {
            get
            {
                bool b;

                lock (this)
                {
                    b = timeNotSet;
                }

                return b;
            }
        }

        public bool DischargeCalcEnabled
        {
            get
            {
                bool b;

                lock (this)
                {
                    b = dischargeCalcEnabled;
                }

                return b;
            }
        }

        public string StationName
        {
            get
            {
                string s;

                lock (this)
                {
                    s = stationName;
                }

                return s;
            }
        }

        public bool HardwareMalfunction
        {
            get
            {
                bool b;

                lock (this)
                {
                    b = hardwareMalfunction;
                }

                return b;
            }
        }

        public ushort OperatingMode
        {
            get
            {
                ushort us;

                lock (this)
                {
                    us = operatingMode;
                }

                return us;
            }
        }

        public bool AnalogOption
        {
            get
            {
                bool b;

                lock (this)
                {
                    b = analogOption;
                }

                return b;
            }
        }

        /// <summary>
        /// Casts the raw byte to the enum; a byte with no named member still comes back as that
        /// numeric value. Reads 0 until a packet of at least 54 bytes arrives.
        /// </summary>
        public EDeviceTypes DeviceType
        {
            get
            {
                EDeviceTypes et;

                lock (this)
                {
                    et = (EDeviceTypes) deviceType;
                }

                return et;
            }
        }

        public bool SecondarySensorEnable
        {
            get
            {
                bool b;

                lock (this)
                {
                    b = secondarySensorEnable;
                }

                return b;
            }
        }

        public float SecondarySensorReading
        {
            get
            {
                float f;

                lock (this)
                {
                    f = secondarySensorReading;
                }

                return f;
            }
        }

        public bool GateControlEnable
        {
            get
            {
                bool b;

                lock (this)
                {
                    b = gateControlEnable;
                }

                return b;
            }
        }

        public float GatePosition
        {
            get
            {
                float f;

                lock (this)
                {
                    f = gatePosition;
                }

                return f;
            }
        }

        public bool TargetLevel
        {
            get
            {
                bool b;

                lock (this)
                {
                    b = targetLevel;
                }

                return b;
            }
        }

        public float Target
        {
            get
            {
                float f;

                lock (this)
                {
                    f = target;
                }

                return f;
            }
        }

        public byte RightDigits
        {
            get
            {
                byte b;

                lock (this)
                {
                    b = rightDigits;
                }

                return b;
            }
        }

        public bool AutoStartEnable
        {
            get
            {
                bool b;

                lock (this)
                {
                    b = autoStartEnable;
                }

                return b;
            }
        }

        /// <summary>
        /// Builds the TimeSpan from whole seconds on each read; a packet value of 30600 yields
        /// 08:30:00.
        /// </summary>
        public TimeSpan AutoStartTime
        {
            get
            {
                TimeSpan ts;

                lock (this)
                {
                    ts = new TimeSpan(0, 0, 0, autoStartTime);
                }

                return ts;
            }
        }

        public bool AutoOffEnable
        {
            get
            {
                bool b;

                lock (this)
                {
                    b = autoOffEnable;
                }

                return b;
            }
        }

        public TimeSpan AutoOffTime
        {
            get
            {
                TimeSpan ts;

                lock (this)
                {
                    ts = new TimeSpan(0, 0, 0, autoOffTime);
                }

                return ts;
            }
        }

        public float MaxGateHeight
        {
            get
            {
                float f;

                lock (this)
                {
                    f = maxGateHeight;
                }

                return f;
            }
        }

        /// <summary>
        /// Same byte-to-enum cast as DeviceType, filled only from packets of at least 86 bytes.
        /// </summary>
        public EStageUnits Units
        {
            get
            {
                EStageUnits u;

                lock (this)
                {
                    u = (EStageUnits)units;
                }

                return u;
            }
        }

        public EGateMovements GateMovement
        {
            get
            {
                EGateMovements u;

                lock (this)
                {
                    u = (EGateMovements)gateMovement;
                }

                return u;
            }
        }

        /// <summary>
        /// Decodes one status payload into the fields, holding the lock for the whole decode so no
        /// property read can interleave with it. Zero length and lengths under 52 throw before any
        /// field is read; from 52 up, each tier's fields are assigned only when ByteCount reaches
        /// that tier's size. A length between tiers, such as 60, decodes through DeviceType and
        /// ignores the rest without error. If a Packet read throws partway, fields assigned before
        /// it keep their new values.
        /// </summary>
        public void Set(Packet packet)
        {
            lock (this)
            {
                // Zero or below goes straight to the No data exception, leaving every field
                // unchanged.
                if (packet.ByteCount > 0)
                {
                    if (packet.ByteCount >= StatusPacketDataSizeVer0x01)
                    {
                        // TimeDelta is taken right after Time is decoded, so it compares the
                        // device stamp with the host clock at the moment this Set runs.
                        time = packet.GetTime(idxTime);
                        tsTimeDelta = DateTime.Now - time;
                        stage = packet.GetFloat(idxStage);
                        discharge = packet.GetFloat(idxDischarge);
                        volume = packet.GetFloat(idxVolume);
                        batteryVoltage = packet.GetFloat(idxBatteryVoltage);
                        batteryLife = packet.GetUINT16(idxBatteryLife);
                        overspeed = packet.GetBool(idxOverspeed);
                        stageNotSet = packet.GetBool(idxStageNotSet);
                        timeNotSet = packet.GetBool(idxTimeNotSet);
                        dischargeCalcEnabled = packet.GetBool(idxDischargeCalcEnabled);
                        stationName = packet.GetString(idxStationName);
                        hardwareMalfunction = packet.GetBool(idxHardwareMalfunction);
                        // The version 1 tier ends here; a 52-byte packet stops after OperatingMode
                        // and leaves AnalogOption and later fields untouched.
                        operatingMode = packet.GetUINT16(idxOperatingMode);

                        if (packet.ByteCount >= StatusPacketDataSizeVer0x02)
                        {
                            analogOption = packet.GetBool(idxAnalogOption);

                            // Example: a 53-byte packet passes the 53 check and sets AnalogOption,
                            // then fails this 54 check, so DeviceType keeps its previous value.
                            if (packet.ByteCount >= StatusPacketDataSizeVer0x03)
                            {
                                deviceType = packet.GetUINT8(idxDeviceType);

                                if (packet.ByteCount >= StatusPacketDataSizeVer0x04)
                                {
                                    secondarySensorEnable = packet.GetBool(idxSecondarySensorEnable);
                                    secondarySensorReading = packet.GetFloat(idxSecondarySensorReading);
                                    gateControlEnable = packet.GetBool(idxGateControlEnable);
                                    gatePosition = packet.GetFloat(idxGatePosition);
                                    targetLevel = packet.GetBool(idxTargetLevel);
                                    target = packet.GetFloat(idxTarget);
                                    rightDigits = packet.GetUINT8(idxRightDigits);
                                    autoStartEnable = packet.GetBool(idxAutoStartEnable);
                                    // Stored as raw seconds; the AutoStartTime and AutoOffTime
                                    // properties do the TimeSpan conversion.
                                    autoStartTime = packet.GetINT32(idxAutoStartTime);
                                    autoOffEnable = packet.GetBool(idxAutoOffEnable);
                                    autoOffTime = packet.GetINT32(idxAutoOffTime);
                                    maxGateHeight = packet.GetFloat(idxMaxGateHeight);
                                    units = packet.GetUINT8(idxUnits);
                                    gateMovement = packet.GetUINT8(idxGateMovementIndicator);

                                    // Checked only after every field of the 86-byte tier has been
                                    // assigned, so an oversized packet still replaces the state
                                    // before this exception reaches the caller.
                                    if (packet.ByteCount > StatusPacketDataSizeVer0x04)
                                    {
                                        throw new InvalidStatusException("Too much data.");
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // 1 to 51 bytes: rejected before any field is written, so the previous
                        // status survives.
                        throw new InvalidStatusException("Too little data.");
                    }
                }
                else
                {
                    throw new InvalidStatusException("No data.");
                }
            }
        }
	}
}
