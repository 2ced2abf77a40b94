namespace LanreTra
{
    /// <summary>
    /// Byte-backed, so each value is one byte on the link and must fit 0 to 255.
    /// </summary>
    public enum PacketTypes : byte
    {
        /// <summary>
        /// 0 is the default of an unset PacketTypes field.
        /// </summary>
        Reserved_Value_DO_NOT_USE = 0,
        ACK = 0x55,
        /// <summary>
        /// 0x0A is also ERASE_PROGRAM_VALS, so casting the byte alone cannot tell the two apart.
        /// </summary>
        NAK = 0x0A,

        // Packet Types - Serial Comm Packet System
        PC_PING = 0x01,
        /// <summary>
        /// This is PC_PING with the top bit set: 0x01 | 0x80 = 0x81. PING_RESP follows the same
        /// rule.
        /// </summary>
        PC_PING_RESP = 0x81,
        PING = 0x02,
        PING_RESP = 0x82,
        PROGRAM_FLASH = 0x03,
        ERASE_FLASH = 0x04,
        REQ_BOOTLOADER_VER = 0x05,
        REQ_PROGRAM_VALS = 0x06,
        RESET = 0x07,
        ECHO = 0x08,
        REQ_DRAGONSL_VER = 0x09,
        ERASE_PROGRAM_VALS = 0x0A,
        SET_PROGRAM_VALS = 0x0B,
        ERASE_THROTTLE_VALS = 0x0C,
        SET_THROTTLE_VALS = 0x0D,
        REQ_THROTTLE_VALS = 0x0E,
        PROGRAM_FL_REPORT = 0x0F,

        // Packet Types - USB Comm Packet System
        USB_RESET_DATA_LO = 0x10,
        /// <summary>
        /// The link's validity probe (AbsIsValid).
        /// </summary>
        DISCONNECT_ESC = 0x11,
        USB_REQ_VERSION = 0x12,
        USB_PROGRAM_FLASH = 0x13,
        USB_ERASE_FLASH = 0x14,
        USB_INSTALL_FLASH = 0x15,
        USB_RESET_PROCESSOR = 0x16,
        USB_ERASE_FL_35_45 = 0x17,
        USB_REQ_MAP_VERSION = 0x19,
        VERIFY_CODE_CHECKSUM = 0x1A,

        //Diagnostic Packets
        RECIEVER_ENABLE_DISABLE = 0x20,
        TRANSMIT_ENABLE_DISABLE = 0x21,
        SET_OUTPUT_POSITION = 0x22,
        GET_INPUT_POSITION = 0x23,
        /// <summary>
        /// 0x024 is the same value as 0x24.
        /// </summary>
        GET_THUNDERBIRD_FACTORY_CAL = 0x024,

        //Logging Packets
        ERASE_LOGGER_DATA = 0x30,
        REQ_LOGGER_DATA = 0x31,
        REQ_LOGGER_DATA_LENGTH = 0x32,
        /// <summary>
        /// Data Log Dir Query $32, the same value as REQ_LOGGER_DATA_LENGTH.
        /// </summary>
        DATA_LOG_C_REQUEST = 0x32,
        REQ_LOGGER_CURRENT_CAL = 0x33,

        SET_SERIAL_NUMBER = 0x40,

        //On Time
        READ_ON_TIME = 0x43,
        CLEAR_ON_TIME = 0x44,

        GET_ESC_UID = 0x50,
        GET_ESC_UID_RESP = 0x51,
        UNLOCK_ESC_FID = 0x52,
        GET_ESC_FID = 0x53,
        GET_ESC_FIDS_RESP = 0x54,

        USB_CHANGE_PORT = 0x57,

        REQ_VOLTAGE_CAL = 0x60,

        //0xD1-0xFF Open for applications >= 0x00 open for Device >= 0x80, LanreTra PRG MODE Only,
        PRG_CMD = 0xD1,
        PRG_CMD_RSP = 0xD2,

        SET_TARGET = 0xD3,
        SET_BAUD_RATE = 0xD4,
        GET_CL_PROTOCOL_VER = 0xD5,
        SET_SESSION = 0xD7,
        GET_SESSION_DATA = 0xD8,
        /// <summary>
        /// Data Log Session Info Query $D8, the same value as GET_SESSION_DATA.
        /// </summary>
        SESSION_INFO_PACKET = 0xD8,
        SET_MAX_PACKET_SIZE = 0xD9,
        GET_DEV_LOG_DATA = 0xDA,
        GET_DLD_VERSION = 0xDB
    }
}
