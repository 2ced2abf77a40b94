/*
 * Shows one controller setting as a drop-down built from the setting's options, ordered by value.
 * Options titled GREATER_THAN_WARNING or LESS_THAN_WARNING are not shown; Setup stores their value
 * and help text in fields instead. SetFromMemoryArea decodes the programmed value and reads a
 * one-byte change counter stored just after it. GetData encodes the selected option's value and
 * lowers that counter whenever the selection differs from the programmed value. When the counter
 * reaches zero the list is locked and a message is shown. StoreSetting and LoadSetting save and
 * restore the choice in Props, keyed and matched by English titles.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using LanreTra.ProductData;

namespace LanreTra.SettingComponents
{
    public partial class SequentialMemoryComboSetting
    {
        private SequentialMemoryComboComponent _component;
        private string _name;
        /// <summary>
        /// Raised around selection changes made in code, and around the default reset in
        /// LoadSetting.
        /// </summary>
        protected bool _disableWarningDialog = false;
        int  _greaterThanAmount = 0;
        MultiLangEntry  _greaterThanWarning = null;
        protected bool _greaterThanDisplayed;
        int _lessThanAmount = 0;
        MultiLangEntry _lessThanWarning = null;
        protected bool _lessThanDisplayed;
        /// <summary>
        /// Starting count until SetFromMemoryArea replaces it with the counter byte read from
        /// controller memory.
        /// </summary>
        int _remaining = 200;

        public SequentialMemoryComboSetting(SequentialMemoryComboComponent component)
        {
            _component = component;
            // InitializeComponent must run first, because it creates cbOptions, grdHelp and
            // lblTitle, which Setup and the later calls use.
            InitializeComponent();
            Setup();
            LocalizeForm();
            SetDefault();
        }

        private void Setup()
        {
            // The English title is used as the Props key, so saved files do not depend on the
            // interface language.
            _name = _component.Setting.Base.Title.GetEnText();
            // Ordering by Value fixes the item order in the list. Marker entries use their Value
            // as a threshold amount, not as a selectable value.
            foreach (var entry in _component.Setting.Base.Options.OrderBy(o => o.Value))
            {
                var text = entry.Title.GetEnText();
                if (text.Equals("GREATER_THAN_WARNING"))
                {
                    _greaterThanAmount = (int)entry.Value;
                    _greaterThanWarning = entry.HelpText;
                }
                else if (text.Equals("LESS_THAN_WARNING"))
                {
                    _lessThanAmount = (int)entry.Value;
                    _lessThanWarning = entry.HelpText;
                }
                else
                {
                    // The Tag carries the option object that every later lookup reads. "(*)" marks
                    // the default option.
                    var comboItem = new ComboBoxItem
                    {
                        Content = entry.Title.GetText() + (entry.DefaultValue ? "(*)" : ""),
                        Tag = entry
                    };
                    cbOptions.Items.Add(comboItem);
                    // Only real choices go into DisplayedOptions; the two marker entries never do.
                    _component.Setting.DisplayedOptions.Add(entry);
                }
            }
            grdHelp.Children.Add(new HelpControl(_component.Setting));
        }

        public void Disable(bool disable)
        {
            IsEnabled = !disable;
        }

        public byte[] GetData()
        {
            byte[] write = null;
            // If nothing is selected, or the Tag is not an option, the value 0 is encoded.
            int selectedValue = 0;

            if (cbOptions.SelectedItem != null)
            {
                if (cbOptions.SelectedItem is ComboBoxItem item)
                {
                    if (item.Tag != null)
                    {
                        var option = item.Tag as ControllerSettingOption;
                        if (option != null) selectedValue = (int)option.Value;
                    }
                }
            }

            // The option value is encoded in the setting's declared format. Any other data type
            // throws rather than producing bytes.
            switch (_component.Setting.Base.DataType)
            {
                case SettingDataType.Byte:
                    write = SettingComponent.ToCygnalByte(selectedValue);
                    break;
                case SettingDataType.CygnalShort:
                    write = SettingComponent.ToCygnalShort(selectedValue, true);
                    break;
                case SettingDataType.CygnalInt:
                    write = SettingComponent.ToCygnalInt(selectedValue, true);
                    break;
                case SettingDataType.CygnalFloat:
                    write = SettingComponent.ToCygnalFloat(selectedValue);
                    break;
                default:
                    throw new Exception("Bad Data Type");
            }
            // Each call whose selection differs from ProgrammedValue uses up one change. For
            // example, with _remaining 1, programmed 3 and selected 5, the count drops to 0 and
            // the lock below triggers.
            if (_component.Setting.ProgrammedValue != selectedValue)
            {
                _remaining--;
            }

            if (_remaining <= 0)
            {
                // The message appears only while the list is still enabled, so later calls do not
                // repeat it.
                if (cbOptions.IsEnabled)
                   RichMessageBox.Show(AppData.Instance.Main, AppData.Instance.MultiLang.GetStringByID("Inordertochangethe")    + "'" + _component.Setting.Base.Title.GetText() + "'" + AppData.Instance.MultiLang.GetStringByID("reDLsoftware"), AppData.Instance.MultiLang.GetStringByID("SoftwareUpdateRequired"));
                cbOptions.IsEnabled = false;
            }

            // The result is always DataSize bytes long. The encoded value sits at offset 0, and
            // any bytes after it stay zero.
            var data = new byte[_component.Setting.Base.DataSize];
            write.CopyTo(data, 0);
            return data;
        }


        public string GetDisabledSettingKeyList()
        {
            // Returns the selected option's DisablesSettings string, or "" when no option is
            // selected.
            if (cbOptions.SelectedItem != null)
            {
                if (cbOptions.SelectedItem is ComboBoxItem i)
                {
                    if (i.Tag != null)
                    {
                        var option = i.Tag as ControllerSettingOption;
                        if (option != null) return option.DisablesSettings;
                    }
                }
            }

            return "";
        }

        public void LoadSetting(Props settings, bool remove)
        {
            var value = settings.GetProperty(_name);
            if (value == null)
            {
                // A missing key resets the list to its default and then throws, so the caller sees
                // the error but the control still holds a valid choice.
                _disableWarningDialog = true;
                SetDefault();
                _disableWarningDialog = false;
                throw new Exception("No value to set '" + _name + ".'");
            }

            SetValueByGui(value);
            // When remove is true the key is consumed from settings, but only after a successful
            // match.
            if (remove)
            {
                settings.RemoveProperty(_name);
            }

        }
        public void SetValueByGui(string value)
        {
            if (value != null)
            {             
                foreach (ComboBoxItem entry in cbOptions.Items)
                {
                    if (entry.Tag != null)
                    {
                        var option = entry.Tag as ControllerSettingOption;
                        // Matching is case-insensitive against the English title, and the first
                        // matching item wins. For example, "fast" selects an item whose English
                        // title is "FAST".
                        if (option != null && option.Title.GetEnText().ToUpper().Equals(value.ToUpper()))
                        {
                            _disableWarningDialog = true;
                            cbOptions.SelectedItem = entry;
                            _disableWarningDialog = false;
                            return;
                        }
                    }
                }
            }

            // A null or unmatched value falls back to the default before throwing.
            SetDefault();
            throw new Exception("'" + _name + "' setting is set to an invalid value.");
        }

        public void LocalizeForm()
        {
            // Display text uses the current language through GetText, while matching and storing
            // use GetEnText.
            lblTitle.Content = _component.Setting.Base.Title.GetText(); 
            foreach (ComboBoxItem entry in cbOptions.Items)
            {
                var option = entry.Tag as ControllerSettingOption;
                if (option != null)
                {
                    entry.Content = option.Title.GetText() + (option.DefaultValue ? "(*)" : "");
                }
            }
        }

        public bool MemoryUpdate()
        {
            // Always true: the value is written through the memory path.
            return true;
        }

        public void RealTimeSettingsUpdate()
        {
            // Nothing to do.
        }

        public bool RealTimeUpdate()
        {
            // Always false, so this setting takes no part in real-time updates.
            return false;
        }

        public void SetDefault()
        {
            ComboBoxItem found = null;
            foreach (ComboBoxItem item in cbOptions.Items)
            {
                // If several options are flagged as default, the last one wins. If none is
                // flagged, the selection is left unchanged.
                if (item.Tag is ControllerSettingOption sel && sel.DefaultValue) found = item;
            }
            if (found != null) cbOptions.SelectedItem = found;
        }

        public void SetDisabledValue()
        {
            
           
        }

        public void SetFromMemoryArea(byte[] memoryArea)
        {
            // Reads the first byte of the setting's memory and writes it to the console.
            Console.WriteLine("Seq SetFromMem() " + memoryArea[_component.Setting.Base.Address]);

            // The counter byte sits right after the encoded value: Address+1 for Byte, Address+2
            // for CygnalShort, and Address+4 for CygnalInt and CygnalFloat. For example, a
            // CygnalShort at Address 10 reads its counter from memoryArea[12].
            _component.Setting.ProgrammedValue = 0;
            switch (_component.Setting.Base.DataType)
            {
                case SettingDataType.Byte:
                    _component.Setting.ProgrammedValue = SettingComponent.FromCygnalByte(memoryArea, _component.Setting.Base.Address);
                    _remaining = memoryArea[_component.Setting.Base.Address+1];
                    break;
                case SettingDataType.CygnalShort:
                    _component.Setting.ProgrammedValue = SettingComponent.FromCygnalShort(memoryArea, _component.Setting.Base.Address, true);
                    _remaining = memoryArea[_component.Setting.Base.Address+2];
                    break;
                case SettingDataType.CygnalInt:
                    _component.Setting.ProgrammedValue = SettingComponent.FromCygnalInt(memoryArea, _component.Setting.Base.Address, true);
                    _remaining = memoryArea[_component.Setting.Base.Address+4];
                    break;
                case SettingDataType.CygnalFloat:
                    _component.Setting.ProgrammedValue = SettingComponent.FromCygnalFloat(memoryArea, _component.Setting.Base.Address);
                    _remaining = memoryArea[_component.Setting.Base.Address+4];
                    break;
                default:
                    throw new Exception("Bad Data Type");
            }

            // The counter is read from one byte, so it locks the list only when it reads 0; any
            // other count unlocks it again.
            if (_remaining <= 0)
            {
                if (cbOptions.IsEnabled)
                  RichMessageBox.Show(AppData.Instance.Main, AppData.Instance.MultiLang.GetStringByID("Inordertochangethe") + "'" + _component.Setting.Base.Title.GetText() + "'" + AppData.Instance.MultiLang.GetStringByID("reDLsoftware"), AppData.Instance.MultiLang.GetStringByID("SoftwareUpdateRequired"));
                cbOptions.IsEnabled = false;
            }
            else cbOptions.IsEnabled = true;

            _disableWarningDialog = true;
            ComboBoxItem select = null;
            ComboBoxItem def = null;
            // Selects the item whose Value equals the decoded value, falling back to the default
            // item. If neither exists, the current selection is kept.
            foreach (ComboBoxItem item in cbOptions.Items)
            {
                if (item.Tag is ControllerSettingOption option)
                {
                    if (option.DefaultValue) def = item;
                    if (option.Value == _component.Setting.ProgrammedValue) select = item;
                }
            }
            if (select != null)
            {
                cbOptions.SelectedItem = select;
            }
            else if (def != null)
            {
                cbOptions.SelectedItem = def;
            }

            _disableWarningDialog = false;
        }

        /// <summary>
        /// Saves the selected option's English title, which SetValueByGui matches on load. Nothing
        /// is written when no option is selected.
        /// </summary>
        public void StoreSetting(Props settings)
        {
            if (cbOptions.SelectedItem != null)
            {
                if (cbOptions.SelectedItem is ComboBoxItem item)
                {
                    if (item.Tag != null)
                    {
                        var option = item.Tag as ControllerSettingOption;
                        if (option != null) settings.SetProperty(_name, option.Title.GetEnText());
                    }
                }
            }
        }

        private void Options_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Runs on every selection change, including those made from code, so dependent
            // settings are re-evaluated against the new choice.
            AppData.Instance.UpdateDisabledSettings();
        }

        public float PrintSetting(System.Drawing.Printing.PrintPageEventArgs e, System.Drawing.Font printFont, float x, float y, float spacing)
        {
            // Prints nothing and returns y, so the page layout does not advance.
            return y;
        }
    }
}
