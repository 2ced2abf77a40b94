/*
 * Reads, writes and transforms Intel HEX style records. Each record has a start character, a
 * length byte, a 16-bit address, a type byte, the data bytes and a checksum, all written as pairs
 * of hex digits. CreateHexRecords parses text line by line into records, and GeneratePackets
 * splits one record's data into Packet objects of at most eight bytes. WriteHexRecords writes a
 * byte array back out as eight-byte data records followed by an end record.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace LanreTra
{
    public class HexRecord
    {
        protected byte[] _data;

        protected int _address;

        protected int _type;

        protected byte _checksum;

        public byte[] Data
        {
            get { return _data; }
            set { _data = value; }
        }

        public int Length
        {
            get { return _data.Length; }
        }

        public int Address
        {
            get
            {
                return _address;
            }
            set
            {
                _address = value;
            }
        }

        public int Type
        {
            get
            {
                return _type;
            }
            set
            {
                _type = value;
            }
        }

        public byte Checksum
        {
            get
            {
                return _checksum;
            }
            set
            {
                _checksum = value;
            }
        }

        public HexRecord(int addr, int type, byte[] data)
        {
            _address = addr;
            _type = type;
            _data = data;
            // The checksum is computed from the given fields, so a record built this way always
            // passes CheckChecksum.
            _checksum = CalculateChecksum();
        }

        public HexRecord(string line)
        {
            try
            {
                // Drops the leading start character without checking it, then consumes the fields
                // from the front. Any parse or length failure surfaces as a plain "InvalidRecord"
                // exception.
                line = line.Remove(0, 1);
                int len = Int32.Parse(line.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
                line = line.Remove(0, 2);

                Data = new byte[len];

                Address = Int32.Parse(line.Substring(0, 4), System.Globalization.NumberStyles.HexNumber);
                line = line.Remove(0, 4);
                Type = Int32.Parse(line.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
                line = line.Remove(0, 2);
                for (int i = 0; i < len; i++)
                {
                    _data[i] = (byte)Int32.Parse(line.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
                    line = line.Remove(0, 2);
                }
                Checksum = (byte)Int32.Parse(line.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
                line = line.Remove(0, 2);
            }
            catch (Exception e)
            {
                throw new Exception("InvalidRecord");
            }


            if (!CheckChecksum())
            {
                throw new Exception("InvalidRecord: Checksum is invalid");
            }
        }

        public Packet[] GeneratePackets(PacketTypes pt)
        {
            // Rounds up to whole eight-byte packets: 20 data bytes give three packets at Address,
            // Address+8 and Address+16, carrying 8, 8 and 4 bytes.
            int arrLen = (Length / 8) + ((Length % 8) == 0 ? 0 : 1);
            Packet[] pkts = new Packet[arrLen];
            for (int i = 0; i < arrLen; i++)
            {
                pkts[i] = new Packet(pt);
                pkts[i].DestAddr = Address + (i * 8);
                pkts[i].SetBody(_data, i * 8, Length - i * 8 > 8 ? 8 : Length - i * 8);
                pkts[i].SetChecksum();
            }

            return pkts;
        }

        protected byte CalculateChecksum()
        {
            byte checksum = 0;
            checksum += (byte)(Length & 0xFF);
            checksum += (byte)(Address >> 8);
            checksum += (byte)(Address & 0xff);
            checksum += (byte)Type;
            for (int i = 0; i < Length; i++)
            {
                checksum += _data[i];
            }
            // This is the two's complement of the byte sum, so all the fields plus the checksum
            // add to zero mod 256. Example: length 2, address 0x0100, type 0 and data 01 02 sum to
            // 6, which gives checksum 0xFA.
            checksum = (byte)((~checksum) + 1);
            return checksum;
        }

        protected bool CheckChecksum()
        {
            if (CalculateChecksum() == Checksum)
            {
                return true;
            }

            return false;
        }

        public byte xor(byte xorkey, byte inc)
        {
            for (int i = 0; i < _data.Length; i++)
            {
                _data[i] = (byte)(_data[i] ^ xorkey);
                // The key advances by inc after every byte and wraps at 256, and the returned key
                // lets a following call continue the sequence. Key 0x10 with inc 1 over three
                // bytes uses 0x10, 0x11 and 0x12, then returns 0x13. XOR with the same sequence
                // restores the data.
                xorkey += inc;
            }
            return xorkey;
        }

        public void WriteRecord(StreamWriter o)
        {
            // Fields are written as lowercase hex digits.
            o.Write(":{0:x2}", Length);
            o.Write("{0:x4}", Address);
            o.Write("{0:x2}", Type);
            for (int i = 0; i < Length; i++)
            {
                o.Write("{0:x2}", _data[i]);
            }
            o.WriteLine("{0:x2}", Checksum);
        }

        public static List<HexRecord> CreateHexRecords(string data)
        {
            data = data.Replace("\r", "");
            string[] lines = data.Split('\n');
            List<HexRecord> ret = new List<HexRecord>();
            // The piece after the final line break is never parsed. Lines of 11 characters or
            // fewer are skipped, and that includes a zero-data end record.
            for (int i = 0; i < lines.Length - 1; i++)
            {
                if (lines[i].Length > 11)
                {
                    ret.Add(new HexRecord(lines[i]));
                }
            }

            return ret;
        }

        public static void WriteHexRecords(byte[] src, int destAddr, StreamWriter o)
        {
            int numRecords = (src.Length + 7) / 8;
            for (int i = 0; i < numRecords; i++)
            {
                // Every record carries eight data bytes, so a short final chunk is padded with
                // zeros.
                byte[] arr = new byte[8];
                int length = src.Length - (i * 8);
                if (length > 8)
                {
                    length = 8;
                }
                Array.Copy(src, i * 8, arr, 0, length);
                HexRecord hr = new HexRecord(destAddr + (8 * i), 0, arr);
                hr.WriteRecord(o);
            }

            // Type 1 with no data marks the end of the file.
            HexRecord eof = new HexRecord(0, 1, new byte[0]);
            eof.WriteRecord(o);
        }
    }
}
