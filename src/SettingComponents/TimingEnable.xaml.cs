/*
 * Edits one controller timing setting through two combo boxes and a number box. cbEnable chooses
 * off or, when the setting's options offer them, RPM-based or time-based timing, and cbTiming
 * picks an advance from the listed options or Custom, whose value comes from nudTiming. Setup
 * builds both lists from the setting's options and must run after InitializeComponent and before
 * any value is loaded. The same value moves between the controls and three forms: a Props entry
 * keyed by the English title (LoadSetting, StoreSetting), a device memory area (SetFromMemoryArea)
 * and the bytes GetData returns. In each form the low 7 bits hold the advance and bit 7 marks
 * cbEnable index 2.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Windows.Controls;
using Xceed.Wpf.Toolkit;
using LanreTra.ProductData;
using System.Windows;

namespace LanreTra.SettingComponents
{
    /// <summary>
    /// Interaction logic for TimingEnable.xaml
    /// </summary>
    public partial class TimingEnable : UserControl
    {
        readonly TimingEnableComponent _component;
        /// <summary>
        /// English title of the setting, set in Setup and used as the key of the Props entry in
        /// LoadSetting and StoreSetting.
        /// </summary>
        string _name;
        /// <summary>
        /// The Custom entry, always added last to cbTiming; while it is selected the advance is
        /// read from and written to nudTiming instead of an option Tag.
        /// </summary>
        ComboBoxItem _custom;

        /// <summary>
        /// Order matters here: the controls exist only after InitializeComponent, and SetDefault
        /// selects index 0 of lists that Setup has just filled.
        /// </summary>
        public TimingEnable(TimingEnableComponent component)
        {
            _component = component;
            InitializeComponent();
            Setup();
            SetDefault();
            LocalizeForm();
        }

        /// <summary>
        /// Options are walked in ascending Value order, so cbTiming lists them that way.
        /// RPM_ENABLED and TIME_ENABLED are flags rather than advances, and they add items to
        /// cbEnable instead of cbTiming. cbEnable holds Disabled at index 0, then RPM, then TIME,
        /// so index 2 is the TIME entry only when both flags are present; with a single flag its
        /// entry sits at index 1.
        /// </summary>
        private void Setup()
        {
            var maxTiming = 60;
            var stepTiming = 1;
            nudTiming.Minimum = 0;
            nudTiming.Maximum = maxTiming;
            nudTiming.Increment = stepTiming;
            _name = _component.Setting.Base.Title.GetEnText();

            bool rpm_enabled = false;
            bool time_enabled = false;
            cbTiming.Items.Clear();
            foreach (var option in _component.Setting.Base.Options.OrderBy(o => o.Value))
            {
                switch (option.Title.GetEnText())
                {
                    case "RPM_ENABLED":
                        rpm_enabled = true;
                        break;
                    case "TIME_ENABLED":
                        time_enabled = true;
                        break;
                    default:
                        ComboBoxItem newItem = new ComboBoxItem();
                        newItem.Tag = option;
                        newItem.Content = option.Title.GetText();
                        cbTiming.Items.Add(newItem);
                        break;
                }
            }

            _custom = new ComboBoxItem();
            _custom.Content = AppData.Instance.MultiLang.GetStringByID("Custom");
            _custom.Tag = new ControllerSettingOption();
            cbTiming.Items.Add(_custom);

            cbEnable.Items.Clear();
            var disabled = new ComboBoxItem();
            disabled.Content = AppData.Instance.MultiLang.GetStringByID("Disabled");
            cbEnable.Items.Add(disabled);

            if (rpm_enabled)
            {
                ComboBoxItem newItem = new ComboBoxItem();
                newItem.Content = AppData.Instance.MultiLang.GetStringByID("RPMBasedTiming");
                newItem.Tag = "RPM";
                cbEnable.Items.Add(newItem);
            }

            if (time_enabled)
            {
                ComboBoxItem newItem = new ComboBoxItem();
                newItem.Content = AppData.Instance.MultiLang.GetStringByID("TimeBasedTiming");
                newItem.Tag = "TIME";
                cbEnable.Items.Add(newItem);
            }
        }

        /// <summary>
        /// The advance choice can be used only while cbEnable shows something other than Disabled
        /// at index 0.
        /// </summary>
        private void Enable_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            cbTiming.IsEnabled = cbEnable.SelectedIndex > 0;
        }

        private void Timing_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }
        private void Timing_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {

        }

        #region Public

        /// <summary>
        /// Disabling first resets all three controls to off and zero and then greys them out;
        /// enabling only turns them back on and keeps the current selections.
        /// </summary>
        public void Disable(bool disable)
        {
            if (disable)
            {
                cbEnable.SelectedIndex = 0;
                cbTiming.SelectedIndex = 0;
                nudTiming.Value = 0;
            }
            cbEnable.IsEnabled = !disable;
            cbTiming.IsEnabled = !disable;
            nudTiming.IsEnabled = !disable;
        }

        /// <summary>
        /// A missing property converts to 0 through Convert.ToInt32, and because value is then null
        /// nothing changes; a stored value of 0 or below selects Disabled. When remove is true the
        /// property is removed after it has been read.
        /// </summary>
        public void LoadSetting(Props settings, bool remove)
        {
            var value = settings.GetProperty(_name);
            if (remove) settings.RemoveProperty(_name);
            var val = Convert.ToInt32(value);
            // Zero or negative means off. As in memory, bit 7 selects cbEnable index 2 and the low
            // 7 bits are the advance, so 0x95 loads as index 2 with 21.
            if (val > 0)
            {
                cbEnable.SelectedIndex = (val & 0x80) > 0 ? 2 : 1;
                val &= 0x7F;
                // The first option whose Value equals the advance wins, and the method returns
                // there, leaving nudTiming as it was.
                foreach (ComboBoxItem item in cbTiming.Items)
                {
                    if (item.Tag != null)
                    {
                        var opt = item.Tag as ControllerSettingOption;
                        if (opt != null && opt.Value == val)
                        {
                            cbTiming.SelectedItem = item;
                            return;
                        }
                    }
                }
                cbTiming.SelectedItem = _custom;
                nudTiming.Value = val;
            }
            else if (value != null)
            {
                cbEnable.SelectedIndex = 0;
            }
        }

        public void LocalizeForm()
        {
            lblEnable.Content = AppData.Instance.MultiLang.GetStringByID("Enabled");
        }

        public void RealTimeSettingsUpdate()
        {

        }

        public void SetDefault()
        {
            cbEnable.SelectedIndex = 0;
            cbTiming.SelectedIndex = 0;
            nudTiming.Value = 0;
        }

        public void SetDisabledValue()
        {

        }

        public void SetFromMemoryArea(byte[] memoryArea)
        {
            // Resetting first means an off value leaves the defaults in place.
            SetDefault();
            // Only a one-byte setting is read from memory; any other data type keeps the defaults.
            if (_component.Setting.Base.DataType == SettingDataType.Byte)
            {
                var val = SettingComponent.FromCygnalByte(memoryArea, _component.Setting.Base.Address);
                var enable = val & 0x80;
                var value = val & 0x7F;
                // Unlike LoadSetting, off here means the low 7 bits are zero. So a byte of 0x80
                // keeps the defaults, while 0x15 gives index 1 with advance 21.
                if (value > 0)
                {
                    cbEnable.SelectedIndex = enable > 0 ? 2 : 1;
                    foreach (ComboBoxItem item in cbTiming.Items)
                    {
                        if (item.Tag is ControllerSettingOption opt && opt.Value == value)
                        {
                            cbTiming.SelectedItem = item;
                            return;
                        }
                    }
                    // As in LoadSetting, an advance that no option has is shown as Custom.
                    cbTiming.SelectedItem = _custom;
                    nudTiming.Value = value;
                }
            }
        }

        public void StoreSetting(Props settings)
        {
            // Off is stored as 0. Otherwise bit 7 is set for cbEnable index 2, the layout GetData
            // writes and LoadSetting reads. Custom is checked next, because its value comes from
            // nudTiming rather than from an option Tag.
            long enable = cbEnable.SelectedIndex == 2 ? 0x80 : 0;
            if (cbEnable.SelectedIndex == 0)
            {
                settings.SetProperty(_name, "0");
            }
            else if (cbTiming.SelectedItem.Equals(_custom))
            {
                // Custom stores nudTiming's number. For example, 45 with index 2 is stored as 45 |
                // 0x80 = 173.
                settings.SetProperty(_name, ((long)nudTiming.Value.Value | enable).ToString());
            }
            else if (cbTiming.SelectedItem != null)
            {
                var item = cbTiming.SelectedItem as ComboBoxItem;
                if (item != null && item.Tag != null)
                {
                    var opt = item.Tag as ControllerSettingOption;
                    if (opt != null)
                        settings.SetProperty(_name, (opt.Value | enable).ToString());
                    else
                        settings.SetProperty(_name, "0");
                }
                else
                    settings.SetProperty(_name, "0");
            }
            else
                settings.SetProperty(_name, "0");
        }

        /// <summary>
        /// Collects the DisablesSettings of the option behind the selected cbEnable item and the
        /// EnablesSettings of every other item's option, and joins them with commas. It skips items
        /// whose Tag is not a ControllerSettingOption and skips empty strings. When nothing is
        /// collected the result is an empty string.
        /// </summary>
        public string GetDisabledSettingKeyList()
        {
            List<string> list = new List<string>();

            if (cbEnable.SelectedItem != null)
            {
                var selection = cbEnable.SelectedItem as ComboBoxItem;
                if (selection != null)
                {
                    foreach (var item in cbEnable.Items)
                    {
                        if (item.Equals(selection))
                        {
                            if (selection.Tag != null)
                            {
                                var opt = selection.Tag as ControllerSettingOption;
                                if (opt != null)
                                    if (opt.DisablesSettings != null)
                                        if (opt.DisablesSettings.Length > 0)
                                            list.Add(opt.DisablesSettings);
                            }
                        }
                        else
                        {
                            var opt = ((ComboBoxItem)item).Tag as ControllerSettingOption;
                            if (opt != null)
                                if (opt.EnablesSettings != null)
                                    if (opt.EnablesSettings.Length > 0)
                                        list.Add(opt.EnablesSettings);
                        }
                    }
                }
            }
            return String.Join(",", list);
        }

        /// <summary>
        /// These are fixed answers: false here and true from MemoryUpdate.
        /// </summary>
        public bool RealTimeUpdate()
        {
            return false;
        }

        public bool MemoryUpdate()
        {
            return true;
        }

        public byte[] GetData()
        {
            // The array is sized from the setting's DataSize and is returned all zero when
            // cbEnable is at Disabled.
            var array = new byte[_component.Setting.Base.DataSize];
            if (cbEnable.SelectedIndex == 0)
                return array;

            // Custom encodes nudTiming's number, and any other item encodes its option's Value,
            // each with the encoder that matches the data type; a data type not listed keeps the
            // zeroed array.
            if (cbTiming.SelectedItem.Equals(_custom))
            {
                switch (_component.Setting.Base.DataType)
                {
                    case SettingDataType.Byte:
                        array = SettingComponent.ToCygnalByte((long)nudTiming.Value.Value);
                        break;
                    case SettingDataType.CygnalShort:
                        array = SettingComponent.ToCygnalShort((long)nudTiming.Value.Value, true);
                        break;
                    case SettingDataType.CygnalInt:
                        array = SettingComponent.ToCygnalInt((long)nudTiming.Value.Value, true);
                        break;
                }
            }
            else
            {
                switch (_component.Setting.Base.DataType)
                {
                    case SettingDataType.Byte:
                        array = SettingComponent.ToCygnalByte(((ControllerSettingOption)((ComboBoxItem)cbTiming.SelectedItem).Tag).Value);
                        break;
                    case SettingDataType.CygnalShort:
                        array = SettingComponent.ToCygnalShort(((ControllerSettingOption)((ComboBoxItem)cbTiming.SelectedItem).Tag).Value, true);
                        break;
                    case SettingDataType.CygnalInt:
                        array = SettingComponent.ToCygnalInt(((ControllerSettingOption)((ComboBoxItem)cbTiming.SelectedItem).Tag).Value, true);
                        break;
                }
            }
            // array holds only this setting's bytes, so the byte at Address is array[0]. Bit 7 of
            // that byte is set only for cbEnable index 2. For example, advance 21 gives 0x95, the
            // same layout that SetFromMemoryArea reads.
            array[0] |= (byte)(cbEnable.SelectedIndex == 2 ? 0x80 : 0);

            return array;
        }

        /// <summary>
        /// Draws nothing and returns y unchanged, so the caller's print position does not move.
        /// </summary>
        public float PrintSetting(PrintPageEventArgs e, Font printFont, float x, float y, float spacing)
        {
            return y;
        }

        #endregion // Public
    }
}
