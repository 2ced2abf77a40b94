/*
 * Keeps firmware versions in a dictionary keyed by VersionNumber; FirmwareVersion registers each
 * parsed version here from its own constructor. Lookups return null when nothing matches.
 */
using System.Collections.Generic;

namespace LanreTra.ProductData
{
    public class FirmwareManager
    {
        private readonly Dictionary<string, FirmwareVersion> _versions;

        public Dictionary<string, FirmwareVersion> Versions
        {
            get { return _versions; }
        }

        public FirmwareManager()
        {
            _versions = new Dictionary<string, FirmwareVersion>();
        }

        /// <summary>
        /// Add a firmware to the firmware manager.
        /// </summary>
        /// <param name="fv"></param>
        public void AddFirmwareVersion(FirmwareVersion fv)
        {
            // The first version added under a number wins and later ones with the same number are
            // ignored; VersionNumber must not be null, as Dictionary keys cannot be.
            if (!_versions.ContainsKey(fv.VersionNumber))
                _versions.Add(fv.VersionNumber, fv);
        }

        public int GetCount()
        {
            return _versions.Count;
        }

        /// <summary>
        /// Get the firmware object for a version.
        /// </summary>
        /// <param name="version"></param>
        /// <returns></returns>
        public FirmwareVersion GetVersion(string version)
        {
            if (_versions.ContainsKey(version))
                return _versions[version];
            return null;
        }

        /// <summary>
        /// Among versions whose VersionNumber starts with prefix, returns the one with the highest
        /// CustomerVersionNumberDouble, so candidates at 1.2 and 1.25 give the 1.25 one; ties keep
        /// whichever the dictionary yields first, and no match gives null.
        /// </summary>
        public FirmwareVersion GetDemoVersion(string prefix)
        {
            FirmwareVersion bestVersion = null;
            foreach (FirmwareVersion firmwareVersion in _versions.Values)
            {
                if (firmwareVersion.VersionNumber.StartsWith(prefix))
                {
                    if (bestVersion == null || firmwareVersion.CustomerVersionNumberDouble > bestVersion.CustomerVersionNumberDouble)
                    {
                        bestVersion = firmwareVersion;
                    }
                }
            }

            return bestVersion;
        }
    }
}
