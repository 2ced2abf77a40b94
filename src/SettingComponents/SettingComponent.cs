using LanreTra.ProductData;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using LanreTra.UserData;
using System.Drawing.Printing;
using System.Drawing;

namespace LanreTra.SettingComponents {
    /// <summary>
    /// Besides the members each subtype implements, this class holds the factory that picks a
    /// subtype for a setting and the helpers that convert values to and from the controller's byte
    /// layout.
    /// </summary>
    public abstract class SettingComponent {
        #region Static Variables

        /// <summary>
        /// Multirotor mode force update
        /// </summary>
        private static bool multirotorForceUpdate = false;

        /// <summary>
        /// Use to display a value in the print section, offsets the indentation
        /// </summary>
        public static readonly float PRINT_VALUE_OFFSET = 350f;

        /// <summary>
        /// Enable datalogging setting component; 
        /// </summary>
        static private SettingComponent _datalogEn;

        /// <summary>
        /// Datalog frequency setting component;
        /// </summary>
        static private ComboSettingComponent _datalogFreq;

        #endregion

        #region Static Properties

        /// <summary>
        /// Static, so one flag is shared by every component; a change made through any of them is
        /// seen by all.
        /// </summary>
        public static bool MultirotorForceUpdate {
            get {
                return multirotorForceUpdate;
            }
            set {
                multirotorForceUpdate = value;
            }
        }

        /// <summary>
        /// A single shared reference; assigning it again replaces the earlier component for every
        /// reader.
        /// </summary>
        public static SettingComponent DatalogEnabledSettingComp {
            get {
                return _datalogEn;
            }
            set {
                _datalogEn = value;
            }
        }

        /// <summary>
        /// A single shared reference, like the datalog enable component; the last assignment wins.
        /// </summary>
        public static ComboSettingComponent DatalogFreqSettingComp {
            get {
                return _datalogFreq;
            }
            set {
                _datalogFreq = value;
            }
        }

        #endregion

        #region Static Methods

        /// <summary>
        /// Returns null both for component types that have no control here and for any type not
        /// listed, so callers must check the result before using it. setting and setting.Base must
        /// not be null, because the switch reads setting.Base.ComponentType first.
        /// </summary>
        public static SettingComponent GetComponent (Session session, ControllerSettingValue setting) {
            switch (setting.Base.ComponentType) {
                case SettingComponentType.SimpleLabel:
                    return new SimpleLabelComponent(setting);
                case SettingComponentType.SimpleComboBox:
                    return new ComboSettingComponent(setting);
                case SettingComponentType.SimpleCheckBox:
                    return new CheckSettingComponent(setting);
                case SettingComponentType.ReadOnlyCheckBox:
                    // ReadOnlyCheckBox builds the same class as SimpleCheckBox from the setting
                    // alone, so any difference between the two must come from the setting.
                    return new CheckSettingComponent(setting);
                case SettingComponentType.SimpleGroupBox:
                    return new SimpleGroupComponent(session, setting);
                case SettingComponentType.EscSoftwareUpdate:
                return new ESCFirmwareSettingComponent(session, setting);
                case SettingComponentType.VoltageCutoff:
                    return new VoltageCutoffComponent(setting);
                // The three curve types share one class that receives only the setting, so it has
                // to tell them apart from the setting.
                case SettingComponentType.DynamicCurve:
                case SettingComponentType.DynamicCurve1024:
                case SettingComponentType.DynamicCurve16b:
                    return new DynamicCurveSettingComponent(setting);
                case SettingComponentType.Hidden:
                    return new HiddenSettingComponent(setting);
                case SettingComponentType.RequiredHidden:
                    return new RequiredHiddenSettingComponent(setting);
                case SettingComponentType.SetValue:
                    // SetValue builds the same hidden component as Hidden.
                    return new HiddenSettingComponent(setting);
                case SettingComponentType.LinearSpinner:
                    return new LinearSpinnerComponent(setting);
                case SettingComponentType.DyneticSystem:
                    return null;
                case SettingComponentType.GovernorGain:
                    return null;
                case SettingComponentType.BergFreq:
                    return null;
                case SettingComponentType.BergControl:
                    return null;
                case SettingComponentType.BergChannelSlider:
                    return null;
                case SettingComponentType.IndustrialThrottle:
                    return null;
                case SettingComponentType.SequentialMemory:
                    return new SequentialMemoryComboComponent(setting);
                case SettingComponentType.ThunderbirdVoltageCutoff:
                    return null;
                case SettingComponentType.MillisecondDisplayLabel:
                    return new MillisecondDisplayComponent(setting);
                case SettingComponentType.LoggingDataOpperations:
                    return new DataLogOpsComponent(setting, session);
                case SettingComponentType.AdvancedThrottle:
                    // The advanced throttle variants differ only in the format and the four flags
                    // passed here. LongFormat and LongFormatNewEndpoints pass identical arguments,
                    // so they build the same component.
                    return new AdvancedThrottleComponent(setting, AdvancedThrottle.ORIGINAL_PROGRAM_VALS_FORMAT, true, false, false, false);
                case SettingComponentType.FileOperations:
                return new FileOperationsComponent(setting, session);
                case SettingComponentType.ThunderbirdVoltageCutoff2:
                    return null;
                case SettingComponentType.LoggingDataEnabled:
                    return new DataLogEnabledComponent(setting);
                case SettingComponentType.CHEATActivationRange:
                    return new CheatRangeComponent(setting);
                case SettingComponentType.AdvancedThrottleLongFormat:
                    return new AdvancedThrottleComponent(setting, AdvancedThrottle.LONG_PROGRAM_VALS_FORMAT, true, false, false, false);
                case SettingComponentType.AdvancedThrottleLongFormatNewEndpoints:
                    return new AdvancedThrottleComponent(setting, AdvancedThrottle.LONG_PROGRAM_VALS_FORMAT, true, false, false, false);
                case SettingComponentType.TorqueLimit:
                    return new TorqueLimitComponent(setting);
                case SettingComponentType.RiniControlRPM:
                    return null;
                case SettingComponentType.AlarmTemperature:
                    return null;
                case SettingComponentType.AlarmPresets:
                    return null;
                case SettingComponentType.CheckBitfield:
                    return new CheckBitfieldComponent(setting);
                case SettingComponentType.ResetLog:
                    return null;
                case SettingComponentType.AdvancedThrottleLongFormatNewEndpointsMultiRotorNoSimple:
                    return new AdvancedThrottleComponent(setting, AdvancedThrottle.LONG_PLUS_EXTERNAL_GOV_PROGRAM_VALS_FORMAT, false, true, false, false);
                case SettingComponentType.AdvancedThrottleLongFormatNewEndpointsMultiRotor:
                    return new AdvancedThrottleComponent(setting, AdvancedThrottle.LONG_PLUS_EXTERNAL_GOV_PROGRAM_VALS_FORMAT, true, true, false, false);
                case SettingComponentType.AdvancedThrottleLongFormatNewEndpointsMultiRotorExternalGov:
                    return new AdvancedThrottleComponent(setting, AdvancedThrottle.LONG_PLUS_EXTERNAL_GOV_PROGRAM_VALS_FORMAT, true, true, true, false);
                case SettingComponentType.AdvancedThrottleLongFormatNewEndpointsMultiRotor2ExternalGov:
                    return new AdvancedThrottleComponent(setting, AdvancedThrottle.LONG_PLUS_EXTERNAL_GOV_PROGRAM_VALS_FORMAT, true, true, true, true);
                case SettingComponentType.AdvancedThrottleLongFormatNewEndpointsMultiRotorNoSimpleExternalGov:
                    return new AdvancedThrottleComponent(setting, AdvancedThrottle.LONG_PLUS_EXTERNAL_GOV_PROGRAM_VALS_FORMAT, false, true, true, false);
                case SettingComponentType.AdvancedThrottleLongFormatNewEndpointsMultiRotor2NoSimpleExternalGov:
                    return new AdvancedThrottleComponent(setting, AdvancedThrottle.LONG_PLUS_EXTERNAL_GOV_PROGRAM_VALS_FORMAT, false, true, true, true);
                case SettingComponentType.OnTimeLogOpperations:
                    return null;
                case SettingComponentType.RX2Mode:
                    return new RX2ModeComponent(setting);
                case SettingComponentType.MultiRotorEndpoints:
                    return new MultiRotorEndpointComponent(setting);
                case SettingComponentType.ComboCheck:
                    return new ComboCheckSettingComponent(setting);
                case SettingComponentType.LoggingDataEnabledV2:
                    return new DataLogEnabledV2Component(setting);
                case SettingComponentType.TimingEnable:
                    return new TimingEnableComponent(setting);
                case SettingComponentType.TimingRange:
                    return new TimingRangeComponent(setting);
                case SettingComponentType.LoggingDataOpperationsV2:
                    return new DataLogOpsV2Component(setting, session);
                case SettingComponentType.ThrottleOverTime:
                    return new ThrottleOverTimeComponent(setting);
            }
            // Any type not handled above also yields null, so a new component type shows no
            // control until it gets a case here.
            return null;
        }

        /// <summary>
        /// Convert an int into a byte array to be consumed elsewhere
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public static byte[] ToCygnalByte(long val) {
            // Keeps only the low 8 bits, so 0x1234 gives {0x34} and -1 gives {0xFF}.
            return new byte[] { (byte)(val & 0xFF) };
        }

        /// <summary>
        /// Convert an int into a byte array to be consumed elsewhere
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public static byte[] ToCygnalShort(long val, bool bigEndian = true) {
            // Writes the low 16 bits, most significant byte first unless bigEndian is false.
            // 0x1234 gives {0x12, 0x34}, or {0x34, 0x12} little-endian. 0x12345 loses its top bits
            // and gives {0x23, 0x45}.
            byte[] b = new byte[2];
            if(bigEndian) {
                b[0] = (byte)((val >> 8) & 0xFF);
                b[1] = (byte)((val >> 0) & 0xFF);
            } else {
                b[0] = (byte)((val >> 0) & 0xFF);
                b[1] = (byte)((val >> 8) & 0xFF);
            }
            return b;
        }

        /// <summary>
        /// Convert an int into a byte array to be consumed elsewhere
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public static byte[] ToCygnalInt(long val, bool bigEndian = true) {
            // Writes the low 32 bits and drops anything above them. 0x12345678 gives {0x12, 0x34,
            // 0x56, 0x78} big-endian and {0x78, 0x56, 0x34, 0x12} little-endian.
            byte[] b = new byte[4];
            if(bigEndian) {
                b[0] = (byte)((val >> 24) & 0xFF);
                b[1] = (byte)((val >> 16) & 0xFF);
                b[2] = (byte)((val >> 8) & 0xFF);
                b[3] = (byte)((val >> 0) & 0xFF);
            } else {
                b[0] = (byte)((val >> 0) & 0xFF);
                b[1] = (byte)((val >> 8) & 0xFF);
                b[2] = (byte)((val >> 16) & 0xFF);
                b[3] = (byte)((val >> 24) & 0xFF);
            }
            return b;
        }

        /// <summary>
        /// Convert an int into a byte array to be consumed elsewhere
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public static byte[] ToCygnalFloat (long val) {
            return new byte[4];
        }

        /// <summary>
        /// Convert an byte array into a setting value. offset is where in the byte array to push data from.
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static int FromCygnalByte (byte[] data, int offset) {
            // There is no range check here, so offset must lie inside data or the array access
            // throws IndexOutOfRangeException. The result is always 0 to 255.
            return data[offset];
        }

        /// <summary>
        /// Convert an byte array into a setting value. offset is where in the byte array to push data from.
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static int FromCygnalShort (byte[] data, int offset, bool bigEndian = true) {
            // Needs two bytes starting at offset. If they are not there, the method returns 0,
            // which cannot be told apart from a stored zero. The result is unsigned, 0 to 65535:
            // {0x12, 0x34} reads as 0x1234 (4660) big-endian and 0x3412 (13330) little-endian.
            if (offset + 1 < data.Length) {
                if(bigEndian) {
                    return (data[offset] << 8) + data[offset + 1];
                } else {
                    return (data[offset + 1] << 8) + data[offset];
                }
            } else {
                return 0;
            }
        }

        /// <summary>
        /// Convert an byte array into a setting value. offset is where in the byte array to push data from.
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static long FromCygnalInt (byte[] data, int offset, bool bigEndian = true) {
            // Stays 0 when fewer than four bytes remain after offset, which looks the same as a
            // stored zero.
            long val = 0;

            if (offset + 3 < data.Length) {
                if(bigEndian) {
                    for (int i = 0; i < 4; i++) {
                        // Each byte is widened to long before shifting, so a top byte of 0xFF
                        // still gives a positive value: {0xFF, 0, 0, 0} reads as 4278190080 rather
                        // than a negative int.
                        val += (long)data[offset + i] << (8 * (3 - i));
                    }
                } else {
                    for (int i = 0; i < 4; i++) {
                        val += (long)data[offset + i] << (8 * (i));
                    }
                }
            }

            return val;
        }

        /// <summary>
        /// Convert an byte array into a setting value. offset is where in the byte array to push data from.
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static int FromCygnalFloat (byte[] data, int offset) {
            return 0;
        }

        #endregion

        #region Abstract Methods

        /// <summary>
        /// Take the information in a component and convert it to a setting value that can then be acted upon
        /// </summary>
        /// <returns></returns>
        public abstract ControllerSettingValue GetSetting();

        /// <summary>
        /// Update the form text according to the component
        /// </summary>
        public abstract void LocalizeForm();

        public abstract void RealTimeSettingsUpdate();

        public abstract void SetDisabledValue();

        /// <summary>
        /// Update the form according to the real time settings, return true if needs to be added when adding or removing settings
        /// </summary>
        public abstract bool RealTimeUpdate();

        /// <summary>
        /// Update the form according to the memory settings, return true if needs to be added when adding or removing settings
        /// </summary>
        public abstract bool MemoryUpdate();

        /// <summary>
        /// Push options values into bytes for sending to the esc
        /// </summary>
        /// <returns></returns>
        public abstract byte[] GetData();

        /// <summary>
        /// Pull data from memory area of escsettings and push it into the options.
        /// </summary>
        public abstract void SetFromMemoryArea (byte[] memoryArea);

        /// <summary>
        /// Set this component to its default setting
        /// storing, loading, and resetting to default
        /// </summary>
        public abstract void SetDefault();

        /// <summary>
        /// Store this components data inside a settings class to store inside a profile
        /// </summary>
        /// <param name="settings"></param>
        public abstract void StoreSetting (Props settings);

        /// <summary>
        /// Set this components settings to what is in the class that was stored then loaded into a profile
        /// </summary>
        /// <param name="settings"></param>
        public abstract void LoadSetting (Props settings, bool remove);

        /// <summary>
        /// Put the component into a disabled state.
        /// </summary>
        /// <param name="disable"></param>
        public abstract void Disable (bool disable);

        /// <summary>
        /// Return a pipe delimited list of setting keys that are disabled
        /// </summary>
        /// <returns></returns>
        public abstract string GetDisabledSettingKeyList ();

        /// <summary>
        /// Get the object that is used to display this setting on a form.
        /// </summary>
        /// <returns></returns>
        public abstract UserControl GetDisplay ();

        /// <summary>
        /// Print the setting in the form of a shaded box in the print area
        /// </summary>
        /// <param name="e"></param>
        /// <param name="printFont"></param>
        /// <param name="spacing"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public abstract float PrintSetting (PrintPageEventArgs e, Font printFont, float x, float y, float spacing);

        public abstract List<SettingComponent> GetSettingComponents ();

        #endregion
    }
}
