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
    /// The low-voltage cutoff: a drop-down of the setting's cutoff options, whose Value is the
    /// stored value. An option titled CUSTOM adds a custom entry with a voltage box from the
    /// setting's Minimum to Maximum in steps of Increment (Decimals places, unit Uom); a custom
    /// voltage is stored in Increment steps (raw = volts / Increment, so 9.6 V with an Increment of
    /// 0.1 is 96). A device value that matches no option is shown as custom when there is one.
    /// Hidden options are not listed. The setting's own warnings ("W") are checked against the
    /// stored value.
    /// </summary>
    public partial class VoltageCutoff : UserControl
    {
        private VoltageCutoffComponent _component;
        private string _name;
        private double _increment;
        private ComboBoxItem _custom;
        private bool _disableWarningDialog;

        public VoltageCutoff(VoltageCutoffComponent component)
        {
            _component = component;
            InitializeComponent();
            Setup();
            LocalizeForm();
            SetDefault();
        }

        /// <summary>
        /// Options are listed in ascending Value order, the custom entry last.
        /// </summary>
        private void Setup()
        {
            ControllerSetting setting = _component.Setting.Base;
            _name = setting.Title.GetEnText();
            _increment = setting.Increment > 0 ? setting.Increment : 1;
            foreach (var option in setting.Options.OrderBy(o => o.Value))
            {
                if (option.Title.GetEnText().Equals("CUSTOM"))
                {
                    _custom = new ComboBoxItem { Tag = option };
                }
                else if (!option.Hidden)
                {
                    cbOptions.Items.Add(new ComboBoxItem { Tag = option });
                    _component.Setting.DisplayedOptions.Add(option);
                }
            }
            if (_custom != null)
            {
                cbOptions.Items.Add(_custom);
                nudCustom.Minimum = (decimal)setting.Minimum;
                nudCustom.Maximum = (decimal)setting.Maximum;
                nudCustom.Increment = (decimal)_increment;
                nudCustom.FormatString = "F" + setting.Decimals;
                nudCustom.Value = (decimal)setting.Minimum;
            }
            grdHelp.Children.Add(new HelpControl(_component.Setting));
        }

        private bool IsCustom
        {
            get { return _custom != null && cbOptions.SelectedItem == _custom; }
        }

        /// <summary>
        /// The option held by the selected item (for the custom entry, the CUSTOM option), or null.
        /// </summary>
        private ControllerSettingOption SelectedOption
        {
            get { return (cbOptions.SelectedItem as ComboBoxItem)?.Tag as ControllerSettingOption; }
        }

        /// <summary>
        /// The custom voltage; an emptied box counts as Minimum.
        /// </summary>
        private double CustomVolts
        {
            get { return (double)(nudCustom.Value ?? (decimal)_component.Setting.Base.Minimum); }
        }

        /// <summary>
        /// The value to store: the selected option's Value, or the custom voltage in Increment
        /// steps; 0 with nothing selected.
        /// </summary>
        private long RawValue
        {
            get
            {
                if (IsCustom)
                {
                    return (long)Math.Round(CustomVolts / _increment);
                }
                return SelectedOption?.Value ?? 0;
            }
        }

        /// <summary>
        /// Selects the first listed option (custom entry excluded) that passes the test. Returns
        /// false and keeps the selection when none does.
        /// </summary>
        private bool Select(Func<ControllerSettingOption, bool> test)
        {
            foreach (ComboBoxItem item in cbOptions.Items)
            {
                if (item != _custom && item.Tag is ControllerSettingOption option && test(option))
                {
                    _disableWarningDialog = true;
                    cbOptions.SelectedItem = item;
                    _disableWarningDialog = false;
                    return true;
                }
            }
            return false;
        }

        private void SelectCustom(double volts)
        {
            _disableWarningDialog = true;
            nudCustom.Value = (decimal)volts;
            cbOptions.SelectedItem = _custom;
            _disableWarningDialog = false;
        }

        public void Disable(bool disable)
        {
            cbOptions.IsEnabled = !disable;
            nudCustom.IsEnabled = !disable;
            if (disable)
            {
                SetDisabledValue();
            }
        }

        public byte[] GetData()
        {
            long raw = RawValue;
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
        /// The selected option contributes its disable list and every other option its enable
        /// list, joined with commas.
        /// </summary>
        public string GetDisabledSettingKeyList()
        {
            var selected = SelectedOption;
            var keys = new List<string>();
            if (selected == null)
            {
                return "";
            }
            foreach (ComboBoxItem item in cbOptions.Items)
            {
                if (item.Tag is ControllerSettingOption option)
                {
                    string list = option == selected ? option.DisablesSettings : option.EnablesSettings;
                    if (!string.IsNullOrEmpty(list))
                    {
                        keys.Add(list);
                    }
                }
            }
            return string.Join(",", keys);
        }

        /// <summary>
        /// The stored value is an English option title or, for the custom entry, the voltage
        /// (invariant culture). A missing or unknown value selects the default and throws; the key
        /// is removed only after a value was applied.
        /// </summary>
        public void LoadSetting(Props settings, bool remove)
        {
            string value = settings.GetProperty(_name);
            if (value == null)
            {
                SetDefault();
                throw new Exception("No value to set '" + _name + ".'");
            }
            double volts;
            if (!Select(o => o.Title.GetEnText().ToUpper().Equals(value.ToUpper())))
            {
                if (_custom != null && double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out volts))
                {
                    SelectCustom(volts);
                }
                else
                {
                    SetDefault();
                    throw new Exception("'" + _name + "' setting is set to an invalid value.");
                }
            }
            if (remove)
            {
                settings.RemoveProperty(_name);
            }
        }

        public void LocalizeForm()
        {
            lblTitle.Content = _component.Setting.Base.Title.GetText();
            lblUnit.Content = _component.Setting.Base.Uom;
            foreach (ComboBoxItem item in cbOptions.Items)
            {
                if (item == _custom)
                {
                    item.Content = AppData.Instance.MultiLang.GetStringByID("Custom");
                }
                else if (item.Tag is ControllerSettingOption option)
                {
                    item.Content = option.Title.GetText() + (option.DefaultValue ? "(*)" : "");
                }
            }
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

        /// <summary>
        /// Selects the first option flagged as default; with none, the selection is kept.
        /// </summary>
        public void SetDefault()
        {
            Select(o => o.DefaultValue);
        }

        /// <summary>
        /// Selects the first option flagged as the disabled value; with none, the selection is
        /// kept.
        /// </summary>
        public void SetDisabledValue()
        {
            Select(o => o.Disabled);
        }

        /// <summary>
        /// Reads the value at the setting's address in its data type and records it as the
        /// programmed value. It selects the matching option; otherwise the custom entry with that
        /// many Increment steps when the steps lie in Minimum..Maximum; otherwise the default.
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
            double volts = raw * _increment;
            if (Select(o => o.Value == raw))
            {
                return;
            }
            if (_custom != null && volts >= _component.Setting.Base.Minimum && volts <= _component.Setting.Base.Maximum)
            {
                SelectCustom(volts);
            }
            else
            {
                SetDefault();
            }
        }

        public void StoreSetting(Props settings)
        {
            if (IsCustom)
            {
                settings.SetProperty(_name, CustomVolts);
            }
            else if (SelectedOption != null)
            {
                settings.SetProperty(_name, SelectedOption.Title.GetEnText());
            }
        }

        /// <summary>
        /// Prints the title and the selected option, or the custom voltage with its unit.
        /// </summary>
        public float PrintSetting(PrintPageEventArgs e, Font printFont, float x, float y, float spacing)
        {
            var option = SelectedOption;
            if (option == null)
            {
                return y;
            }
            string value = IsCustom
                ? CustomVolts.ToString("F" + _component.Setting.Base.Decimals) + " " + _component.Setting.Base.Uom
                : option.Title.GetText() + (option.DefaultValue ? "(Default)" : "");
            e.Graphics.DrawString(_component.Setting.Base.Title.GetText(), new Font(printFont, System.Drawing.FontStyle.Bold), Brushes.Black, x, y);
            e.Graphics.DrawString(value, printFont, Brushes.Black, x + SettingComponent.PRINT_VALUE_OFFSET, y);
            return y + printFont.Size + spacing;
        }

        /// <summary>
        /// Shows the voltage box only for the custom entry, checks the warnings and refreshes the
        /// disabled settings.
        /// </summary>
        private void Options_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Visibility custom = IsCustom ? Visibility.Visible : Visibility.Collapsed;
            nudCustom.Visibility = custom;
            lblUnit.Visibility = custom;
            CheckWarnings(RawValue);
            AppData.Instance.UpdateDisabledSettings();
        }

        /// <summary>
        /// A new custom voltage is checked against the warnings.
        /// </summary>
        private void Custom_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (IsCustom)
            {
                CheckWarnings(RawValue);
            }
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
    }
}
