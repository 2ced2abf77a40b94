using LanreTra.Common;
using LanreTra.ProductData;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LanreTra.UserData
{
    /// <summary>
    /// Component location Comparer
    /// </summary>
    class SortSettingComponentLocation :System.Collections.IComparer
    {
        /// <summary>
        /// Any pair where either item is not a ControllerSettingValue compares as equal, so such
        /// items keep no defined order relative to the rest.
        /// </summary>
        int System.Collections.IComparer.Compare(Object a, Object b)
        {
            if (a is ControllerSettingValue)
            {
                if (b is ControllerSettingValue)
                {
                    // Sorts ascending by Base.Index. Indices 2 and 5 give -3, so the setting with
                    // index 2 comes first.
                    return (((ControllerSettingValue)a).Base.Index) - (((ControllerSettingValue)b).Base.Index);
                }
            }
            return 0;
        }
    }

    /// <summary>
    /// User Controller
    /// </summary>
    public class UserController
    {
        private Controller _baseController;
        private string _currentVersionNumber;
        private FirmwareVersion _currentFirmwareVersion;
        private string _controllerUID;

        // If String Length is 0 it is not available, If it is -1 we are still looking for it
        private int dataLogLength = -1;
        /// <summary>
        /// Starts at -1 like dataLogLength, so a calibration not yet obtained reads as -1 rather
        /// than 0.
        /// </summary>
        private int dataLogCalibration = -1;

        /// <summary>
        /// Creates User Controller from Product Controller
        /// </summary>
        /// <param name="cont">Product Controller</param>
        public UserController(Controller cont)
        {
            // Only the product controller is set here. Version, firmware and UID stay null, and
            // both data-log values stay -1 until assigned.
            this._baseController = cont;
        }

        /// <summary>
        /// Base Controller
        /// </summary>
        public Controller BaseController
        {
            get
            {
                return this._baseController;
            }
            set
            {
                this._baseController = value;
            }
        }

        /// <summary>
        /// Firmware version
        /// </summary>
        public string CurrentVersionNumber
        {
            get
            {
                return this._currentVersionNumber;
            }
            set
            {
                this._currentVersionNumber = value;
            }
        }

        /// <summary>
        /// Current Firmware Version
        /// </summary>
        public FirmwareVersion CurrentFirmwareVersion
        {
            get
            {
                return this._currentFirmwareVersion;
            }
            set
            {
                this._currentFirmwareVersion = value;
            }
        }


        /// <summary>
        /// UID of Controller
        /// </summary>
        public string ControllerUID
        {
            get
            {
                return this._controllerUID;
            }

            set
            {
                this._controllerUID = value;
            }
        }

        /// <summary>
        /// DataLog Max Length
        /// </summary>
        public int DataLogLength
        {
            get
            {
                return this.dataLogLength;
            }

            // No range check is made. The -1 and 0 markers and any other value are stored exactly
            // as given.
            set
            {
                this.dataLogLength = value;
            }
        }

        /// <summary>
        /// DataLog Calibrated value
        /// </summary>
        public int DataLogCalibration
        {
            get
            {
                return this.dataLogCalibration;
            }

            set
            {
                this.dataLogCalibration = value;
            }
        }
    }
}
