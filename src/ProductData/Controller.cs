using System;
using System.Collections.Generic;
using System.Globalization;

namespace LanreTra.ProductData
{
    /// <summary>
    /// One ESC model of the catalogue: its name, its battery voltage limits and its firmware
    /// versions. It is read from a "C" child node, whose "S..." children are the versions.
    /// </summary>
    public class Controller
    {
        private readonly string _name;
        private readonly double _maxVoltage;
        private readonly double _minVoltage;
        private readonly Dictionary<string, FirmwareVersion> _firmwareVersions;

        /// <summary>
        /// Reads "n" (name), "mx" and "mn" (voltages, invariant culture) and builds one
        /// FirmwareVersion for each child whose name starts with "S". Each version registers
        /// itself with AppData.Instance.FirmwareManager, so that manager and the RevisionManager
        /// must exist first.
        /// </summary>
        public Controller(JsonValue json)
        {
            _firmwareVersions = new Dictionary<string, FirmwareVersion>();
            foreach (JsonValue child in json.SubValues)
            {
                switch (child.Name)
                {
                    case "n":
                        _name = child.Value;
                        break;
                    case "mx":
                        _maxVoltage = Convert.ToDouble(child.Value, CultureInfo.InvariantCulture);
                        break;
                    case "mn":
                        _minVoltage = Convert.ToDouble(child.Value, CultureInfo.InvariantCulture);
                        break;
                    default:
                        if (child.Name.StartsWith("S"))
                        {
                            // A repeated version key throws in Dictionary.Add.
                            FirmwareVersion version = new FirmwareVersion(child, this);
                            _firmwareVersions.Add(version.Key, version);
                        }
                        break;
                }
            }
        }

        public string Name
        {
            get { return _name; }
        }

        /// <summary>
        /// The highest battery voltage the controller accepts.
        /// </summary>
        public double MaxVoltage
        {
            get { return _maxVoltage; }
        }

        /// <summary>
        /// The lowest battery voltage the controller accepts; 0 or less means no lower limit.
        /// </summary>
        public double MinVoltage
        {
            get { return _minVoltage; }
        }

        /// <summary>
        /// The versions keyed by their Key, the node name with its leading "S".
        /// </summary>
        public Dictionary<string, FirmwareVersion> FirmwareVersions
        {
            get { return _firmwareVersions; }
        }

        /// <summary>
        /// The versions in catalogue order.
        /// </summary>
        public IEnumerable<FirmwareVersion> GetFirmwareVersions()
        {
            return _firmwareVersions.Values;
        }
    }
}
