/*
 * Lets the user set two multirotor endpoints, a motor start value and a full throttle value, with
 * two number up-down controls. Each value is converted to a count using the clock frequency and
 * divider read from the setting's options. The constructor reads bounds and defaults from those
 * options; after that, each value change recomputes its count and the forward scaling value that
 * GetData sends. Values come from a settings file through LoadSetting or from device memory
 * through SetFromMemoryArea. Both paths go through UpdateCountsFromMS, which clamps near-miss
 * values and falls back to defaults when force update is on. GetData packs the scaling value and
 * both counts into eight bytes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using LanreTra.ProductData;
using System.Linq;

namespace LanreTra.SettingComponents
{
    public partial class MultiRotorEndpoint : UserControl
    {
        /// <summary>
        /// Owning component; its Setting supplies the options, the memory address and the help
        /// content.
        /// </summary>
        MultiRotorEndpointComponent _component;
        /// <summary>
        /// False until Setup has configured both controls, so the value-changed handlers ignore
        /// changes made while limits and defaults are being set.
        /// </summary>
        bool _setup;

        /// <summary>
        /// Bounds, defaults, clock frequency and divider read from the setting's options in Setup;
        /// -1 marks an option that was not found.
        /// </summary>
        int _armCountDefault = -1;
        int _armCountMin = -1;
        int _armCountMax = -1;
        int _maxCountDefault = -1;
        int _maxCountMin = -1;
        int _maxCountMax = -1;
        int _clockFreq = -1;
        int _divider = -1;


        //the values shown in the GUI
        int _armCountMS = -1;
        int _maxCountMS = -1;

        //the counts (calculated from the GUI values)
        int _armCount = -1;
        /// <summary>
        /// Together with _armCount, written high byte first into bytes 4-7 by GetData and read back
        /// from the same positions by SetFromMemoryArea.
        /// </summary>
        int _maxCount = -1;

        /// <summary>
        /// Recomputed from both counts whenever either control changes; only its low 8 bits go into
        /// GetData.
        /// </summary>
        int _mulValueForward = -1;     //determines how fwd throttle should be scaled.

        public MultiRotorEndpoint(MultiRotorEndpointComponent component)
        {
            _component = component;
            _setup = false;

            InitializeComponent();
            // Setup must run before SetDefault, because ForceDefault reads the defaults and clock
            // values that Setup loads.
            Setup();
            SetDefault();
            LocalizeForm();
        }

        void Setup()
        {
            // Provisional limits and values, replaced by the option bounds below once the options
            // have been read.
            nudStart.Minimum = 750;
            nudStart.Maximum = 2250;
            nudStart.Value = 1110;

            nudEnd.Minimum = 750;
            nudEnd.Maximum = 2250;
            nudEnd.Value = 1890;

            // Options are sorted by value, so if two options share a title, the later,
            // higher-valued one wins.
            ControllerSettingOption[] options = _component.Setting.Base.Options.OrderBy(o => o.Value).ToArray();

            foreach (ControllerSettingOption option in options)
            {
                switch (option.Title.GetEnText())
                {
                    case "ARM_COUNT_DEFAULT":
                        _armCountDefault = (int)option.Value;
                        break;
                    case "ARM_COUNT_MIN":
                        _armCountMin = (int)option.Value;
                        break;
                    case "ARM_COUNT_MAX":
                        _armCountMax = (int)option.Value;
                        break;
                    case "MAX_COUNT_DEFAULT":
                        _maxCountDefault = (int)option.Value;
                        break;
                    case "MAX_COUNT_MIN":
                        _maxCountMin = (int)option.Value;
                        break;
                    case "MAX_COUNT_MAX":
                        _maxCountMax = (int)option.Value;
                        break;
                    case "CLOCK_FREQ":
                        _clockFreq = (int)option.Value;
                        break;
                    case "DIVIDER":
                        _divider = (int)option.Value;
                        break;
                }
            }

            // Every arm and max bound and the clock frequency are required, and a missing one
            // aborts construction with an exception; a missing divider falls back to 1 instead.
            if (_armCountDefault == -1 || _armCountMin == -1 || _armCountMax == -1 || _maxCountDefault == -1 || _maxCountMin == -1 || _maxCountMax == -1)
            {
                throw new Exception();
            }
            if (_clockFreq == -1)
            {
                throw new Exception();
            }
            if (_divider == -1) //default to 1
            {
                _divider = 1;
            }

            // While _setup is false the handlers do nothing, so labels and counts are filled in by
            // the two direct calls after it is set.
            nudStart.Minimum = _armCountMin;
            nudStart.Maximum = _armCountMax;
            nudStart.Value = _armCountDefault;

            nudEnd.Minimum = _maxCountMin;
            nudEnd.Maximum = _maxCountMax;
            nudEnd.Value = _maxCountDefault;

            grdHelp.Children.Add(new HelpControl(_component.Setting));

            // Set before the direct handler calls, which pass a null sender and null args because
            // neither is read.
            _setup = true;
            Start_ValueChanged(null, null);
            End_ValueChanged(null, null);
        }
        /// <summary>
        /// Number Up Down change event
        /// Updates the labels
        /// Calculates counts
        /// </summary>
        void Start_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (_setup)
            {
                // Label text example: 1110 gives "1.110 ms", and 1110 / 8 = 138.75 is formatted as
                // "0139 µs".
                lblPwmStart.Content = ((double)(decimal)nudStart.Value / 1000d).ToString("0.000") + " ms";
                lblOneshotStart.Content = ((double)(decimal)nudStart.Value / 8d).ToString("0000") + " \u00B5s";
                _armCountMS = (int)nudStart.Value;
                // The count is derived first and the scaling value second, because the scaling
                // must use the new count.
                _armCount = CalculateCountsFromMS(_armCountMS);
                _mulValueForward = CalculateForwardMulValue();
            }
        }
        /// <summary>
        /// Mirror of Start_ValueChanged for the full throttle control.
        /// </summary>
        void End_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (_setup)
            {
                lblPwmEnd.Content = ((double)(decimal)nudEnd.Value / 1000d).ToString("0.000") + " ms";
                lblOneshotEnd.Content = ((double)(decimal)nudEnd.Value / 8d).ToString("0000") + " \u00B5s";
                _maxCountMS = (int)nudEnd.Value;
                _maxCount = CalculateCountsFromMS(_maxCountMS);
                _mulValueForward = CalculateForwardMulValue();
            }
        }

        /// <summary>
        /// Divides the value by one million, then by the clock period, then by the divider.
        /// Example: with a clock of 24000000 and divider 1, 1000 gives 24000 counts, and divider 2
        /// gives 12000. The result is truncated toward zero.
        /// </summary>
        int CalculateCountsFromMS(double ms)
        {
            // one count = 1 / peripheral clock frequency
            //				divider value (1 or 2)

            return (int)(((ms / (1000d * 1000d)) / (1d / _clockFreq)) / _divider);
        }

        /// <summary>
        /// Inverse of CalculateCountsFromMS: 24000 counts at clock 24000000 and divider 1 give
        /// 1000.
        /// </summary>
        double CalculateMSFromCounts(int counts)
        {
            return (1000d * 1000d * _divider * counts) / _clockFreq;
        }

        //derive the mulValue used for scaling the normal pwm output. The total range to 
        // scale (maxCount - armCount) as well as the max output value (0x7ff) are considered
        // in deriving the mulValue.
        // RE calcultes (MAX_VALUE / (MAX_COUNT-ARM_COUNT)) * 2^MUL_FRACTION_SHIFT
        int CalculateForwardMulValue()
        {
            int MAX_VALUE = 0x7ff;           // max valure in pwm output word
            int MUL_FRACTION_SHIFT = 7;      // amount to shift to derive mul-value

            // Example: a count span of 1000 gives 2047 / 1000 * 128 = 262.016, which plus 0.5
            // truncates to 262; a span of 2047 gives 128. Adding 0.5 before the cast rounds
            // positive results to the nearest integer.
            return (int)(((MAX_VALUE / ((double)_maxCount - _armCount)) * (1 << MUL_FRACTION_SHIFT)) + 0.5);
        }

        /// <summary>
        /// Disables or re-enables both value controls and the default button together.
        /// </summary>
        public void Disable(bool disable)
        {
            nudStart.IsEnabled = !disable;
            nudEnd.IsEnabled = !disable;
            btnSetDefault.IsEnabled = !disable;
        }

        public void LoadSetting(Props settings, bool remove)
        {
            bool load_enpoints = false;
            // With force update on, the endpoints load without asking; otherwise they load only on
            // a Yes answer.
            if (SettingComponent.MultirotorForceUpdate == false)
            {
                if(RichMessageBox.Show(AppData.Instance.Main, "Would you like to load the endpoints from this settings file?"
                 +" Loading endpoints from a settings file generally is not recommended because controllers"
                 +" should be calibrated individually.\r\n\r\n"
                 +"Click Yes to load the endpoints and settings.\r\n"
                 +"Click No to only load settings.", "Load Endpoints?",
                 RichMessageBoxButtons.YesNo, RichMessageBoxIcon.None) == RichDialogResult.Yes)
                {
                    load_enpoints = true;
                }
            }
            else
            {
                load_enpoints = true;
            }

            if(load_enpoints)
            {
                // Only the displayed values are read here; UpdateCountsFromMS clamps them and sets
                // the controls.
                _armCountMS = settings.GetInt("Endpoints - Motor Start");
                _maxCountMS = settings.GetInt("Endpoints - Full Throttle");
                UpdateCountsFromMS();
            }
        }

        public void LocalizeForm()
        {
            grpEndpoints.Header = AppData.Instance.MultiLang.GetStringByID("Endpoints");
            btnSetDefault.Content = AppData.Instance.MultiLang.GetStringByID("SetDefaultEndpoints");
        }

        public void RealTimeSettingsUpdate()
        {
        }

        /// <summary>
        /// Resets to the option defaults only when force update is on; otherwise the current values
        /// stay.
        /// </summary>
        public void SetDefault()
        {
            if (SettingComponent.MultirotorForceUpdate)
            {
                ForceDefault();
            }
        }

        /// <summary>
        /// Sets both displayed values and both counts from the option defaults, then pushes the
        /// values into the controls.
        /// </summary>
        void ForceDefault()
        {
            _armCountMS = _armCountDefault;
            _maxCountMS = _maxCountDefault;

            _armCount = CalculateCountsFromMS(_armCountMS);
            _maxCount = CalculateCountsFromMS(_maxCountMS);

            nudStart.Value = _armCountMS;
            nudEnd.Value = _maxCountMS;
        }

        public void SetDisabledValue()
        {
        }

        public void SetFromMemoryArea(byte[] memoryArea)
        {
            //first 8 bit - mulValue of forward throttle
            //next 24 bits - not used!
            //next 16 bits - arm count
            //next 16 bits - max count

            _mulValueForward = memoryArea[_component.Setting.Base.Address];
            // Counts are stored high byte first: bytes 0x5D and 0xC0 give 93 * 256 + 192 = 23808.
            _armCount = memoryArea[(_component.Setting.Base.Address) + 4] * 256 + memoryArea[(_component.Setting.Base.Address) + 5];
            _maxCount = memoryArea[(_component.Setting.Base.Address) + 6] * 256 + memoryArea[(_component.Setting.Base.Address) + 7];

            // The counts are converted back to displayed values (truncated), then range-checked
            // and shown.
            _armCountMS = (int)CalculateMSFromCounts(_armCount);
            _maxCountMS = (int)CalculateMSFromCounts(_maxCount);

            UpdateCountsFromMS();
        }

        /// <summary>
        /// Clamps each displayed value into its option range when it is at most one unit outside,
        /// so 999 with a minimum of 1000 becomes 1000, and then shows it. A value two or more
        /// outside, or any exception while setting a control, goes to SetDefault, which resets only
        /// when force update is on. A failure on the max value leaves the arm value already
        /// applied. Counts are not computed here.
        /// </summary>
        public void UpdateCountsFromMS()
        {
            try
            {
                //check arm counts with these bounds - if invalid reset anyway.
                if(CheckBounds(_armCountMS, _armCountMin, _armCountMax)<=1)
                {
                    _armCountMS = Math.Min(_armCountMax, Math.Max(_armCountMin, _armCountMS));
                }
                else
                {
                    throw new Exception();
                }
                nudStart.Value = _armCountMS;

                if(CheckBounds(_maxCountMS, _maxCountMin, _maxCountMax)<=1)
                {
                    _maxCountMS = Math.Min(_maxCountMax, Math.Max(_maxCountMin, _maxCountMS));
                }
                else
                {
                    throw new Exception();
                }
                nudEnd.Value = _maxCountMS;
            } catch
            {
                SetDefault();
            }
        }

        /**
         * Checks range of value v min / max
         *  return 0 if in bounds, otherwise the
         *   distance away from the range
         */
        public int CheckBounds(int value, int min, int max)
        {
            // Example: 2300 with max 2250 returns 50, and 999 with min 1000 returns 1; the result
            // is never negative.
            if(value>max)
            {
                return value - max;
            } else if (value<min)
            {
                return min - value;
            }

            return 0;
        }

        public void StoreSetting(Props settings)
        {
            // Only the displayed values are saved, under the same keys LoadSetting reads.
            settings.SetProperty("Endpoints - Motor Start", _armCountMS);
            settings.SetProperty("Endpoints - Full Throttle", _maxCountMS);
        }

        public bool RealTimeUpdate() { return false; }
        public bool MemoryUpdate() { return true; }
        public byte[] GetData()
        {
            // Layout matches SetFromMemoryArea: byte 0 is the low byte of the scaling value, bytes
            // 1-3 are zero, and bytes 4-7 hold the two counts high byte first, so 23808 becomes
            // 0x5D, 0xC0. Going through ushort keeps the low 16 bits of each count.
            byte[] temp = new byte[8];
            temp[0] = (byte)_mulValueForward;
            temp[1] = 0;   //not used
            temp[2] = 0;
            temp[3] = 0;
            temp[4] = (byte)((ushort)_armCount / 256);
            temp[5] = (byte)((ushort)_armCount % 256);
            temp[6] = (byte)((ushort)_maxCount / 256);
            temp[7] = (byte)((ushort)_maxCount % 256);

            return temp;
        }

        void SetDefault_Click(object sender, RoutedEventArgs e)
        {
            ForceDefault();
        }
        /// <summary>
        /// Prints nothing and returns the vertical position unchanged.
        /// </summary>
        public float PrintSetting(System.Drawing.Printing.PrintPageEventArgs e, System.Drawing.Font printFont, float x, float y, float spacing)
        {
            return y;
        }
    }
}
