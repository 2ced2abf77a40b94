// Stand-in for the hardware behind UsbDevice.Stream of the vendor's USB bulk-transfer .NET wrapper
// (namespace USBExpress): a USB link with an ESC behind it. It is no model of a real device: it keeps
// the state the packet protocol reads and writes, and answers each 13-byte request with one reply
// computed from that state, as the program's requests expect it. It does not reference the
// LanreTra project, so the packet type codes are repeated here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;

namespace USBExpress
{
    /// <summary>
    /// The simulated link and ESC. A request is the 13 bytes written: header, type, checksum,
    /// destination address (big-endian), 8-byte body; all 13 bytes must sum to 0 modulo 256, or
    /// the reply is NAK. Replies queue up until read. Tests may read and set the public state,
    /// fill the log with AddLogSession and restore the defaults with Reset.
    /// </summary>
    public class SimulatedEsc : Stream
    {
        private const int PacketLength = 13;
        private const int BodyStart = 5;
        private const int BodyLength = 8;
        private const int ImageSize = 0x10000;
        private const int LogMemorySize = 21504;
        private const int LogHeaderLength = 8;

        private const byte PcPing = 0x01;
        private const byte Ping = 0x02;
        private const byte ProgramFlash = 0x03;
        private const byte EraseFlash = 0x04;
        private const byte ReqBootloaderVer = 0x05;
        private const byte ReqProgramVals = 0x06;
        private const byte ResetEsc = 0x07;
        private const byte ReqDragonSlVer = 0x09;
        private const byte Nak = 0x0A;
        private const byte EraseProgramVals = 0x0A;
        private const byte SetProgramVals = 0x0B;
        private const byte EraseThrottleVals = 0x0C;
        private const byte SetThrottleVals = 0x0D;
        private const byte ReqThrottleVals = 0x0E;
        private const byte ProgramFlReport = 0x0F;
        private const byte DisconnectEsc = 0x11;
        private const byte UsbReqVersion = 0x12;
        private const byte UsbProgramFlash = 0x13;
        private const byte UsbEraseFlash = 0x14;
        private const byte UsbInstallFlash = 0x15;
        private const byte UsbResetProcessor = 0x16;
        private const byte UsbReqMapVersion = 0x19;
        private const byte EraseLoggerData = 0x30;
        private const byte ReqLoggerData = 0x31;
        private const byte ReqLoggerDataLength = 0x32;
        private const byte ReqLoggerCurrentCal = 0x33;
        private const byte ReadOnTime = 0x43;
        private const byte GetEscUid = 0x50;
        private const byte GetEscUidResp = 0x51;
        private const byte UnlockEscFid = 0x52;
        private const byte GetEscFid = 0x53;
        private const byte GetEscFidsResp = 0x54;
        private const byte Ack = 0x55;
        private const byte PcPingResp = 0x81;
        private const byte PingResp = 0x82;
        private const byte SetSession = 0xD7;
        private const byte SessionInfo = 0xD8;
        private const byte GetDevLogData = 0xDA;

        /// <summary>
        /// The channel bits of a log session's mask, in the order their values appear in a record.
        /// RPM is the two bits 0xC0 together, one channel.
        /// </summary>
        private static readonly ushort[] ChannelBits = { 0x01, 0x02, 0x04, 0x08, 0x10, 0x20, 0xC0, 0x100, 0x200, 0x400 };

        /// <summary>
        /// Guards all state; readers wait on it for replies.
        /// </summary>
        private readonly object _lock = new object();

        private readonly Queue<byte> _replies = new Queue<byte>();

        private readonly List<byte> _request = new List<byte>();

        /// <summary>
        /// The session directory: per session its block's offset and length in log memory and its
        /// start time (seconds since 2000-01-01), which the block header does not hold.
        /// </summary>
        private readonly List<uint[]> _sessions = new List<uint[]>();

        private byte[] _logMemory;


        private string _bootloaderVersion;

        private uint _uid;

        private uint _onTime;

        private uint _calibration;

        private byte _linkType;

        private byte _linkFwMajor;

        private byte _linkFwMinor;

        private uint _startups;

        private bool _programmedSinceReset;

        private bool _isOpen;

        /// <summary>
        /// Creates the ESC in its default state with a recorded log (RecordLog).
        /// </summary>
        public SimulatedEsc()
        {
            Reset();
            RecordLog();
        }

        /// <summary>
        /// Records two short log sessions, as a flight would leave them. The raw values are in
        /// the units that the catalogue's log factors read: voltage in 0.01 V (VOLTAGE_FACTOR
        /// 100), current in 1 A above the calibration's offset byte (CURRENT_FACTOR 10000, or 1
        /// for the V2 log panel, which does not divide it), BEC voltage in 1/19 V
        /// (BEC_VOLTAGE_FACTOR 526), throttle in µs. Session 1 logs voltage and current every
        /// 0.1 s (divisor 20); session 2 adds throttle and BEC voltage every 0.2 s (divisor 40).
        /// </summary>
        private void RecordLog()
        {
            uint start = (uint)(new DateTime(2026, 6, 1, 10, 0, 0) - new DateTime(2000, 1, 1)).TotalSeconds;
            int offset = (int)(_calibration & 0xFF);

            ushort[][] first = new ushort[40][];
            for (int i = 0; i < first.Length; i++)
            {
                double volts = 16.8 - 0.02 * i;
                double amps = 5 + i;
                first[i] = new[] { (ushort)Math.Round(volts * 100), (ushort)(offset + amps) };
            }
            AddLogSession(1, start, 20, 0x0005, first);

            ushort[][] second = new ushort[30][];
            for (int i = 0; i < second.Length; i++)
            {
                double volts = 16.4 - 0.03 * i;
                double amps = 2 + 2 * i;
                double throttleMicros = 1100 + 25 * i;
                double becVolts = 5.0 - 0.005 * i;
                second[i] = new[] { (ushort)Math.Round(volts * 100), (ushort)(offset + amps), (ushort)throttleMicros, (ushort)Math.Round(becVolts * 19) };
            }
            AddLogSession(2, start + 900, 40, 0x0215, second);
        }

        /// <summary>
        /// Program (settings) memory, 256 bytes.
        /// </summary>
        public byte[] ProgramMemory { get; private set; }

        /// <summary>
        /// Throttle-curve memory, 512 bytes.
        /// </summary>
        public byte[] ThrottleMemory { get; private set; }

        /// <summary>
        /// The ESC's firmware image, 64 KiB.
        /// </summary>
        public byte[] FlashImage { get; private set; }

        /// <summary>
        /// The version text of the running firmware (at most 8 characters go out).
        /// </summary>
        public string FirmwareVersion { get; set; }

        /// <summary>
        /// The link's own firmware image, 64 KiB.
        /// </summary>
        public byte[] LinkImage { get; private set; }

        /// <summary>
        /// The unlocked feature bits.
        /// </summary>
        public uint FidMask { get; set; }

        /// <summary>
        /// When true, no request gets a reply (a link that stopped answering).
        /// </summary>
        public bool Silent { get; set; }

        /// <summary>
        /// Whether an ESC is behind the link; without one PING gets NAK.
        /// </summary>
        public bool EscConnected { get; set; }

        /// <summary>
        /// Device log type 1: the highest RPM recorded.
        /// </summary>
        public uint MaxRpm { get; set; }

        /// <summary>
        /// Device log type 1: the highest current recorded.
        /// </summary>
        public ushort MaxCurrent { get; set; }

        /// <summary>
        /// Device log type 1: the highest ripple recorded.
        /// </summary>
        public ushort MaxRipple { get; set; }

        /// <summary>
        /// Device log type 2: the highest temperature recorded.
        /// </summary>
        public ushort MaxTemperature { get; set; }

        /// <summary>
        /// Device log type 2: the highest timing recorded.
        /// </summary>
        public ushort MaxTiming { get; set; }

        /// <summary>
        /// Set by UsbDevice.Open/Close. Closing drops the replies not read yet.
        /// </summary>
        internal bool IsOpen
        {
            set
            {
                lock (_lock)
                {
                    _isOpen = value;
                    _replies.Clear();
                    _request.Clear();
                }
            }
        }

        /// <summary>
        /// Restores the default state: firmware "LT100", bootloader "BL12", UID 0x1234ABCD, FID
        /// mask 0x5, on-time 3725 s, link type 2 with link firmware 1.0, calibration 0x1A2B3C,
        /// program and throttle memory of 0x00, firmware and link images and log memory erased
        /// (0xFF), no log sessions, an ESC behind the link, not silent, no replies pending.
        /// </summary>
        public void Reset()
        {
            lock (_lock)
            {
                ProgramMemory = new byte[256];
                ThrottleMemory = new byte[512];
                FlashImage = Erased(ImageSize);
                LinkImage = Erased(ImageSize);
                _logMemory = Erased(LogMemorySize);
                _sessions.Clear();
                FirmwareVersion = "LT100";
                _bootloaderVersion = "BL12";
                _uid = 0x1234ABCD;
                FidMask = 0x5;
                _onTime = 3725;
                _calibration = 0x1A2B3C;
                _linkType = 2;
                _linkFwMajor = 1;
                _linkFwMinor = 0;
                _startups = 0;
                MaxRpm = 0;
                MaxCurrent = 0;
                MaxRipple = 0;
                MaxTemperature = 0;
                MaxTiming = 0;
                _programmedSinceReset = false;
                Silent = false;
                EscConnected = true;
                _replies.Clear();
                _request.Clear();
            }
        }

        /// <summary>
        /// Appends a session block to log memory: 8-byte header (session ID BE, rate divisor,
        /// column count, channel mask BE, record count BE), then each record's raw values BE, one
        /// per channel present in the mask. Each record must hold exactly that many values.
        /// </summary>
        public void AddLogSession(ushort id, uint time, byte rateDivisor, ushort channelMask, ushort[][] records)
        {
            int columns = 0;
            foreach (ushort bit in ChannelBits)
            {
                if ((channelMask & bit) == bit)
                {
                    columns++;
                }
            }

            lock (_lock)
            {
                int offset = (int)UsedLogBytes();
                int length = LogHeaderLength + records.Length * columns * 2;
                if (offset + length > _logMemory.Length)
                {
                    throw new InvalidOperationException("The session does not fit into log memory");
                }

                byte[] block = new byte[length];
                WriteShort(block, 0, id);
                block[2] = rateDivisor;
                block[3] = (byte)columns;
                WriteShort(block, 4, channelMask);
                WriteShort(block, 6, records.Length);
                int pos = LogHeaderLength;
                foreach (ushort[] record in records)
                {
                    if (record.Length != columns)
                    {
                        throw new ArgumentException("Each record needs one value per channel in the mask", nameof(records));
                    }
                    foreach (ushort value in record)
                    {
                        WriteShort(block, pos, value);
                        pos += 2;
                    }
                }

                Array.Copy(block, 0, _logMemory, offset, length);
                _sessions.Add(new uint[] { (uint)offset, (uint)length, time });
            }
        }

        /// <inheritdoc/>
        public override bool CanRead
        {
            get { return true; }
        }

        /// <inheritdoc/>
        public override bool CanSeek
        {
            get { return false; }
        }

        /// <inheritdoc/>
        public override bool CanWrite
        {
            get { return true; }
        }

        /// <summary>
        /// Not supported: the link is a packet stream.
        /// </summary>
        public override long Length
        {
            get { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Not supported: the link is a packet stream.
        /// </summary>
        public override long Position
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Each complete request is answered when its last byte is written, so nothing is held
        /// back and there is nothing to flush.
        /// </summary>
        public override void Flush()
        {
            if (!_isOpen)
            {
                throw new UsbException("Device not open");
            }
        }

        /// <summary>
        /// Not supported: the link is a packet stream.
        /// </summary>
        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Not supported: the link is a packet stream.
        /// </summary>
        public override void SetLength(long value)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Reads up to count reply bytes. When none are queued it waits up to the read timeout
        /// (UsbDevice.SetTimeouts) and returns 0 if none arrived: a timed-out read.
        /// </summary>
        public override int Read(byte[] buffer, int offset, int count)
        {
            lock (_lock)
            {
                if (!_isOpen)
                {
                    throw new UsbException("Device not open");
                }
                if (_replies.Count == 0)
                {
                    Monitor.Wait(_lock, UsbDevice.ReadTimeout);
                }

                int read = 0;
                while (read < count && _replies.Count > 0)
                {
                    buffer[offset + read] = _replies.Dequeue();
                    read++;
                }
                return read;
            }
        }

        /// <summary>
        /// Takes request bytes; every 13th byte completes a request, which is answered at once.
        /// </summary>
        public override void Write(byte[] buffer, int offset, int count)
        {
            lock (_lock)
            {
                if (!_isOpen)
                {
                    throw new UsbException("Device not open");
                }
                for (int i = 0; i < count; i++)
                {
                    _request.Add(buffer[offset + i]);
                    if (_request.Count == PacketLength)
                    {
                        byte[] request = _request.ToArray();
                        _request.Clear();
                        if (!Silent)
                        {
                            foreach (byte b in Answer(request))
                            {
                                _replies.Enqueue(b);
                            }
                        }
                    }
                }
                Monitor.PulseAll(_lock);
            }
        }

        /// <summary>
        /// Applies one request to the state and builds its reply.
        /// </summary>
        private byte[] Answer(byte[] request)
        {
            int sum = 0;
            foreach (byte b in request)
            {
                sum += b;
            }
            if ((sum & 0xFF) != 0)
            {
                return Reply(Nak);
            }

            byte type = request[1];
            int address = (request[3] << 8) | request[4];

            switch (type)
            {
                case PcPing:
                    return Reply(PcPingResp);
                case Ping:
                    return Reply(EscConnected ? PingResp : Nak);
                case DisconnectEsc:
                    return Reply(Ack);
                case UsbReqVersion:
                case UsbReqMapVersion:
                    return Reply(type, 0, new byte[] { _linkType, _linkFwMajor, _linkFwMinor });
                case ReqBootloaderVer:
                    return Reply(type, 0, Text(_bootloaderVersion));
                case ReqDragonSlVer:
                    return Reply(type, 0, Text(FirmwareVersion));

                case ReqProgramVals:
                    return Reply(type, address, Slice(ProgramMemory, address));
                case EraseProgramVals:
                    Fill(ProgramMemory);
                    return Reply(Ack);
                case SetProgramVals:
                    Store(ProgramMemory, address, request);
                    return Reply(Ack);
                case ReqThrottleVals:
                    return Reply(type, address, Slice(ThrottleMemory, address));
                case EraseThrottleVals:
                    Fill(ThrottleMemory);
                    return Reply(Ack);
                case SetThrottleVals:
                    Store(ThrottleMemory, address, request);
                    return Reply(Ack);

                case EraseFlash:
                    Fill(FlashImage);
                    FirmwareVersion = "";
                    return Reply(Ack);
                case ProgramFlash:
                    Program(FlashImage, address, request);
                    _programmedSinceReset = true;
                    return Reply(ProgramFlReport, address, null);
                case ResetEsc:
                    // The restarted ESC runs the programmed image, whose version text is at 0x0000.
                    if (_programmedSinceReset)
                    {
                        FirmwareVersion = Trimmed(FlashImage, 0, BodyLength);
                        _programmedSinceReset = false;
                    }
                    _startups++;
                    return Reply(Ack);

                case UsbEraseFlash:
                    Fill(LinkImage);
                    return Reply(Ack);
                case UsbProgramFlash:
                    Program(LinkImage, address, request);
                    return Reply(Ack);
                case UsbInstallFlash:
                case UsbResetProcessor:
                    // The link keeps its image; installing it and restarting change nothing the
                    // protocol reads back.
                    return Reply(Ack);

                case EraseLoggerData:
                    Fill(_logMemory);
                    _sessions.Clear();
                    return Reply(Ack);
                case ReqLoggerData:
                    return Reply(type, address, Slice(_logMemory, address));
                case ReqLoggerDataLength:
                    return Reply(type, 0, Ints(UsedLogBytes(), (uint)_sessions.Count * 8));
                case ReqLoggerCurrentCal:
                    return Reply(type, 0, Ints(_calibration));

                case GetEscUid:
                    return Reply(GetEscUidResp, 0, Ints(_uid));
                case UnlockEscFid:
                    FidMask |= ReadInt(request, BodyStart);
                    return Reply(Ack);
                case GetEscFid:
                    return Reply(GetEscFidsResp, 0, Ints(FidMask));
                case ReadOnTime:
                    return Reply(type, 0, Ints(_onTime));

                case SetSession:
                case SessionInfo:
                    return SessionReply(type, (request[BodyStart] << 8) | request[BodyStart + 1]);

                case GetDevLogData:
                    return DevLogReply(request[BodyStart]);
            }

            return Reply(Nak);
        }

        /// <summary>
        /// SET_SESSION: the block's offset and length. SESSION_INFO: ID, time, rate divisor and
        /// column count. NAK for a session number outside 1..count.
        /// </summary>
        private byte[] SessionReply(byte type, int sessionNumber)
        {
            if (sessionNumber < 1 || sessionNumber > _sessions.Count)
            {
                return Reply(Nak);
            }

            uint[] entry = _sessions[sessionNumber - 1];
            if (type == SetSession)
            {
                return Reply(type, 0, Ints(entry[0], entry[1]));
            }

            int offset = (int)entry[0];
            byte[] body = new byte[BodyLength];
            body[0] = _logMemory[offset];
            body[1] = _logMemory[offset + 1];
            WriteInt(body, 2, entry[2]);
            body[6] = _logMemory[offset + 2];
            body[7] = _logMemory[offset + 3];
            return Reply(type, 0, body);
        }

        /// <summary>
        /// GET_DEV_LOG_DATA: type 0 startups and sessions, type 1 max RPM, current and ripple,
        /// type 2 max temperature and timing; NAK for other types.
        /// </summary>
        private byte[] DevLogReply(byte logType)
        {
            byte[] body = new byte[BodyLength];
            switch (logType)
            {
                case 0:
                    WriteInt(body, 0, _startups);
                    WriteInt(body, 4, (uint)_sessions.Count);
                    break;
                case 1:
                    WriteInt(body, 0, MaxRpm);
                    WriteShort(body, 4, MaxCurrent);
                    WriteShort(body, 6, MaxRipple);
                    break;
                case 2:
                    WriteShort(body, 0, MaxTemperature);
                    WriteShort(body, 2, MaxTiming);
                    break;
                default:
                    return Reply(Nak);
            }
            return Reply(GetDevLogData, 0, body);
        }

        /// <summary>
        /// The end of the last session block: the bytes of log memory in use.
        /// </summary>
        private uint UsedLogBytes()
        {
            if (_sessions.Count == 0)
            {
                return 0;
            }
            uint[] last = _sessions[_sessions.Count - 1];
            return last[0] + last[1];
        }

        /// <summary>
        /// A reply with no body (all 0xFF).
        /// </summary>
        private static byte[] Reply(byte type)
        {
            return Reply(type, 0, null);
        }

        /// <summary>
        /// A 13-byte reply: header 0x43, type, checksum, address BE, body (0xFF where not given).
        /// </summary>
        private static byte[] Reply(byte type, int address, byte[] body)
        {
            byte[] reply = Erased(PacketLength);
            reply[0] = 0x43;
            reply[1] = type;
            reply[2] = 0;
            reply[3] = (byte)(address >> 8);
            reply[4] = (byte)address;
            if (body != null)
            {
                Array.Copy(body, 0, reply, BodyStart, Math.Min(body.Length, BodyLength));
            }

            int sum = 0;
            foreach (byte b in reply)
            {
                sum += b;
            }
            reply[2] = (byte)(-sum);
            return reply;
        }

        /// <summary>
        /// The 8 bytes of memory from offset, 0xFF past the end.
        /// </summary>
        private static byte[] Slice(byte[] memory, int offset)
        {
            byte[] body = Erased(BodyLength);
            for (int i = 0; i < BodyLength && offset + i < memory.Length; i++)
            {
                body[i] = memory[offset + i];
            }
            return body;
        }

        /// <summary>
        /// Writes the request's 8 body bytes into memory from offset; bytes past the end are
        /// dropped.
        /// </summary>
        private static void Store(byte[] memory, int offset, byte[] request)
        {
            for (int i = 0; i < BodyLength && offset + i < memory.Length; i++)
            {
                memory[offset + i] = request[BodyStart + i];
            }
        }

        /// <summary>
        /// Programs the request's 8 body bytes into an image from address. Programming only
        /// clears bits, as in flash, so the 0xFF padding of a short packet leaves bytes as they
        /// are.
        /// </summary>
        private static void Program(byte[] image, int address, byte[] request)
        {
            for (int i = 0; i < BodyLength && address + i < image.Length; i++)
            {
                image[address + i] &= request[BodyStart + i];
            }
        }

        /// <summary>
        /// ASCII text of up to 8 characters, padded with 0x00.
        /// </summary>
        private static byte[] Text(string text)
        {
            byte[] body = new byte[BodyLength];
            byte[] ascii = Encoding.ASCII.GetBytes(text);
            Array.Copy(ascii, body, Math.Min(ascii.Length, BodyLength));
            return body;
        }

        /// <summary>
        /// The ASCII text of memory[offset..offset+length) without leading and trailing 0x00/0xFF.
        /// </summary>
        private static string Trimmed(byte[] memory, int offset, int length)
        {
            int start = offset;
            int end = offset + length;
            while (start < end && (memory[start] == 0x00 || memory[start] == 0xFF))
            {
                start++;
            }
            while (end > start && (memory[end - 1] == 0x00 || memory[end - 1] == 0xFF))
            {
                end--;
            }
            return Encoding.ASCII.GetString(memory, start, end - start);
        }

        /// <summary>
        /// A body of big-endian uints from offset 0.
        /// </summary>
        private static byte[] Ints(params uint[] values)
        {
            byte[] body = Erased(BodyLength);
            for (int i = 0; i < values.Length; i++)
            {
                WriteInt(body, i * 4, values[i]);
            }
            return body;
        }

        private static uint ReadInt(byte[] data, int offset)
        {
            return (uint)((data[offset] << 24) | (data[offset + 1] << 16) | (data[offset + 2] << 8) | data[offset + 3]);
        }

        private static void WriteInt(byte[] data, int offset, uint value)
        {
            data[offset] = (byte)(value >> 24);
            data[offset + 1] = (byte)(value >> 16);
            data[offset + 2] = (byte)(value >> 8);
            data[offset + 3] = (byte)value;
        }

        private static void WriteShort(byte[] data, int offset, int value)
        {
            data[offset] = (byte)(value >> 8);
            data[offset + 1] = (byte)value;
        }

        private static byte[] Erased(int length)
        {
            byte[] memory = new byte[length];
            Fill(memory);
            return memory;
        }

        private static void Fill(byte[] memory)
        {
            for (int i = 0; i < memory.Length; i++)
            {
                memory[i] = 0xFF;
            }
        }
    }
}
