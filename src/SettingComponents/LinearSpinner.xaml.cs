using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using LanreTra.ProductData;

namespace LanreTra.SettingComponents
{
    /// <summary>
    /// A number from the setting's Minimum to Maximum in steps of Increment, shown with Decimals
    /// places and the unit Uom. The device holds the number in Increment steps: raw =
    /// value / Increment, so 3.5 with an Increment of 0.1 is stored as 35. Options give raw values:
    /// the one flagged default is the default, the one flagged disabled the disabled value, and
    /// the option whose Value equals the current raw value supplies the disabled setting keys.
    /// The setting's own warnings ("W") are checked against the raw value.
    /// </summary>
    public partial class LinearSpinner : UserControl
    {
        private LinearSpinnerComponent _component;
        private string _name;
        private double _increment;
        private long _default;
        private ControllerSettingOption _disabledOption;
        private bool _disableWarningDialog;

        public LinearSpinner(LinearSpinnerComponent component)
        {
            _component = component;
            InitializeComponent();
            Setup();
            LocalizeForm();
            SetDefault();
        }

        /// <summary>
        /// With no default option the default is Minimum. An Increment of zero or less counts as 1.
        /// </summary>
        private void Setup()
        {
            ControllerSetting setting = _component.Setting.Base;
            _name = setting.Title.GetEnText();
            _increment = setting.Increment > 0 ? setting.Increment : 1;
            nudValue.Minimum = (decimal)setting.Minimum;
            nudValue.Maximum = (decimal)setting.Maximum;
            nudValue.Increment = (decimal)_increment;
            nudValue.FormatString = "F" + setting.Decimals;
            _default = ToRaw(setting.Minimum);
            foreach (var option in setting.Options.OrderBy(o => o.Value))
            {
                if (option.DefaultValue)
                {
                    _default = option.Value;
                }
                if (option.Disabled)
                {
                    _disabledOption = option;
                }
            }
            grdHelp.Children.Add(new HelpControl(_component.Setting));
        }

        /// <summary>
        /// The shown number; an emptied box counts as Minimum.
        /// </summary>
        private double Value
        {
            get { return (double)(nudValue.Value ?? (decimal)_component.Setting.Base.Minimum); }
        }

        private long ToRaw(double value)
        {
            return (long)Math.Round(value / _increment);
        }

        /// <summary>
        /// Shows a raw device value; the box clamps it into Minimum..Maximum.
        /// </summary>
        private void SetRaw(long raw)
        {
            _disableWarningDialog = true;
            nudValue.Value = (decimal)(raw * _increment);
            _disableWarningDialog = false;
        }

        public void Disable(bool disable)
        {
            nudValue.IsEnabled = !disable;
            if (disable)
            {
                SetDisabledValue();
            }
        }

        /// <summary>
        /// The raw value in the setting's data type.
        /// </summary>
        public byte[] GetData()
        {
            long raw = ToRaw(Value);
            switch (_component.Setting.Base.DataType)
            {
                case SettingDataType.Byte:
                    return SettingComponent.ToCygnalByte(raw);
                case SettingDataType.CygnalShort:
                    return SettingComponent.ToCygnalShort(raw, true);
                case SettingDataType.CygnalInt:
                    return SettingComponent.ToCygnalInt(raw, true);
                case SettingDataType.CygnalFloat:
                    return SettingComponent.ToCygnalFloat(raw);
                default:
                    return new byte[_component.Setting.Base.DataSize];
            }
        }

        /// <summary>
        /// The disable list of the option whose Value is the current raw value, or "".
        /// </summary>
        public string GetDisabledSettingKeyList()
        {
            long raw = ToRaw(Value);
            var keys = new List<string>();
            foreach (var option in _component.Setting.Base.Options)
            {
                if (option.Value == raw && !string.IsNullOrEmpty(option.DisablesSettings))
                {
                    keys.Add(option.DisablesSettings);
                }
            }
            return string.Join(",", keys);
        }

        /// <summary>
        /// The stored value is the shown number (invariant culture). A missing or unreadable value
        /// sets the default and throws; the key is removed only after a value was applied.
        /// </summary>
        public void LoadSetting(Props settings, bool remove)
        {
            string value = settings.GetProperty(_name);
            if (value == null)
            {
                SetDefault();
                throw new Exception("No value to set '" + _name + ".'");
            }
            double number;
            if (!double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
            {
                SetDefault();
                throw new Exception("'" + _name + "' setting is set to an invalid value.");
            }
            _disableWarningDialog = true;
            nudValue.Value = (decimal)number;
            _disableWarningDialog = false;
            if (remove)
            {
                settings.RemoveProperty(_name);
            }
        }

        public void LocalizeForm()
        {
            lblTitle.Content = _component.Setting.Base.Title.GetText();
            lblUnit.Content = _component.Setting.Base.Uom;
        }

        public bool MemoryUpdate()
        {
            return true;
        }

        public void RealTimeSettingsUpdate()
        {
        }

        public bool RealTimeUpdate()
        {
            return false;
        }

        public void SetDefault()
        {
            SetRaw(_default);
        }

        /// <summary>
        /// Shows the disabled option's value; with no such option the value is kept.
        /// </summary>
        public void SetDisabledValue()
        {
            if (_disabledOption != null)
            {
                SetRaw(_disabledOption.Value);
            }
        }

        /// <summary>
        /// Reads the raw value at the setting's address in its data type and records it as the
        /// programmed value. A raw value outside Minimum..Maximum (erased memory reads 0xFF) shows
        /// the default.
        /// </summary>
        public void SetFromMemoryArea(byte[] memoryArea)
        {
            int address = _component.Setting.Base.Address;
            switch (_component.Setting.Base.DataType)
            {
                case SettingDataType.Byte:
                    _component.Setting.ProgrammedValue = SettingComponent.FromCygnalByte(memoryArea, address);
                    break;
                case SettingDataType.CygnalShort:
                    _component.Setting.ProgrammedValue = SettingComponent.FromCygnalShort(memoryArea, address, true);
                    break;
                case SettingDataType.CygnalInt:
                    _component.Setting.ProgrammedValue = SettingComponent.FromCygnalInt(memoryArea, address, true);
                    break;
                case SettingDataType.CygnalFloat:
                    _component.Setting.ProgrammedValue = SettingComponent.FromCygnalFloat(memoryArea, address);
                    break;
                default:
                    throw new Exception("Bad Data Type");
            }
            long raw = _component.Setting.ProgrammedValue;
            if (raw < ToRaw(_component.Setting.Base.Minimum) || raw > ToRaw(_component.Setting.Base.Maximum))
            {
                SetDefault();
            }
            else
            {
                SetRaw(raw);
            }
        }

        public void StoreSetting(Props settings)
        {
            settings.SetProperty(_name, Value);
        }

        /// <summary>
        /// Prints the title and the value with its unit.
        /// </summary>
        public float PrintSetting(PrintPageEventArgs e, Font printFont, float x, float y, float spacing)
        {
            string value = Value.ToString("F" + _component.Setting.Base.Decimals) + " " + _component.Setting.Base.Uom;
            e.Graphics.DrawString(_component.Setting.Base.Title.GetText(), new Font(printFont, System.Drawing.FontStyle.Bold), Brushes.Black, x, y);
            e.Graphics.DrawString(value, printFont, Brushes.Black, x + SettingComponent.PRINT_VALUE_OFFSET, y);
            return y + printFont.Size + spacing;
        }

        /// <summary>
        /// Checks the setting's own warnings ("W") against the value. A warning shows its text when
        /// its condition turns true through the user's own change; changes made in code only
        /// update the warnings' state.
        /// </summary>
        private void CheckWarnings(long value)
        {
            foreach (var warning in _component.Setting.Base.Warnings)
            {
                if (warning.CheckValue((int)value) && !_disableWarningDialog && warning.Text != null)
                {
                    RichMessageBox.Show(AppData.Instance.Main, warning.Text.GetText(), "Warning", RichMessageBoxButtons.OK, RichMessageBoxIcon.Warning);
                }
            }
        }

        /// <summary>
        /// Also fires for values set in code, so disabled settings are refreshed each time.
        /// </summary>
        private void Value_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            CheckWarnings(ToRaw(Value));
            AppData.Instance.UpdateDisabledSettings();
        }
    }
}
