using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Windows.Controls;
using LanreTra.ProductData;

namespace LanreTra.SettingComponents
{
    /// <summary>
    /// A drop-down of the setting's options; the selected option's Value is the stored value. The
    /// options titled GREATER_THAN_WARNING, LESS_THAN_WARNING and EQUAL_TO_WARNING give a threshold
    /// (their Value) and a warning text (their help text), and DATALOG_FREQUENCY marks the combo as
    /// the data-log frequency, whose options' NumericTitle is the rate in Hz. Those marker options
    /// and hidden options are not listed. The setting's own warnings ("W") are checked against
    /// the selected Value too.
    /// </summary>
    public partial class ComboSetting : UserControl
    {
        private ComboSettingComponent _component;
        private string _name;
        private bool _disableWarningDialog;
        private long _greaterThanAmount;
        private MultiLangEntry _greaterThanWarning;
        private bool _greaterThanDisplayed;
        private long _lessThanAmount;
        private MultiLangEntry _lessThanWarning;
        private bool _lessThanDisplayed;
        private long _equalToAmount;
        private MultiLangEntry _equalToWarning;
        private bool _equalToDisplayed;
        private bool _dataLogFrequency;

        public ComboSetting(ComboSettingComponent component)
        {
            _component = component;
            InitializeComponent();
            Setup();
            LocalizeForm();
            SetDefault();
        }

        /// <summary>
        /// Options are read in ascending Value order and listed in that order.
        /// </summary>
        private void Setup()
        {
            _name = _component.Setting.Base.Title.GetEnText();
            foreach (var option in _component.Setting.Base.Options.OrderBy(o => o.Value))
            {
                switch (option.Title.GetEnText())
                {
                    case "GREATER_THAN_WARNING":
                        _greaterThanAmount = option.Value;
                        _greaterThanWarning = option.HelpText;
                        break;
                    case "LESS_THAN_WARNING":
                        _lessThanAmount = option.Value;
                        _lessThanWarning = option.HelpText;
                        break;
                    case "EQUAL_TO_WARNING":
                        _equalToAmount = option.Value;
                        _equalToWarning = option.HelpText;
                        break;
                    case "DATALOG_FREQUENCY":
                        // The data-log enable panel reads its estimate's rate from this combo.
                        _dataLogFrequency = true;
                        SettingComponent.DatalogFreqSettingComp = _component;
                        break;
                    default:
                        if (option.Hidden)
                        {
                            break;
                        }
                        var item = new ComboBoxItem
                        {
                            Content = option.Title.GetText() + (option.DefaultValue ? "(*)" : ""),
                            Tag = option
                        };
                        cbOptions.Items.Add(item);
                        _component.Setting.DisplayedOptions.Add(option);
                        break;
                }
            }
            grdHelp.Children.Add(new HelpControl(_component.Setting));
        }

        /// <summary>
        /// The option held by the selected item, or null when nothing is selected.
        /// </summary>
        private ControllerSettingOption SelectedOption
        {
            get
            {
                return (cbOptions.SelectedItem as ComboBoxItem)?.Tag as ControllerSettingOption;
            }
        }

        /// <summary>
        /// Selects the first item whose option passes the test, without warnings. Returns false and
        /// keeps the selection when none does.
        /// </summary>
        private bool Select(Func<ControllerSettingOption, bool> test)
        {
            foreach (ComboBoxItem item in cbOptions.Items)
            {
                if (item.Tag is ControllerSettingOption option && test(option))
                {
                    _disableWarningDialog = true;
                    cbOptions.SelectedItem = item;
                    _disableWarningDialog = false;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Disabling also selects the option flagged as the disabled value, if there is one.
        /// </summary>
        public void Disable(bool disable)
        {
            cbOptions.IsEnabled = !disable;
            if (disable)
            {
                SetDisabledValue();
            }
        }

        /// <summary>
        /// Encodes the selected option's Value in the setting's data type; with nothing selected, 0
        /// is encoded.
        /// </summary>
        public byte[] GetData()
        {
            long value = SelectedOption?.Value ?? 0;
            switch (_component.Setting.Base.DataType)
            {
                case SettingDataType.Byte:
                    return SettingComponent.ToCygnalByte(value);
                case SettingDataType.CygnalShort:
                    return SettingComponent.ToCygnalShort(value, true);
                case SettingDataType.CygnalInt:
                    return SettingComponent.ToCygnalInt(value, true);
                case SettingDataType.CygnalFloat:
                    return SettingComponent.ToCygnalFloat(value);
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
            var keys = new List<string>();
            var selected = SelectedOption;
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
        /// The stored value is the English option title. A missing key selects the default and
        /// throws; an unknown title selects the default and throws. The key is removed only after
        /// a value was applied.
        /// </summary>
        public void LoadSetting(Props settings, bool remove)
        {
            string value = settings.GetProperty(_name);
            if (value == null)
            {
                SetDefault();
                throw new Exception("No value to set '" + _name + ".'");
            }
            if (!Select(o => o.Title.GetEnText().ToUpper().Equals(value.ToUpper())))
            {
                SetDefault();
                throw new Exception("'" + _name + "' setting is set to an invalid value.");
            }
            if (remove)
            {
                settings.RemoveProperty(_name);
            }
        }

        public void LocalizeForm()
        {
            lblTitle.Content = _component.Setting.Base.Title.GetText();
            foreach (ComboBoxItem item in cbOptions.Items)
            {
                if (item.Tag is ControllerSettingOption option)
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
        /// Reads the value at the setting's address in its data type, records it as the programmed
        /// value and selects the matching option, or the default when none matches.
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
            long programmed = _component.Setting.ProgrammedValue;
            if (!Select(o => o.Value == programmed))
            {
                SetDefault();
            }
            UpdateDataLogFrequency();
        }

        public void StoreSetting(Props settings)
        {
            var option = SelectedOption;
            if (option != null)
            {
                settings.SetProperty(_name, option.Title.GetEnText());
            }
        }

        /// <summary>
        /// Prints the title and the selected option, "(*)" printed as "(Default)".
        /// </summary>
        public float PrintSetting(PrintPageEventArgs e, Font printFont, float x, float y, float spacing)
        {
            var option = SelectedOption;
            if (option != null)
            {
                string value = option.Title.GetText() + (option.DefaultValue ? "(Default)" : "");
                e.Graphics.DrawString(_component.Setting.Base.Title.GetText(), new Font(printFont, System.Drawing.FontStyle.Bold), Brushes.Black, x, y);
                e.Graphics.DrawString(value, printFont, Brushes.Black, x + SettingComponent.PRINT_VALUE_OFFSET, y);
                y += printFont.Size + spacing;
            }
            return y;
        }

        /// <summary>
        /// For the data-log frequency combo, passes the selected rate in Hz to the data-log enable
        /// panel, whose time estimate depends on it.
        /// </summary>
        private void UpdateDataLogFrequency()
        {
            var option = SelectedOption;
            if (!_dataLogFrequency || option == null)
            {
                return;
            }
            if (SettingComponent.DatalogEnabledSettingComp is DataLogEnabledComponent enabled)
            {
                enabled.SetDataLogFrequency = option.NumericTitle;
            }
            else if (SettingComponent.DatalogEnabledSettingComp is DataLogEnabledV2Component enabledV2)
            {
                enabledV2.SetDataLogFrequency = option.NumericTitle;
            }
        }

        /// <summary>
        /// At most one warning per change, checked in the order greater, less, equal; each is shown
        /// once for the life of the control and never for selections made in code.
        /// </summary>
        private void DisplayWarningDialog()
        {
            var option = SelectedOption;
            if (_disableWarningDialog || option == null)
            {
                return;
            }
            if (!_greaterThanDisplayed && _greaterThanWarning != null && option.Value > _greaterThanAmount)
            {
                RichMessageBox.Show(AppData.Instance.Main, _greaterThanWarning.GetText(), "Warning", RichMessageBoxButtons.OK, RichMessageBoxIcon.Warning);
                _greaterThanDisplayed = true;
            }
            else if (!_lessThanDisplayed && _lessThanWarning != null && option.Value < _lessThanAmount)
            {
                RichMessageBox.Show(AppData.Instance.Main, _lessThanWarning.GetText(), "Warning", RichMessageBoxButtons.OK, RichMessageBoxIcon.Warning);
                _lessThanDisplayed = true;
            }
            else if (!_equalToDisplayed && _equalToWarning != null && option.Value == _equalToAmount)
            {
                RichMessageBox.Show(AppData.Instance.Main, _equalToWarning.GetText(), "Warning", RichMessageBoxButtons.OK, RichMessageBoxIcon.Warning);
                _equalToDisplayed = true;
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

        /// <summary>
        /// Also fires for selections made in code, so disabled settings and the data-log rate are
        /// refreshed each time; the warning only for the user's own choice.
        /// </summary>
        private void Options_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            DisplayWarningDialog();
            if (SelectedOption != null)
            {
                CheckWarnings(SelectedOption.Value);
            }
            UpdateDataLogFrequency();
            AppData.Instance.UpdateDisabledSettings();
        }
    }
}
