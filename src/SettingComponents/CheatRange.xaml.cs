using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Drawing.Printing;
using LanreTra.ProductData;

namespace LanreTra.SettingComponents
{
    /// <summary>
    /// Interaction logic for CheatRange.xaml
    /// </summary>
    public partial class CheatRange : UserControl
    {
        private CheatRangeComponent _component;
        private string _name;
        private long _default;
        private long _disabled;
        private ComboBoxItem _customOption;

        /// <summary>
        /// Counstructer.
        /// </summary>
        /// <param name="componet">Object controlling the componet.</param> 
        public CheatRange(CheatRangeComponent componet)
        {
            _component = componet;
            InitializeComponent();

            Setup();
            LocalizeForm();
            // Setup must run first, because SetDefault needs _default and the option items it
            // fills in.
            SetDefault();
        }

        /// <summary>
        /// Setup the component.
        /// </summary>
        private void Setup()
        {
            _name = _component.Setting.Base.Title.GetEnText();

            // Options are added in ascending value order, whatever order the setting lists them
            // in.
            foreach (ControllerSettingOption option in _component.Setting.Base.Options.OrderBy(o => o.Value))
            {
                string title = CheatCustomRange.FormatSettingValue(option.Value);

                // The default is also the disabled value, unless an option is flagged as disabled.
                if (option.DefaultValue)
                {
                    _default = option.Value;
                    if (!_component.Setting.Base.Options.Any(o => o.Disabled))
                        _disabled = option.Value;
                }
                if (option.Disabled)
                {
                    _disabled = option.Value;
                }

                cbOptions.Items.Add(new ComboBoxItem()
                {
                    Tag = option,
                    Content = title
                });
            }
        }

        /// <summary>
        /// Disable or enable the setting editor.
        /// </summary>
        /// <param name="disable">True to disable the item from editing.</param>
        public void Disable(bool disable)
        {
            lblTitle.IsEnabled = !disable;
            cbOptions.IsEnabled = !disable;
            btnCustom.IsEnabled = !disable;

            // Disabling also forces the disabled value; enabling leaves the current selection as
            // it is.
            if (disable)
            {
                SetDisabledValue();
            }
        }

        /// <summary>
        /// Load the form based on a Settings object
        /// </summary>
        /// <param name="settings">Property date to use to set the components.</param>
        public void LoadSetting(Props settings, bool remove)
        {
            // Fetch the value
            string result = settings.GetProperty(_name);
            if (result == null)
            {
                // The row is reset to its default before the exception leaves, so the caller still
                // finds a valid selection.
                SetDefault();
                throw new Exception("No value to set '" + _component.Setting.Base.Title.GetEnText() + ".'");
            }

            SetValueBySettingValue(Int32.Parse(result));

            // The property is removed only after the value parsed, so a parse failure leaves it in
            // place.
            if (remove)
            {
                settings.RemoveProperty(_component.Setting.Base.Title.GetEnText());
            }
        }

        /// <summary>
        /// Localize the componets on this form.
        /// </summary>
        public void LocalizeForm()
        {
            // Controller components
            lblTitle.Content = _component.Setting.Base.Title.GetText();
        }
        
        /// <summary>
        /// Real time update of the settings; not used by this component.
        /// </summary>
        public void RealTimeSettingsUpdate()
        {
            // Do nothing
        }

        /// <summary>
        /// Reset a setting to it's default.
        /// </summary>
        public void SetDefault()
        {
            SetValueBySettingValue(_default);
        }

        /// <summary>
        /// Set the value to indicate disabled.
        /// </summary>
        public void SetDisabledValue()
        {
            SetValueBySettingValue(_disabled);
        }

        /// <summary>
        /// Set this component from a byte buffer.
        /// </summary>
        /// <param name="memoryArea">Memory buffer ot look for.</param>
        public void SetFromMemoryArea(Byte[] memoryArea)
        {
            int val = SettingComponent.FromCygnalShort(memoryArea, _component.Setting.Base.Address, true);

            // Both 0 and 65535 count as invalid. As when loading, the default is selected before
            // throwing.
            if (val == 0 || val == 65535)
            {
                SetDefault();
                throw new Exception("Incorrect value in '" + _component.Setting.Base.Title.GetEnText() + ".'");
            }

            SetValueBySettingValue(val);
        }

        /// <summary>
        /// sToe a settings value in the controllerComponets.
        /// </summary>
        /// <param name="settings">Container to add this componets setting to.</param>
        public void StoreSetting(Props settings)
        {
            ComboBoxItem selected = cbOptions.SelectedItem as ComboBoxItem;
            if (selected != null && selected.Tag != null)
            {
                ControllerSettingOption option = selected.Tag as ControllerSettingOption;
                if(option != null)
                {
                    // Preset values are stored as double, while custom values are stored as
                    // NameVal.Value. With no selection nothing is stored.
                    settings.SetProperty(_name, (double)option.Value);
                }
                else {
                    NameVal custom = selected.Tag as NameVal;
                    if(custom != null)
                    {
                        settings.SetProperty(_name, custom.Value);
                    }
                } 
            }
        }

        /// <summary>
        /// Return a list of keys that can be disabled by this setting.
        /// </summary>
        /// <returns>List of comma serperated keys.</returns>
        public string GetDisabledSettingKeyList()
        {
            return "";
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
        /// Based on the collection if found that line is selected, otherwise a custom line is added and selected.
        /// </summary>
        /// <param name="val">Value to select.</param>
        public void SetValueBySettingValue(long val)
        {
            // No matter what remove custom option if exist
            if (_customOption != null)
            {
                cbOptions.Items.Remove(_customOption);
            }

            // Only preset items are compared, so a value equal to a preset always selects that
            // preset rather than a custom entry.
            foreach (ComboBoxItem item in cbOptions.Items)
            {
                if (item.Tag != null)
                {
                    ControllerSettingOption option = item.Tag as ControllerSettingOption;
                    if (option != null)
                    {
                        if (option.Value == val)
                        {
                            cbOptions.SelectedItem = item;
                            return; // Done
                        }
                    }
                }
            }

            // None of the above so create custom option
            string title = CheatCustomRange.FormatSettingValue(val);

            // The custom item is kept in _customOption so the next call or the Custom button can
            // remove it.
            _customOption = new ComboBoxItem();
            _customOption.Content = title;

            NameVal custom = new NameVal(title, (int)val);
            _customOption.Tag = custom;
            cbOptions.Items.Add(_customOption);
            cbOptions.SelectedItem = _customOption;
        }

        /// <summary>
        /// Get the bytes of the selected value to write to the controller.
        /// </summary>
        /// <returns>Bytes of the selected value.</returns>
        public Byte[] GetData()
        {
            if (cbOptions.SelectedItem != null) {

                ComboBoxItem selected = cbOptions.SelectedItem as ComboBoxItem;
                if (selected != null && selected.Tag != null)
                {
                    ControllerSettingOption option = selected.Tag as ControllerSettingOption;
                    if (option != null)
                    {
                        return SettingComponent.ToCygnalShort(option.Value, true);
                    }
                    else
                    {
                        NameVal custom = selected.Tag as NameVal;
                        if (custom != null)
                        {
                            return SettingComponent.ToCygnalShort(custom.Value, true);
                        }
                    }
                }
            }
            // With no usable selection, 0 is written, which SetFromMemoryArea rejects on
            // read-back.
            return SettingComponent.ToCygnalShort(0, true);
        }

        /// <summary>
        /// Custom seconds button pushed so show the custom dialog..
        /// </summary>
        /// <param name="sender">Object that fired.</param>
        /// <param name="e">Arguments</param>
        private void Custom_Click(object sender, RoutedEventArgs e)
        {
            CheatCustomRange dialog = new CheatCustomRange("ccr");
            dialog.ShowDialog();

            if (dialog.Result == DialogResult.OK)
            {
                // No matter what remove custom option if exist
                if (_customOption != null)
                {
                    cbOptions.Items.Remove(_customOption);
                }

                _customOption = dialog.GetResult();
                cbOptions.Items.Add(_customOption);
                // The new item was just appended, so the last index selects it.
                cbOptions.SelectedIndex = cbOptions.Items.Count - 1;
            }
        }

        /// <summary>
        /// Print this setting.
        /// </summary>
        /// <param name="e">Print Event.</param>
        /// <param name="printFont">Font to use to print this setting.</param>
        public float PrintSetting(PrintPageEventArgs e, System.Drawing.Font printFont, float x, float y, float spacing)
        {
            // Only preset options are printed. For a custom value nothing is drawn and y comes
            // back unchanged.
            if (cbOptions.SelectedItem != null)
            {

                ComboBoxItem selected = cbOptions.SelectedItem as ComboBoxItem;
                if (selected != null && selected.Tag != null)
                {
                    ControllerSettingOption option = selected.Tag as ControllerSettingOption;
                    if (option != null)
                    {
                        string value = option.Title.GetText();

                        using System.Drawing.Font boldFont = new System.Drawing.Font(printFont, System.Drawing.FontStyle.Bold);
                        e.Graphics.DrawString(_name, boldFont, System.Drawing.Brushes.Black, x, y);
                        // The "(*)" marker in an option title is printed as "(Default)".
                        e.Graphics.DrawString(value.Replace("(*)", "(Default)"), printFont, System.Drawing.Brushes.Black, x + SettingComponent.PRINT_VALUE_OFFSET, y);
                        // y advances by one line for the next setting, for example 10 pt font plus
                        // 2 spacing gives y + 12.
                        y += printFont.Size + spacing;
                    }
                }
            }

            return y;
        }
    }
}
