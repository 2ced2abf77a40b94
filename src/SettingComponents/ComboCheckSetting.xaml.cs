/*
 * Shows one controller setting as a combo box of choices plus an optional checkbox, where the
 * checkbox's state is packed as extra bits into the same stored value. The constructor reads the
 * setting's option list once in Setup, which turns specially titled options into warning
 * thresholds, checkbox masks and the checkbox overlay, and adds every other option as a combo
 * item. Values come in from a Props text store (LoadSetting, SetValueByGui) or from a raw memory
 * area (SetFromMemoryArea), and go back out through StoreSetting and GetData. Selection goes
 * through SetComboBox, and UpdateCheckboxState can lock and force the checkbox depending on the
 * selected value. The selection-changed handler also refreshes disabled settings app-wide and may
 * show a warning dialog.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using LanreTra.ProductData;
using Xceed.Wpf.Toolkit.PropertyGrid;

namespace LanreTra.SettingComponents
{
    public partial class ComboCheckSetting : UserControl
    {
        // Component
        private ComboCheckSettingComponent _component = null;

        // Name
        private string _name = "";

        // Default value
        private int _default = 0;

        // Warning dialog
        protected bool _disableWarningDialog = false;

        // Greater than warning
        private long _greaterThanAmount = 0;
        /// <summary>
        /// Warning text for selected values above _greaterThanAmount; null means no such warning is
        /// configured, and _greaterThanDisplayed limits it to one showing per control instance.
        /// </summary>
        private MultiLangEntry _greaterThanWarning = null;
        protected bool _greaterThanDisplayed = false;

        // Less than warning
        private long _lessThanAmount = 0;
        /// <summary>
        /// Warning text for selected values below _lessThanAmount; null disables the check.
        /// </summary>
        private MultiLangEntry _lessThanWarning = null;
        protected bool _lessThanDisplayed = false;

        // Equal to warning
        private long _equalToAmount = 0;
        /// <summary>
        /// Shared by the normal and the stern equal-to warning; with _sternWarning set,
        /// _equalToDisplayed is never set, so the dialog repeats.
        /// </summary>
        private MultiLangEntry _equalToWarning = null;
        protected bool _equalToDisplayed = false;

        // Stern warning
        protected bool _sternWarning = false;

        // Checkbox settings
        private int _checkboxOverlay = 0;
        /// <summary>
        /// If the selected value shares any bit with this mask, the checkbox is disabled (see
        /// UpdateCheckboxState).
        /// </summary>
        private int _checkboxDisableMask = 0;
        /// <summary>
        /// While the checkbox is disabled, it is forced checked exactly when the selected value
        /// shares a bit with this mask.
        /// </summary>
        private int _checkboxDefaultMask = 0;
        /// <summary>
        /// Checkbox state applied by SetDefault.
        /// </summary>
        private bool _checkboxDefaultValue = false;

        /// <summary>
        /// Order matters: Setup fills cbOptions and cbxCheck, so it needs InitializeComponent
        /// first, and SetDefault needs Setup first because _default and _checkboxDefaultValue come
        /// from the options.
        /// </summary>
        public ComboCheckSetting(ComboCheckSettingComponent component)
        {
            // Set the component
            _component = component;

            // Initialize
            InitializeComponent();

            // Setup the component
            Setup();

            // Localize the form
            LocalizeForm();

            // Set the default
            SetDefault();
        }

        /// <summary>
        /// The English title is used as the Props key in LoadSetting and StoreSetting, so it stays
        /// the same whatever the display language.
        /// </summary>
        private void Setup()
        {
            // Set the name
            _name = _component.Setting.Base.Title.GetEnText();

            // Get the checkbox options
            string checkboxOption = "";
            // First pass: the CHECKBOX_NAME option's Value is a multi-language key, and that
            // entry's English text names which ordinary option becomes the checkbox. It is
            // resolved before the second pass so that option is recognised whatever its sort
            // position; if several exist, the last one wins.
            foreach (ControllerSettingOption option in _component.Setting.Base.Options.OrderBy(o => o.Value))
            {
                // Compare the keys
                if (option.Title.GetEnText().Equals("CHECKBOX_NAME"))
                {
                    // Get the checkbox value
                    checkboxOption = AppData.Instance.MultiLang.GetEntryForKey((int)option.Value).GetEnText();
                }
            }

            // Loop through the options and add them
            foreach (ControllerSettingOption option in _component.Setting.Base.Options.OrderBy(o => o.Value))
            {
                // Options are handled in ascending Value order, so combo items appear sorted by
                // value and, when two options set the same field, the higher-valued one wins.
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

                    // Same threshold as EQUAL_TO_WARNING, but _sternWarning makes the dialog show
                    // on every matching selection instead of once. Once set, it stays true even if
                    // a later EQUAL_TO_WARNING overwrites the amount.
                    case "EQUAL_TO_STERN_WARNING":
                        _equalToAmount = option.Value;
                        _sternWarning = true;
                        _equalToWarning = option.HelpText;
                        break;

                    case "CHECKBOX_DISABLE_MASK":
                        _checkboxDisableMask = (int)option.Value;
                        break;

                    case "CHECKBOX_DEFAULT_MASK":
                        _checkboxDefaultMask = (int)option.Value;
                        break;

                    case "CHECKBOX_DEFAULT_VALUE":
                        // Any nonzero value means checked by default.
                        _checkboxDefaultValue = option.Value != 0;
                        break;

                    case "CHECKBOX_NAME":
                        // See above. This is done for performance.
                        break;

                    // Any title that is not a keyword is a real choice, except the one named by
                    // CHECKBOX_NAME. That one becomes the checkbox, and its Value becomes the bit
                    // overlay merged into the stored value.
                    default:
                        // Add this to the combobox if it isn't the checkbox overlay
                        if (option.Title.GetEnText().Equals(checkboxOption))
                        {
                            // Update the checkbox display
                            cbxCheck.Content = option.Title.GetText();

                            // Add the value to the checkbox
                            _checkboxOverlay = (int)option.Value;

                            // Save the option to the tag
                            cbxCheck.Tag = option;
                        }
                        else
                        {
                            // The Tag holds the option so lookups later go by Value or English
                            // title, not by display text, which changes with language.
                            ComboBoxItem item = new ComboBoxItem();
                            item.Content = option.Title.GetText();
                            item.Tag = option;
                            cbOptions.Items.Add(item);

                            // Add this option to the displayed options
                            _component.Setting.DisplayedOptions.Add(option);

                            // Check if it's the default
                            if (option.DefaultValue == true)
                            {
                                // If several options are flagged default, the highest-valued one
                                // wins because of the sort; if none are, _default stays 0.
                                _default = (int)option.Value;
                            }
                        }
                        break;
                }
            }

            // Add the help control to the grid
            grdHelp.Children.Add(new HelpControl(_component.Setting));
        }

        /// <summary>
        /// Only the combo box is affected; the checkbox's enabled state stays under
        /// UpdateCheckboxState.
        /// </summary>
        public void Disable(bool disable)
        {
            // Disable the first control if needed
            cbOptions.IsEnabled = !disable;
        }

        /// <summary>
        /// Parses "Title, Checkbox: True" as written by StoreSetting. A missing key or an invalid
        /// title resets to defaults and throws, so the remove step and the checkbox update run only
        /// after a successful parse.
        /// </summary>
        public void LoadSetting(Props settings, bool remove)
        {
            // Check if the setting is in the props file
            String value = settings.GetProperty(_name);

            // Check if it's null
            if (value == null)
            {
                // Set default
                SetDefault();

                // The control already shows its defaults when this is thrown, so a caller that
                // catches it is left with a consistent display.
                throw new Exception("No value to set '" + _name + ".'");
            }

            // Get the first part of the settings, which should be the selection
            String[] subValues = value.Split(',');
            // Throws for an unknown title, so the checkbox part below is never applied to a
            // defaulted selection.
            SetValueByGui(subValues[0]);

            // Get the checkbox if it's there
            if (subValues.Length > 1)
            {
                // For example, "Fast, Checkbox: True" gives " Checkbox: True", which contains TRUE
                // in upper case, so the box is checked. UpdateCheckboxState below can still
                // override this if the disable mask matches.
                cbxCheck.IsChecked = subValues[1].ToUpper().Contains("TRUE");
            }

            // Remove the setting if we need to
            if (remove == true)
            {
                // The key is removed only after a successful parse.
                settings.RemoveProperty(_name);
            }

            // Make sure the checkbox is disabled
            UpdateCheckboxState();
        }

        /// <summary>
        /// Matches against the English title case-insensitively, so stored text does not depend on
        /// the display language. A null or unmatched value resets defaults and throws.
        /// </summary>
        public void SetValueByGui(String value)
        {
            // Check if it's null
            if (value != null)
            {
                // Find the option in the combobox
                foreach (ComboBoxItem item in cbOptions.Items)
                {
                    // Check the type
                    if (item.Tag != null)
                    {
                        ControllerSettingOption option = item.Tag as ControllerSettingOption;
                        if (option != null)
                        {
                            if (option.Title.GetEnText().ToUpper().Equals(value.ToUpper()))
                            {
                                // Set the combobox item and exit
                                SetComboBox(option.Value);
                                return;
                            }
                        }
                    }
                }
            }

            // Set default
            SetDefault();

            throw new Exception("'" + _name + "' setting is set to an invalid value.");
        }

        /// <summary>
        /// Rewrites the title, checkbox and each item text in the current language; the Tags are
        /// untouched, so the selection and stored values are kept.
        /// </summary>
        public void LocalizeForm()
        {
            // Update the labels
            lblTitle.Content = _component.Setting.Base.Title.GetText();

            // Update the checkbox value
            if (cbxCheck.Tag != null)
            {
                ControllerSettingOption checkbox = cbxCheck.Tag as ControllerSettingOption;
                if (checkbox != null)
                {
                    cbxCheck.Content = checkbox.Title.GetText();
                }
            }

            // Loop through in the controller options
            foreach (ComboBoxItem item in cbOptions.Items)
            {
                // Check the type
                if (item.Tag != null)
                {
                    ControllerSettingOption option = item.Tag as ControllerSettingOption;
                    if (option != null)
                    {
                        item.Content = option.Title.GetText();
                    }
                }
            }
        }

        public void RealTimeSettingsUpdate()
        {
        }

        public void SetDisabledValue()
        {
        }

        /// <summary>
        /// Checks greater-than, then less-than, then equal-to, and shows at most one dialog per
        /// call. For example, with greater-than 5 and less-than 2, selecting 7 shows the
        /// greater-than warning and a later selection of 1 shows the less-than one. Neither
        /// repeats, since the displayed flags are never cleared here.
        /// </summary>
        private void DisplayWarningDialog()
        {
            if (!_disableWarningDialog)
            {
                if (cbOptions.SelectedItem != null)
                {
                    ComboBoxItem selectedItem = cbOptions.SelectedItem as ComboBoxItem;
                    if (selectedItem != null)
                    {
                        int selectedValue = 0;
                        if (selectedItem.Tag != null)
                        {
                            ControllerSettingOption option = selectedItem.Tag as ControllerSettingOption;
                            if (option != null)
                            {
                                // The option value is narrowed to int before it is compared with
                                // the long thresholds.
                                selectedValue = (int)option.Value;
                            }
                        }

                        // Check the greater than option
                        if (!_greaterThanDisplayed && (_greaterThanWarning != null) && (selectedValue > _greaterThanAmount))
                        {
                            RichMessageBox.Show(AppData.Instance.Main, _greaterThanWarning.GetText(), "Warning", RichMessageBoxButtons.OK, RichMessageBoxIcon.Warning);
                            _greaterThanDisplayed = true;
                            return;
                        }

                        // Check the less than option
                        if (!_lessThanDisplayed && (_lessThanWarning != null) && (selectedValue < _lessThanAmount))
                        {
                            RichMessageBox.Show(AppData.Instance.Main, _lessThanWarning.GetText(), "Warning", RichMessageBoxButtons.OK, RichMessageBoxIcon.Warning);
                            _lessThanDisplayed = true;
                            return;
                        }

                        // Check the equal to option
                        if (!_equalToDisplayed && (_equalToWarning != null) && (selectedValue == _equalToAmount))
                        {
                            // A stern warning leaves _equalToDisplayed false, so selecting this
                            // value again shows the dialog again.
                            RichMessageBox.Show(AppData.Instance.Main, _equalToWarning.GetText(), "Warning", RichMessageBoxButtons.OK, RichMessageBoxIcon.Warning);
                            
                            // Check stern warning
                            if (_sternWarning == false)
                                _equalToDisplayed = true;

                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// If _default matches no item, SetComboBox's value != _default check stops it from calling
        /// back here endlessly. UpdateCheckboxState is not called, so the checkbox shows
        /// _checkboxDefaultValue even where the disable mask would force it.
        /// </summary>
        public void SetDefault()
        {
            // Set the default values
            SetComboBox(_default);
            cbxCheck.IsChecked = _checkboxDefaultValue;
        }

        /// <summary>
        /// Decodes the raw value at the setting's address according to its data type, splits off
        /// the overlay bits for the checkbox, and uses the rest to pick the combo item. For
        /// example, overlay 0x80 and raw 0x83 give a checked box and combo value 0x03. The box is
        /// checked only when all overlay bits are set.
        /// </summary>
        public void SetFromMemoryArea(byte[] memoryArea)
        {
            // Get the value
            long value = 0;

            // Generate the data
            switch (_component.Setting.Base.DataType)
            {
                case SettingDataType.Byte:
                    value = SettingComponent.FromCygnalByte(memoryArea, _component.Setting.Base.Address);
                    break;
                case SettingDataType.CygnalShort:
                    value = SettingComponent.FromCygnalShort(memoryArea, _component.Setting.Base.Address, true);
                    break;
                case SettingDataType.CygnalInt:
                    value = SettingComponent.FromCygnalInt(memoryArea, _component.Setting.Base.Address, true);
                    break;
                // An unlisted data type leaves the value at 0.
                case SettingDataType.CygnalFloat:
                    value = SettingComponent.FromCygnalFloat(memoryArea, _component.Setting.Base.Address);
                    break;
            }

            // Get the checkbox
            cbxCheck.IsChecked = (value & _checkboxOverlay) == _checkboxOverlay;
            // Clears the overlay bits so the combo lookup sees only the option's own value.
            value &= ~_checkboxOverlay;

            // Set the combobox
            SetComboBox(value);

            // Make sure the checkbox state is good
            UpdateCheckboxState();
        }

        /// <summary>
        /// Selects the item whose option Value equals value; with no items, nothing changes. A
        /// changed SelectedItem raises SelectionChanged. An unmatched value falls back to the
        /// defaults unless it already is the default, which prevents recursion through SetDefault.
        /// </summary>
        private void SetComboBox(long value)
        {
            // Make sure we have items
            if (cbOptions.Items.Count > 0)
            {
                // Find the correct option and set it
                foreach (ComboBoxItem item in cbOptions.Items)
                {
                    // Make sure It's good
                    if (item.Tag != null)
                    {
                        ControllerSettingOption option = item.Tag as ControllerSettingOption;
                        if (option != null)
                        {
                            if (option.Value == value)
                            {
                                cbOptions.SelectedItem = item;
                                return;
                            }
                        }
                    }
                }

                // If we got to this point it means we didn't find our value, so set it normally
                if (value != _default)
                    SetDefault();
            }
        }

        /// <summary>
        /// For example, with disable mask 0x0C, default mask 0x04 and selected value 0x05: 0x05
        /// &amp; 0x0C = 0x04, so the box is disabled, and 0x05 &amp; 0x04 is nonzero, so it is
        /// forced checked. A selected 0x02 leaves it enabled and unchanged.
        /// </summary>
        private void UpdateCheckboxState()
        {
            // Get the value in the combobox
            int selectedValue = 0;
            // With no valid selection, selectedValue stays 0, which never matches the disable
            // mask, so the checkbox ends up enabled.
            if (cbOptions.SelectedItem != null)
            {
                ComboBoxItem selectedItem = cbOptions.SelectedItem as ComboBoxItem;
                if (selectedItem != null)
                {
                    if (selectedItem.Tag != null)
                    {
                        ControllerSettingOption option = selectedItem.Tag as ControllerSettingOption;
                        if (option != null)
                        {
                            selectedValue = (int)option.Value;
                        }
                    }
                }
            }

            // Check if the mask matches
            bool enabled = ((selectedValue & _checkboxDisableMask) == 0);
            cbxCheck.IsEnabled = enabled;
            if (!enabled)
            {
                cbxCheck.IsChecked = ((selectedValue & _checkboxDefaultMask) != 0);
            }
        }

        /// <summary>
        /// Writes the English title, adding the checkbox part only while the box is enabled, in the
        /// format LoadSetting parses. Without a valid selection nothing is written.
        /// </summary>
        public void StoreSetting(Props settings)
        {
            // Check for errors
            if (cbOptions.SelectedItem != null)
            {
                ComboBoxItem selectedItem = cbOptions.SelectedItem as ComboBoxItem;
                if (selectedItem != null)
                {
                    if (selectedItem.Tag != null)
                    {
                        ControllerSettingOption option = selectedItem.Tag as ControllerSettingOption;
                        if (option != null)
                        {
                            // Get the value
                            String value = option.Title.GetEnText();

                            // A disabled checkbox's state comes from the selection, so it is left
                            // out and recomputed on load.
                            if (cbxCheck.IsEnabled == true)
                            {
                                value += (", Checkbox: " + ((cbxCheck.IsChecked == true) ? "True" : "False"));
                            }

                            // Properly store it
                            settings.SetProperty(_name, value);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The selected option contributes its DisablesSettings, and each unselected option
        /// contributes its EnablesSettings, since what it would enable is off while it isn't
        /// chosen. The checkbox adds DisablesSettings when checked and EnablesSettings when
        /// unchecked.
        /// </summary>
        public String GetDisabledSettingKeyList()
        {
            List<String> settingKeyList = new List<String>();

            // Check the combobox
            if (cbOptions.SelectedItem != null)
            {
                ComboBoxItem selectedItem = cbOptions.SelectedItem as ComboBoxItem;
                if (selectedItem != null)
                {
                    // Loop through the items
                    foreach (ComboBoxItem item in cbOptions.Items)
                    {
                        // Check if it's the same item
                        if (selectedItem.Equals(item))
                        {
                            // This is the one selected
                            if (selectedItem.Tag != null)
                            {
                                ControllerSettingOption option = selectedItem.Tag as ControllerSettingOption;
                                if (option != null)
                                {
                                    if ((option.DisablesSettings != null) && (option.DisablesSettings.Length > 0))
                                        settingKeyList.Add(option.DisablesSettings);
                                }
                            }
                        }
                        else
                        {
                            // This item should be disabled
                            if (item.Tag != null)
                            {
                                ControllerSettingOption option = item.Tag as ControllerSettingOption;
                                if (option != null)
                                {
                                    if ((option.EnablesSettings != null) && (option.EnablesSettings.Length > 0))
                                        settingKeyList.Add(option.EnablesSettings);
                                }
                            }
                        }
                    }
                }
            }

            // Check the checkbox
            if (cbxCheck.Tag != null)
            {
                ControllerSettingOption option = cbxCheck.Tag as ControllerSettingOption;
                if (option != null)
                {
                    if (cbxCheck.IsChecked == true)
                    {
                        // This is enabled and any disables are active
                        if ((option.DisablesSettings != null) && (option.DisablesSettings.Length > 0))
                            settingKeyList.Add(option.DisablesSettings);
                    }
                    else
                    {
                        // This is disabled and any enables are active
                        if ((option.EnablesSettings != null) && (option.EnablesSettings.Length > 0))
                            settingKeyList.Add(option.EnablesSettings);
                    }
                }
            }

            // An empty list joins to an empty string.
            return String.Join(",", settingKeyList);
        }

        /// <summary>
        /// Reports that this control does not take part in real-time updates.
        /// </summary>
        public bool RealTimeUpdate()
        {
            return false;
        }

        /// <summary>
        /// Reports that this control's value is written through GetData in memory updates.
        /// </summary>
        public bool MemoryUpdate()
        {
            return true;
        }

        /// <summary>
        /// Inverse of SetFromMemoryArea: the selected value, with the overlay ORed in when the box
        /// is checked, is encoded by data type. For example, 0x03 with overlay 0x80 checked gives
        /// 0x83.
        /// </summary>
        public byte[] GetData()
        {
            // Get the selected value
            int selectedValue = 0;
            if (cbOptions.SelectedItem != null)
            {
                ComboBoxItem selectedItem = cbOptions.SelectedItem as ComboBoxItem;
                if (selectedItem != null)
                {
                    if (selectedItem.Tag != null)
                    {
                        ControllerSettingOption option = selectedItem.Tag as ControllerSettingOption;
                        if (option != null)
                        {
                            selectedValue = (int)option.Value;
                        }
                    }
                }
            }

            // Apply the overlay if needed
            if (cbxCheck.IsChecked == true)
            {
                selectedValue |= _checkboxOverlay;
            }

            // Write the value based on the type
            switch (_component.Setting.Base.DataType)
            {
                case SettingDataType.Byte:
                    return SettingComponent.ToCygnalByte(selectedValue);
                case SettingDataType.CygnalShort:
                    return SettingComponent.ToCygnalShort(selectedValue, true);
                case SettingDataType.CygnalInt:
                    return SettingComponent.ToCygnalInt(selectedValue, true);
                case SettingDataType.CygnalFloat:
                    return SettingComponent.ToCygnalFloat(selectedValue);
                default:
                    // Unlisted data types give a zero-filled array of the setting's declared size.
                    return new byte[_component.Setting.Base.DataSize];
            }
        }

        /// <summary>
        /// The checkbox is adjusted first, so the app-wide disabled-settings refresh and the
        /// warning check see the state that matches the new selection.
        /// </summary>
        private void Options_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateCheckboxState();
            AppData.Instance.UpdateDisabledSettings();
            DisplayWarningDialog();
        }

        /// <summary>
        /// Prints nothing and returns y unchanged, so the next setting prints at the same vertical
        /// position.
        /// </summary>
        public float PrintSetting(PrintPageEventArgs e, Font printFont, float x, float y, float spacing)
        {
            return y;
        }
    }
}
