/*
 * Edits a data-logging channel mask as a set of WPF checkboxes and shows how long the log memory
 * lasts for the chosen channels. The constructor runs Setup first, which reads the setting's
 * options to set the delta and extended logging flags, which optional boxes appear, the log size
 * and the layout; LocalizeForm and SetDefault then rely on that state. A mask comes in from device
 * memory (SetFromMemoryArea) or saved properties (LoadSetting), is spread over the boxes by
 * SetCurrentVal, and is rebuilt by GetCurrentVal for GetData and StoreSetting. UpdateEstimatedTime
 * recalculates the time labels whenever a box changes, the defaults or disabled values are
 * applied, or a logging frequency is passed in.
 */
using LanreTra.Menu_Components.Tool_Tip_Panel;
using LanreTra.ProductData;
using LanreTra.SettingComponents.setting_importers;
using Newtonsoft.Json;
using System.Collections.Generic;
using System;
using System.Drawing.Printing;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Xceed.Wpf.Toolkit;


namespace LanreTra.SettingComponents
{
    public partial class DataLogEnabled : UserControl
    {
        #region Local Fields
        /// <summary>
        /// Source of the title, options, memory addresses and data type; DATALOGSIZE and
        /// SMART_ESTIMATED_TIME also write back into it or register it.
        /// </summary>
        DataLogEnabledComponent _component;
        private string _name;
        /// <summary>
        /// Sum of the Value of every option flagged DefaultValue; Setup splits it into _defaultHigh
        /// and _defaultLow.
        /// </summary>
        private int _default = 0;
        private int _defaultLow = 0;
        private int _defaultHigh = 0;

        private bool _deltaLogging = false;
        private int _deltaLoggingVerison = 0;
        private bool _extendedLog = false;
        private bool _smartTimeEstimation = false;
        /// <summary>
        /// Log memory size used by the time estimate; replaced by the DATALOGSIZE option's Value
        /// when present.
        /// </summary>
        private double _datalogSize = 21504;
        private double _magicalCompressionRate = 1.85;
        /// <summary>
        /// Stays -1 until the SetDataLogFrequency property is set; only read on the
        /// SMART_ESTIMATED_TIME path.
        /// </summary>
        private double _dataLogFrequency = -1;
        #endregion
        /// <summary>
        /// Order matters: LocalizeForm reads the delta version set in Setup, and SetDefault only
        /// checks optional boxes that Setup has enabled.
        /// </summary>
        public DataLogEnabled(DataLogEnabledComponent component)
        {
            _component = component;
            InitializeComponent();
            Setup();
            LocalizeForm();
            SetDefault();
        }

        private void Setup()
        {
            _name = _component.Setting.Base.Title.GetEnText();
            // The governor gain, BEC voltage and motor temperature boxes start hidden and
            // disabled; only the matching options below turn them back on, and the RPM box keeps
            // its XAML state.
            _defaultHigh = 0x00;
            cbxGovGain.IsEnabled = false;
            cbxGovGain.Visibility = Visibility.Collapsed;
            cbxBecVoltage.IsEnabled = false;
            cbxBecVoltage.Visibility = Visibility.Collapsed;
            cbxMotorTemp.IsEnabled = false;
            cbxMotorTemp.Visibility = Visibility.Collapsed;

            int locationOfValOneBit = 3;
            this.tbDeltaExplanation.Visibility = Visibility.Collapsed;
            grpLogginDuration.Visibility = Visibility.Collapsed;
            grpLogginDurationGrid.Visibility = Visibility.Visible;
            // The estimates row is collapsed unless the SLIM_MAMBA_STYLE option gives it a height
            // of 110.
            grdRowEstimates.Height = new GridLength(0);
            // Options are visited in ascending Value order, so when more than one DELTALOG variant
            // is present the one with the highest Value sets the final version.
            foreach (ControllerSettingOption o in _component.Setting.Base.Options.OrderBy(o => o.Value))
            {
                if (o.DefaultValue)
                {
                    // Example: default options with values 0x3F and 0x100 give _default 0x13F.
                    _default += (int)o.Value;
                }
                switch (o.Title.GetEnText())
                {
                    case "DELTALOG":
                        _deltaLogging = true;
                        _deltaLoggingVerison = 1;
                        this.tbDeltaExplanation.Visibility = Visibility.Visible;
                        locationOfValOneBit -= 1;
                        break;
                    case "DELTALOGV2":
                        _deltaLogging = true;
                        _deltaLoggingVerison = 2;
                        _extendedLog = true;
                        this.cbxGovGain.Visibility = Visibility.Visible;
                        this.cbxGovGain.IsEnabled = true;
                        this.tbDeltaExplanation.Visibility = Visibility.Visible;
                        locationOfValOneBit -= 1;
                        break;
                    case "DELTALOGV3":
                        _deltaLogging = true;
                        _deltaLoggingVerison = 3;
                        _extendedLog = true;
                        this.cbxGovGain.Visibility = Visibility.Visible;
                        this.cbxGovGain.IsEnabled = true;
                        this.cbxBecVoltage.Visibility = Visibility.Visible;
                        this.cbxBecVoltage.IsEnabled = true;
                        this.tbDeltaExplanation.Visibility = Visibility.Visible;
                        locationOfValOneBit -= 2;
                        break;
                    case "DELTALOGV4":
                        _deltaLogging = true;
                        _deltaLoggingVerison = 4;
                        _extendedLog = true;
                        this.cbxGovGain.Visibility = Visibility.Visible;
                        this.cbxGovGain.IsEnabled = true;
                        this.cbxBecVoltage.Visibility = Visibility.Visible;
                        this.cbxBecVoltage.IsEnabled = true;
                        this.tbDeltaExplanation.Visibility = Visibility.Visible;
                        locationOfValOneBit -= 2;
                        break;
                    case "DELTALOGV5":
                        _deltaLogging = true;
                        _deltaLoggingVerison = 5;
                        _extendedLog = true;
                        this.cbxGovGain.IsEnabled = true;
                        this.cbxGovGain.Visibility = Visibility.Visible;
                        this.cbxBecVoltage.IsEnabled = true;
                        this.cbxBecVoltage.Visibility = Visibility.Visible;
                        this.tbDeltaExplanation.Visibility = Visibility.Visible;
                        locationOfValOneBit -= 2;
                        break;
                    case "DATALOGSIZE":
                        // The option's numeric Value is used as the byte count and also copied
                        // into the component's DatalogSize.
                        _datalogSize = o.Value;
                        _component.DatalogSize = (int)_datalogSize;
                        break;
                    case "SLIM_MAMBA_STYLE":
                        // Switches to the compact layout: the duration grid and estimates column
                        // are hidden and the control narrows to 400.
                        grpLogginDuration.Visibility = Visibility.Visible;
                        grpLogginDurationGrid.Visibility = Visibility.Collapsed;
                        this.grdColEstimates.Width = new GridLength(0);
                        this.grdRowEstimates.Height = new GridLength(110);
                        this.Width = 400;
                        break;
                    case "SMART_ESTIMATED_TIME":
                        _smartTimeEstimation = true;
                        // Publishes this component through the static
                        // SettingComponent.DatalogEnabledSettingComp; the estimate then shows one
                        // line based on the frequency handed in through SetDataLogFrequency.
                        SettingComponent.DatalogEnabledSettingComp = _component;
                        break;
                    case "MOTOR_TEMP":
                        this.cbxMotorTemp.Visibility = Visibility.Visible;
                        this.cbxMotorTemp.IsEnabled = true;
                        locationOfValOneBit -= 1;
                        break;

                }
                // Recomputed on every pass, so only the value after the last option counts; for
                // _default 0x13F this gives high 0x01 and low 0x3F.
                _defaultHigh = (_default & 0xFF00) >> 8;
                _defaultLow = _default & 0x00FF;
            }
        }
        public void Disable(bool disable)
        {

        }

        public void LoadSetting(Props settings, bool remove)
        {
            // The setting is stored under the English title read in Setup.
            string prop = settings.GetProperty(_name);
            if (prop == null)
            {
                // Defaults are restored before throwing, so a missing entry leaves the boxes in a
                // known state and the remove step is never reached; a non-integer value makes
                // int.Parse throw instead.
                SetDefault();
                throw new System.Exception("No value to set '" + _name + ".'");
            }
            else
            {
                SetCurrentVal(int.Parse(prop));
            }
            if (remove)
            {
                settings.RemoveProperty(_name);
            }
        }

        public void LocalizeForm()
        {
            MultiLang ml = AppData.Instance.MultiLang;
            grpEnableLogging.Header = ml.GetStringByID("EnableLoggingFortheFollowing");
            this.tbBatteryVoltage.Text = ml.GetStringByID("BatteryVoltage");
            this.tbBatteryRipple.Text = ml.GetStringByID("BatteryRipple");
            this.tbBatteryCurrent.Text = ml.GetStringByID("BatteryCurrent");
            this.tbControllerTemp.Text = ml.GetStringByID("ControllerTemperature");
            this.tbThrottleInput.Text = ml.GetStringByID("ControllerInputThrottle");
            this.tbMotorPower.Text = ml.GetStringByID("ControllerMotorPowerOutput");
            this.tbRPM.Text = ml.GetStringByID("MotorRPM");
            this.tbGovGain.Text = ml.GetStringByID("GovernorGain");
            this.tbBecVoltage.Text = ml.GetStringByID("BECVoltage");
            grpLogginDurationGrid.Header = ml.GetStringByID("LoggingDuration");
            this.tbSampleFreq.Text = ml.GetStringByID("SampleFrequency");
            this.tbMaxRecordingTime.Text = ml.GetStringByID("MaximumRecordingTime");
            tbDeltaExplanation.Text = ml.GetStringByID("durTxt");
            grpLogginDuration.Header = ml.GetStringByID("LoggingDuration");
            // Only version 4 relabels the governor gain box, and it uses the English string rather
            // than the localized one.
            if (this._deltaLogging && this._deltaLoggingVerison == 4)
            {
                this.cbxGovGain.Content = ml.GetEnStringByID("AuxWireMode");
            }
            UpdateEstimatedTime();
        }

        public void RealTimeSettingsUpdate()
        {

        }

        public void SetDefault()
        {

            // The six base channels are always checked; the optional ones are checked only when
            // Setup enabled them. The summed option defaults are not applied here.
            this.cbxBatteryVoltage.IsChecked = true;
            this.cbxBatteryRipple.IsChecked = true;
            this.cbxBatteryCurrent.IsChecked = true;
            this.cbxControllerTemp.IsChecked = true;
            this.cbxThrottleInput.IsChecked = true;
            this.cbxMotorPower.IsChecked = true;
            if (this.cbxRPM.IsEnabled)
                this.cbxRPM.IsChecked = true;
            if (this.cbxGovGain.IsEnabled)
                this.cbxGovGain.IsChecked = true;
            if (this.cbxBecVoltage.IsEnabled)
                this.cbxBecVoltage.IsChecked = true;
            if (this.cbxMotorTemp.IsEnabled)
                this.cbxMotorTemp.IsChecked = true;

            UpdateEstimatedTime();
        }

        public void SetDisabledValue()
        {
            // Unchecks every box, including hidden ones, so GetCurrentVal yields 0.
            this.cbxBatteryVoltage.IsChecked = false;
            this.cbxBatteryRipple.IsChecked = false;
            this.cbxBatteryCurrent.IsChecked = false;
            this.cbxControllerTemp.IsChecked = false;
            this.cbxThrottleInput.IsChecked = false;
            this.cbxMotorPower.IsChecked = false;
            this.cbxRPM.IsChecked = false;
            this.cbxGovGain.IsChecked = false;
            this.cbxBecVoltage.IsChecked = false;
            this.cbxMotorTemp.IsChecked = false;
            UpdateEstimatedTime();
        }

        public void SetFromMemoryArea(byte[] memoryArea)
        {
            // Without extended logging the high byte comes from the option defaults rather than
            // from memory.
            int low = _defaultLow;
            int high = _defaultHigh;
            if (_extendedLog)
            {
                List<byte> memList = new List<byte>();
                // Each address in MemoryAddressList is read in order; the list needs at least two
                // entries, the first giving the low byte and the second the high byte.
                foreach (int memLocation in _component.Setting.Base.MemoryAddressList)
                {
                    memList.Add(memoryArea[memLocation]);
                }
                low = memList[0];
                high = memList[1];
            }
            else
            {
                // The single-byte path reads the low byte through FromCygnalByte at the setting's
                // Address.
                low = SettingComponent.FromCygnalByte(memoryArea, _component.Setting.Base.Address);
            }
            // Example: low 0x7F and high 0x03 combine to 0x037F.
            SetCurrentVal(((high & 0xFF) << 0x8) | (low & 0xFF));
        }

        public void StoreSetting(Props settings)
        {
            settings.SetProperty(_name, GetCurrentVal().ToString());
        }

        public bool RealTimeUpdate()
        {
            return false;
        }

        public bool MemoryUpdate()
        {
            return true;
        }


        /// <summary>
        /// Sets the values of the checkboxes to pass in parameter.
        /// </summary>
        public void SetCurrentVal(int val)
        {
            this.cbxBatteryVoltage.IsChecked = ((val & 0x01) == 0x01);
            this.cbxBatteryRipple.IsChecked = ((val & 0x02) == 0x02);
            this.cbxBatteryCurrent.IsChecked = ((val & 0x04) == 0x04);
            this.cbxControllerTemp.IsChecked = ((val & 0x08) == 0x08);
            this.cbxThrottleInput.IsChecked = ((val & 0x10) == 0x10);
            this.cbxMotorPower.IsChecked = ((val & 0x20) == 0x20);
            // RPM needs both bits of 0xC0; a value with only 0x40 or 0x80 set leaves it unchecked.
            this.cbxRPM.IsChecked = ((val & 0xC0) == 0xC0);
            // Without extended logging the three optional boxes keep their current state instead
            // of being cleared.
            if(_extendedLog)
            {
                // A set bit is ignored for a disabled box, so hidden channels can never come up
                // checked.
                this.cbxGovGain.IsChecked = ((val & 0x100) == 0x100) && this.cbxGovGain.IsEnabled;
                this.cbxBecVoltage.IsChecked = ((val & 0x200) == 0x200) && this.cbxBecVoltage.IsEnabled;
                this.cbxMotorTemp.IsChecked = ((val & 0x400) == 0x400) && this.cbxMotorTemp.IsEnabled;
            }
        }

        /// <summary>
        /// Builds the channel mask from the checked boxes, the inverse of SetCurrentVal: 0x01
        /// voltage, 0x02 ripple, 0x04 current, 0x08 controller temperature, 0x10 throttle, 0x20
        /// motor power, 0xC0 RPM, 0x100 governor gain, 0x200 BEC voltage, 0x400 motor temperature.
        /// Unchecked or disabled boxes contribute nothing.
        /// </summary>
        public int GetCurrentVal()
        {
            int val = 0;
            if (this.cbxBatteryVoltage.IsChecked == true && this.cbxBatteryVoltage.IsEnabled) val |= 0x01;
            if (this.cbxBatteryRipple.IsChecked == true && this.cbxBatteryRipple.IsEnabled) val |= 0x02;
            if (this.cbxBatteryCurrent.IsChecked == true && this.cbxBatteryCurrent.IsEnabled) val |= 0x04;
            if (this.cbxControllerTemp.IsChecked == true && this.cbxControllerTemp.IsEnabled) val |= 0x08;
            if (this.cbxThrottleInput.IsChecked == true && this.cbxThrottleInput.IsEnabled) val |= 0x10;
            if (this.cbxMotorPower.IsChecked == true && this.cbxMotorPower.IsEnabled) val |= 0x20;
            if (this.cbxRPM.IsChecked == true && this.cbxRPM.IsEnabled) val |= 0xC0;
            if (this.cbxGovGain.IsChecked == true && this.cbxGovGain.IsEnabled) val |= 0x100;
            if (this.cbxBecVoltage.IsChecked == true && this.cbxBecVoltage.IsEnabled) val |= 0x200;
            if (this.cbxMotorTemp.IsChecked == true && this.cbxMotorTemp.IsEnabled) val |= 0x400;
            return val;
        }

        /// <summary>
        /// Shows the recording time the log memory holds for the checked channels, as
        /// DataLogEnabledV2 does: delta logging counts as one more value and extended logging one
        /// more, and the compression rate applies only to delta logging. With SMART_ESTIMATED_TIME
        /// the single estimate uses the rate the frequency setting passed in.
        /// </summary>
        public void UpdateEstimatedTime()
        {
            // The delta flag counts as one stored value; checked boxes are counted by IsChecked
            // alone, unlike GetCurrentVal, which also requires IsEnabled.
            int total = _deltaLogging ? 1 : 0;
            foreach (CheckBox item in new[] { cbxBatteryVoltage, cbxBatteryRipple, cbxBatteryCurrent, cbxControllerTemp,
                cbxThrottleInput, cbxMotorPower, cbxRPM, cbxGovGain, cbxBecVoltage, cbxMotorTemp })
            {
                if (item.IsChecked == true)
                    total++;
            }

            if (_extendedLog)
                total++;

            // With nothing counted the labels keep their previous text.
            if (total > 0)
            {
                if (_deltaLogging)
                {
                    if (_smartTimeEstimation)
                    {
                        // A frequency of zero means logging is off, and would divide by zero.
                        if (_dataLogFrequency == 0)
                        {
                            lblEstTimeHeader.Content = AppData.Instance.MultiLang.GetStringByID("LoggingDisabled");
                            lblEstTime.Content = "";
                            return;
                        }
                        lblEstTimeHeader.Content = AppData.Instance.MultiLang.GetStringByID("EstimatedTime") + ": ";
                        // Example: size 21504, eight values and 5 Hz gives 21504/8/5*1.85 =
                        // 994.56, rounded to 995 s, shown as 00:16:35.
                        lblEstTime.Content = TimeSpan.FromSeconds(Math.Round(_datalogSize / total / _dataLogFrequency * _magicalCompressionRate)).ToString() + " " + AppData.Instance.MultiLang.GetStringByID("At") + " " + _dataLogFrequency.ToString() + "Hz";
                        return;
                    }

                    // Example: size 21504, six base boxes plus delta and extended gives 8;
                    // 21504/8*1.85 = 4972.8, rounded to 4973 s, shown as 01:22:53 at 1 Hz, with
                    // the other labels dividing by 2, 5 and 10 first.
                    lbl1hzTime.Content = TimeSpan.FromSeconds(Math.Round(_datalogSize / total * _magicalCompressionRate)).ToString();
                    lbl2hzTime.Content = TimeSpan.FromSeconds(Math.Round(_datalogSize / total / 2 * _magicalCompressionRate)).ToString();
                    lbl5hzTime.Content = TimeSpan.FromSeconds(Math.Round(_datalogSize / total / 5 * _magicalCompressionRate)).ToString();
                    lbl10hzTime.Content = TimeSpan.FromSeconds(Math.Round(_datalogSize / total / 10 * _magicalCompressionRate)).ToString();
                }
                else
                {
                    // Example: 21504 with seven checked boxes gives 3072 s, shown as 00:51:12 at 1
                    // Hz.
                    lbl1hzTime.Content = TimeSpan.FromSeconds(Math.Round(_datalogSize / total)).ToString();
                    lbl2hzTime.Content = TimeSpan.FromSeconds(Math.Round(_datalogSize / total / 2.0)).ToString();
                    lbl5hzTime.Content = TimeSpan.FromSeconds(Math.Round(_datalogSize / total / 5.0)).ToString();
                    lbl10hzTime.Content = TimeSpan.FromSeconds(Math.Round(_datalogSize / total / 10.0)).ToString();
                }
            }
        }

        public byte[] GetData()
        {
            int val = GetCurrentVal();
            if (_component.Setting.Base.DataType == SettingDataType.SeparateBytes)
            {
                // Low byte first, then high byte, the same order SetFromMemoryArea reads from the
                // address list.
                return new byte[] { (byte)(val & 0x00FF), (byte)((val & 0xFF00) >> 8) };
            }
            else
            {
                // The single-byte form keeps only the low eight bits, so governor gain, BEC
                // voltage and motor temperature are not carried.
                return new byte[] { (byte)(val & 0xFF) };
            }
        }

        /// <summary>
        /// Write-only; every assignment refreshes the estimate, and a value of 0 makes the smart
        /// estimate show the logging-disabled text.
        /// </summary>
        public double SetDataLogFrequency
        {
            set
            {
                _dataLogFrequency = value;
                UpdateEstimatedTime();
            }
        }

        #region Events
        private void Option_Checked(object sender, RoutedEventArgs e)
        {
            // Runs on each box change: the estimate is refreshed before
            // AppData.Instance.UpdateDisabledSettings is called.
            UpdateEstimatedTime();
            AppData.Instance.UpdateDisabledSettings();
        }
        #endregion

        public float PrintSetting(PrintPageEventArgs e, System.Drawing.Font printFont, float x, float y, float spacing)
        {
            // Returns y unchanged, so the setting prints nothing and uses no vertical space on the
            // page.
            return y;
        }
    }
}
