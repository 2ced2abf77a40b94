/*
 * Shows one controller setting as a combo box of its options plus a checkbox whose option value is
 * OR-ed into the chosen option's value as a bit mask. Setup splits the setting's options: the one
 * whose English title matches the "IdleDatalogErase" entry becomes the checkbox and supplies the
 * mask, and the rest become combo items tagged with their option. Values come in from a Props
 * store or a raw memory area, where the mask bits set the checkbox and are stripped before an
 * option is matched. Values go out by recombining the option value and the mask, either into Props
 * or into encoded bytes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Drawing;
using System.Data;
using LanreTra.ProductData;

namespace LanreTra.SettingComponents {
    public partial class RX2Mode : UserControl {
        private RX2ModeComponent _component;
        private String _name;
        /// <summary>
        /// Title of the checkbox option, kept so LocalizeForm can relabel the checkbox in the
        /// current language.
        /// </summary>
        private MultiLangEntry _checkboxTitle = null;
        /// <summary>
        /// Mask bits taken from the checkbox option's value; OR-ed in when the box is checked and
        /// masked off when a value is read back.
        /// </summary>
        private int _checkboxOverlay = 0;

        /// <summary>
        /// InitializeComponent must run first so the controls exist. Setup then fills the combo
        /// before LocalizeForm relabels it and SetDefault selects from it.
        /// </summary>
        public RX2Mode(RX2ModeComponent component) {
            _component = component;
            InitializeComponent();
            Setup();
            LocalizeForm();
            SetDefault();
        }

        private void Setup() {
            _name = _component.Setting.Base.Title.GetEnText();

            // Sorting by Value lists the combo items in ascending value order.
            foreach (ControllerSettingOption option in _component.Setting.Base.Options.OrderBy(o => o.Value)) {
                // Comparing English texts keeps the match independent of the current UI language.
                if (option.Title.GetEnText().Equals(AppData.Instance.MultiLang.GetEntryByID("IdleDatalogErase").GetEnText())) {
                    _checkboxTitle = option.Title;
                    cbxClearDatalogs.Content = _checkboxTitle.GetText();
                    _checkboxOverlay = (int)option.Value;

                    // The checkbox option is kept out of the combo box.
                    continue;
                }

                ComboBoxItem item = new ComboBoxItem();
                // "(*)" marks the option flagged as the default.
                item.Content = option.Title.GetText() + (option.DefaultValue ? "(*)" : "");
                item.Tag = option;
                cbOptions.Items.Add(item);
            }
        }

        public void Disable(bool disable) {
            IsEnabled = !disable;
        }

        /// <summary>
        /// Returns null when nothing is selected or the selected item holds no option. Example:
        /// option value 2, mask 8, box checked gives 10, which is then encoded for the setting's
        /// data type. An unknown data type throws.
        /// </summary>
        public byte[] GetData() {
            if (cbOptions.SelectedItem != null) {
                ComboBoxItem item = cbOptions.SelectedItem as ComboBoxItem;

                if (item != null && item.Tag != null) {
                    ControllerSettingOption option = item.Tag as ControllerSettingOption;

                    if (option != null) {
                        int value = (int)option.Value;
                        if (cbxClearDatalogs.IsChecked == true) {
                            value |= _checkboxOverlay;
                        }

                        switch (_component.Setting.Base.DataType) {
                            case SettingDataType.Byte:
                                return SettingComponent.ToCygnalByte(value);
                            case SettingDataType.CygnalShort:
                                return SettingComponent.ToCygnalShort(value, true);
                            case SettingDataType.CygnalInt:
                                return SettingComponent.ToCygnalInt(value, true);
                            case SettingDataType.CygnalFloat:
                                return SettingComponent.ToCygnalFloat(value);
                            default:
                                throw new Exception("Bad Data Type");
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Returns a comma-joined list made of the selected option's DisablesSettings and the
        /// EnablesSettings of every unselected option, skipping null or empty entries. If nothing
        /// is selected, the list is empty and the method returns "".
        /// </summary>
        public string GetDisabledSettingKeyList() {
            List<string> keyList = new List<string>();

            if (cbOptions.SelectedItem != null) {
                ComboBoxItem selectedItem = cbOptions.SelectedItem as ComboBoxItem;
                if(selectedItem != null) {
                    foreach (ComboBoxItem item in cbOptions.Items) {
                        if(item.Equals(selectedItem)) {
                            if(selectedItem.Tag != null) {
                                ControllerSettingOption option = selectedItem.Tag as ControllerSettingOption;

                                if(option != null && option.DisablesSettings != null && option.DisablesSettings.Length > 0) {
                                    keyList.Add(option.DisablesSettings);
                                }
                            }
                        } else {
                            if(item.Tag != null) {
                                ControllerSettingOption option = item.Tag as ControllerSettingOption;

                                if (option != null && option.EnablesSettings != null && option.EnablesSettings.Length > 0) {
                                    keyList.Add(option.EnablesSettings);
                                }
                            }
                        }
                    }
                }
            }

            return String.Join(",", keyList);
        }

        /// <summary>
        /// Example: stored "10" with mask 8 checks the box and leaves 2, so the option with value 2
        /// is selected. If the text is not a number, the checkbox is left as it was and val stays
        /// 0.
        /// </summary>
        public void LoadSetting(Props settings, bool remove) {
            String value = settings.GetProperty(_name);
            int val = 0;

            if ((value != null) && int.TryParse(value, out val)) {
                cbxClearDatalogs.IsChecked = ((val & _checkboxOverlay) == _checkboxOverlay);
                val &= ~_checkboxOverlay;
            }

            // A missing key resets the control to its defaults before throwing, so the caller gets
            // an error while the UI still shows a valid state.
            if (value == null) {
                SetDefault();
                throw new Exception("No value to set '" + _name + ".'");
            }

            SetComboBox(val);
        }

        /// <summary>
        /// Selects the first item whose option value equals value. If no item matches, the current
        /// selection is kept.
        /// </summary>
        private void SetComboBox(int value) {
            foreach (ComboBoxItem item in cbOptions.Items) {
                if (item.Tag != null) {
                    ControllerSettingOption option = item.Tag as ControllerSettingOption;

                    if (option != null && option.Value == value) {
                        cbOptions.SelectedItem = item;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Reapplies localized texts for the title, every combo item and the checkbox. The items
        /// themselves are not rebuilt.
        /// </summary>
        public void LocalizeForm() {
            lblTitle.Content = _component.Setting.Base.Title.GetText();

            foreach (ComboBoxItem item in cbOptions.Items) {
                if (item.Tag != null) {
                    ControllerSettingOption option = item.Tag as ControllerSettingOption;

                    if (option != null)
                        item.Content = option.Title.GetText() + (option.DefaultValue ? "(*)" : "");
                }
            }

            cbxClearDatalogs.Content = _checkboxTitle.GetText();
        }

        /// <summary>
        /// Always reports true.
        /// </summary>
        public bool MemoryUpdate() {
            return true;
        }

        public void RealTimeSettingsUpdate() {
            // Do not update - it interferes with user changes
        }

        public bool RealTimeUpdate() {
            // Do not update - Don't send race mode data over ESC and autotune modes may falsely trigger
            return false;
        }

        /// <summary>
        /// Unchecks the box and selects the first option flagged as default. If no option has that
        /// flag, the current selection is kept.
        /// </summary>
        public void SetDefault() {
            cbxClearDatalogs.IsChecked = false;
            foreach (ComboBoxItem item in cbOptions.Items) {
                if (item.Tag != null) {
                    ControllerSettingOption option = item.Tag as ControllerSettingOption;

                    if (option != null && option.DefaultValue) {
                        cbOptions.SelectedItem = item;
                        return;
                    }
                }
            }
        }

        public void SetDisabledValue() {
            // Not currently handled for this entry
        }

        /// <summary>
        /// Decodes the value at the setting's Address using the setting's data type. An unknown
        /// data type throws before any state changes.
        /// </summary>
        public void SetFromMemoryArea(byte[] memoryArea) {
            long value;

            switch (_component.Setting.Base.DataType) {
                case SettingDataType.Byte:
                    value = SettingComponent.FromCygnalByte(memoryArea, _component.Setting.Base.Address);
                    break;
                case SettingDataType.CygnalShort:
                    value = SettingComponent.FromCygnalShort(memoryArea, _component.Setting.Base.Address, true);
                    break;
                case SettingDataType.CygnalInt:
                    value = SettingComponent.FromCygnalInt(memoryArea, _component.Setting.Base.Address, true);
                    break;
                case SettingDataType.CygnalFloat:
                    value = SettingComponent.FromCygnalFloat(memoryArea, _component.Setting.Base.Address);
                    break;
                default:
                    throw new Exception("Bad Data Type");
            }

            // The raw value, mask bits included, is recorded before the mask is stripped.
            _component.Setting.ProgrammedValue = value;

            cbxClearDatalogs.IsChecked = ((value & _checkboxOverlay) == _checkboxOverlay);
            value &= ~_checkboxOverlay;

            // If no option matches the decoded value, the selection falls back to the last
            // default-flagged option seen in the loop. If there is none, the selection is kept.
            ComboBoxItem defaultItem = null;

            foreach (ComboBoxItem item in cbOptions.Items) {
                if (item.Tag != null) {
                    ControllerSettingOption option = item.Tag as ControllerSettingOption;

                    if (option != null) {
                        if (option.Value == value) {
                            cbOptions.SelectedItem = item;
                            return;
                        } else if (option.DefaultValue) {
                            defaultItem = item;
                        }
                    }
                }
            }
            if (defaultItem != null) {
                cbOptions.SelectedItem = defaultItem;
            }
        }

        /// <summary>
        /// Combines the option value and the checkbox mask the same way GetData does. Nothing is
        /// written when no option is selected.
        /// </summary>
        public void StoreSetting(Props settings) {
            if (cbOptions.SelectedItem != null) {
                ComboBoxItem item = cbOptions.SelectedItem as ComboBoxItem;

                if (item != null && item.Tag != null) {
                    ControllerSettingOption option = item.Tag as ControllerSettingOption;

                    if (option != null) {
                        int value = (int)option.Value;
                        if (cbxClearDatalogs.IsChecked == true) {
                            value |= _checkboxOverlay;
                        }

                        settings.SetProperty(_name, value);
                    }
                }
            }
        }

        /// <summary>
        /// Any change to the option or the checkbox asks AppData to recompute which settings are
        /// disabled.
        /// </summary>
        private void Options_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            AppData.Instance.UpdateDisabledSettings();
        }

        private void ClearDatalogs_Checked(object sender, RoutedEventArgs e) {
            AppData.Instance.UpdateDisabledSettings();
        }

        private void ClearDatalogs_Unchecked(object sender, RoutedEventArgs e) {
            AppData.Instance.UpdateDisabledSettings();
        }

        /// <summary>
        /// Prints nothing and returns y unchanged, so the next printed entry starts at the same
        /// position.
        /// </summary>
        public float PrintSetting(System.Drawing.Printing.PrintPageEventArgs e, Font printFont, float x, float y, float spacing) {
            return y;
        }
    }
}
