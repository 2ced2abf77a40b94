/*
 * Builds and reads fixed-layout byte packets: byte 0 is a header code that also fixes the body
 * length, byte 1 the packet type, byte 2 a checksum, bytes 3-4 a big-endian destination address,
 * and the body starts at byte 5. The constructors and the BodySize setter allocate body length
 * plus five bytes and fill the body with 0xFF, after which the accessors and SetBody* helpers
 * write fields in place. SetChecksum sums every byte, so it must run after the last field change.
 * The response helpers map request types to the type expected back.
 */
using LanreTra.SettingComponents;
using System;

namespace LanreTra
{
    public class Packet
    {
        /// <summary>
        /// The whole frame, header and body; every accessor indexes into it directly, so replacing
        /// it through Data or BodySize replaces all fields at once.
        /// </summary>
        protected byte[] _data;

        public Packet()
        {
            _data = new byte[13];
            Clear();
            Header = 0x43;
        }

        /// <summary>
        /// Adopts the array as-is, with no length, header or checksum check; packet and caller
        /// share the same array, so writes on either side show on both.
        /// </summary>
        public Packet(byte[] data)
        {
            _data = data;
        }

        /// <summary>
        /// The body length picks the frame: 16, 64, 128 or 256 get matching header codes, and any
        /// other length falls back to the 8-byte frame, where the Body setter keeps only the first
        /// 8 bytes (a 10-byte body loses 2) and a shorter body leaves the rest at 0xFF.
        /// </summary>
        public Packet(PacketTypes pt, int address, byte[] bdy) // this constructor should be used when the format is known but not the size
        {
            switch (bdy.Length)
            {
                case 16:
                    _data = new byte[16 + 5];
                    Clear();
                    Header = 0x44;
                    break;
                case 64:
                    _data = new byte[64 + 5];
                    Clear();
                    Header = 0x45;
                    break;
                case 128:
                    _data = new byte[128 + 5];
                    Clear();
                    Header = 0x46;
                    break;
                case 256:
                    _data = new byte[256 + 5];
                    Clear();
                    Header = 0x47;
                    break;
                default:
                    _data = new byte[13];
                    Clear();
                    Header = 0x43;
                    break;
            }
            // The checksum is computed last because it covers every byte already written.
            PacketType = pt;
            DestAddr = address;
            Body = bdy;
            SetChecksum();
        }

        public Packet(PacketTypes pt) // this constructor should be used when the format is known but not the size and no other changes
        {
            _data = new byte[13];
            Clear();
            Header = 0x43;
            PacketType = pt;
            SetChecksum();
        }

        public byte Header
        {
            get
            {
                return _data[0];
            }
            set
            {
                _data[0] = value;
            }
        }

        public PacketTypes PacketType
        {
            get
            {
                return (PacketTypes)(_data[1]);
            }
            set
            {
                _data[1] = (byte)value;
            }
        }

        public byte Checksum
        {
            get
            {
                return _data[2];
            }
            set
            {
                _data[2] = value;
            }
        }

        /// <summary>
        /// Stored big-endian in bytes 3 and 4: for 1000 the setter writes 1000/256 = 3 and 1000 %
        /// 256 = 232 (0x03, 0xE8); values above 65535 keep only their low 16 bits.
        /// </summary>
        public int DestAddr
        {
            get
            {
                return ((this._data[3] * 256) + this._data[4]);
            }
            set
            {
                _data[3] = (byte)((value / 256) % 256);
                _data[4] = (byte)((value) % 256);
            }
        }

        /// <summary>
        /// Header codes 0x43 to 0x47 map to body lengths 8, 16, 64, 128, 256; the getter overwrites
        /// an unknown header with 0x43 before returning 8.
        /// </summary>
        public int BodySize
        {
            get
            {
                switch (_data[0])
                {
                    case 0x43:
                        return 8;
                    case 0x44:
                        return 16;
                    case 0x45:
                        return 64;
                    case 0x46:
                        return 128;
                    case 0x47:
                        return 256;
                    default:
                        Header = 0x43;
                        return 8;
                }
            }
            // Reallocates and clears the array, so type, address, body and checksum are discarded
            // and must be set again; values other than 16, 64, 128 or 256 give the 8-byte frame.
            set
            {
                switch (value)
                {
                    case 16:
                        _data = new byte[16 + 5];
                        Clear();
                        Header = 0x44;
                        break;
                    case 64:
                        _data = new byte[64 + 5];
                        Clear();
                        Header = 0x45;
                        break;
                    case 128:
                        _data = new byte[128 + 5];
                        Clear();
                        Header = 0x46;
                        break;
                    case 256:
                        _data = new byte[256 + 5];
                        Clear();
                        Header = 0x47;
                        break;
                    default:
                        _data = new byte[13];
                        Clear();
                        Header = 0x43;
                        break;
                }
            }
        }

        /// <summary>
        /// Returns a copy, so editing the result does not change the packet.
        /// </summary>
        public byte[] Body
        {
            get
            {
                int bodySize = BodySize;
                byte[] retVal = new byte[bodySize];
                for (int i = 0; i < bodySize; i++)
                {
                    retVal[i] = _data[i + 5];
                }
                return retVal;
            }
            set
            {
                // Writes value.Length bytes from byte 5, up to the end of the array, and body bytes
                // past that keep their previous content.
                for(int i = 0; i < value.Length && i + 5 < _data.Length; i++)
                {
                    _data[i + 5] = value[i];
                }
            }
        }

        /// <summary>
        /// Exposes the live array, not a copy; assigning swaps the whole frame without recomputing
        /// the checksum.
        /// </summary>
        public byte[] Data
        {
            get
            {
                return _data;
            }
            set
            {
                _data = value;
            }
        }

        /// <summary>
        /// Copies at most 8 bytes from data[offset] onward to the start of the body, whatever
        /// BodySize is; later body bytes keep their values.
        /// </summary>
        public void SetBody(byte[] data, int offset, int length)
        {
            if (length > 8)
            {
                length = 8;
            }
            for (int i = 0; i < length; i++)
            {
                _data[i + 5] = data[i + offset];
            }
        }

        /// <summary>
        /// Offset counts from byte 0 of the whole frame, unlike the body-relative setters;
        /// out-of-range offsets are ignored silently.
        /// </summary>
        public void SetByte(byte b, int offset)
        {
            if (offset >= 0 && offset < _data.Length)
            {
                _data[offset] = b;
            }
        }

        /// <summary>
        /// Body-relative (index offset + 5) with no range check, so an index past the end throws
        /// IndexOutOfRangeException.
        /// </summary>
        public void SetBodyByte(byte b, int offset)
        {
            _data[offset + 5] = b;
        }
        /// <summary>
        /// Offset is a body byte offset; bytes past the array end are dropped. 0x12345678 is
        /// written 12 34 56 78 big-endian, 78 56 34 12 little-endian.
        /// </summary>
        public void SetBodyInt(int i, int offset, bool bigEndian = true)
        {
            byte[] bytes = new byte[4];
            if (bigEndian) // Reverse the order of the bytes for big endian
            {
                bytes[0] = (byte)((i >> 24) & 0xFF);
                bytes[1] = (byte)((i >> 16) & 0xFF);
                bytes[2] = (byte)((i >> 8) & 0xFF);
                bytes[3] = (byte)(i & 0xFF);
            }
            else
            {
                bytes[0] = (byte)(i & 0xFF);
                bytes[1] = (byte)((i >> 8) & 0xFF);
                bytes[2] = (byte)((i >> 16) & 0xFF);
                bytes[3] = (byte)((i >> 24) & 0xFF);
            }
            offset += 5;
            for (int j = 0; j < 4 && offset + j < _data.Length; j++)
            {
                _data[offset + j] = bytes[j];
            }
        }

        /// <summary>
        /// Throws unless all four bytes fit: in the 13-byte frame body offset 5 becomes index 10,
        /// and 10 + 3 = 13 is past the end, so 4 is the largest valid offset.
        /// </summary>
        public uint GetBodyInt(int offset, bool bigEndian = true)
        {
            offset += 5;
            if (offset < 0 || offset + 3 >= _data.Length)
            {
                throw new ArgumentOutOfRangeException(nameof(offset), "Invalid offset");
            }
            if (bigEndian) // Reverse the order of the bytes for big endian
            {
                return (uint)((_data[offset] << 24) | (_data[offset + 1] << 16) | (_data[offset + 2] << 8) | _data[offset + 3]);
            }
            else
            {
                return (uint)((_data[offset]) | (_data[offset + 1] << 8) | (_data[offset + 2] << 16) | (_data[offset + 3] << 24));
            }
        }

        /// <summary>
        /// Offset counts 2-byte slots, unlike SetBodyInt: slot 3 writes body bytes 6 and 7 (indices
        /// 11 and 12). The bytes from ToCygnalShort are written in returned order for bigEndian,
        /// swapped otherwise; out-of-range slots throw through SetBodyByte.
        /// </summary>
        public void SetBodyShort(int i, int offset, bool bigEndian = true)
        {
            offset *= 2; // byte offset = short offset * 2
            byte[] bytes = SettingComponent.ToCygnalShort(i, true);
            if (bigEndian) // Reverse the order of the bytes for big endian
            {
                SetBodyByte(bytes[0], offset);
                SetBodyByte(bytes[1], offset + 1);
            }
            else
            {
                SetBodyByte(bytes[1], offset);
                SetBodyByte(bytes[0], offset + 1);
            }
        }

        /// <summary>
        /// Offset here is a body byte offset, not a slot as in SetBodyShort; bytes 0x01 0x2C read
        /// big-endian give 300.
        /// </summary>
        public int GetBodyShort(int offset, bool bigEndian = true)
        {
            offset += 5;
            if (offset < 0 || offset + 1 >= _data.Length)
            {
                throw new ArgumentOutOfRangeException(nameof(offset), "Invalid offset");
            }
            if (bigEndian) // Reverse the order of the bytes for big endian
            {
                return (_data[offset] << 8) | _data[offset + 1];
            }
            else
            {
                return _data[offset] | (_data[offset + 1] << 8);
            }
        }

        public int GetBodyByte(int offset)
        {
            return _data[offset + 5];
        }

        /// <summary>
        /// Zeros the checksum byte so it does not count toward itself, then sums in a wrapping
        /// byte; storing the negated sum makes the frame total 0 modulo 256. If the other bytes sum
        /// to 500, checkval is 244, the checksum 12, and 500 + 12 = 512.
        /// </summary>
        public void SetChecksum()
        {
            int i;

            byte checkval = 0;
            Checksum = 0;

            for (i = 0; i < _data.Length; i++)
            {
                checkval += _data[i];
            }

            Checksum = (byte)(-checkval);
        }

        /// <summary>
        /// Header bytes go to 0x00 but body bytes to 0xFF, so unused body space reads 0xFF.
        /// </summary>
        private void Clear()
        {
            for (int i = 0; i < 5; i++)
            {
                _data[i] = 0x00;
            }
            for (int i = 5; i < _data.Length; i++)
            {
                _data[i] = 0xFF;
            }
        }

        /// <summary>
        /// True for the four request types GetRequiredResponse maps; CheckForNonRequiredType
        /// returns the opposite for every type.
        /// </summary>
        public bool HasRequiredResponse()
        {
            switch (PacketType)
            {
                case PacketTypes.PC_PING:
                    return true;
                case PacketTypes.PING:
                    return true;
                case PacketTypes.PROGRAM_FLASH:
                    return true;
                case PacketTypes.REQ_LOGGER_DATA:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// REQ_LOGGER_DATA is answered with its own type; any other type also yields PC_PING_RESP,
        /// so check HasRequiredResponse first to tell a mapping from the fallback.
        /// </summary>
        public PacketTypes GetRequiredResponse()
        {
            switch (PacketType)
            {
                case PacketTypes.PC_PING:
                    return PacketTypes.PC_PING_RESP;
                case PacketTypes.PING:
                    return PacketTypes.PING_RESP;
                case PacketTypes.PROGRAM_FLASH:
                    return PacketTypes.PROGRAM_FL_REPORT;
                case PacketTypes.REQ_LOGGER_DATA:
                    return PacketTypes.REQ_LOGGER_DATA;
                default:
                    return PacketTypes.PC_PING_RESP;
            }
        }

        public bool CheckForNonRequiredType()
        {
            switch (PacketType)
            {
                case PacketTypes.PC_PING:
                    return false;
                case PacketTypes.PING:
                    return false;
                case PacketTypes.PROGRAM_FLASH:
                    return false;
                case PacketTypes.REQ_LOGGER_DATA:
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Space-separated hex of the whole frame; a default packet begins "43 00".
        /// </summary>
        public override string ToString()
        {
            return BitConverter.ToString(this._data).Replace("-", " ");
        }
    }
}
