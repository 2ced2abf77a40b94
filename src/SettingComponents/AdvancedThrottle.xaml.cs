/*
 * Edits one advanced-throttle controller setting in a WPF panel: vehicle type, throttle type,
 * governor mode, autorotation, up to four nested sub-setting editors, battery and motor data, and
 * three desired head speeds. GetData packs the controls into a 15- or 17-byte block whose layout
 * depends on the program-values format, and SetFromMemoryArea decodes that layout from a memory
 * image; LoadSetting and StoreSetting do the same through named properties. EnableDisable and
 * UpdateGovModeTypeInfo rerun after each change to gate the controls and refresh head-speed
 * feedback. The _setFromDialog and _disableWarningDialog flags silence change handlers and
 * warnings during programmatic updates.
 */
using LanreTra.ProductData;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace LanreTra.SettingComponents {
    /// <summary>
    /// Interaction logic for AdvancedThrottle.xaml
    /// </summary>
    public partial class AdvancedThrottle : UserControl {

        /// <summary>
        /// Selects the byte layout that GetData writes and SetFromMemoryArea reads. The original
        /// format is 15 bytes with a 24-bit motor field. Both long formats are 17 bytes with a
        /// 32-bit motor field, and the external-governor format also changes how the mode byte is
        /// encoded.
        /// </summary>
        public const int ORIGINAL_PROGRAM_VALS_FORMAT = 0;
        public const int LONG_PROGRAM_VALS_FORMAT = 1;
        public const int LONG_PLUS_EXTERNAL_GOV_PROGRAM_VALS_FORMAT = 2;

        /// <summary>
        /// Owning component. It supplies the session for the nested editors, the setting's options
        /// and sub-settings, the base Address into memory images and the ComponentType used by the
        /// throttle formulas.
        /// </summary>
        private AdvancedThrottleComponent _component;
        /// <summary>
        /// Last value parsed from the battery voltage text box, or -1 until one parses.
        /// CalculateEstimatedThrottle uses it as the pack voltage.
        /// </summary>
        private double _packVoltage = -1;
        /// <summary>
        /// Cell count from the battery dialog, a loaded setting or the battery byte. Only its low 6
        /// bits are packed, so counts above 63 wrap.
        /// </summary>
        private int _numberOfCells = 1;

        /// <summary>
        /// Motor pole count, where -1 means unknown. It is packed as (poles - 2) / 2 in five bits,
        /// so even counts from 2 to 64 round-trip.
        /// </summary>
        private int _poleCount = -1;

        /// <summary>
        /// Built once in Setup. SetFromMemoryArea picks entries by list position, while the combo
        /// handlers and GetData compare IDX values.
        /// </summary>
        private List<VehicleType> _vehicleTypes;
        private List<ThrottleType> _throttleTypes;

        /// <summary>
        /// Nested editors for four sub-settings, chosen by option title keys in Setup. Any of them
        /// stays null when no sub-setting key matches, and GetData then writes 0xFF in its byte.
        /// </summary>
        private SettingComponent _throttleResponse;
        private SettingComponent _governorGain;
        private SettingComponent _initalSpool;
        private SettingComponent _headSpeedChangeRate;

        /// <summary>
        /// Text for the three head-speed Info buttons, filled by HeadSpeedValidate. Entries stay
        /// null until the first validation, so clicks before then show nothing.
        /// </summary>
        string[] _infoMessages = new string[3];
        /// <summary>
        /// Warning text per vehicle type, indexed by VehicleType.IDX, where null means no warning.
        /// The matching displayed flag starts true for null entries and false otherwise, so each
        /// warning appears at most once per panel instance.
        /// </summary>
        private string[] _vehicleTypeWarning;
        private bool[] _vehicleTypeWarningDisplayed;

        /// <summary>
        /// Capability flags from the constructor. They decide which vehicle types, throttle types
        /// and help entries are built.
        /// </summary>
        bool _externalGovAvailable;
        bool _multiRotorAvailable;
        bool _multiRotor2Available;
        int _programValsFormat;
        /// <summary>
        /// Set only when option key 2316 is present. It then adds bit 2 to the mode byte for
        /// multirotors in the external-governor format.
        /// </summary>
        bool _multiRotorBrakeAvailable;

        /// <summary>
        /// Values read from options with keys 774, 1980 and 1981. SetDefault applies the two
        /// default indexes to the vehicle and throttle combo boxes.
        /// </summary>
        string _heliModeDisablesList;
        int _defaultVehicleType;
        int _defaultThrottleType;

        /// <summary>
        /// While true, VehicleType_SelectionChanged shows no vehicle-type warning. SetDefault,
        /// LoadSetting and SetFromMemoryArea raise it so their programmatic selections stay silent.
        /// </summary>
        bool _disableWarningDialog;
        /// <summary>
        /// _eSpeed1 to 3 are the three 16-bit values behind the desired head speeds, written high
        /// byte first to bytes 3 to 8. _lastChecked is the governor radio that Gov_Changed restores
        /// when it rejects a new choice.
        /// </summary>
        int _eSpeed1, _eSpeed2, _eSpeed3;
        RadioButton _lastChecked = null;

        /// <summary>
        /// Raised around programmatic writes to the battery and head-speed text boxes. The change
        /// handlers then neither recompute _eSpeed values from rounded text nor overwrite
        /// _cellVoltage.
        /// </summary>
        private bool _setFromDialog = false;
        private BatteryType _batteryType;
        private double _cellVoltage;
        /// <summary>
        /// Motor and gearing data from the motor dialog, a loaded setting or the packed motor
        /// field. Pinion and spur are not in the packed field, so decoding from memory sets them to
        /// 0.
        /// </summary>
        private double _ratio;
        private int _pinion;
        private int _mainGear;
        private int _kv;

        /// <summary>
        /// Completion flags. _vehicleSetupComplete is kept as the AND of the other two, and it
        /// gates head-speed entry and the Set RPM governor mode.
        /// </summary>
        private bool _batterySetupComplete = false;
        private bool _motorSetupComplete = false;
        private bool _vehicleSetupComplete = false;

        /// <summary>
        /// Parallel arrays indexed 0 to 2 by head-speed slot, so HeadSpeedValidate updates the
        /// right label and Info button.
        /// </summary>
        private Button[] _infoButtons;
        private Label[] _headLabels;

        /// <summary>
        /// Order matters here. InitializeComponent creates the named controls that Setup fills, and
        /// Setup reads the default indexes and builds the vehicle list before SetDefault selects
        /// them. Selecting the default vehicle rebuilds the throttle list, so the default throttle
        /// index counts within that filtered list.
        /// </summary>
        public AdvancedThrottle(AdvancedThrottleComponent component, int programValsFormat, bool govSimpleAvailable, bool multiRotorAvailable, bool externalGovAvailable, bool multiRotor2Available) {
            _component = component;
            _externalGovAvailable = externalGovAvailable;
            _multiRotorAvailable = multiRotorAvailable;
            _multiRotor2Available = multiRotor2Available;
            _programValsFormat = programValsFormat;
            InitializeComponent();
            Setup();
            LocalizeForm();
            SetDefault();
        }

        public void Setup() {

            // The vehicle types returned depend on the multirotor and external-governor
            // capabilities.
            _vehicleTypes = VehicleType.GetAll(_multiRotorAvailable, _externalGovAvailable);

            // Three leading nulls give the first three vehicle types no warning. The optional
            // warnings follow in the same order as the optional vehicle types, so positions match
            // IDX when both capabilities are present.
            ArrayList vehicleTypeWarningList = new ArrayList();
            vehicleTypeWarningList.Add(null);
            vehicleTypeWarningList.Add(null);
            vehicleTypeWarningList.Add(null);
            if (_multiRotorAvailable) {
                vehicleTypeWarningList.Add(AppData.Instance.MultiLang.GetStringByID("MultiRotorWarning"));
            }
            if (_externalGovAvailable) {
                vehicleTypeWarningList.Add(AppData.Instance.MultiLang.GetStringByID("ExternalGovernorWarning"));
            }
            _vehicleTypeWarning = (string[])vehicleTypeWarningList.ToArray(typeof(string));

            _vehicleTypeWarningDisplayed = new bool[_vehicleTypeWarning.Length];
            for (int i = 0; i < _vehicleTypeWarning.Length; i++) {
                if (_vehicleTypeWarning[i] == null) {
                    _vehicleTypeWarningDisplayed[i] = true;
                } else {
                    _vehicleTypeWarningDisplayed[i] = false;//show on first use
                }
            }

            // The second multirotor capability controls which throttle types are returned, and the
            // reduced-latency help entry below is added under the same flag.
            _throttleTypes = ThrottleType.GetAll(_multiRotor2Available);

            // Options are walked in ascending value order. Keys 723 to 726 name the sub-setting
            // key for each of four editor slots, and the later keys record defaults and flags.
            string[] configOptions = new string[4] { "", "", "", "" };
            foreach (ControllerSettingOption option in _component.Setting.Base.Options.OrderBy(o => o.Value)) {
                if (option.Title.Key == 723) {
                    configOptions[0] = option.Value.ToString();
                } else if (option.Title.Key == 724) {
                    configOptions[1] = option.Value.ToString();
                } else if (option.Title.Key == 725) {
                    configOptions[2] = option.Value.ToString();
                } else if (option.Title.Key == 726) {
                    configOptions[3] = option.Value.ToString();
                } else if (option.Title.Key == 774) {
                    _heliModeDisablesList = option.DisablesSettings;
                } else if (option.Title.Key == 1980) {
                    _defaultVehicleType = (int)option.Value;
                } else if (option.Title.Key == 1981) {
                    _defaultThrottleType = (int)option.Value;
                } else if (option.Title.Key == 2316) {
                    // Option 2316 replaces the warning at index 3 with the brake variant and
                    // enables the multirotor brake bit in GetData.
                    _vehicleTypeWarning[3] = AppData.Instance.MultiLang.GetStringByID("MultiRotorWarningBrakeEnabled");
                    _multiRotorBrakeAvailable = true;
                }
            }

            // Each sub-setting whose key matches a slot gets its own editor, shown in that slot's
            // grid. Sub-settings that match no slot are ignored.
            foreach (ControllerSetting def in _component.Setting.Base.SubSettings) {
                if (def.Key.Equals(configOptions[0])) {
                    _throttleResponse = SettingComponent.GetComponent(_component.Session, new ControllerSettingValue(def));
                    grdThotRes.Children.Add(_throttleResponse.GetDisplay());
                } else if (def.Key.Equals(configOptions[1])) {
                    _governorGain = SettingComponent.GetComponent(_component.Session, new ControllerSettingValue(def));
                    grdGovGain.Children.Add(_governorGain.GetDisplay());
                } else if (def.Key.Equals(configOptions[2])) {
                    _initalSpool = SettingComponent.GetComponent(_component.Session, new ControllerSettingValue(def));
                    grdHSRC.Children.Add(_initalSpool.GetDisplay());
                } else if (def.Key.Equals(configOptions[3])) {
                    _headSpeedChangeRate = SettingComponent.GetComponent(_component.Session, new ControllerSettingValue(def));
                    grdInitSpool.Children.Add(_headSpeedChangeRate.GetDisplay());
                }
            }

            _infoButtons = new Button[3];
            _infoButtons[0] = btnHeadSpeed1;
            _infoButtons[1] = btnHeadSpeed2;
            _infoButtons[2] = btnHeadSpeed3;

            _headLabels = new Label[3];
            _headLabels[0] = lblHeadSpeed1Help;
            _headLabels[1] = lblHeadSpeed2Help;
            _headLabels[2] = lblHeadSpeed3Help;

            // Initial revert target for Gov_Changed, used until a governor choice has been
            // accepted.
            _lastChecked = rbSimpleGov;

            // Each item carries its VehicleType in Tag, and all selection code reads the type back
            // from Tag. This lets LocalizeForm rewrite Content freely.
            foreach (VehicleType vt in _vehicleTypes) {
                ComboBoxItem item = new ComboBoxItem();
                item.Tag = vt;
                item.Content = AppData.Instance.MultiLang.GetStringByID(vt.MLID);
                cbVehicleType.Items.Add(item);
            }

            MultiLang multiLang = AppData.Instance.MultiLang;

            // Help entries are added for all five vehicle kinds, whichever types the combo box
            // actually offers.
            List<OptionHelp> vtHelp = new List<OptionHelp>();
            vtHelp.Add(new OptionHelp(multiLang.GetEntryByID("Airplane"), multiLang.GetEntryByID("AirplaneTxt")));
            vtHelp.Add(new OptionHelp(multiLang.GetEntryByID("Helicopter"), multiLang.GetEntryByID("HelicopterTxt")));
            vtHelp.Add(new OptionHelp(multiLang.GetEntryByID("ControlLine"), multiLang.GetEntryByID("ControlLineTxt")));
            vtHelp.Add(new OptionHelp(multiLang.GetEntryByID("MultiRotor"), multiLang.GetEntryByID("MultiRotorTxt")));
            vtHelp.Add(new OptionHelp(multiLang.GetEntryByID("ExternalGovernor"), multiLang.GetEntryByID("ExternalGovernorTxt")));
            grdHelpVehType.Children.Add(new HelpControl("vt", multiLang.GetEntryByID("VehicleType"), multiLang.GetEntryByID("VehicleTypeHelp"), vtHelp));

            List<OptionHelp> ttHelp = new List<OptionHelp>();
            ttHelp.Add(new OptionHelp(multiLang.GetEntryByID("AutoCalEndpoints"), multiLang.GetEntryByID("AutoCalTxt")));
            ttHelp.Add(new OptionHelp(multiLang.GetEntryByID("FixedEndpoints"), multiLang.GetEntryByID("FixedEndpointsTxt")));
            ttHelp.Add(new OptionHelp(multiLang.GetEntryByID("GovernorMode"), multiLang.GetEntryByID("GovernorModeTxt")));
            if (_multiRotor2Available) {
                ttHelp.Add(new OptionHelp(multiLang.GetEntryByID("ReducedLatency"), multiLang.GetEntryByID("ReducedLatencyTxt")));
            }
            grdHelpThrotType.Children.Add(new HelpControl("tt", multiLang.GetEntryByID("ThrottleType"), multiLang.GetEntryByID("ThrottleTypeHelp"), ttHelp));

            List<OptionHelp> gtHelp = new List<OptionHelp>();
            gtHelp.Add(new OptionHelp(multiLang.GetEntryByID("SimpleGovernorMode"), multiLang.GetEntryByID("SimpleGovHelp")));
            gtHelp.Add(new OptionHelp(multiLang.GetEntryByID("GovernorLow"), multiLang.GetEntryByID("GovLowHelp")));
            gtHelp.Add(new OptionHelp(multiLang.GetEntryByID("GovernorHigh"), multiLang.GetEntryByID("GovHighHelp")));
            gtHelp.Add(new OptionHelp(multiLang.GetEntryByID("SetRPM"), multiLang.GetEntryByID("FixedRPMHelp")));
            grdHelpGovType.Children.Add(new HelpControl("gt", multiLang.GetEntryByID("GovernorType"), multiLang.GetEntryByID("GovTypeHelp"), gtHelp));

            grdHelpAutoRot.Children.Add(new HelpControl("AutoRot", multiLang.GetEntryByID("AutoRotationEnabled"), multiLang.GetEntryByID("AutoRotateHelp"), null));

            grdBatteryVoltageHelp.Children.Add(new HelpControl("bv", multiLang.GetEntryByID("NominalBatteryVoltage"), multiLang.GetEntryByID("BatteryHelp"), null));
            grdMotorAndGearingHelp.Children.Add(new HelpControl("mag", multiLang.GetEntryByID("MotorandGearing"), multiLang.GetEntryByID("MotorHelp"), null));
            grdHeadSpeedsHeaderHelp.Children.Add(new HelpControl("hs", multiLang.GetEntryByID("DesiredHeadSpeeds"), multiLang.GetEntryByID("HeadSpeadHelp"), null));
        }

        /// <summary>
        /// Rewrites every visible string for the current language, including combo items (from
        /// their tagged types) and the nested editors. The head-speed help labels are reset to the
        /// unknown-throttle text, so computed feedback disappears until the next validation.
        /// </summary>
        public void LocalizeForm() {
            MultiLang multiLang = AppData.Instance.MultiLang;

            lblVehicleType.Content = multiLang.GetStringByID("VehicleType");
            foreach (ComboBoxItem item in cbVehicleType.Items) {
                VehicleType vt = item.Tag as VehicleType;
                if (vt != null) {
                    item.Content = multiLang.GetStringByID(vt.MLID);
                }
            }

            lblThrottleType.Content = multiLang.GetStringByID("ThrottleType");
            foreach (ComboBoxItem item in cbThrottleType.Items) {
                ThrottleType tt = item.Tag as ThrottleType;
                if (tt != null) {
                    item.Content = multiLang.GetStringByID(tt.MLID);
                }
            }

            gbGovMode.Header = multiLang.GetStringByID("GovernorMode");
            gBSettingGovMode.Header = multiLang.GetStringByID("SettingsforGovernorMode");
            rbSimpleGov.Content = multiLang.GetStringByID("Simple");
            rbGovLow.Content = multiLang.GetStringByID("GovernorLow");
            rbGovHigh.Content = multiLang.GetStringByID("GovernorHigh");
            rbGovSetRPM.Content = multiLang.GetStringByID("SetRPM2");

            cbxAutoRotEn.Content = multiLang.GetStringByID("AutoRotationEnabled");

            // Null-conditional calls, because any nested editor may be absent.
            _throttleResponse?.LocalizeForm();
            _initalSpool?.LocalizeForm();
            _governorGain?.LocalizeForm();
            _headSpeedChangeRate?.LocalizeForm();

            gbVehicleSetup.Header = multiLang.GetStringByID("VehicleSetupInformation");
            lblRequiredHeader.Content = multiLang.GetStringByID("RequiredSettingsfor");
            
            lblBatteryVoltage.Content = multiLang.GetStringByID("BatteryPackVoltage");
            btnBatteyVoltage.Content = multiLang.GetStringByID("CalculateBatteryVoltage");

            lblMotorAndGearing.Content = multiLang.GetStringByID("MotorandGearing");
            btnMotorAndGearing.Content = multiLang.GetStringByID("EnterMotorGearingInformation");

            lblHeadSpeedsHeader.Content = multiLang.GetStringByID("DesiredHeadSpeeds");

            btnHeadSpeed1.Content = multiLang.GetStringByID("Info");
            lblHeadSpeed1Help.Content = multiLang.GetStringByID("ApproximateThrottleInput") + ": " + multiLang.GetStringByID("Unknown");
           
            btnHeadSpeed2.Content = multiLang.GetStringByID("Info");
            lblHeadSpeed2Help.Content = multiLang.GetStringByID("ApproximateThrottleInput") + ": " + multiLang.GetStringByID("Unknown");

            btnHeadSpeed3.Content = multiLang.GetStringByID("Info");
            lblHeadSpeed3Help.Content = multiLang.GetStringByID("ApproximateThrottleInput") + ": " + multiLang.GetStringByID("Unknown");
        }

        /// <summary>
        /// Disables the whole panel with its children. The per-control rules from EnableDisable
        /// apply again once it is re-enabled.
        /// </summary>
        public void Disable(bool disable) {
            IsEnabled = !disable;
        }

        /// <summary>
        /// Builds the program-values block. The mode byte comes from the selected vehicle type,
        /// throttle type and governor radios, and the head-speed values are zeroed unless a
        /// non-simple governor mode is active. The motor and battery fields fall back to 0xFF when
        /// their setup is incomplete or out of range.
        /// </summary>
        public byte[] GetData() {
            byte[] data = null;
            int mode = 0;

            VehicleType vt = null;
            ThrottleType tt = null;

            // The Tag-based lookup leaves vt or tt null when nothing is selected.
            if (cbVehicleType.SelectedItem != null) {
                ComboBoxItem item = cbVehicleType.SelectedItem as ComboBoxItem;
                if (item != null && item.Tag != null) {
                    VehicleType tvt = item.Tag as VehicleType;
                    if (tvt != null) {
                        vt = tvt;
                    }
                }
            }

            if (cbThrottleType.SelectedItem != null) {
                ComboBoxItem item = cbThrottleType.SelectedItem as ComboBoxItem;
                if (item != null && item.Tag != null) {
                    ThrottleType ttt = item.Tag as ThrottleType;
                    if (ttt != null) {
                        tt = ttt;
                    }
                }
            }

            // Original and long formats use one flag bit per feature. Example: helicopter,
            // governed throttle, Low governor and autorotation set bits 1, 3 and 4, so mode is 2 +
            // 8 + 16 = 26 (0x1A).
            if (_programValsFormat == ORIGINAL_PROGRAM_VALS_FORMAT || _programValsFormat == LONG_PROGRAM_VALS_FORMAT) {
                if (tt != null && tt.IDX == 1) { //brake type; highest bit
                    mode |= 1;
                }

                if ((vt != null && vt.IDX == 1) || (vt.IDX == 2)) { //heli or control line
                    mode |= 1 << 1;
                }
                if (vt != null && vt.IDX != 1) {//Not  heli
                    mode |= 1 << 2;
                }

                if (vt != null && vt.IDX == 1) { //heli is autorot
                    if (cbxAutoRotEn.IsChecked == true) {
                        mode |= 1 << 3;
                    }
                }

                // Only the first checked radio counts, and the four governor choices map to bits 4
                // to 7.
                if (tt != null && tt.IDX == 3) {//governed throttle
                    if (rbGovLow.IsChecked == true) {
                        mode |= 1 << 4;
                    } else if (rbGovHigh.IsChecked == true) {
                        mode |= 1 << 5;
                    }
                    else if (rbGovSetRPM.IsChecked == true) {
                        mode |= 1 << 6;
                    }
                    else if (rbSimpleGov.IsChecked == true) {
                        mode |= 1 << 7;  //lowest bit
                    }
                }
            } else if (_programValsFormat == LONG_PLUS_EXTERNAL_GOV_PROGRAM_VALS_FORMAT) {
                // The external-governor format describes the vehicle in bits 0 to 4 and uses bits
                // 5 to 7 as a three-bit governor code. Example: helicopter, governed, High, no
                // autorotation gives bit 1 plus 0x20 | 0x80, so mode is 0xA2.
                if (tt != null && tt.IDX == 1) { //brake type; highest bit
                    mode |= 1;
                }

                if ((vt.IDX == 1) || (vt != null && vt.IDX == 2) || (vt != null && vt.IDX == 4)) { //heli or control line or external
                    mode |= 1 << 1;
                }

                // Bit 2 is set for airplane and control line, and for multirotor only when option
                // 2316 enabled the brake.
                if ((vt != null && vt.IDX == 0) || (vt != null && vt.IDX == 2) || (vt != null && vt.IDX == 3 && _multiRotorBrakeAvailable)) { //airplane or control line or multirotor(with brake)
                    mode |= 1 << 2;
                }

                if ((vt != null && vt.IDX == 1) || (vt != null && vt.IDX == 4)) { //heli or  external is autorot
                    if (cbxAutoRotEn.IsChecked == true) {
                        mode |= 1 << 3;
                    }
                }

                // SetFromMemoryArea recognises these vehicle types from the low five bits (16 or
                // 20 for multirotor, 18 or 26 for external governor) and reads bits 6 and 7 for
                // the multirotor throttle choice.
                if ((vt != null && vt.IDX == 3) || (vt != null && vt.IDX == 4)) { //multirotor is telemetry governor
                    mode |= 1 << 4;
                    if (tt != null && tt.IDX == 3) {//governed throttle
                        mode |= 1 << 6;
                    }
                }

                // Three-bit governor code in bits 5 to 7: Simple 001, Low 011, High 101, Set RPM
                // 111. These match the 0xe0 masks in SetFromMemoryArea.
                if (tt != null && tt.IDX == 3) {//governed throttle
                    if (rbSimpleGov.IsChecked == true) {
                        mode |= 1 << 5;  //lowest bit
                    } else if (rbGovLow.IsChecked == true) {
                        mode |= 1 << 5 | 1 << 6;
                    } else if (rbGovHigh.IsChecked == true) {
                        mode |= 1 << 5 | 1 << 7;
                    } else if (rbGovSetRPM.IsChecked == true) {
                        mode |= 1 << 5 | 1 << 6 | 1 << 7;
                    }
                }
            }

            // Head-speed values only matter for governed throttle in a non-simple mode. Otherwise
            // the stored values are cleared, so bytes 3 to 8 are written as zero.
            if ((tt != null && tt.IDX == 3) && (rbSimpleGov.IsChecked != true)) {
            } else {
                _eSpeed1 = _eSpeed2 = _eSpeed3 = 0;
            }

            if (_programValsFormat == ORIGINAL_PROGRAM_VALS_FORMAT) {
                // Original layout, 15 bytes: 0 throttle response, 1 governor gain, 2 mode, 3 to 8
                // three 16-bit values, 9 and 10 the other two nested editors, 11 to 13 the motor
                // field, 14 the battery byte. Absent editors write 0xFF.
                data = new byte[15];
                if (_throttleResponse == null) {
                    data[0] = 0xFF;
                } else {
                    data[0] = _throttleResponse.GetData()[0];
                }
                if (_governorGain == null) {
                    data[1] = 0xFF;
                } else {
                    data[1] = _governorGain.GetData()[0];
                }
                data[2] = (byte)mode;

                // High byte first. Example: 259 gives 0x01 then 0x03.
                data[3] = (byte)(_eSpeed1 / 256);
                data[4] = (byte)(_eSpeed1 % 256);
                data[5] = (byte)(_eSpeed2 / 256);
                data[6] = (byte)(_eSpeed2 % 256);
                data[7] = (byte)(_eSpeed3 / 256);
                data[8] = (byte)(_eSpeed3 % 256);

                if (_initalSpool == null) {
                    data[9] = 0xFF;
                } else {
                    data[9] = _initalSpool.GetData()[0];
                }

                if (_headSpeedChangeRate == null) {
                    data[10] = 0xFF;
                } else {
                    data[10] = _headSpeedChangeRate.GetData()[0];
                }

                if (_motorSetupComplete) {
                    // Kv rounds to the nearest step of 50. Example: 1200 gives 1225 / 50 = 24, and
                    // 1224 also gives 24.
                    int encKv = (_kv + 25) / 50;

                    int encPoles = (_poleCount - 2) / 2;

                    // Ratio is fixed point with 8 fraction bits, so 10.5 gives 2688 (0xA80). The
                    // small addend lifts values that fall just below a step.
                    int encRatio = (int)((_ratio * 256) + 0.00195);

                    //check max only because min value(s) are covered
                    if (encRatio > 4095 || encPoles > 31 || encKv > 127) {
                        // A value that overflows its width marks the whole motor field as unset
                        // rather than being cut to fit.
                        data[11] = data[12] = data[13] = 0xFF;
                    } else {
                        // Packs kv into bits 17 to 23, poles into bits 12 to 16 and ratio into
                        // bits 0 to 11 of a 24-bit value. Example: kv 1200, 10 poles and ratio
                        // 10.5 give 24, 4 and 0xA80, so the bytes are 0x30, 0x4A and 0x80.
                        data[11] = (byte)(((encKv << 1) | (encPoles >> 4)) & 0xff);
                        data[12] = (byte)(((encPoles << 4) | (encRatio >> 8)) & 0xff);
                        data[13] = (byte)(encRatio & 0xff);
                    }
                } else {
                    data[11] = data[12] = data[13] = 0xFF;
                }
                // The battery byte comes last in this layout; see GetBatterySetupByte for its
                // encoding.
                data[14] = GetBatterySetupByte();
            } else if (_programValsFormat == LONG_PROGRAM_VALS_FORMAT || _programValsFormat == LONG_PLUS_EXTERNAL_GOV_PROGRAM_VALS_FORMAT) {
                // Long layouts, 17 bytes: bytes 0 to 10 as in the original layout, 11 to 14 a
                // 32-bit motor field, 15 the battery byte, and 16 fixed at 0xFF.
                data = new byte[17];
                if (_throttleResponse == null) {
                    data[0] = 0xFF;
                } else {
                    data[0] = _throttleResponse.GetData()[0];
                }
                if (_governorGain == null) {
                    data[1] = 0xFF;
                } else {
                    data[1] = _governorGain.GetData()[0];
                }
                data[2] = (byte)mode;

                data[3] = (byte)(_eSpeed1 / 256);
                data[4] = (byte)(_eSpeed1 % 256);
                data[5] = (byte)(_eSpeed2 / 256);
                data[6] = (byte)(_eSpeed2 % 256);
                data[7] = (byte)(_eSpeed3 / 256);
                data[8] = (byte)(_eSpeed3 % 256);

                if (_initalSpool == null) {
                    data[9] = 0xFF;
                } else {
                    data[9] = _initalSpool.GetData()[0];
                }

                if (_headSpeedChangeRate == null) {
                    data[10] = 0xFF;
                } else {
                    data[10] = _headSpeedChangeRate.GetData()[0];
                }

                if (_motorSetupComplete) {
                    // Kv rounds to the nearest 5, so 1200 gives 1202.5 / 5 = 240. The largest kv
                    // that SetupMotor allows for these formats, 10235, encodes to exactly 2047,
                    // the 11-bit maximum.
                    int encKv = (int)((2.5 + _kv) / 5);
                    int encPoles = (_poleCount - 2) / 2;
                    // Ratio uses 11 fraction bits, so 10.5 gives 21504 (0x5400). Sixteen bits hold
                    // ratios below 32.
                    int encRatio = (int)((_ratio * 2048) + 0.0004875);

                    //check max only because min value(s) are covered
                    if (encRatio > 0xFFFF || encPoles > 31 || encKv >2047) {
                        data[11] = data[12] = data[13] = data[14] = 0xFF;
                    } else {
                        // Kv goes in bits 21 to 31, poles in bits 16 to 20 and ratio in bits 0 to
                        // 15. Example: kv 1200, 10 poles and ratio 10.5 give 240, 4 and 0x5400, so
                        // the bytes are 0x1E, 0x04, 0x54 and 0x00.
                        data[11] = (byte)((encKv >> 3) & 0xff);
                        data[12] = (byte)(((encKv << 5) | encPoles) & 0xff);
                        data[13] = (byte)((encRatio >> 8) & 0xff);
                        data[14] = (byte)(encRatio & 0xff);
                    }
                } else {
                    data[11] = data[12] = data[13] = data[14] = 0xFF;
                }
                data[15] = GetBatterySetupByte();
                data[16] = 0xFF; // Future expansion
            }
            return data;
        }

        /// <summary>
        /// The top two bits pick the battery class and the low six bits hold the cell count: type
        /// index 0 uses 0x00, 1 uses 0x40, and 2 and 3 share 0x80, so index 1 with 6 cells gives
        /// 0x46. Other types store the text box voltage in rounded steps of 1.5, so 22.2 gives
        /// 22.95 / 1.5 = 15, which is 0xCF. An incomplete battery setup gives 0xFF.
        /// </summary>
        private byte GetBatterySetupByte() {
            byte data = 0;
            if (_batterySetupComplete) {
                int val = 0;
                if (_batteryType.Index == 0) {
                    val |= _numberOfCells & 0x3F;
                } else if (_batteryType.Index == 1) {
                    val = 0x40;
                    val |= _numberOfCells & 0x3F;
                } else if (_batteryType.Index == 2 || (_batteryType.Index == 3)) {
                    val = 0x80;
                    val |= _numberOfCells & 0x3F;
                } else {
                    val = 0xC0;
                    val |= (((int)((double.Parse(tbxBatteryVoltage.Text) + 0.75) / 1.5)) & 0x3F);
                }
                data = (byte)val;
            } else {
                data = 0xFF;
            }
            return data;
        }

        /// <summary>
        /// Restores the panel from named properties. Completion flags are cleared first and set
        /// again only when battery or motor properties are present. Any failure resets to defaults
        /// and rethrows as a generic exception; the finally block still recomputes the combined
        /// flag, reruns EnableDisable and re-enables vehicle warnings.
        /// </summary>
        public void LoadSetting(Props settings, bool remove) {
            _disableWarningDialog = true;
            _vehicleSetupComplete = _batterySetupComplete = _motorSetupComplete = false;
            _throttleResponse.LoadSetting(settings, remove);
            _governorGain.LoadSetting(settings, remove);
            _initalSpool.LoadSetting(settings, remove);
            _headSpeedChangeRate.LoadSetting(settings, remove);
            try {
                // Selection is by displayed text, the same localized text StoreSetting writes. The
                // vehicle type is set first so the throttle list is already filtered when the
                // throttle text is matched.
                cbVehicleType.Text = settings.GetProperty("Vehicle Type");
                cbThrottleType.Text = settings.GetProperty("Throttle Type");
                if (settings.GetProperty("Vehicle Setup - Battery Type") != null) {
                    // A present battery type property marks a saved battery setup. Cell voltage
                    // and gear ratio are parsed with the invariant culture.
                    _setFromDialog = true;
                    _batteryType = BatteryType.LoadFromName(settings.GetProperty("Vehicle Setup - Battery Type"));
                    _cellVoltage = Convert.ToDouble(settings.GetProperty("Vehicle Setup - Cell Voltage"), CultureInfo.InvariantCulture);
                    _numberOfCells = int.Parse(settings.GetProperty("Vehicle Setup - Number of Cells"));
                    tbxBatteryVoltage.Text = settings.GetProperty("Vehicle Setup - Battery Voltage");
                    _setFromDialog = false;
                    _batterySetupComplete = true;
                } else {
                    // Without saved battery data the cell count drops to -1 and the voltage text
                    // gets a non-numeric marker, which cannot parse as a voltage.
                    _setFromDialog = true;
                    _batteryType = null;
                    _numberOfCells = -1;
                    tbxBatteryVoltage.Text = "???";
                    _setFromDialog = false;
                }

                if (settings.GetProperty("Vehicle Setup - Gear Ratio") != null) {
                    _setFromDialog = true;
                    _ratio = Convert.ToDouble(settings.GetProperty("Vehicle Setup - Gear Ratio"), CultureInfo.InvariantCulture);
                    _pinion = Convert.ToInt32(settings.GetProperty("Vehicle Setup - Pinion"));
                    _mainGear = Convert.ToInt32(settings.GetProperty("Vehicle Setup - Spur"));
                    _kv = Convert.ToInt32(settings.GetProperty("Vehicle Setup - Motor Kv"));
                    _poleCount = int.Parse(settings.GetProperty("Vehicle Setup - Motor Number of Poles"));

                    // Head speeds are written while _setFromDialog is raised, so they are
                    // displayed without recomputing the stored values.
                    tbxHeadSpeed1.Text = settings.GetProperty("Desired Head Speed 1");
                    tbxHeadSpeed2.Text = settings.GetProperty("Desired Head Speed 2");
                    tbxHeadSpeed3.Text = settings.GetProperty("Desired Head Speed 3");
                    _setFromDialog = false;

                    _motorSetupComplete = true;
                } else {
                    _ratio = _pinion = _mainGear = _kv = 0;
                    tbxHeadSpeed1.Text = tbxHeadSpeed2.Text = tbxHeadSpeed3.Text = "";
                    _poleCount = -1;
                }
                _vehicleSetupComplete = _motorSetupComplete && _batterySetupComplete;
                // All four governor radios are set from the same property. A value matching none
                // of Simple, High, Low and Fixed leaves every radio unchecked.
                rbSimpleGov.IsChecked = settings.GetProperty("Governor Mode Type").ToUpper().Equals("SIMPLE");
                rbGovHigh.IsChecked = settings.GetProperty("Governor Mode Type").ToUpper().Equals("HIGH");
                rbGovLow.IsChecked = settings.GetProperty("Governor Mode Type").ToUpper().Equals("LOW");
                rbGovSetRPM.IsChecked = settings.GetProperty("Governor Mode Type").ToUpper().Equals("FIXED");
                cbxAutoRotEn.IsChecked = settings.GetProperty("Auto Rotate Enabled").ToUpper().Equals("TRUE");
            } catch (Exception) {
                SetDefault();
                throw new System.Exception("Invalid Vehicle Setup Data");
            } finally {
                _setFromDialog = false;
                _vehicleSetupComplete = _motorSetupComplete && _batterySetupComplete;
                EnableDisable();
                _disableWarningDialog = false;
            }
        }

        public bool MemoryUpdate() {
            return true;
        }

        public void RealTimeSettingsUpdate() {
        }
        public bool RealTimeUpdate() {
            return false;//never need to update the databypte
        }

        /// <summary>
        /// Returns to the option-supplied vehicle and throttle indexes, Low governor and
        /// autorotation off. Battery and motor setup are marked incomplete and each existing nested
        /// editor is reset, with warnings suppressed throughout.
        /// </summary>
        public void SetDefault() {
            _disableWarningDialog = true;
            _batterySetupComplete = _motorSetupComplete = _vehicleSetupComplete = false;
            tbxBatteryVoltage.Text = AppData.Instance.MultiLang.GetStringByID("na");
            cbVehicleType.SelectedIndex = _defaultVehicleType;
            cbThrottleType.SelectedIndex = _defaultThrottleType;
            rbGovLow.IsChecked = true;
            cbxAutoRotEn.IsChecked = false;
            if (_throttleResponse != null) _throttleResponse.SetDefault();
            if (_governorGain != null) _governorGain.SetDefault();
            if (_initalSpool != null) _initalSpool.SetDefault();
            if (_headSpeedChangeRate != null) _headSpeedChangeRate.SetDefault();

            _disableWarningDialog = false;
        }

        public void SetDisabledValue() {
        }

        /// <summary>
        /// Decodes the layout GetData writes, starting at the setting's base Address in a full
        /// memory image. The mode byte at offset 2 selects vehicle and throttle types, and the
        /// motor and battery fields restore the vehicle setup. For governor modes, the 16-bit
        /// values at offsets 3 to 8 are turned back into head speeds; nested editors then read
        /// their own bytes, and EnableDisable applies the usual gating.
        /// </summary>
        public void SetFromMemoryArea(byte[] memoryArea) {
            int controlMode = memoryArea[_component.Setting.Base.Address + 2];
            double motorPulsesPerRevolution = -1;
            _disableWarningDialog = true;

            if (_programValsFormat == ORIGINAL_PROGRAM_VALS_FORMAT || _programValsFormat == LONG_PROGRAM_VALS_FORMAT) {
                // The low-nibble codes match GetData's bits 0 to 3: 5 airplane with brake bit, 4
                // airplane, 2 helicopter, 10 helicopter with autorotation, 6 control line. The
                // vehicle type is chosen before the throttle type because choosing a vehicle
                // rebuilds the throttle list.
                if ((controlMode & 0x0f) == 5) {
                    SelectVehicleType(_vehicleTypes[0]);
                    System.Threading.Thread.Sleep(100);
                    SelectThrottleType(_throttleTypes[0]);
                    cbxAutoRotEn.IsChecked = false;
                } else if ((controlMode & 0x0f) == 4) {
                    SelectVehicleType(_vehicleTypes[0]);
                    System.Threading.Thread.Sleep(100);
                    SelectThrottleType(_throttleTypes[1]);
                    cbxAutoRotEn.IsChecked = false;
                } else if ((controlMode & 0x0f) == 2) {
                    SelectVehicleType(_vehicleTypes[1]);
                    System.Threading.Thread.Sleep(100);
                    SelectThrottleType(_throttleTypes[1]);
                    cbxAutoRotEn.IsChecked = false;
                } else if ((controlMode & 0x0f) == 10) {
                    SelectVehicleType(_vehicleTypes[1]);
                    System.Threading.Thread.Sleep(100);
                    SelectThrottleType(_throttleTypes[1]);
                    cbxAutoRotEn.IsChecked = true;
                } else if ((controlMode & 0x0f) == 6) {//fixed endpoint control line
                    // Control line sets only the vehicle, so the throttle type is the first entry
                    // of the rebuilt list.
                    SelectVehicleType(_vehicleTypes[2]);
                }
            } else if (_programValsFormat == LONG_PLUS_EXTERNAL_GOV_PROGRAM_VALS_FORMAT) {
                // The external-governor format uses the five low bits: 18 is external governor
                // (bits 1 and 4), 26 adds autorotation, and 16 and 20 are multirotor without and
                // with bit 2.
                if ((controlMode & 0x1f) == 5) {
                    SelectVehicleType(_vehicleTypes[0]);
                    System.Threading.Thread.Sleep(100);
                    SelectThrottleType(_throttleTypes[0]);
                    cbxAutoRotEn.IsChecked = false;
                } else if ((controlMode & 0x1f) == 4) {
                    SelectVehicleType(_vehicleTypes[0]);
                    System.Threading.Thread.Sleep(100);
                    SelectThrottleType(_throttleTypes[1]);
                    cbxAutoRotEn.IsChecked = false;
                } else if ((controlMode & 0x1f) == 2) {
                    SelectVehicleType(_vehicleTypes[1]);
                    System.Threading.Thread.Sleep(100);
                    SelectThrottleType(_throttleTypes[1]);
                    cbxAutoRotEn.IsChecked = false;
                } else if ((controlMode & 0x1f) == 10) {
                    SelectVehicleType(_vehicleTypes[1]);
                    System.Threading.Thread.Sleep(100);
                    SelectThrottleType(_throttleTypes[1]);
                    cbxAutoRotEn.IsChecked = true;
                } else if ((controlMode & 0x1f) == 18) {
                    SelectVehicleType(_vehicleTypes[4]);
                    System.Threading.Thread.Sleep(100);
                    SelectThrottleType(_throttleTypes[1]);
                    cbxAutoRotEn.IsChecked = false;
                }else if ((controlMode & 0x1f) == 26) {
                    SelectVehicleType(_vehicleTypes[4]);
                    System.Threading.Thread.Sleep(100);
                    SelectThrottleType(_throttleTypes[1]);
                    cbxAutoRotEn.IsChecked = true;
                } else if ((controlMode & 0x1f) == 16 || (controlMode & 0x1f) == 20) {//MultiRotor and MultiRotor telemetry
                    SelectVehicleType(_vehicleTypes[3]);
                    System.Threading.Thread.Sleep(100);
                    SelectThrottleType(_throttleTypes[1]);
                    cbxAutoRotEn.IsChecked = false;
                    // Bits 6 and 7 choose the multirotor throttle: 0 keeps list entry 1 and 0x40
                    // selects entry 3. Any other combination leaves entry 1.
                    if ((controlMode & 0xc0) == 0) {
                        SelectThrottleType(_throttleTypes[1]);
                    }
                    else if ((controlMode & 0xc0) == 0x40) {       //Reduced latency mode for multirotor only
                        SelectThrottleType(_throttleTypes[3]);
                    }
                } else if ((controlMode & 0x1f) == 6) {//fixed endpoint control line
                    SelectVehicleType(_vehicleTypes[2]);
                }
            }
            long data = 0;
            if (_programValsFormat == ORIGINAL_PROGRAM_VALS_FORMAT) {
                // 24-bit motor field, big-endian from offsets 11 to 13. All ones means no motor
                // setup was stored.
                data = (memoryArea[_component.Setting.Base.Address + 11] << 16) + (memoryArea[_component.Setting.Base.Address + 12] << 8) + (memoryArea[_component.Setting.Base.Address + 13] << 0);

                if (data == 0xFFFFFF) {
                    _motorSetupComplete = false;
                } else {
                    // Inverse of GetData's packing. Example: 0x304A80 gives ratio 0xA80 / 256 =
                    // 10.5, poles 4 * 2 + 2 = 10 and kv 24 * 50 = 1200.
                    int temp = (int)(data & 0xFFF);
                    _ratio = ((double)temp) / 256;

                    _poleCount = (int)((data >> 12) & 0x1f) * 2 + 2;

                    temp = ((int)(data >> 17));
                    _kv = temp * 50;
                    
                    _pinion = 0;
                    _mainGear = 0;
                    _motorSetupComplete = true;
                }

                // The battery byte sits at offset 14 here and at offset 15 in the long layouts.
                SetBatterySetupFromByte(memoryArea[_component.Setting.Base.Address + 14]);
            } else if (_programValsFormat == LONG_PROGRAM_VALS_FORMAT || _programValsFormat == LONG_PLUS_EXTERNAL_GOV_PROGRAM_VALS_FORMAT) {
                // 32-bit motor field from offsets 11 to 14. The casts to long keep a top byte of
                // 0x80 or more from making the sum negative, and all ones means unset.
                data = ((long)memoryArea[_component.Setting.Base.Address + 11] << 24) + ((long)memoryArea[_component.Setting.Base.Address + 12] << 16) + ((long)memoryArea[_component.Setting.Base.Address + 13] << 8) + ((long)memoryArea[_component.Setting.Base.Address + 14] << 0);

                if (data == 0xFFFFFFFF) {
                    _motorSetupComplete = false;
                } else {
                    // Example: 0x1E045400 decodes to ratio 0x5400 / 2048 = 10.5, poles 4 * 2 + 2 =
                    // 10 and kv 240 * 5 = 1200.
                    int temp = (int)(data & 0xFFFF);
                    _ratio = ((double)temp) / 2048;

                    temp = (int)((data >> 16) & 0x1f);
                    _poleCount = temp * 2 + 2;

                    temp = (int)((data >> 21));
                    _kv = temp*5;

                    _pinion = 0;
                    _mainGear = 0;
                    _motorSetupComplete = true;
                }
                
                
                SetBatterySetupFromByte(memoryArea[_component.Setting.Base.Address + 15]);
            }
            _vehicleSetupComplete = _motorSetupComplete && _batterySetupComplete;
            // Head speeds are converted back with the gear ratio. Without motor data the divisor
            // stays -1, so every head speed comes out negative and is shown as 0.
            if (_motorSetupComplete) {
                motorPulsesPerRevolution = _ratio;
            }
            bool simpleThrt = false;
            bool highGovThrt = false;
            bool lowGovThrt = false;
            bool setRPMThrt = false;
            if (_programValsFormat == ORIGINAL_PROGRAM_VALS_FORMAT || _programValsFormat == LONG_PROGRAM_VALS_FORMAT) {
                // Original and long formats test bits 4, 5, 6 and 7 in that order, so the first
                // set bit wins.
                if ((controlMode & 0x10) == 0x10) {      //low gov
                    lowGovThrt = true;
                } else if ((controlMode & 0x20) == 0x20) { // high gov
                    highGovThrt = true;
                } else if ((controlMode & 0x40) == 0x40) { // gov Set RPM
                    setRPMThrt = true;
                } else if ((controlMode & 0x80) == 0x80) {      // simple throttle
                    simpleThrt = true;
                }
            } else if (_programValsFormat == LONG_PLUS_EXTERNAL_GOV_PROGRAM_VALS_FORMAT) {
                // The external-governor format reads bits 5 to 7 as one code. Any other value,
                // including one with bit 5 clear, selects no governor mode.
                if ((controlMode & 0xe0) == 0x20) {//simple thrt
                    simpleThrt = true;
                } else if ((controlMode & 0xe0) == 0x60) {      //low gov
                    lowGovThrt = true;
                } else if ((controlMode & 0xe0) == 0xa0) { // high gov
                    highGovThrt = true;
                } else if ((controlMode & 0xe0) == 0xe0) { // gov Set RPM
                    setRPMThrt = true;
                }
            }

            // Cleared first so that a mode without a governor leaves the head-speed boxes empty.
            tbxHeadSpeed1.Text = "";
            tbxHeadSpeed2.Text = "";
            tbxHeadSpeed3.Text = "";
            if (lowGovThrt) {
                // Any governor mode forces the governed throttle entry at list position 2,
                // overriding the choice made from the low bits.
                SelectThrottleType(_throttleTypes[2]);
                rbGovLow.IsChecked = true;
                try {
                    // _setFromDialog stops the text writes below from recomputing _eSpeed values
                    // out of the rounded RPM. Example: 259 with ratio 10.5 and 10 poles gives
                    // 20416666.66 / 259 / 10.5 / 10 * 2, which truncates to 1501.
                    _setFromDialog = true;
                    _eSpeed1 = memoryArea[_component.Setting.Base.Address + 3] * 256 + memoryArea[_component.Setting.Base.Address + 4];
                    _eSpeed2 = memoryArea[_component.Setting.Base.Address + 5] * 256 + memoryArea[_component.Setting.Base.Address + 6];
                    _eSpeed3 = memoryArea[_component.Setting.Base.Address + 7] * 256 + memoryArea[_component.Setting.Base.Address + 8];
                    int RPM1 = (int)((20416666.66 / _eSpeed1) / motorPulsesPerRevolution / _poleCount * 2);
                    int RPM2 = (int)((20416666.66 / _eSpeed2) / motorPulsesPerRevolution / _poleCount * 2);
                    int RPM3 = (int)((20416666.66 / _eSpeed3) / motorPulsesPerRevolution / _poleCount * 2);

                    if (RPM1 < 0) {//in case the motor setup was not entered yet
                        RPM1 = 0;
                    }
                    if (RPM2 < 0) {
                        RPM2 = 0;
                    }
                    if (RPM3 < 0) {
                        RPM3 = 0;
                    }
                    tbxHeadSpeed1.Text = RPM1 + "";
                    tbxHeadSpeed2.Text = RPM2 + "";
                    tbxHeadSpeed3.Text = RPM3 + "";
                    _setFromDialog = false;
                } catch (Exception) {
                }
            } else if (highGovThrt) {
                SelectThrottleType(_throttleTypes[2]);
                rbGovHigh.IsChecked = true;
                try {
                    _setFromDialog = true;
                    _eSpeed1 = memoryArea[_component.Setting.Base.Address + 3] * 256 + memoryArea[_component.Setting.Base.Address + 4];
                    _eSpeed2 = memoryArea[_component.Setting.Base.Address + 5] * 256 + memoryArea[_component.Setting.Base.Address + 6];
                    _eSpeed3 = memoryArea[_component.Setting.Base.Address + 7] * 256 + memoryArea[_component.Setting.Base.Address + 8];
                    int RPM1 = (int)((20416666.66 / _eSpeed1) / motorPulsesPerRevolution / _poleCount * 2);
                    int RPM2 = (int)((20416666.66 / _eSpeed2) / motorPulsesPerRevolution / _poleCount * 2);
                    int RPM3 = (int)((20416666.66 / _eSpeed3) / motorPulsesPerRevolution / _poleCount * 2);
                    if (RPM1 < 0) {//in case the motor setup was not entered yet
                        RPM1 = 0;
                    }
                    if (RPM2 < 0) {
                        RPM2 = 0;
                    }
                    if (RPM3 < 0) {
                        RPM3 = 0;
                    }
                    tbxHeadSpeed1.Text = RPM1 + "";
                    tbxHeadSpeed2.Text = RPM2 + "";
                    tbxHeadSpeed3.Text = RPM3 + "";
                    _setFromDialog = false;
                } catch (Exception) {
                }
            } else if (setRPMThrt) {
                SelectThrottleType(_throttleTypes[2]);
                _setFromDialog = true;
                rbGovSetRPM.IsChecked = true;
                _eSpeed1 = memoryArea[_component.Setting.Base.Address + 3] * 256 + memoryArea[_component.Setting.Base.Address + 4];
                _eSpeed2 = memoryArea[_component.Setting.Base.Address + 5] * 256 + memoryArea[_component.Setting.Base.Address + 6];
                _eSpeed3 = memoryArea[_component.Setting.Base.Address + 7] * 256 + memoryArea[_component.Setting.Base.Address + 8];
                int RPM1 = (int)((20416666.66 / _eSpeed1) / motorPulsesPerRevolution / _poleCount * 2);
                int RPM2 = (int)((20416666.66 / _eSpeed2) / motorPulsesPerRevolution / _poleCount * 2);
                int RPM3 = (int)((20416666.66 / _eSpeed3) / motorPulsesPerRevolution / _poleCount * 2);
                if (RPM1 < 0) {//in case the motor setup was not entered yet
                    RPM1 = 0;
                }
                if (RPM2 < 0) {
                    RPM2 = 0;
                }
                if (RPM3 < 0) {
                    RPM3 = 0;
                }
                tbxHeadSpeed1.Text = RPM1 + "";
                tbxHeadSpeed2.Text = RPM2 + "";
                tbxHeadSpeed3.Text = RPM3 + "";
                _setFromDialog = false;
            } else if (simpleThrt) {
                // Simple mode reads no head-speed values from memory.
                SelectThrottleType(_throttleTypes[2]);
                rbSimpleGov.IsChecked = true;
            }

            // Nested editors decode their own bytes from the same memory image.
            if (_throttleResponse != null)
                _throttleResponse.SetFromMemoryArea(memoryArea);
            if (_governorGain != null)
                _governorGain.SetFromMemoryArea(memoryArea);
            if (_initalSpool != null)
                _initalSpool.SetFromMemoryArea(memoryArea);
            if (_headSpeedChangeRate != null)
                _headSpeedChangeRate.SetFromMemoryArea(memoryArea);
            // EnableDisable resets nested editors that the vehicle type disables, so values just
            // read for them do not survive.
            EnableDisable();

            _disableWarningDialog = false;
        }

        /// <summary>
        /// Selects the combo item whose tagged type has the same IDX. If none matches, the
        /// selection stays unchanged.
        /// </summary>
        private void SelectVehicleType(VehicleType vt) {
            foreach (ComboBoxItem item in cbVehicleType.Items) {
                if (item.Tag != null) {
                    VehicleType vit = item.Tag as VehicleType;
                    if (vit != null) {
                        if (vt.IDX == vit.IDX) {
                            cbVehicleType.SelectedItem = item;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Matches by IDX within the current vehicle-filtered throttle list, so a type not offered
        /// for the selected vehicle leaves the selection unchanged.
        /// </summary>
        private void SelectThrottleType(ThrottleType tt) {
            foreach (ComboBoxItem item in cbThrottleType.Items) {
                if (item.Tag != null) {
                    ThrottleType vit = item.Tag as ThrottleType;
                    if (vit != null) {
                        if (tt.IDX == vit.IDX) {
                            cbThrottleType.SelectedItem = item;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Inverse of GetBatterySetupByte, with 0xFF meaning no battery setup. Example: 0x46 gives
        /// type entry 1 with 6 cells, and the voltage is 6 times that type's nominal voltage.
        /// Because 0x80 covers two types, it decodes to entry 2.
        /// </summary>
        private void SetBatterySetupFromByte(int b) {
            if (b == 0xFF) {
                _batterySetupComplete = false;
                return;
            }
            List<BatteryType> types = BatteryType.GetTypes();
            if ((b & 0xC0) == 0x00) {
                _setFromDialog = true;
                _batteryType = types[0];
                _numberOfCells = b & 0x3F;
                tbxBatteryVoltage.Text = (_numberOfCells * _batteryType.NominalVoltage).ToString("0.0000");
                _setFromDialog = false;
            } else if ((b & 0xC0) == 0x40) {
                _setFromDialog = true;
                _batteryType = types[1];
                _numberOfCells = b & 0x3F;
                tbxBatteryVoltage.Text = (_numberOfCells * _batteryType.NominalVoltage).ToString("0.0000");
                _setFromDialog = false;
            } else if ((b & 0xC0) == 0x80) {
                _setFromDialog = true;
                _batteryType = types[2];
                _numberOfCells = b & 0x3F;
                tbxBatteryVoltage.Text = (_numberOfCells * _batteryType.NominalVoltage).ToString("0.0000");
                _setFromDialog = false;
            } else {
                // Voltage-only class: the six low bits are steps of 1.5 V, so 0xCF shows 22.5000,
                // and _numberOfCells keeps its previous value.
                _batteryType = types[3];
                tbxBatteryVoltage.Text = ((b & 0x3F) * 1.5).ToString("0.0000");
            }
        }

        /// <summary>
        /// Full store: writes every property, whether or not its control is enabled.
        /// </summary>
        public void StoreSetting(Props settings) {
            StoreSetting(settings, true);
        }

        /// <summary>
        /// With storeAllSettings false, only enabled controls and editors are written. Battery and
        /// motor data are written whenever their setup is complete, whatever the flag.
        /// </summary>
        public void StoreSetting(Props p, bool storeAllSettings) {
            if (storeAllSettings || cbVehicleType.IsEnabled) {
                p.SetProperty("Vehicle Type", cbVehicleType.Text);
            }
            if (storeAllSettings || cbThrottleType.IsEnabled) {
                p.SetProperty("Throttle Type", cbThrottleType.Text);
            }
            if (storeAllSettings || _throttleResponse.GetDisplay().IsEnabled) {
                _throttleResponse.StoreSetting(p);
            }
            if (storeAllSettings || _governorGain.GetDisplay().IsEnabled) {
                _governorGain.StoreSetting(p);
            }
            if (storeAllSettings || _initalSpool.GetDisplay().IsEnabled) {
                _initalSpool.StoreSetting(p);
            }
            if (storeAllSettings || _headSpeedChangeRate.GetDisplay().IsEnabled) {
                _headSpeedChangeRate.StoreSetting(p);
            }
            if (storeAllSettings || cbxAutoRotEn.IsEnabled) {
                p.SetProperty("Auto Rotate Enabled", cbxAutoRotEn.IsChecked == true ? "True" : "False");
                // Governor mode is stored under the same enabled check as autorotation. When none
                // of Simple, High and Low is checked, it is saved as Fixed.
                p.SetProperty("Governor Mode Type", rbSimpleGov.IsChecked == true ? "Simple" : (rbGovHigh.IsChecked == true ? "High" : (rbGovLow.IsChecked==true ? "Low" : "Fixed")));
            }
            if (_batterySetupComplete) {
                p.SetProperty("Vehicle Setup - Battery Type", _batteryType.Name);
                if (_batteryType.Custom) {
                    p.SetProperty("Vehicle Setup - Nominal Voltage", _batteryType.NominalVoltage);
                    p.SetProperty("Vehicle Setup - Charged Voltage", _batteryType.ChargedVoltage);
                    p.SetProperty("Vehicle Setup - Discharged Voltage", _batteryType.DischargedVoltage);
                }
                p.SetProperty("Vehicle Setup - Number of Cells", _numberOfCells.ToString());
                p.SetProperty("Vehicle Setup - Battery Voltage", tbxBatteryVoltage.Text);
            }
            if (_motorSetupComplete) {
                // Pinion and spur are stored only for a ratio other than exactly 1 with a positive
                // pinion. Setups decoded from memory have pinion 0, so they store just the ratio.
                if (_ratio == 1d) {
                    p.SetProperty("Vehicle Setup - Gear Ratio", "1.000");
                }
                else if (_pinion > 0) {
                    p.SetProperty("Vehicle Setup - Gear Ratio", _ratio);
                    p.SetProperty("Vehicle Setup - Pinion", _pinion);
                    p.SetProperty("Vehicle Setup - Spur", _mainGear);
                }
                p.SetProperty("Vehicle Setup - Gear Ratio", _ratio);
                p.SetProperty("Vehicle Setup - Motor Kv", _kv);
                p.SetProperty("Vehicle Setup - Motor Number of Poles", _poleCount);
                p.SetProperty("Desired Head Speed 1", tbxHeadSpeed1.Text);
                p.SetProperty("Desired Head Speed 2", tbxHeadSpeed2.Text);
                p.SetProperty("Desired Head Speed 3", tbxHeadSpeed3.Text);
            }
        }

        /// <summary>
        /// On a new vehicle type, shows that type's warning once unless warnings are suppressed,
        /// then rebuilds the throttle list with the types allowed for that vehicle. Example:
        /// vehicle IDX 0 gets throttle IDX 1 and 2, IDX 1 gets 2 and 3, IDX 2 gets 3, IDX 3 gets 2
        /// and 4, and IDX 4 gets 2.
        /// </summary>
        private void VehicleType_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            ComboBoxItem item = cbVehicleType.SelectedItem as ComboBoxItem;
            if (item != null) {
                VehicleType vt = item.Tag as VehicleType;
                if (vt != null) {
                    int newVehicleTypeIndex = vt.IDX;
                    if (!_disableWarningDialog) {
                        if (newVehicleTypeIndex != -1) {
                            if (!_vehicleTypeWarningDisplayed[newVehicleTypeIndex]) {
                                if (_vehicleTypeWarning[newVehicleTypeIndex] != null) {
                                    RichMessageBox.Show(AppData.Instance.Main, _vehicleTypeWarning[newVehicleTypeIndex], "Warning");
                                    _vehicleTypeWarningDisplayed[newVehicleTypeIndex] = true;
                                }
                            }
                        }
                    }
                    // Clearing drops the current throttle selection, so the previous choice never
                    // carries over to the new vehicle.
                    cbThrottleType.Items.Clear();
                    foreach (ThrottleType tt in _throttleTypes) {
                        ComboBoxItem item2 = new ComboBoxItem();
                        item2.Tag = tt;
                        item2.Content = AppData.Instance.MultiLang.GetStringByID(tt.MLID);
                        // Throttle types with an IDX outside 1 to 4 are never offered.
                        switch (tt.IDX) {
                            case 1:
                                if (newVehicleTypeIndex == 0) {
                                    cbThrottleType.Items.Add(item2);
                                }
                                break;
                            case 2:
                                if (newVehicleTypeIndex == 0 || newVehicleTypeIndex == 1  || newVehicleTypeIndex == 3  || newVehicleTypeIndex == 4) {
                                    cbThrottleType.Items.Add(item2);
                                }
                                break;
                            case 3:
                                if (newVehicleTypeIndex == 1 || newVehicleTypeIndex == 2) {
                                    cbThrottleType.Items.Add(item2);
                                }
                                break;
                            case 4:
                                if (newVehicleTypeIndex == 3) {
                                    cbThrottleType.Items.Add(item2);
                                }
                                break;
                            default:
                                break;
                        }
                    }
                    // The first allowed type becomes the selection, which is why callers pick a
                    // throttle type only after the vehicle type.
                    cbThrottleType.SelectedIndex = 0;
                }
            }
        }

        /// <summary>
        /// Any throttle change, including the clear and reselect done after a vehicle change,
        /// re-gates the controls.
        /// </summary>
        private void ThrottleType_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            EnableDisable();
        }


        private void BatteyVoltage_Click(object sender, RoutedEventArgs e) {
            SetupBattery(false, true);
        }

        private void MotorAndGearing_Click(object sender, RoutedEventArgs e) {
            SetupMotor( true);
        }

        /// <summary>
        /// Opens the battery dialog seeded with the current type and cell count, and copies values
        /// back only when its result is OK. The pack voltage is written to the text box, whose
        /// change handler then parses it.
        /// </summary>
        private void SetupBattery(bool next, bool showDialog = false) {
            BatteryVoltageForm form = new BatteryVoltageForm("bvf");
            form.CurrentBatteryType = _batteryType;
            form.NumberOfCells = _numberOfCells;
            AppData.Instance.Main.AddWindow(form.WindowKey, form, showDialog);
            if (form.Result == LanreTra.DialogResult.OK) {
                _batteryType = form.CurrentBatteryType;
                _cellVoltage = form.NominalCellVoltage;
                _numberOfCells = form.NumberOfCells;
                tbxBatteryVoltage.Text = form.NominalPackVoltage + "";
                _batterySetupComplete = true;
                _vehicleSetupComplete = _batterySetupComplete && _motorSetupComplete;
            }
        }

        /// <summary>
        /// Dialog limits follow the packed field widths of the format: kv 6400 and ratio 16 for the
        /// original layout, kv 10235 and ratio 32 for the long ones. On OK the motor data is taken
        /// over and head-speed feedback is refreshed.
        /// </summary>
        private void SetupMotor(bool showDialog = false) {
            int maxMotorKV = _programValsFormat == ORIGINAL_PROGRAM_VALS_FORMAT ? 6400 : 10235;
            double maxMotorRatio = _programValsFormat == ORIGINAL_PROGRAM_VALS_FORMAT ? 16 : 32;

            // The fourth argument tells the dialog whether the current ratio is exactly 1, the
            // same test StoreSetting uses.
            MotorAndGearingForm form = new MotorAndGearingForm(_ratio, _pinion, _mainGear, _ratio == 1.0, _kv, _poleCount, maxMotorKV, maxMotorRatio, "mgf");

            AppData.Instance.Main.AddWindow(form.WindowKey, form, showDialog);
            if (form.Result == LanreTra.DialogResult.OK) {
                _ratio = form.GearRatio;
                _pinion = form.Pinion;
                _mainGear = form.MainGear;
                _poleCount = form.PoleCount;
                _kv = form.MotorKV;
                _motorSetupComplete = true;
                _vehicleSetupComplete = _batterySetupComplete && _motorSetupComplete;
                UpdateGovModeTypeInfo();
            }
        }

        /// <summary>
        /// Shows a message only after HeadSpeedValidate has stored one for this slot.
        /// </summary>
        private void HeadSpeed1_Click(object sender, RoutedEventArgs e) {
            if (_infoMessages[0] != null) {
                ShowInfo(AppData.Instance.MultiLang.GetStringByID("Information"), _infoMessages[0]);
            }
        }

        private void HeadSpeed2_Click(object sender, RoutedEventArgs e) {
            if (_infoMessages[1] != null) {
                ShowInfo(AppData.Instance.MultiLang.GetStringByID("Information"), _infoMessages[1]);
            }
        }

        private void HeadSpeed3_Click(object sender, RoutedEventArgs e) {
            if (_infoMessages[2] != null) {
                ShowInfo(AppData.Instance.MultiLang.GetStringByID("Information"), _infoMessages[2]);
            }
        }

        private void ShowInfo(string title, string message) {
            RichMessageBox.Show(AppData.Instance.Main, message, title, RichMessageBoxButtons.OK);
        }

        /// <summary>
        /// Ties battery completion to whether the text parses: a failure turns the text red and
        /// clears the flag. Outside programmatic writes, the parsed value also replaces
        /// _cellVoltage.
        /// </summary>
        private void BatteryVoltage_TextChanged(object sender, TextChangedEventArgs e) {
            _batterySetupComplete = true;
            try {
                _packVoltage = double.Parse(tbxBatteryVoltage.Text);
                tbxBatteryVoltage.Foreground = Brushes.Black;
                _batterySetupComplete = true;
                if (!_setFromDialog) {
                    _cellVoltage = _packVoltage;
                }
            } catch (Exception) {
                tbxBatteryVoltage.Foreground = Brushes.Red;
                _batterySetupComplete = false;
            }
            _vehicleSetupComplete = _batterySetupComplete && _motorSetupComplete;
            UpdateGovModeTypeInfo();
        }

        /// <summary>
        /// Typing in any head-speed box revalidates all three slots. Programmatic writes are
        /// skipped through _setFromDialog.
        /// </summary>
        private void HeadSpeed1_TextChanged(object sender, TextChangedEventArgs e) {
            if (!_setFromDialog) {
                UpdateGovModeThrottleVals();
            }
        }

        private void HeadSpeed2_TextChanged(object sender, TextChangedEventArgs e) {
            if (!_setFromDialog) {
                UpdateGovModeThrottleVals();
            }
        }

        private void HeadSpeed3_TextChanged(object sender, TextChangedEventArgs e) {
            if (!_setFromDialog) {
                UpdateGovModeThrottleVals();
            }
        }

        /// <summary>
        /// Converts the three typed head speeds into stored 16-bit values and validates each one.
        /// The value is 20416666.66 / headSpeed / (ratio * poles / 2), so 1500 with ratio 10.5 and
        /// 10 poles gives 20416666.66 / 1500 / 52.5 = 259. Unparseable text turns red, stores 1021
        /// and leaves the head speed at -1.
        /// </summary>
        private void UpdateGovModeThrottleVals() {
            int headSpeed1 = -1;
            int headSpeed2 = -1;
            int headSpeed3 = -1;
            double RatioAndPole = 1;
            try {
                RatioAndPole = _ratio * _poleCount / 2;
            } catch (Exception) {
                return;
            }
            

            // Colours are reset first so that only boxes failing to parse end up red.
            tbxHeadSpeed1.Foreground = Brushes.Black;
            tbxHeadSpeed2.Foreground = Brushes.Black;
            tbxHeadSpeed3.Foreground = Brushes.Black;
            try {
                headSpeed1 = int.Parse(tbxHeadSpeed1.Text);
                _eSpeed1 = (int)((20416666.66 / headSpeed1) / RatioAndPole);
            } catch (Exception) {
                tbxHeadSpeed1.Foreground = Brushes.Red;
                _eSpeed1 = 1021;
            }
            try {
                headSpeed2 = int.Parse(tbxHeadSpeed2.Text);
                _eSpeed2 = (int)((20416666.66 / headSpeed2) / RatioAndPole);
            } catch (Exception) {
                tbxHeadSpeed2.Foreground = Brushes.Red;
                _eSpeed2 = 1021;
            }
            try {
                headSpeed3 = int.Parse(tbxHeadSpeed3.Text);
                _eSpeed3 = (int)((20416666.66 / headSpeed3) / RatioAndPole);
            } catch (Exception) {
                tbxHeadSpeed3.Foreground = Brushes.Red;
                _eSpeed3 = 1021;
            }

            HeadSpeedValidate(headSpeed1, _eSpeed1, 0);
            HeadSpeedValidate(headSpeed2, _eSpeed2, 1);
            HeadSpeedValidate(headSpeed3, _eSpeed3, 2);
        }

        /// <summary>
        /// Sets the help label, Info button colour and Info message for one slot. Value limits are
        /// checked in a fixed order, then the estimated throttle percentage is banded; the method
        /// returns false only for a non-positive head speed or a value outside the limits. Example:
        /// 259 in Low mode is below 315 and is reported as too fast.
        /// </summary>
        private bool HeadSpeedValidate(int headSpeed, int commTime, int num) {
            MultiLang ml = AppData.Instance.MultiLang;
            if (headSpeed > 0) {
                if (commTime >= 2048) {
                    _headLabels[num].Content = ml.GetStringByID("TooSlow");
                    _infoButtons[num].Foreground = Brushes.Red;
                    _infoMessages[num] = ml.GetStringByID("TooSlowTxt");
                    return false;
                } else if ((bool)rbGovHigh.IsChecked && commTime > 408) {
                    _headLabels[num].Content = ml.GetStringByID("GovHighTooSlow");
                    _infoButtons[num].Foreground = Brushes.Red;
                    _infoMessages[num] = ml.GetStringByID("GovHighTooSlowTxt");
                    return false;
                } else if ((bool)rbGovLow.IsChecked && commTime < 315) {
                    _headLabels[num].Content = ml.GetStringByID("GovLowTooFast");
                    _infoButtons[num].Foreground = Brushes.Red;
                    _infoMessages[num] = ml.GetStringByID("GovLowTooFastTxt");
                    return false;
                } else if ((bool)rbGovHigh.IsChecked && commTime < 97) {
                    _headLabels[num].Content = ml.GetStringByID("TooFast");
                    _infoButtons[num].Foreground = Brushes.Red;
                    _infoMessages[num] = ml.GetStringByID("TooFastTxt");
                    return false;
                } else {
                    // Example: kv 1200, 22.2 V and ratio 10.5 give 1200 * 0.9 * 22.2 / 10.5 =
                    // 2283. A 1500 target is then 65.7% and lands in the too-slow band, while 1800
                    // is 78.8% and passes.
                    double estThrottlePercent = CalculateEstimatedThrottle(headSpeed);
                    if (estThrottlePercent < 70.0) {
                        _headLabels[num].Content = ml.GetStringByID("TooSlowGov");
                        _infoButtons[num].Foreground = Brushes.Red;
                        _infoMessages[num] = ml.GetStringByID("TooSlowGovTxt1") + " " + estThrottlePercent.ToString("0.0") + "%\n" + ml.GetStringByID("TooSlowGovTxt2");
                    } else if (estThrottlePercent > 100.0) {
                        _headLabels[num].Content = ml.GetStringByID("TooFastGov");
                        _infoButtons[num].Foreground = Brushes.Red;
                        _infoMessages[num] = ml.GetStringByID("TooSlowGovTxt1") + " " + estThrottlePercent.ToString("0.0") + "%\n" + ml.GetStringByID("TooFastGovTxt");
                    } else if (estThrottlePercent > 95.0) {
                        _headLabels[num].Content = ml.GetStringByID("SmallOverhead");
                        _infoButtons[num].Foreground = Brushes.Orange;
                        _infoMessages[num] = ml.GetStringByID("SmallOverheadTxt1") + " " + estThrottlePercent.ToString("0.0") + "%\n" + ml.GetStringByID("SmallOverheadTxt2");
                    } else {
                        // Set RPM shows a fixed throttle label for each slot, chosen by slot
                        // number.
                        if ((bool)rbGovSetRPM.IsChecked) {
                            if (num == 0) {
                                _headLabels[num].Content = ml.GetStringByID("Throttle30");
                            } else if (num == 1) {
                                _headLabels[num].Content = ml.GetStringByID("Throttle70");
                            } else {
                                _headLabels[num].Content = ml.GetStringByID("Throttle100");
                            }
                        } else if ((bool)rbGovHigh.IsChecked) {
                            // Shows the throttle value derived from the stored value and its
                            // percentage. Example: High with 259 on the AdvancedThrottle component
                            // types gives about 1.476, or 46.9%.
                            double flybarlessThrottle = CalculateHighGovThrottle(commTime);
                            double flybarlessThrottlePercent = CalcualteThrottlePercent(flybarlessThrottle);
                            _headLabels[num].Content = " " + ml.GetStringByID("Throttlerequired") + ": " + flybarlessThrottle.ToString("0.000") + ml.GetStringByID("Throttlerequired2") + " " + flybarlessThrottlePercent.ToString("0.0") + "%)";
                        } else {
                            double flybarlessThrottle = CalculateLowGovThrottle(commTime);
                            double flybarlessThrottlePercent = CalcualteThrottlePercent(flybarlessThrottle);
                            _headLabels[num].Content = " " + ml.GetStringByID("Throttlerequired") + ": " + flybarlessThrottle.ToString("0.000") + ml.GetStringByID("Throttlerequired2") + " " + flybarlessThrottlePercent.ToString("0.0") + "%)";
                        }
                        _infoButtons[num].Foreground = Brushes.Black;
                        _infoMessages[num] = ml.GetStringByID("goodGov1") + " " + estThrottlePercent.ToString("0.0") + "%\n" + ml.GetStringByID("goodGov2");
                    }
                }
                return true;
            } else {
                // A non-positive head speed, including the -1 left by a parse failure, marks the
                // slot invalid. Only the Info text differs between Set RPM and the other modes.
                if ((bool)rbGovSetRPM.IsChecked) {
                    _headLabels[num].Content = ml.GetStringByID("Invalidheadspeed");
                    _infoButtons[num].Foreground = Brushes.Red;
                    _infoMessages[num] = ml.GetStringByID("FixedNoHeadSpeed");
                } else {
                    _headLabels[num].Content = ml.GetStringByID("Invalidheadspeed");
                    _infoButtons[num].Foreground = Brushes.Red;
                    _infoMessages[num] = ml.GetStringByID("HighNoHeadSpeed");
                }
            }
            return false;
        }


        /// <summary>
        /// The target as a percentage of an estimated top speed, kv * 0.9 * pack voltage / ratio.
        /// </summary>
        private double CalculateEstimatedThrottle(int goalRPM) {
            return (100.0 * goalRPM) / (this._kv * 0.9 * _packVoltage / this._ratio);
        }

        /// <summary>
        /// Component types AdvancedThrottle and AdvancedThrottleLongFormat use the first formula,
        /// and every other type uses the second. Example with the second formula: 259 gives about
        /// 1.533.
        /// </summary>
        protected virtual double CalculateHighGovThrottle(int commTime) {
            if (_component.Setting.Base.ComponentType == SettingComponentType.AdvancedThrottle || _component.Setting.Base.ComponentType == SettingComponentType.AdvancedThrottleLongFormat) {
                return ((832.7 - commTime) / 0.19043) * 12 / 24500000 * 1000;
            }
            return ((408.0 - commTime) * 65536.0 / 9984 / 23 * 16 + 2450) * 12 / 24500000 * 1000;
        }

        /// <summary>
        /// Uses the same split by component type as the High variant. Example with the first
        /// formula: 400 gives (3994 / 1.0547) * 12 / 24500000 * 1000, about 1.855.
        /// </summary>
        protected double CalculateLowGovThrottle(int commTime) {
            if (_component.Setting.Base.ComponentType == SettingComponentType.AdvancedThrottle || _component.Setting.Base.ComponentType == SettingComponentType.AdvancedThrottleLongFormat) {
                return ((4394 - commTime) / 1.0547) * 12 / 24500000 * 1000;
            }
            return ((2042.0 - commTime) * 65536.0 / 55296 / 23 * 16 + 2450) * 12 / 24500000 * 1000;
        }

        /// <summary>
        /// Linear map from throttle value to percent: 1.1 gives 0 and 1.9 gives 100.
        /// </summary>
        protected double CalcualteThrottlePercent(double throttle) {
            return (throttle - 1.1) / .008;
        }
        
        /// <summary>
        /// Decides which controls are usable from the selected vehicle type, throttle type and
        /// governor radios. Nested editors whose controls become disabled are reset, and head-speed
        /// feedback is refreshed at the end. It reads only current control state, so it can be
        /// rerun after any change.
        /// </summary>
        private void EnableDisable() {
            bool governorSupported = false;
            VehicleType vehicleType = null;
            ThrottleType throttleType = null;
            if (cbVehicleType.SelectedItem != null) {
                ComboBoxItem item = cbVehicleType.SelectedItem as ComboBoxItem;
                if (item != null && item.Tag != null) {
                    VehicleType tvt = item.Tag as VehicleType;
                    if (tvt != null) {
                        vehicleType = tvt;
                    }
                }
            }

            if (cbThrottleType.SelectedItem != null) {
                ComboBoxItem item = cbThrottleType.SelectedItem as ComboBoxItem;
                if (item != null && item.Tag != null) {
                    ThrottleType ttt = item.Tag as ThrottleType;
                    if (ttt != null) {
                        throttleType = ttt;
                    }
                }
            }


            // Only throttle type IDX 3 counts as governed, and everything governor-related depends
            // on this flag.
            if (throttleType != null && throttleType.IDX == 3) {
                governorSupported = true;
            }

            // Simple governor mode disables the vehicle setup inputs even when the throttle is
            // governed.
            bool simpleThrtChecked = rbSimpleGov.IsChecked == true && throttleType != null && throttleType.IDX == 3;

            bool isControlLine = false;
            if (vehicleType != null) {
                if (vehicleType.IDX == 2) {
                    isControlLine = true;
                }
            }

            // Helicopter and external governor may autorotate. Multirotor and external governor
            // both count as multirotor, so IDX 4 sets both flags.
            bool canAutoRotate = false;
            if (vehicleType != null) {
                if (vehicleType.IDX == 1 || vehicleType.IDX == 4) {
                    canAutoRotate = true;
                }
            }
            bool isMultiRotor = false;
            if (vehicleType != null) {
                if (vehicleType.IDX == 3 || vehicleType.IDX == 4) {
                    isMultiRotor = true;
                }
            }

            tbxBatteryVoltage.IsReadOnly = !governorSupported || simpleThrtChecked;
            btnMotorAndGearing.IsEnabled = governorSupported && !simpleThrtChecked;
            btnBatteyVoltage.IsEnabled = governorSupported && !simpleThrtChecked;
            rbSimpleGov.IsEnabled = governorSupported;
            rbGovLow.IsEnabled = governorSupported;
            rbGovHigh.IsEnabled = governorSupported;
            rbGovSetRPM.IsEnabled = governorSupported;

            AppData.EnableButton(btnHeadSpeed1, governorSupported && !simpleThrtChecked);
            AppData.EnableButton(btnHeadSpeed2, governorSupported && !simpleThrtChecked);
            AppData.EnableButton(btnHeadSpeed3, governorSupported && !simpleThrtChecked);

            cbxAutoRotEn.IsEnabled = canAutoRotate;

            if (_throttleResponse != null) {
                // Throttle response stays enabled only for vehicle IDX 0 among IDX 0 to 4, and it
                // is reset to its default whenever it is disabled.
                _throttleResponse.GetDisplay().IsEnabled = !(canAutoRotate || isControlLine || isMultiRotor);
                if (canAutoRotate || isControlLine || isMultiRotor) {
                    _throttleResponse.SetDefault();
                }
            }
            if (_governorGain != null) {
                // Governor gain follows governed throttle and is reset otherwise.
                _governorGain.GetDisplay().IsEnabled = governorSupported;
                if (!governorSupported) {
                    _governorGain.SetDefault();
                }
            }
            if (_initalSpool != null) {
                _initalSpool.GetDisplay().IsEnabled = canAutoRotate || isControlLine;
                if (!(canAutoRotate || isControlLine)) {
                    _initalSpool.SetDefault();
                }
            }
            if (_headSpeedChangeRate != null) {
                // Head speed change rate needs an autorotating or control-line vehicle. For
                // external governor, which is also multirotor, it is enabled only while
                // autorotation is checked.
                _headSpeedChangeRate.GetDisplay().IsEnabled = (canAutoRotate || isControlLine) && (!isMultiRotor || cbxAutoRotEn.IsChecked == true);
                if (!(canAutoRotate || isControlLine)) {
                    if (!isMultiRotor || cbxAutoRotEn.IsChecked == true) {
                        _headSpeedChangeRate.SetDefault();
                    }
                }
            }

            lblMotorAndGearing.IsEnabled = governorSupported;
            lblBatteryVoltage.IsEnabled = governorSupported;
            lblHeadSpeed1.IsEnabled = governorSupported && !simpleThrtChecked;
            lblHeadSpeed2.IsEnabled = governorSupported && !simpleThrtChecked;
            lblHeadSpeed3.IsEnabled = governorSupported && !simpleThrtChecked;
            // The governor-mode group is enabled by vehicle type, while its radios follow governed
            // throttle.
            gbGovMode.IsEnabled = canAutoRotate || isControlLine;

            gbVehicleSetup.IsEnabled = governorSupported && !simpleThrtChecked;
            UpdateGovModeTypeInfo();
        }

        /// <summary>
        /// With a complete vehicle setup and a governor mode other than Simple checked, revalidates
        /// the head speeds and enables their boxes. Otherwise the help labels explain why head
        /// speeds are unused, and the boxes show the localized Optional text and are disabled.
        /// </summary>
        private void UpdateGovModeTypeInfo() {
            if (_vehicleSetupComplete) {
                if (rbSimpleGov.IsChecked == false) {
                    UpdateGovModeThrottleVals();
                    tbxHeadSpeed1.IsEnabled = true;
                    tbxHeadSpeed2.IsEnabled = true;
                    tbxHeadSpeed3.IsEnabled = true;
                    return;
                }
            }

            MultiLang multiLang = AppData.Instance.MultiLang;
            string notUsedTxt = rbSimpleGov.IsChecked == true ? " " + multiLang.GetStringByID("NotusedinSimplemode") : (" " + multiLang.GetStringByID("FinishSetup"));
            lblHeadSpeed1Help.Content = notUsedTxt;
            lblHeadSpeed2Help.Content = notUsedTxt;
            lblHeadSpeed3Help.Content = notUsedTxt;
            tbxHeadSpeed1.Text = multiLang.GetStringByID("Optional");
            tbxHeadSpeed2.Text = multiLang.GetStringByID("Optional");
            tbxHeadSpeed3.Text = multiLang.GetStringByID("Optional");
            tbxHeadSpeed1.IsEnabled = false;
            tbxHeadSpeed2.IsEnabled = false;
            tbxHeadSpeed3.IsEnabled = false;
        }

        /// <summary>
        /// Autorotation affects the head speed change rate gating, so the checkbox reruns
        /// EnableDisable.
        /// </summary>
        private void AutoRotEn_Checked(object sender, RoutedEventArgs e) {
            EnableDisable();

        }

        /// <summary>
        /// Shared by the four governor radios; the uncheck event of the previous button is ignored.
        /// Set RPM needs a complete vehicle setup: the user may cancel, or dialogs collect the
        /// missing battery and motor data, and an incomplete result restores _lastChecked. An
        /// accepted choice becomes the new revert target.
        /// </summary>
        private void Gov_Changed(object sender, RoutedEventArgs e) {
            if (((RadioButton)sender).IsChecked == false) {
                return;
            }
            if ((bool)rbGovSetRPM.IsChecked) {
                if (!_vehicleSetupComplete) {
                    if (RichMessageBox.Show(AppData.Instance.Main, AppData.Instance.MultiLang.GetStringByID("VehicleInfoNeeded"), AppData.Instance.MultiLang.GetStringByID("VehicleInformationRequired"), RichMessageBoxButtons.OKCancel, RichMessageBoxIcon.Alert).Equals(RichDialogResult.Cancel)) {
                        _lastChecked.IsChecked = true;
                        return;
                    }
                }

                // Battery comes first, and the motor dialog follows only if the battery dialog
                // completed the battery setup.
                if (!_motorSetupComplete) {
                    if (!_batterySetupComplete) {
                        SetupBattery(true, true);
                        if (_batterySetupComplete) {
                            SetupMotor(true);
                        }
                    } else {
                        SetupMotor(true);
                    }
                } else if (!_batterySetupComplete) {
                    SetupBattery(false, true);
                }
                if (!_vehicleSetupComplete) {
                    RichMessageBox.Show(AppData.Instance.Main, AppData.Instance.MultiLang.GetStringByID("VehicleSetupNeeded"), AppData.Instance.MultiLang.GetStringByID("InvalidVehicleSetupInformation"), RichMessageBoxButtons.OK, RichMessageBoxIcon.Warning);
                    _lastChecked.IsChecked = true;
                    return;
                }
                // Head-speed boxes still showing the Optional placeholder get starting values of
                // 1400, 1500 and 1600.
                string optionalText = AppData.Instance.MultiLang.GetStringByID("Optional");
                if (tbxHeadSpeed1.Text.Equals(optionalText)) {
                    tbxHeadSpeed1.Text = "1400";
                }
                if (tbxHeadSpeed2.Text.Equals(optionalText)) {
                    tbxHeadSpeed2.Text = "1500";
                }
                if (tbxHeadSpeed3.Text.Equals(optionalText)) {
                    tbxHeadSpeed3.Text = "1600";
                }
            }
            _lastChecked = (RadioButton)sender;
            EnableDisable();
            UpdateGovModeTypeInfo();
        }
    }
}
