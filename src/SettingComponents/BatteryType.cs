/*
 * Describes battery chemistries by their per-cell nominal, fully charged and discharged voltages,
 * with one entry named "Other" that the user can fill in. GetTypes returns the full set as a list
 * and LoadFromName rebuilds a single entry from a short key. The voltage setters only take effect
 * on the "Other" entry.
 */
using System;
using System.Collections.Generic;

namespace LanreTra.SettingComponents
{
    public class BatteryType
    {
        /// <summary>
        /// Matches the entry's position in the list built by GetTypes.
        /// </summary>
        private int _index;
        private string _name;
        private double _nominalVoltage;
        private double _maxVoltage;
        private double _dischargedVoltage;
        private bool _custom;

        public BatteryType(int idx, string name, double nom, double max, double min)
        {
            _index = idx;
            _name = name;
            _nominalVoltage = nom;
            _maxVoltage = max;
            _dischargedVoltage = min;
            _custom = false;
            // Only the exact, case-sensitive name "Other" makes an entry editable.
            if (_name.Equals("Other"))
                _custom = true;
        }

        public int Index
        {
            get { return _index; }
        }

        public string Name
        {
            get { return _name; }
        }

        public double NominalVoltage
        {
            get { return _nominalVoltage; }
            // Writes to a fixed chemistry are silently ignored: setting LiPo's value to 4.0 leaves
            // it at 3.7.
            set {
                if (_custom)
                    _nominalVoltage = value;
            }
        }

        public double ChargedVoltage
        {
            get { return _maxVoltage; }
            set
            {
                if (_custom)
                    _maxVoltage = value;
            }
        }

        public double DischargedVoltage
        {
            get { return _dischargedVoltage; }
            set
            {
                if (_custom)
                    _dischargedVoltage = value;
            }
        }

        public bool Custom
        {
            get { return _custom; }
        }


        /// <summary>
        /// Builds new instances on every call, so edits to one list's "Other" entry do not reach
        /// another list.
        /// </summary>
        public static List<BatteryType> GetTypes() {
            List<BatteryType> rtnVal = new List<BatteryType>()
            {
                new BatteryType(0, "LiPo", 3.7, 4.2, 3.2),
                new BatteryType(1, "A123/LiFe/LiPO4", 3.3, 3.6, 2.0),
                new BatteryType(2, "NiCad", 1.2, 1.2, 0.9),
                new BatteryType(3, "NiMh", 1.2, 1.2, 0.9),
                new BatteryType(4, "Other", 0.0, 0.0, 0.0)
            };
            return rtnVal;
        }

        public static BatteryType LoadFromName(string name)
        {
            // Keys are case-sensitive, and "A123" maps to the entry named "A123/LiFe/LiPO4", so
            // passing that longer Name matches no case.
            switch (name)
            {
                case "LiPo":
                    return new BatteryType(0, "LiPo", 3.7, 4.2, 3.2);
                case "A123":
                    return new BatteryType(1, "A123/LiFe/LiPO4", 3.3, 3.6, 2.0);
                case "NiCad":
                    return new BatteryType(2, "NiCad", 1.2, 1.2, 0.9);
                case "NiMh":
                    return new BatteryType(3, "NiMh", 1.2, 1.2, 0.9);
                case "Other":
                    return new BatteryType(4, "Other", 0.0, 0.0, 0.0);
            }
            // An unknown key or a null string falls through to here.
            return null;
        }
    }
}
