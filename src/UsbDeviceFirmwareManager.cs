/*
 * Builds a list of firmware entries from the "USB" child of a JSON tree and finds an entry by its
 * data type. Each UsbDeviceFirmware copies its fields from short JSON keys. Its flash and
 * bootloader text is turned into hex records on request, using a Session's hex2bin.
 */
using System;
using System.Collections.Generic;

namespace LanreTra
{
    public class UsbDeviceFirmwareManager
    {
        private readonly List<UsbDeviceFirmware> _devices;

        public List<UsbDeviceFirmware> Devices => _devices;

        /// <summary>
        /// If the "USB" child is missing, the list stays empty and Get always returns null. Each
        /// child value becomes one entry, in document order.
        /// </summary>
        public UsbDeviceFirmwareManager(JsonValue head)
        {
            _devices = new List<UsbDeviceFirmware>();
            JsonValue deviceValue = head.GetSubValue("USB");
            if(deviceValue != null)
            {
                foreach (JsonValue subValue in deviceValue.SubValues)
                {
                    _devices.Add(new UsbDeviceFirmware(subValue));
                }
            }
        }

        /// <summary>
        /// A linear search that returns the first entry whose DataType matches exactly, with
        /// ordinal, case-sensitive string equality, or null if none does. When two entries share a
        /// data type, the earlier one wins. A null argument matches an entry that had no "dt" key.
        /// </summary>
        public UsbDeviceFirmware Get(string dataType)
        {
            foreach (UsbDeviceFirmware device in _devices)
            {
                if (device.DataType == dataType)
                    return device;
            }
            return null;
        }  
    }

    public class UsbDeviceFirmware
    {
        private readonly string _key;
        private readonly string _version;
        private readonly string _name;
        private readonly string _flash;
        private readonly string _dataType;
        private readonly string _bootloader;
        private readonly int _format;
        private readonly int _downloaderKey;

        public string Key => _key;

        public string Version => _version;

        public string Name => _name;

        public string Flash => _flash;

        public string DataType => _dataType;

        public string Bootloader => _bootloader;

        public int Format => _format;

        public int DownloaderKey => _downloaderKey;

        /// <summary>
        /// A missing key leaves its string field null and its int field 0. The "fmt" and "dlr"
        /// values are parsed with Convert.ToInt32, so text that is not an integer throws a
        /// FormatException.
        /// </summary>
        public UsbDeviceFirmware(JsonValue head)
        {
            JsonValue subValue = head.GetSubValue("k");
            if (subValue != null)
            {
                _key = subValue.Value;
            }

            subValue = head.GetSubValue("v");
            if (subValue != null)
            {
                _version = subValue.Value;
            }

            subValue = head.GetSubValue("nm");
            if (subValue != null)
            {
                _name = subValue.Value;
            }

            subValue = head.GetSubValue("f");
            if (subValue != null)
            {
                _flash = subValue.Value;
            }

            subValue = head.GetSubValue("dt");
            if (subValue != null)
            {
                _dataType = subValue.Value;
            }

            subValue = head.GetSubValue("bl");
            if (subValue != null)
            {
                _bootloader = subValue.Value;
            }

            subValue = head.GetSubValue("fmt");
            if (subValue != null)
            {
                _format = Convert.ToInt32(subValue.Value);
            }

            subValue = head.GetSubValue("dlr");
            if (subValue != null)
            {
                _downloaderKey = Convert.ToInt32(subValue.Value);
            }
        }

        /// <summary>
        /// Decodes the stored bootloader text with the session's hex2bin and splits the bytes into
        /// HexRecord objects. The records go back in the order CreateHexRecords gives them.
        /// </summary>
        public List<HexRecord> GetBootloader(UserData.Session sender)
        {
            List<HexRecord> records = HexRecord.CreateHexRecords(sender.hex2bin(_bootloader));
            byte sum = 7;
            for (int i = 0; i < records.Count; i++)
            {
                if (records[i].Type == 0)
                {
                    sum = records[i].xor(sum, 13);
                }
            }
            return records;
        }

        /// <summary>
        /// Works the same way as GetBootloader, but on the flash text.
        /// </summary>
        public List<HexRecord> GetFlash(UserData.Session sender)
        {
            List<HexRecord> records = HexRecord.CreateHexRecords(sender.hex2bin(_flash));
            byte sum = 7;
            for (int i = 0; i < records.Count; i++)
            {
                if (records[i].Type == 0)
                {
                    sum = records[i].xor(sum, 13);
                }
            }
            return records;
        }
    }
}
