using System;

namespace Garvevex.SCP
{
    /// <summary>
    /// Op codes
    /// </summary>
    public enum EOpcodes: ushort
    {
        /// <summary>
        /// Hello
        /// </summary>
        OPCODE_HELLO_SDR                    = 0x7000,

        /// <summary>
        /// Upgrade Sdr
        /// </summary>
        OPCODE_UPGRADE_SDR                  = 0x7001,

        /// <summary>
        /// Get SDR Version
        /// </summary>
        OPCODE_GET_SDR_VERSION              = 0x7002,

        /// <summary>
        /// Set new password
        /// </summary>
        OPCODE_SET_SDR_PASSWORD             = 0x7003,

        /// <summary>
        /// Download setup
        /// </summary>
        OPCODE_SET_SDR_SETUP                = 0x7004,

        /// <summary>
        /// Upload current setup
        /// </summary>
        OPCODE_GET_SDR_SETUP                = 0x7005,

        /// <summary>
        /// Upload current remote status
        /// </summary>
        OPCODE_GET_SDR_STATUS               = 0x7006,

        /// <summary>
        /// SDR switch to new stage
        /// </summary>
        OPCODE_SET_SDR_STAGE                = 0x7007,

        /// <summary>
        /// Download log file
        /// </summary>
        OPCODE_DOWNLOAD_SDR_LOG             = 0x7008,

        /// <summary>
        /// Set the date and time
        /// </summary>
        OPCODE_SET_SDR_TIME                 = 0x7009,

        /// <summary>
        /// Set the default setup
        /// </summary>
        OPCODE_SET_DEFAULT_SETUP            = 0x700A,

        /// <summary>
        /// Set factory defaults
        /// </summary>
        OPCODE_SET_FACTORY_DEFAULTS         = 0x700B,

        /// <summary>
        /// Set operating mode
        /// </summary>
        OPCODE_SET_OPERATING_MODE           = 0x700C,

        /// <summary>
        /// Get asserts
        /// </summary>
        OPCODE_GET_ASSERTS                  = 0x700D,

        /// <summary>
        /// Clear asserts
        /// </summary>
        OPCODE_CLEAR_ASSERTS                = 0x700E,

        /// <summary>
        /// Get number of elements in r-table
        /// </summary>
        OPCODE_GET_NUM_RTABLE_ENTRIES       = 0x700F,

        /// <summary>
        /// Read an r-table entry
        /// </summary>
        OPCODE_READ_RTABLE_ENTRY            = 0x7010,

        /// <summary>
        /// Add an entry to r-table
        /// </summary>
        OPCODE_ADD_RTABLE_ENTRY             = 0x7011,

        /// <summary>
        /// Delete r-table entries
        /// </summary>
        OPCODE_DELETE_RTABLE                = 0x7012,        

        /// <summary>
        /// Enable/disable gate control
        /// </summary>
        OPCODE_ENABLE_GATE_CONTROL          = 0x7013,

        /// <summary>
        /// Read gate position
        /// </summary>
        OPCODE_READ_GATE_POSITION           = 0x7014,

        /// <summary>
        /// Move Gate
        /// </summary>
        OPCODE_MOVE_GATE                    = 0x7015,

        /// <summary>
        /// Set secondary sensor
        /// </summary>
        OPCODE_SET_SECONDARY_SENSOR         = 0x7016,

        /// <summary>
        /// Reset volume delivered
        /// </summary>
        OPCODE_RESET_VOLUME_DELIVERED       = 0x7017,
    };
}
