/*
 * Edits a torque-limit controller setting through a combo box of preset levels with a trailing
 * Custom entry, a numeric box stepping by 0.1 and a motor-test checkbox. The setting moves between
 * three forms: Props entries keyed by the English title, a three-byte memory block (motor constant
 * high byte, low byte, level byte), and an on-screen level whose tenths match the presets' Value.
 * Both load paths first call PerformTest_Checked, which resets the combo to its first entry, and
 * only then apply the stored level. The _internalChange flag keeps the combo and numeric handlers
 * from re-entering each other while one updates the other.
 */
using LanreTra.ProductData;
using System;
using System.Drawing.Printing;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace LanreTra.SettingComponents
{
    public partial class TorqueLimit : UserControl
    {
        private TorqueLimitComponent _component;
        /// <summary>
        /// English title of the setting, used as the prefix of every Props key this control reads
        /// or writes.
        /// </summary>
        private string _name;
        /// <summary>
        /// Taken from the COUNTS_PER_VOLT_X_1000 option divided by 1000; it converts between the
        /// displayed level and the stored level byte.
        /// </summary>
        private double _countsPerVolt;
        /// <summary>
        /// Value of the option flagged as default, in the same tenths units as the other options'
        /// Value.
        /// </summary>
        private int _default;
        /// <summary>
        /// _internalChange suppresses the selection and value handlers during programmatic updates;
        /// _warningDialogDisplayed limits the motor-test warning to once per control instance.
        /// </summary>
        private bool _internalChange, _warningDialogDisplayed;
        private ComboBoxItem _custom;

        private static readonly double _answerConstant = 0.41087059591836733;
        private static readonly double _reverseConstant = TorqueLimit._answerConstant * 2.0;

        /// <summary>
        /// Motor constant from a load or from memory; -1 means no motor test data, which disables
        /// the combo unless a test is pending.
        /// </summary>
        private int _kv = -1;

        public TorqueLimit(TorqueLimitComponent component)
        {
            _component = component;
            // Built before InitializeComponent and Setup because Setup appends it as the last
            // combo entry.
            _custom = new ComboBoxItem() { Content = AppData.Instance.MultiLang.GetStringByID("Custom"), Tag = 1 };

            InitializeComponent();

            // Setup must run first so that SetDefault finds the option items and _default.
            Setup();
            LocalizeForm();
            SetDefault();
        }

        private void Setup()
        {
            // The numeric box accepts 0.1 to 25 in steps of 0.1, so presets whose Value is in
            // tenths map directly onto it.
            int kvLimit = 25;

            nudCustom.Value = (decimal)0.1;
            nudCustom.Minimum = (decimal)0.1;
            nudCustom.Maximum = kvLimit;
            nudCustom.Increment = (decimal)0.1;

            _name = _component.Setting.Base.Title.GetEnText();

            foreach (var option in _component.Setting.Base.Options.OrderBy(o => o.Value).ToList())
            {
                // The counts-per-volt option is a scale factor rather than a choice, so it is kept
                // out of the combo and DisplayedOptions.
                if (option.Title.GetEnText().Equals("COUNTS_PER_VOLT_X_1000"))
                {
                    _countsPerVolt = option.Value / 1000.0;
                    continue;
                }

                if (option.DefaultValue) _default = (int)option.Value;

                cbOptions.Items.Add(new ComboBoxItem() { Content = option.Title.GetText(), Tag = option });
                _component.Setting.DisplayedOptions.Add(option);
            }

            // Custom is appended after the value-sorted presets, so it is always the last index,
            // which Options_SelectionChanged relies on.
            cbOptions.Items.Add(_custom);
        }

        private void displayWarningDialog()
        {
            if (!_warningDialogDisplayed) RichMessageBox.Show(AppData.Instance.Main,
                AppData.Instance.MultiLang.GetStringByID("motorTestWarn"),
                AppData.Instance.MultiLang.GetStringByID("WarningMotorTest"), 
                RichMessageBoxButtons.OK);

            _warningDialogDisplayed = true;
        }

        public void Disable(bool disable)
        {
        }

        public void LoadSetting(Props settings, bool remove)
        {
            try
            {
                // Falls back to the MotorkV key when MotorConstant is absent; if neither exists,
                // Trim throws and the catch path restores defaults.
                string kv = settings.GetProperty(_name + " " + AppData.Instance.MultiLang.GetStringByID("MotorConstant"));
                if (kv == null) kv = settings.GetProperty(_name + " " + AppData.Instance.MultiLang.GetStringByID("MotorkV"));

                if (kv.Trim().Equals(AppData.Instance.MultiLang.GetStringByID("PendingMotorTest")))
                {
                    cbxPerformTest.IsChecked = true;
                }
                else
                {
                    cbxPerformTest.IsChecked = false;
                    int kv_val = int.Parse(kv);
                    // A stored 0 or -1 means no motor data; values above 2048 or below -1 leave
                    // _kv unchanged.
                    if (kv_val == -1 || kv_val == 0) _kv = -1;
                    else if (kv_val > 0 && kv_val <= 2048) _kv = kv_val;
                }

                // Refreshes the status label and resets the combo to its first entry, so the level
                // has to be applied afterwards.
                PerformTest_Checked(null, null);

                double value = double.Parse(settings.GetProperty(_name + " " + AppData.Instance.MultiLang.GetStringByID("Value")));
                if (value == 0)
                {
                    cbOptions.SelectedIndex = 0;
                    Options_SelectionChanged(null, null);
                }
                else
                {
                    nudCustom.Value = (decimal)value;
                    // Rounds to one decimal and selects the matching preset or Custom, e.g. 2.5
                    // becomes tenths value 25.
                    Custom_ValueChanged(null, null);
                }
            }
            catch (Exception ex)
            {
                if (AppData.Instance.DebugMode) Console.WriteLine(ex.ToString());
                SetDefault();
                // Wraps any parse or lookup failure after the control has been returned to its
                // defaults.
                throw new Exception("Could not set: " + _name);
            }
        }

        public void LocalizeForm()
        {
            grpMain.Header = _component.Setting.Base.Title.GetText();
            _custom.Content = AppData.Instance.MultiLang.GetStringByID("Custom");
            cbxPerformTest.Content = AppData.Instance.MultiLang.GetStringByID("PerformMotorTest");
            lblTitle.Content = _component.Setting.Base.Title.GetText();
        }

        public void RealTimeSettingsUpdate() { }

        public void SetDefault()
        {
            // Setting the flag makes Options_SelectionChanged return at once for both selection
            // changes below, so nudCustom is left untouched.
            _internalChange = true;
            _kv = -1;

            cbxPerformTest.IsChecked = false;
            PerformTest_Checked(null, null);

            SetComboFromValue(_default);

            _internalChange = false;
        }

        public void SetDisabledValue()
        {
            SetDefault();
        }

        public void SetFromMemoryArea(byte[] memoryArea)
        {
            // Bytes at Address and Address+1 hold the motor constant and the byte at Address+2
            // holds the level; 0 means unset, 0xFFFF means a test is pending.
            int storedKv = SettingComponent.FromCygnalShort(memoryArea, _component.Setting.Base.Address, true);
            int storedValue = SettingComponent.FromCygnalByte(memoryArea, _component.Setting.Base.Address + 2);
            
            try
            {
                if (storedKv == 0)
                {
                    SetDefault();
                    return;
                }
                else if (storedKv == 0xFFFF)
                {
                    cbxPerformTest.IsChecked = true;
                }
                else
                {
                    _kv = storedKv;
                    cbxPerformTest.IsChecked = false;
                }

                PerformTest_Checked(null, null);

                // Converts counts back to tenths, e.g. 25 counts at 10 counts per volt gives 25,
                // shown as 2.5.
                int value = (int)(storedValue / _countsPerVolt * 10);
                if (value == 0)
                {
                    cbOptions.SelectedIndex = 0;
                    Options_SelectionChanged(null, null);
                }
                else
                {
                    // Clamped to the numeric maximum of 25, since a byte divided by a small
                    // counts-per-volt can exceed it.
                    nudCustom.Value = (decimal)Math.Min(value / 10.0, (double)nudCustom.Maximum);
                    Custom_ValueChanged(null, null);
                }
            }
            catch (Exception ex)
            {
                if (AppData.Instance.DebugMode) Console.WriteLine(ex.ToString());
                SetDefault();
                throw new Exception("Could not set: " + _component.Setting.Base.Title.GetEnText());
            }
        }

        public void StoreSetting(Props settings)
        {
            double value = (double)nudCustom.Value.Value;
            // Index 0 stores 0, which LoadSetting reads back as a first-entry selection.
            if (cbOptions.SelectedIndex == 0) value = 0;

            settings.SetProperty(_name + " " + AppData.Instance.MultiLang.GetStringByID("Value"), value.ToString());
            
            if (cbxPerformTest.IsChecked == true)
            {
                // A pending test is saved as the localized PendingMotorTest text instead of a
                // number, matching the check in LoadSetting.
                settings.SetProperty(_name + " " + AppData.Instance.MultiLang.GetStringByID("MotorConstant"), AppData.Instance.MultiLang.GetStringByID("PendingMotorTest"));
                return;
            }
            
            // Saves -1 when no test data exists; LoadSetting maps it back to -1.
            settings.SetProperty(_name + " " + AppData.Instance.MultiLang.GetStringByID("MotorConstant"), _kv);
        }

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
            // Adding 0.99 before truncation raises most fractional counts to the next whole count,
            // e.g. 2.5 at 12.3 counts per volt gives 31.74, stored as 31.
            double value = (double)nudCustom.Value.Value * _countsPerVolt + 0.99;
            if (cbOptions.SelectedIndex == 0) value = 0;
            
            byte[] data = new byte[3];
            byte value_byte;

            // Counts above 255 are capped to fit the single level byte.
            if (value > 0xFF) value_byte = 0xFF;
            else value_byte = (byte)value;

            if (cbxPerformTest.IsChecked == true)
            {
                // 0xFFFF in the constant bytes is the pending-test marker that SetFromMemoryArea
                // recognizes.
                data[0] = data[1] = 0xFF;
                data[2] = value_byte;
            }
            else if (_kv > 0)
            {
                // The constant is written high byte first.
                data[0] = (byte)(_kv >> 8 & 0xFF);
                data[1] = (byte)(_kv & 0xFF);
                data[2] = value_byte;
            }
            else
            {
                // Without test data or a pending test, all three bytes are zero, which
                // SetFromMemoryArea treats as defaults.
                data[0] = data[1] = data[2] = 0x00;
            }

            return data;
        }

        // START CLICK HANDLERS

        private void PerformTest_Checked(object sender, RoutedEventArgs e)
        {
            if (cbxPerformTest.IsChecked == true)
            {
                // Shown only on the first check for this control instance.
                displayWarningDialog();
                cbOptions.IsEnabled = true;
                lblStatus.Content = AppData.Instance.MultiLang.GetStringByID("Motortestwillstartonnextrun");
                lblStatus.Foreground = Brushes.Green;
            }
            else if (_kv == -1)
            {
                cbOptions.IsEnabled = false;
                lblStatus.Content = AppData.Instance.MultiLang.GetStringByID("MotortestrequiredtoenableTorqueLimit");
                lblStatus.Foreground = Brushes.Red;
            }
            else
            {
                cbOptions.IsEnabled = true;
                lblStatus.Content = AppData.Instance.MultiLang.GetStringByID("Motortestdatahasbeenacquired");
                lblStatus.Foreground = Brushes.Green;
            }

            // Each change of test state drops the selection back to the first entry, clearing any
            // chosen level.
            cbOptions.SelectedIndex = 0;
            Options_SelectionChanged(null, null);
        }

        private void Options_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_internalChange) return;
            // Setting nudCustom below raises its value handler, which returns early while this
            // flag is set.
            _internalChange = true;
            
            if (cbOptions.SelectedIndex == 0) // Off
            {
                nudCustom.IsEnabled = false;
            }
            else if (cbOptions.SelectedIndex == cbOptions.Items.Count - 1) // Custom
            {
                nudCustom.IsEnabled = true;
            }
            else
            {
                if (cbOptions.SelectedItem != null)
                {
                    ComboBoxItem selectedItem = cbOptions.SelectedItem as ComboBoxItem;
                    if (selectedItem != null && selectedItem.Tag != null)
                    {
                        ControllerSettingOption selectedCtrlOption = selectedItem.Tag as ControllerSettingOption;
                        if (selectedCtrlOption != null)
                        {
                            // Preset values are stored in tenths, e.g. a Value of 25 shows as 2.5.
                            nudCustom.Value = (decimal)(selectedCtrlOption.Value / 10.0);
                        }
                    }
                }

                nudCustom.IsEnabled = true;
            }

            _internalChange = false;
        }

        private void Custom_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (_internalChange) return;
            
            // Rounding to one decimal keeps the tenths conversion below aligned with preset
            // values.
            nudCustom.Value = (decimal)(Math.Round((double)nudCustom.Value.Value, 1));
            nudCustom.IsEnabled = true;
            
            _internalChange = true;
            
            // Converts the shown level to tenths, e.g. 1.7 becomes 17, so it can be matched
            // against preset Value.
            int value = (int)((double)nudCustom.Value.Value * 10);
            SetComboFromValue(value);
            
            _internalChange = false;
        }

        private int convertMotorSpecsToRichKv(int kv, int poles)
        {
            // Multiplies kv by poles and the constant, divides by counts per volt, and adds 0.5 so
            // the int cast rounds non-negative results to nearest.
            return (int)(TorqueLimit._answerConstant * kv * poles / _countsPerVolt + 0.5);
        }

        private int convertRichKvToEKv(int richKv)
        {
            // Divides by twice the constant used above and truncates without adding 0.5.
            return (int)(richKv * _countsPerVolt / TorqueLimit._reverseConstant);
        }

        private void SetComboFromValue(int value)
        {
            // Custom's Tag keeps the last tenths value, and because it is not a
            // ControllerSettingOption the loop below never matches it.
            _custom.Tag = value;

            foreach (ComboBoxItem item in cbOptions.Items)
            {
                if (item.Tag != null)
                {
                    ControllerSettingOption option = item.Tag as ControllerSettingOption;
                    if (option != null && option.Value == value)
                    {
                        cbOptions.SelectedItem = item;
                        return;
                    }
                }
            }

            // Any value without an exact preset match selects Custom.
            cbOptions.SelectedItem = _custom;
        }
        public float PrintSetting(PrintPageEventArgs e, System.Drawing.Font printFont, float x, float y, float spacing)
        {
            // Prints nothing and returns the unchanged vertical position.
            return y;
        }
    }
}
