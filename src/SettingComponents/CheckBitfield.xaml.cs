/*
 * Shows one numeric setting as a column of check boxes, one per option, and converts between the
 * checked boxes and a long bitmask. Setup goes through the setting's options in ascending value
 * order, sets aside the warning entries, builds the default and disabled masks from the rest and
 * adds a box for each of them. Values from the settings store, from a device memory area, or from
 * the default and disabled masks all pass through SetCheckBoxGroupValue, which holds off the
 * warning and records a baseline. Outgoing values are the OR of the checked options, written as
 * text or as bytes chosen by data type.
 */
using LanreTra.ProductData;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace LanreTra.SettingComponents
{
    public partial class CheckBitfield : UserControl
    {
        CheckBitfieldComponent _component;
        List<CheckBox> _checkBoxes;
        string _name;
        long _default;
        long _disabled;
        /// <summary>
        /// While true, box changes skip the warning check in displayWarningDialog.
        /// </summary>
        bool _disableWarningDialog;
        bool _sternWarning;
        /// <summary>
        /// Mask that must become fully set for the warning to show, taken from a BITSET_WARNING or
        /// BITSET_STERN_WARNING option.
        /// </summary>
        long _bitSetValue;
        MultiLangEntry _bitSetWarning;
        /// <summary>
        /// Set once a non-stern warning has been shown, so that warning appears at most once per
        /// control.
        /// </summary>
        bool _bitSetDisplayed;
        /// <summary>
        /// Last group value the warning check compared against; the bits that differ from it count
        /// as newly changed.
        /// </summary>
        long _previousValue;

        public CheckBitfield(CheckBitfieldComponent component)
        {
            _component = component;
            _checkBoxes = new List<CheckBox>();
            _disableWarningDialog = false;
            InitializeComponent();

            Setup();
            LocalizeForm();
            SetDefault();
        }

        private void Setup()
        {
            _name = _component.Setting.Base.Title.GetEnText();
            // Sorting by value fixes the order of the boxes on screen; if several warning options
            // exist, the last one in this order wins.
            foreach (var item in _component.Setting.Base.Options.OrderBy(o => o.Value))
            {
                if (item.Title.GetEnText().Equals("BITSET_WARNING"))
                {
                    _sternWarning = false;
                    _bitSetValue = item.Value;
                    _bitSetWarning = item.HelpText;
                }
                else if (item.Title.GetEnText().Equals("BITSET_STERN_WARNING"))
                {
                    _sternWarning = true;
                    _bitSetValue = item.Value;
                    _bitSetWarning = item.HelpText;
                }
                else
                {
                    // Masks are built by OR, so default options 1 and 4 give _default = 5.
                    if (item.DefaultValue)
                    {
                        _default |= item.Value;
                    }
                    if (item.Disabled)
                    {
                        _disabled |= item.Value;
                    }
                    AddCheckbox(item);
                    // Warning options get no box and are not added to DisplayedOptions.
                    _component.Setting.DisplayedOptions.Add(item);
                }
            }
            grdHelp.Children.Add(new HelpControl(_component.Setting));
        }

        private void AddCheckbox(ControllerSettingOption opt)
        {
            Grid grid = new Grid();
            CheckBox cbox = new CheckBox();
            cbox.Content = opt.Title.GetText();
            cbox.Tag = opt;
            cbox.VerticalAlignment = VerticalAlignment.Center;
            // Button.StyleProperty is the StyleProperty inherited from FrameworkElement, so this
            // applies to the CheckBox as well.
            cbox.SetResourceReference(Button.StyleProperty, "checkStyle");
            // Both events share one handler, so any toggle, whether by the user or by code,
            // refreshes disabled settings.
            cbox.Checked += CheckBox_CheckedChanged;
            cbox.Unchecked += CheckBox_CheckedChanged;
            _checkBoxes.Add(cbox);
            grid.Children.Add(cbox);
            spMainStack.Children.Add(grid);
        }

        public void Disable(bool disable)
        {
            foreach (var item in _checkBoxes)
            {
                item.IsEnabled = !disable;
            }
        }

        public void LoadSetting(Props settings, bool remove)
        {
            string val = settings.GetProperty(_name);
            // A missing key resets the boxes to the default before throwing, so the caller sees
            // the exception with the default already shown.
            if (val == null)
            {
                SetDefault();
                throw new Exception("No value to set '" + _name + ".'");
            }
            // Convert.ToInt64 throws on non-numeric text and on values outside the long range.
            SetCheckBoxGroupValue(Convert.ToInt64(val));
        }

        public void LocalizeForm()
        {
            lblTitle.Content = _component.Setting.Base.Title.GetText();
            foreach (var item in _checkBoxes)
            {
                if (item.Tag != null)
                {
                    var optItem = item.Tag as ControllerSettingOption;
                    if (optItem != null)
                    {
                        item.Content = optItem.Title.GetText();
                    }
                }
            }
        }
        
        public void RealTimeSettingsUpdate() { }

        public void SetDefault()
        {
            SetCheckBoxGroupValue(_default);
        }

        public void SetDisabledValue()
        {
            SetCheckBoxGroupValue(_disabled);
        }

        public void SetFromMemoryArea(byte[] memoryArea)
        {
            long val = 0;
            // A data type other than these three leaves val at 0, which clears every box.
            switch (_component.Setting.Base.DataType)
            {
                case SettingDataType.Byte:
                    val = SettingComponent.FromCygnalByte(memoryArea, _component.Setting.Base.Address);
                    break;
                case SettingDataType.CygnalShort:
                    val = SettingComponent.FromCygnalShort(memoryArea, _component.Setting.Base.Address, true);
                    break;
                case SettingDataType.CygnalInt:
                    val = SettingComponent.FromCygnalInt(memoryArea, _component.Setting.Base.Address, true);
                    break;
            }
            _previousValue = val;
            SetCheckBoxGroupValue(val);
        }

        public void StoreSetting(Props settings)
        {
            settings.SetProperty(_name, GetCheckBoxGroupValue().ToString());
        }

        /// <summary>
        /// A checked box adds its DisablesSettings and an unchecked box adds its EnablesSettings;
        /// entries are joined with commas, and the result is empty if there are none.
        /// </summary>
        public string GetDisabledSettingKeyList()
        {
            List<string> settingNames = new List<string>();
            foreach (var chk in _checkBoxes)
            {
                if (chk.Tag != null)
                {
                    var optItem = chk.Tag as ControllerSettingOption;
                    if (optItem != null)
                    {
                        if (chk.IsChecked == true)
                        {
                            if (optItem.DisablesSettings != null && optItem.DisablesSettings.Length > 0)
                            {
                                settingNames.Add(optItem.DisablesSettings);
                            }
                        }
                        else
                        {
                            if (optItem.EnablesSettings != null && optItem.EnablesSettings.Length > 0)
                            {
                                settingNames.Add(optItem.EnablesSettings);
                            }
                        }
                    }
                }
            }
            return String.Join(",", settingNames.ToArray());
        }

        /// <summary>
        /// The group is not pushed in real time.
        /// </summary>
        public bool RealTimeUpdate()
        {
            return false;
        }

        /// <summary>
        /// The value does take part in memory updates through GetData.
        /// </summary>
        public bool MemoryUpdate()
        {
            return true;
        }

        public byte[] GetData()
        {
            switch (_component.Setting.Base.DataType)
            {
                case SettingDataType.Byte:
                    return SettingComponent.ToCygnalByte(GetCheckBoxGroupValue());
                case SettingDataType.CygnalShort:
                    return SettingComponent.ToCygnalShort(GetCheckBoxGroupValue(), true);
                case SettingDataType.CygnalInt:
                    return SettingComponent.ToCygnalInt(GetCheckBoxGroupValue(), true);
            }
            // Any other data type produces no bytes.
            return new byte[0];
        }

        /// <summary>
        /// ORs the values of the checked boxes: with boxes 1, 2 and 8, and 1 and 8 checked, the
        /// result is 9. Bits of a loaded value that have no box are lost, so setting 0x13 with
        /// these boxes reads back as 3.
        /// </summary>
        private long GetCheckBoxGroupValue()
        {
            long value = 0;
            foreach (var item in _checkBoxes)
            {
                if (item.IsChecked == true)
                {
                    if (item.Tag != null)
                    {
                        var optItem = item.Tag as ControllerSettingOption;
                        if (optItem != null)
                        {
                            value |= optItem.Value;
                        }
                    }
                }
            }
            return value;
        }

        public void SetCheckBoxGroupValue(long value)
        {
            // Setting IsChecked raises Checked or Unchecked, which would otherwise run the warning
            // check for each box changed here.
            _disableWarningDialog = true;
            foreach (var item in _checkBoxes)
            {
                if (item.Tag != null)
                {
                    var optItem = item.Tag as ControllerSettingOption;
                    if (optItem != null)
                    {
                        // A box is checked if any of its bits overlap value, so an option with
                        // value 6 is checked by value 2 and then reads back as 6.
                        item.IsChecked = (optItem.Value & value) != 0;
                    }
                }
            }
            // What the boxes now show is the baseline the warning check compares against.
            _previousValue = GetCheckBoxGroupValue();
            _disableWarningDialog = false;
        }

        private void CheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // Runs for every box change, including those made during SetCheckBoxGroupValue.
            AppData.Instance.UpdateDisabledSettings();
            displayWarningDialog();
        }

        private void displayWarningDialog()
        {
            if (!_disableWarningDialog)
            {
                long val = GetCheckBoxGroupValue();
                // Traced with _bitSetValue 6: previous 1 and val 7 give newBits 6, so all warning
                // bits changed and are now set, and the warning shows. Previous 2 and val 6 give
                // newBits 4, so no warning.
                long newBits = _previousValue ^ val;
                if (!_bitSetDisplayed && _bitSetWarning != null && 
                    ((newBits & _bitSetValue) == _bitSetValue) && 
                    ((val & _bitSetValue) == _bitSetValue))
                {
                    RichMessageBox.Show(AppData.Instance.Main, _bitSetWarning.GetText(), "Warning", RichMessageBoxButtons.OK,
                        RichMessageBoxIcon.Warning);
                    if (!_sternWarning)
                    {
                        // A stern warning leaves _bitSetDisplayed false, so it shows again each
                        // time the condition is met.
                        _bitSetDisplayed = true;
                    }
                }
                // The baseline moves on every change, whether or not a warning showed.
                _previousValue = val;
            }
        }

        /// <summary>
        /// Prints nothing and returns y unchanged, so the next item is drawn at the same height.
        /// </summary>
        public float PrintSetting(System.Drawing.Printing.PrintPageEventArgs e, System.Drawing.Font printFont, float x, float y, float spacing)
        {
            return y;
        }
    }
}
