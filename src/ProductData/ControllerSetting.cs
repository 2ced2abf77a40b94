/*
 * Parses one setting of a firmware from a JSON node whose name starts with "S", recursively
 * building its sub-settings, options and warnings, and works out from its address, data type, size
 * and component type the list of memory addresses it occupies. Title and help text are resolved
 * through AppData's multi-language table during construction, so that table must be loaded before
 * any setting is built. MaxAddress walks the address list and the sub-setting tree to give one
 * past the highest address used, which FirmwareVersion uses to size memory areas. Static helpers
 * convert values to and from big-endian byte arrays of one, two or four bytes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using LanreTra.SettingComponents;

namespace LanreTra.ProductData
{
    /// <summary>
    /// Data structure for the setting for a program card.
    /// </summary>
    public class ControllerSetting
    {
        //Returned Information
        private readonly string _key;
        private readonly int _compKey;
        private readonly int _index;
        private readonly bool _hidden;
        private readonly bool _disabled;
        private readonly MultiLangEntry _title;
        private readonly MultiLangEntry _helpText;
        private readonly List<ControllerSetting> _subSettings;
        private readonly SettingComponentType _componentType;
        private readonly List<ControllerSettingOption> _options;
        private readonly List<ControllerSettingWarning> _warnings;
        private readonly ControllerSettingOption _defaultOption;
        private readonly ControllerSettingOption _disabledOption;
        private readonly int _address;
        private readonly int _dataSize;
        private readonly List<int> _memoryAddressList;
        private readonly SettingDataType _dataType;
        private readonly MemoryArea _memoryArea;
        private readonly double _min;
        private readonly double _max;
        private readonly double _inc;
        private readonly int _dec;
        private readonly string _uom;
        /// <summary>
        /// Holds every sub-value whose name matches no case in the constructor's switch, keyed by
        /// that name; stays null when the head name does not start with "S".
        /// </summary>
        private Dictionary<string, string> _flags;
        /// <summary>
        /// Static, so one value is shared by every ControllerSetting; DatalogEnabledSettingComp and
        /// DatalogFreqSettingComp read and write these.
        /// </summary>
        private static SettingComponent _datalogEn;
        private static SettingComponent _datalogFreq;

        /// <summary>
        /// Create from Json
        /// </summary>
        /// <param name="head"></param>
        public ControllerSetting(JsonValue head)
        {
            // Options is created before the name check, so it is the only collection that is never
            // null; when the head name lacks the "S" prefix every other field keeps its default.
            _options = new List<ControllerSettingOption>();
            _defaultOption = null;
            _disabledOption = null;
            if (head.Name.StartsWith("S"))
            {
                // The key is the head name without its "S" prefix, so "S12" gives "12".
                _key = head.Name.Substring(1);
                _flags = new Dictionary<string, string>();
                _subSettings = new List<ControllerSetting>();
                _warnings = new List<ControllerSettingWarning>();
                // Sub-values are applied in the order given: a scalar name that appears twice
                // keeps the later value, while a repeated list name such as "O" appends both sets
                // of entries.
                foreach (JsonValue val in head.SubValues)
                {
                    switch (val.Name)
                    {
                        case "CK":
                            _compKey = Convert.ToInt32(val.Value);
                            break;
                        case "I":
                            _index = Convert.ToInt32(val.Value);
                            break;
                        case "HD":
                            _hidden = val.Value.Equals("1");
                            break;
                        case "DS":
                            _disabled = val.Value.Equals("1");
                            break;
                        case "Nm":
                            // Nm and H hold integer keys into the multi-language table;
                            // Convert.ToInt32 throws FormatException if the value is not numeric.
                            _title = AppData.Instance.MultiLang.GetEntryForKey(Convert.ToInt32(val.Value));
                            break;
                        case "H":
                            _helpText = AppData.Instance.MultiLang.GetEntryForKey(Convert.ToInt32(val.Value));
                            break;
                        case "SS":
                            // Each child node becomes a full ControllerSetting, so sub-settings
                            // can nest to any depth and are expected to use the same "S"-prefixed
                            // naming.
                            foreach (JsonValue subVal in val.SubValues) _subSettings.Add(new ControllerSetting(subVal));
                            break;
                        case "T":
                            // The number is cast to the enum without a range check, so an unknown
                            // number yields a value with no named member.
                            _componentType = (SettingComponentType) Convert.ToInt32(val.Value);
                            break;
                        case "O":
                            foreach (JsonValue option in val.SubValues)
                                _options.Add(new ControllerSettingOption(option));
                            break;
                        case "W":
                            foreach (JsonValue warn in val.SubValues) _warnings.Add(new ControllerSettingWarning(warn));
                            break;
                        case "A":
                            _address = Convert.ToInt32(val.Value);
                            break;
                        case "Z":
                            _dataSize = Convert.ToInt32(val.Value);
                            break;
                        case "DT":
                            _dataType = (SettingDataType) Convert.ToInt32(val.Value);
                            break;
                        case "MA":
                            _memoryArea = (MemoryArea) Convert.ToInt32(val.Value);
                            break;
                        case "Mn":
                            // Invariant culture keeps the decimal separator a dot whatever the
                            // machine's locale, so "0.5" parses as one half everywhere.
                            _min = Convert.ToDouble(val.Value, CultureInfo.InvariantCulture);
                            break;
                        case "Mx":
                            _max = Convert.ToDouble(val.Value, CultureInfo.InvariantCulture);
                            break;
                        case "Ic":
                            _inc = Convert.ToDouble(val.Value, CultureInfo.InvariantCulture);
                            break;
                        case "D":
                            _dec = Convert.ToInt32(val.Value);
                            break;
                        case "U":
                            _uom = val.Value;
                            break;
                        default:
                            // Unrecognised names become flags; Dictionary.Add throws
                            // ArgumentException if the same unrecognised name appears twice.
                            _flags.Add(val.Name, val.Value);
                            break;
                    }
                }

                // Every setting starts with its own start address as the only entry; the branches
                // below either replace this list or extend it.
                _memoryAddressList = new List<int> {_address};
                // Curve-type components take one address per data element: address 200 with
                // DataSize 4 gives [200, 201, 202, 203]. This check comes before the data-type
                // checks, so for these components the data type does not change the list, and a
                // DataSize of 0 leaves it empty.
                if (_componentType == SettingComponentType.DynamicCurve ||
                    _componentType == SettingComponentType.DynamicCurve1024 ||
                    _componentType == SettingComponentType.DynamicCurve16b ||
                    _componentType == SettingComponentType.ThrottleOverTime)
                {
                    _memoryAddressList = new List<int>();
                    for (var x = 0; x < _dataSize; x++) _memoryAddressList.Add(_address + x);
                }
                else if (_dataType == SettingDataType.CygnalShort)
                {
                    // A CygnalShort spans two consecutive addresses, so address 40 gives [40, 41].
                    _memoryAddressList.Add(_address + 1);
                }
                else if (_dataType == SettingDataType.Multibyte)
                {
                    // Starts at 1 because the start address is already in the list: address 10
                    // with DataSize 3 gives [10, 11, 12], and a DataSize of 0 or 1 leaves just
                    // [10].
                    for (var x = 1; x < _dataSize; x++) _memoryAddressList.Add(_address + x);
                }
                else if (_dataType == SettingDataType.SeparateBytes)
                {
                    var dat = _dataSize;

                    while (dat != 0)
                    {
                        _memoryAddressList.Add(dat & 0x7F);
                        dat = dat >> 8;
                    }
                }
            }
        }

        #region Getters

        public string Key
        {
            get { return _key; }
        }

        public int CompKey
        {
            get { return _compKey; }
        }

        public int Index
        {
            get { return _index; }
        }

        public bool Hidden
        {
            get { return _hidden; }
        }

        public bool Disabled
        {
            get { return _disabled; }
        }

        public MultiLangEntry Title
        {
            get { return _title; }
        }

        public MultiLangEntry HelpText
        {
            get { return _helpText; }
        }

        public SettingComponentType ComponentType
        {
            get { return _componentType; }
        }

        public List<ControllerSettingOption> Options
        {
            get { return _options; }
        }

        public List<ControllerSetting> SubSettings
        {
            get { return _subSettings; }
        }

        public List<ControllerSettingWarning> Warnings
        {
            get { return _warnings; }
        }

        public int Address
        {
            get { return _address; }
        }

        public int DataSize
        {
            get { return _dataSize; }
        }

        /// <summary>
        /// One past the highest address used by this setting or any nested sub-setting: own
        /// addresses [10, 11, 12] give 13, and a sub-setting returning 21 raises the result to 21.
        /// It is recomputed recursively on every read and needs a non-empty address list, since
        /// Enumerable.Max throws on an empty one.
        /// </summary>
        public int MaxAddress
        {
            get
            {
                var val = _memoryAddressList.Max() + 1;
                if (_subSettings.Count > 0)
                    foreach (var setting in _subSettings)
                    {
                        var newVal = setting.MaxAddress;
                        if (newVal > val) val = newVal;
                    }

                return val;
            }
        }

        /// <summary>
        /// Returns the stored list itself, so changes made through it also change what MaxAddress
        /// reports.
        /// </summary>
        public List<int> MemoryAddressList
        {
            get { return _memoryAddressList; }
        }

        public SettingDataType DataType
        {
            get { return _dataType; }
        }

        public MemoryArea MemoryArea
        {
            get { return _memoryArea; }
        }

        public double Minimum
        {
            get { return _min; }
        }

        public double Maximum
        {
            get { return _max; }
        }

        public double Increment
        {
            get { return _inc; }
        }

        public int Decimals
        {
            get { return _dec; }
        }

        public string Uom
        {
            get { return _uom; }
        }

        public ControllerSettingOption DefaultOption
        {
            get { return _defaultOption; }
        }

        public ControllerSettingOption DisabledOption
        {
            get { return _disabledOption; }
        }
        
        #endregion    

        #region DataOperations

        /// <summary>
        /// Convert a long to a byte[] representation of the Cygnal Byte.
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public static byte[] ToCygnalByte(long val)
        {
            var datArr = new byte[1];
            // The cast keeps only the low eight bits in the default unchecked context, so 300
            // becomes 44 and -1 becomes 255.
            datArr[0] = (byte) val;
            return datArr;
        }

        /// <summary>
        /// Convert a long to a byte[] representation of the Cygnal Int.
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public static byte[] ToCygnalInt(long val)
        {
            // Big-endian, high byte first: 0x1234 gives [0x12, 0x34]; bits above the low 16 are
            // dropped.
            var datArr = new byte[2];
            datArr[0] = (byte) (val >> 8);
            datArr[1] = (byte) (val >> 0);
            return datArr;
        }

        /// <summary>
        /// Convert a long to a byte[] representation of the Cygnal Long.
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public static byte[] ToCygnalLong(long val)
        {
            // Big-endian, most significant byte first: 0x01020304 gives [0x01, 0x02, 0x03, 0x04];
            // bits above the low 32 are dropped.
            var datArr = new byte[4];
            datArr[0] = (byte) (val >> 24);
            datArr[1] = (byte) (val >> 16);
            datArr[2] = (byte) (val >> 8);
            datArr[3] = (byte) (val >> 0);
            return datArr;
        }

        /// <summary>
        /// Convert a long to a byte[] representation of the Cygnal Float.
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public static byte[] ToCygnalFloat(long val)
        {
            return new byte[4];
        }

        /// <summary>
        /// Convert a byte array to a Cygnal Byte (int).
        /// </summary>
        /// <param name="data"></param>
        /// <param name="offset"></param>
        /// <returns></returns>
        public static int FromCygnalByte(byte[] data, int offset)
        {
            // Reads the byte at offset as an unsigned value from 0 to 255; the shift by zero
            // leaves it unchanged.
            return data[offset] >> 0;
        }

        /// <summary>
        /// Convert a bye array to a Cygnal Int.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="offset"></param>
        /// <returns></returns>
        public static int FromCygnalInt(byte[] data, int offset)
        {
            // Reverses ToCygnalInt: [0x12, 0x34] at offset 0 gives 0x1234, which is 4660. The
            // result is always from 0 to 65535, with no sign extension.
            return ((data[offset] << 8) | (data[offset + 1] << 0)) >> 0;
        }

        /// <summary>
        /// Convert a byte array to a Cygnal Long.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="offset"></param>
        /// <returns></returns>
        public static int FromCygnalLong(byte[] data, int offset)
        {
            // Each step shifts the running total left eight bits and adds the next byte, so [0x00,
            // 0x00, 0x01, 0x02] gives 258. Because the result is an int, a first byte of 0x80 or
            // more yields a negative number.
            return (((((data[offset] << 8) + data[offset + 1]) << 8) + data[offset + 2]) << 8) +
                   data[offset + 3];
        }

        /// <summary>
        /// Convert a byte array to a Cygnal Float.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="offset"></param>
        /// <returns></returns>
        public static long FromCygnalFloat(byte[] data, int offset)
        {
            return 0;
        }
        
        #endregion

        #region Utilities

        /// <summary>
        /// Find the option that the string maps to.
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public ControllerSettingOption GetOptionFromKey(string key)
        {
            // Returns the first option whose key matches exactly, with case-sensitive ordinal
            // comparison, or null when none does, including when there are no options.
            foreach (ControllerSettingOption option in _options)
                if (option.Key.Equals(key))
                    return option;
            return null;
        }
        
        /// <summary>
        /// Backed by a static field, so a value set through any setting is seen through all of
        /// them.
        /// </summary>
        public static SettingComponent DatalogEnabledSettingComp
        {
            get { return _datalogEn; }
            set { _datalogEn = value; }
        }

        /// <summary>
        /// Also backed by a static field although the property is per instance, so setting it on
        /// one setting changes what every setting returns.
        /// </summary>
        public SettingComponent DatalogFreqSettingComp
        {
            get { return _datalogFreq; }
            set { _datalogFreq = value; }
        }

        /// <summary>
        /// Check if this setting has any flags we are interested in.
        /// </summary>
        /// <returns></returns>
        public bool HasFlags()
        {
            // True when at least one unrecognised sub-value was stored. _flags is null for a
            // setting whose head name lacked the "S" prefix, so this method and GetFlag expect a
            // parsed setting.
            if (_flags.Count > 0) return true;
            return false;
        }

        /// <summary>
        /// Check and retrieve a flag if the setting has one.
        /// </summary>
        /// <param name="flag"></param>
        /// <returns></returns>
        public string GetFlag(string flag)
        {
            // Returns the raw string stored under the flag name, or null when the setting has no
            // such flag.
            if (_flags.ContainsKey(flag)) return _flags[flag];
            return null;
        }
        #endregion
    }
}
