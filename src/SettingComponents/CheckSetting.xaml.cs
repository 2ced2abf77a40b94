/*
 * Binds one check box to a setting whose options are found by their English titles: CHECKED and
 * UNCHECKED, plus optional CHECKED_WARNING and UNCHECKED_WARNING texts. The box state is stored in
 * the settings file as YES or NO. For a SimpleCheckBox it is written as the chosen option's byte
 * value, and it is read back from one memory byte. Each programmatic change to IsChecked is
 * wrapped in _disableWarningDialog, so the Checked and Unchecked handlers show warnings only for
 * user changes while still refreshing disabled settings.
 */
using LanreTra.ProductData;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace LanreTra.SettingComponents
{
    public partial class CheckSetting : UserControl
    {
        CheckSettingComponent _component;
        string _name;
        /// <summary>
        /// The check state to use when nothing else applies.
        /// </summary>
        bool _default;
        /// <summary>
        /// The check state forced on the box while the setting is disabled.
        /// </summary>
        bool _disabled;
        MultiLangEntry _checkedWarning;
        MultiLangEntry _uncheckedWarning;
        ControllerSettingOption _checked;
        ControllerSettingOption _unchecked;
        bool _disableWarningDialog;

        public CheckSetting(CheckSettingComponent component)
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
            foreach (var item in _component.Setting.Base.Options.OrderBy(o => o.Value))
            {
                string tag = item.Title.GetEnText();
                if (tag.Equals("CHECKED"))
                {
                    _checked = item;
                    // The disabled flag is read only when the option is not the default. If both
                    // options are marked default, the later one in value order decides.
                    if (item.DefaultValue)
                    {
                        _default = true;
                    }
                    else 
                    if (item.Disabled)
                    {
                        _disabled = true;
                    }
                }
                else if (tag.Equals("UNCHECKED"))
                {
                    _unchecked = item;
                    if (item.DefaultValue)
                    {
                        _default = false;
                    }
                    else
                    if (item.Disabled)
                    {
                        _disabled = false;
                    }
                }
                else if (tag.Equals("CHECKED_WARNING"))
                {
                    _checkedWarning = item.HelpText;
                }
                else if (tag.Equals("UNCHECKED_WARNING"))
                {
                    _uncheckedWarning = item.HelpText;
                }
            }
            LocalizeForm();
        }

        public void LocalizeForm()
        {
            cbox.Content = _component.Setting.Base.Title.GetText();
        }

        /// <summary>
        /// Disabling forces the box to the disabled state; enabling it again leaves the box as it
        /// is.
        /// </summary>
        public void Disable(bool disable)
        {
            _disableWarningDialog = true;
            cbox.IsEnabled = !disable;
            if (disable)
            {
                cbox.IsChecked = _disabled;
            }
            _disableWarningDialog = false;
        }

        public byte[] GetData()
        {
            // Only a SimpleCheckBox produces bytes; other component types give an empty array.
            if (_component.Setting.Base.ComponentType == SettingComponentType.SimpleCheckBox)
            {
                return ControllerSetting.ToCygnalByte(cbox.IsChecked == true ? _checked.Value : _unchecked.Value);
            }
            return new byte[0];
        }

        public void LoadSetting(Props settings, bool remove)
        {
            string val = settings.GetProperty(_name);
            // A missing key resets the box to the default and throws before the remove step runs.
            if (val == null)
            {
                _disableWarningDialog = true;
                cbox.IsChecked = _default;
                _disableWarningDialog = false;
                throw new Exception("No value to set '" + _name + ".'");
            }
            _disableWarningDialog = true;
            // The comparison ignores case, so "yes" checks the box; any other text, such as "1",
            // unchecks it.
            cbox.IsChecked = val.ToUpper().Equals("YES");
            _disableWarningDialog = false;
            if (remove)
            {
                settings.RemoveProperty(_name);
            }
        }

        public bool MemoryUpdate()
        {
            // A read-only box is left out of memory updates.
            if (_component.Setting.Base.ComponentType == SettingComponentType.ReadOnlyCheckBox)
            {
                return false;
            }
            return true;
        }

        public void RealTimeSettingsUpdate() { }

        public bool RealTimeUpdate()
        {
            return false;
        }

        public void SetDefault()
        {
            _disableWarningDialog = true;
            cbox.IsChecked = _default;
            _disableWarningDialog = false;
        }

        public void SetDisabledValue()
        {
            _disableWarningDialog = true;
            cbox.IsChecked = _disabled;
            _disableWarningDialog = false;
        }

        public void SetFromMemoryArea(byte[] memoryArea)
        {
            // The raw byte is kept in ProgrammedValue before the box is updated.
            _component.Setting.ProgrammedValue = ControllerSetting.FromCygnalByte(memoryArea, _component.Setting.Base.Address);
            _disableWarningDialog = true;
            if (_component.Setting.Base.ComponentType == SettingComponentType.SimpleCheckBox)
            {
                // Only an exact match picks a state: with CHECKED 1 and UNCHECKED 0, a byte of 5
                // falls back to the default.
                if (_checked.Value == _component.Setting.ProgrammedValue)
                {
                    cbox.IsChecked = true;
                }
                else if (_unchecked.Value == _component.Setting.ProgrammedValue)
                {
                    cbox.IsChecked = false;
                }
                else
                {
                    cbox.IsChecked = _default;
                }
            }
            else if (_component.Setting.Base.ComponentType == SettingComponentType.ReadOnlyCheckBox)
            {
                // Here only the exact UNCHECKED value clears the box; any other byte checks it.
                if (_unchecked.Value == _component.Setting.ProgrammedValue)
                {
                    cbox.IsChecked = false;
                }
                else
                {
                    cbox.IsChecked = true;
                }
            }
            _disableWarningDialog = false;
        }

        public void StoreSetting(Props settings)
        {
            settings.SetProperty(_name, cbox.IsChecked == true ? "YES" : "NO");
        }

        private void Checked(object sender, RoutedEventArgs e)
        {
            if (!_disableWarningDialog)
            {
                if (_checkedWarning != null)
                {
                    RichMessageBox.Show(AppData.Instance.Main, _checkedWarning.GetText(), "Warning", RichMessageBoxButtons.OK,
                        RichMessageBoxIcon.Warning);
                }
            }
            AppData.Instance.UpdateDisabledSettings();
        }
            
        private void Unchecked(object sender, RoutedEventArgs e)
        {
            if (!_disableWarningDialog)
            {
                if (_uncheckedWarning != null)
                {
                    RichMessageBox.Show(AppData.Instance.Main, _uncheckedWarning.GetText(), "Warning", RichMessageBoxButtons.OK,
                    RichMessageBoxIcon.Warning);
                }
            }
            AppData.Instance.UpdateDisabledSettings();
        }

        /// <summary>
        /// Prints the title and YES or NO, as the settings file stores the box.
        /// </summary>
        public float PrintSetting(System.Drawing.Printing.PrintPageEventArgs e, System.Drawing.Font printFont, float x, float y, float spacing)
        {
            // The using block disposes the bold font once the title is drawn.
            using (var boldFont = new System.Drawing.Font(printFont, System.Drawing.FontStyle.Bold))
            {
                e.Graphics.DrawString(_component.Setting.Base.Title.GetText(), boldFont, System.Drawing.Brushes.Black, x, y);
            }
            // The value sits PRINT_VALUE_OFFSET to the right of the title, on the same line.
            e.Graphics.DrawString(cbox.IsChecked == true ? "YES" : "NO", printFont, System.Drawing.Brushes.Black, x + SettingComponent.PRINT_VALUE_OFFSET, y);
            // The next line starts one font size plus spacing lower.
            return y + printFont.Size + spacing;
        }

        public string GetDisabledSettingKeyList()
        {
            List<string> settingNames = new List<string>();
            // When checked, the CHECKED option's disables list and the UNCHECKED option's enables
            // list apply. When unchecked, the UNCHECKED option's disables list and the CHECKED
            // option's enables list apply.
            if (cbox.IsChecked == true && _checked != null)
            {
                if (_checked.DisablesSettings != null && _checked.DisablesSettings.Length > 0)
                {
                    settingNames.Add(_checked.DisablesSettings);
                }
                if (_unchecked.EnablesSettings != null && _unchecked.EnablesSettings.Length > 0)
                {
                    settingNames.Add(_unchecked.EnablesSettings);
                }
            }
            else
            {
                if (_unchecked != null)
                {
                    if (_unchecked.DisablesSettings != null && _unchecked.DisablesSettings.Length > 0)
                    {
                        settingNames.Add(_unchecked.DisablesSettings);
                    }
                    if (_checked.EnablesSettings != null && _checked.EnablesSettings.Length > 0)
                    {
                        settingNames.Add(_checked.EnablesSettings);
                    }
                }
            }
            return String.Join(",", settingNames);
        }
    }
}
