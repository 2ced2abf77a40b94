/*
 * Describes one firmware release of a controller, parsed from a JSON node whose name starts with
 * "S". Each property comes from its own optional sub-value, and the revision is resolved through
 * AppData's RevisionManager, so that must be loaded first. The last step of parsing registers the
 * object with AppData's FirmwareManager under its VersionNumber; nodes without the "S" prefix are
 * neither parsed nor registered. The constructor leaves Settings empty, and
 * CalculateMemoryAreaSizes reduces whatever it holds when called to one size per memory area.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace LanreTra.ProductData
{
    public class FirmwareVersion
    {
        //Firmware Details
        private readonly string _key;
        private readonly Controller _controller;
        private readonly string _versionNumber;
        private readonly string _customerVersionNumber;
        /// <summary>
        /// Numeric form of the customer version, used for ordering in
        /// FirmwareManager.GetDemoVersion; stays 0 when "cv" is missing or cannot be parsed.
        /// </summary>
        private readonly double _customerVersionNumberDouble;
        private readonly string _releaseDate;
        private readonly string _settingGroupKey;
        private readonly int _splashKey;
        private readonly Revision _revision;

        private readonly bool _betaVersion;
        private readonly bool _productionVersion;
        private readonly bool _brokenVersion;
        private readonly bool _milestone;
        private readonly bool _checksum;
        private readonly bool _hotReset;
        private readonly int _tapPagesKey;
        
        /// <summary>
        /// Setting definitions keyed by string; the constructor only creates the empty dictionary.
        /// </summary>
        private readonly Dictionary<string, ControllerSetting> _settings;
        private readonly Dictionary<MemoryArea, int> _memoryAreaSizes;

        /// <summary>
        /// Create from Json.
        /// </summary>
        /// <param name="json"></param>
        /// <param name="c"></param>
        public FirmwareVersion(JsonValue json, Controller c)
        {
            // These flags are set to false before parsing so that any absent pair leaves them
            // false; _checksum and _hotReset reach the same result through their default values.
            this._betaVersion = false;
            this._productionVersion = false;
            this._brokenVersion = false;
            this._milestone = false;
            this._settings = new Dictionary<string, ControllerSetting>();
            this._memoryAreaSizes = new Dictionary<MemoryArea, int>();  
            if (json.Name.StartsWith("S"))
            {
                // Unlike ControllerSetting, the key keeps its "S" prefix.
                this._key = json.Name;
                this._controller = c;
                JsonValue versionPair = json.GetSubValue("v");
                if (versionPair != null)
                {
                    this._versionNumber = versionPair.Value;
                }
                JsonValue customerVersionPair = json.GetSubValue("cv");
                if (customerVersionPair != null)
                {
                    this._customerVersionNumber = customerVersionPair.Value;

                    // Everything except digits and dots is removed and "0" is put in front, so
                    // "v1.25" becomes "01.25", then 1.25. The leading "0" means a version with no
                    // digits, such as "Unknown", parses to 0 instead of failing on an empty string.
                    string customerVersion =
                        "0" + Regex.Replace(_customerVersionNumber, "[^0-9.]", "");

                    // A string that still fails, such as "1.2.3" becoming "01.2.3", is caught and
                    // logged to the console, leaving the numeric version at 0 so construction
                    // continues.
                    try
                    {
                        this._customerVersionNumberDouble = Convert.ToDouble(customerVersion, CultureInfo.InvariantCulture);
                    }
                    catch (Exception)
                    {
                        Console.WriteLine("Failed to Convert Customer Version Number to double");
                    }                 
                }
                JsonValue dateReleasedPair = json.GetSubValue("rd");
                if (dateReleasedPair != null)
                {
                    this._releaseDate = dateReleasedPair.Value;
                }
                JsonValue settingGroupKeyPair = json.GetSubValue("sgk");
                if (settingGroupKeyPair != null)
                {
                    this._settingGroupKey = settingGroupKeyPair.Value;
                }
                JsonValue splashKeyPair = json.GetSubValue("spk");
                if (splashKeyPair != null)
                {
                    this._splashKey = Convert.ToInt32(splashKeyPair.Value);
                }
                JsonValue revisionPair = json.GetSubValue("rv");
                if (revisionPair != null)
                {
                    // Stores whatever RevisionManager returns for the numeric key.
                    this._revision = AppData.Instance.RevisionManager.GetForKey(Convert.ToInt32(revisionPair.Value));
                }
                JsonValue betaPair = json.GetSubValue("bt");
                if (betaPair != null)
                {
                    // Only the exact string "1" sets these flags.
                    this._betaVersion = betaPair.Value.Equals("1");
                }
                JsonValue productionVersionPair = json.GetSubValue("pdn");
                if (productionVersionPair != null)
                {
                    this._productionVersion = productionVersionPair.Value.Equals("1");
                }
                JsonValue brokenPair = json.GetSubValue("bkn");
                if (brokenPair != null)
                {
                    this._brokenVersion = brokenPair.Value.Equals("1");
                }
                JsonValue milestonePair = json.GetSubValue("ms");
                if (milestonePair != null)
                {
                    this._milestone = milestonePair.Value.Equals("1");
                }
                JsonValue checksumPair = json.GetSubValue("cs");
                if (checksumPair != null)
                {
                    this._checksum = checksumPair.Value.Equals("1");
                }
                JsonValue hotResetPair = json.GetSubValue("hr");
                if (hotResetPair != null)
                {
                    this._hotReset = hotResetPair.Value.Equals("1");
                }
                JsonValue tapPagesPair = json.GetSubValue("tp");
                if (tapPagesPair != null)
                {
                    this._tapPagesKey = Convert.ToInt32(tapPagesPair.Value);
                }

                //Add this version to the firmware list
                AppData.Instance.FirmwareManager.AddFirmwareVersion(this);
            }
        }

        #region Setters and Getters

        public string Key
        {
            get { return _key; }
        }

        public Controller Controller
        {
            get { return _controller; }
        }

        public string VersionNumber
        {
            get { return _versionNumber; }
        }

        public string CustomerVersionNumber
        {
            get { return _customerVersionNumber; }
        }

        public double CustomerVersionNumberDouble
        {
            get { return _customerVersionNumberDouble; }
        }

        public string ReleaseDate
        {
            get { return _releaseDate; }
        }

        public bool BetaVersion
        {
            get { return _betaVersion; }
        }

        public bool ProductionVersion
        {
            get { return _productionVersion; }
        }

        public bool BrokenVersion
        {
            get { return _brokenVersion; }
        }

        public bool Milestone
        {
            get { return _milestone; }
        }

        /// <summary>
        /// Reports the value read from the "hr" pair.
        /// </summary>
        public bool CanResetToLink
        {
            get { return this._hotReset; }
        }

        /// <summary>
        /// Get the setting group key for this firmware.
        /// Setting groups group colllections of settings that are essentially the same across different firmwares.
        /// </summary>
        public string SettingGroupKey
        {
            get { return _settingGroupKey; }
        }

        /// <summary>
        /// A broken version is never listed; otherwise a version is hidden only when its customer
        /// version is exactly "Unknown".
        /// </summary>
        public bool ShouldShowInList
        {
            get
            {
                if (_brokenVersion) return false;
                return !_customerVersionNumber.Equals("Unknown");
            }
        }

        public Revision Revision
        {
            get { return this._revision; }
        }

        public int SplashKey
        {
            get
            {
                return this._splashKey;
            }
        }

        public bool Checksum
        {
            get { return _checksum; }
        }

        public int TapPagesKey
        {
            get { return _tapPagesKey; }
        }

        public Dictionary<string, ControllerSetting> Settings
        {
            get { return this._settings; }
        }

        public Dictionary<MemoryArea, int> MemoryAreaSizes
        {
            get { return this._memoryAreaSizes; }
        }
        #endregion

        #region Setting Stuff

        /// <summary>
        /// Records, for each memory area used by the settings, the largest MaxAddress of any
        /// setting in it: settings in one area reaching 10 and 24 give that area 24. Results build
        /// up in the same dictionary across calls and are never reset, so a size can only grow, and
        /// the returned dictionary is the one MemoryAreaSizes exposes.
        /// </summary>
        public Dictionary<MemoryArea, int> CalculateMemoryAreaSizes()
        {
            foreach (ControllerSetting dat in _settings.Values)
            {
                if (!_memoryAreaSizes.ContainsKey(dat.MemoryArea)) _memoryAreaSizes.Add(dat.MemoryArea, 0);
                if (dat.MaxAddress > _memoryAreaSizes[dat.MemoryArea]) _memoryAreaSizes[dat.MemoryArea] = dat.MaxAddress;
            }
            return _memoryAreaSizes;
        }
        #endregion

        public override string ToString()
        {
            // Beta takes precedence over production: "1.25" marked as both gives "1.25(Beta)", and
            // marked as neither gives "1.25".
            return _customerVersionNumber + (_betaVersion ? "(Beta)" : _productionVersion ? "(Prodcution)" : "");
        }
    }
}
