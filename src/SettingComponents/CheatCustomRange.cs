/*
 * Shows a small dialog where the user picks a begin RPM and then a fully-engaged RPM from a list
 * built from it, and packs the pair into one integer setting value. RPM and "comm time" are
 * converted both ways with the same constant, so each conversion undoes the other apart from
 * integer truncation. When the user closes the dialog, Result records whether OK or Cancel was
 * chosen, and GetResult wraps the selected list entry in a ComboBoxItem labelled by
 * FormatSettingValue. CheatRangeComponent is a SettingComponent adapter that passes every call on
 * to a CheatRange control.
 */
namespace LanreTra.SettingComponents
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using Xceed.Wpf.Toolkit;

    public partial class CheatCustomRange
    {
        /// <summary>
        /// Stays true until the constructor has set up the numeric box, so the ValueChanged fired
        /// by assigning its first Value does not rebuild the full-RPM list.
        /// </summary>
        private bool _loading = true;
        private readonly string _windowKey;
        /// <summary>
        /// Set to OK or Cancel by the button and close handlers just before Close().
        /// </summary>
        private DialogResult _result;

        public DialogResult Result
        {
            get => _result;
        }

        public string WindowKey
        {
            get => _windowKey;
        }

        public CheatCustomRange(string windowKey)
        {
            InitializeComponent();
            
            // At the 1900 minimum the comm time is 8059, so the packed value is 4029 * 16 + i,
            // which still fits under the 0xFFF0 mask that FormatSettingValue decodes.
            nudBeginRpm.Minimum = 1900;
            nudBeginRpm.Maximum = 50000;
            nudBeginRpm.Increment = 100;
            nudBeginRpm.Value = 3800;

            LocalizeForm();

            _loading = false;
            _windowKey = windowKey;
        }

        private void LocalizeForm()
        {
            lblBeginAt.Content = AppData.Instance.MultiLang.GetStringByID("BeginEngagingAt");
            lblBeginRpm.Content = AppData.Instance.MultiLang.GetStringByID("RPM");
            lblFullyAbove.Content = AppData.Instance.MultiLang.GetStringByID("FullyEngagedAbove");
            lblFullRpm.Content = AppData.Instance.MultiLang.GetStringByID("RPM");
            btnCancel.Content = AppData.Instance.MultiLang.GetStringByID("Cancel");
            lblTitleBar.Content = AppData.Instance.MultiLang.GetStringByID("CHEATActivationCustomRange");
        }

        private void CloseWindow_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            _result = LanreTra.DialogResult.Cancel;
            Close();
        }

        private void TitleBarBorder_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                Window.GetWindow(this)?.DragMove();
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            AppData.Instance.Main.RemoveWindow("cheatCustom");
        }

        /// <summary>
        /// Rebuilds the full-RPM choices whenever the user changes the begin RPM.
        /// </summary>
        private void NudBeginRpm_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (nudBeginRpm.Value != null)
            {
                if (!_loading)
                {
                    ResetRangeOptions();
                }    
            }
            else
            {
                // A cleared box is put back to its minimum, which raises ValueChanged again with a
                // non-null value.
                nudBeginRpm.Value = nudBeginRpm.Minimum;
            }
        }

        /// <summary>
        /// Lists full-engagement RPMs whose comm times are 2^7 through 2^15 below the begin comm
        /// time. For example, 3800 RPM gives comm time 4029, and i = 7 gives 3901, which is 3925
        /// RPM and rounds to 3900. The loop stops once the comm time would drop below 100.
        /// </summary>
        private void ResetRangeOptions()
        {
            if (nudBeginRpm.Value != null)
            {
                int start_comm_time = RPMToCommTime((int)nudBeginRpm.Value);

                cbFullRpm.Items.Clear();

                int last_rpm = 0;
                for (int i = 7; i <= 15; ++i)
                {
                    int comm_time = start_comm_time - (int)Math.Pow(2, i);
                    if (comm_time < 100)
                    {
                        break;
                    }
                    int rpm = Round(CommTimeToRPM(comm_time));
                    // Packs the begin comm time, with its low bit dropped, into the upper bits and
                    // the shift exponent i (7 to 15) into the low 4 bits. For example, (4029 >> 1)
                    // * 16 + 7 = 32231.
                    int v = (start_comm_time >> 1) * 16 + i;
                    // Rounding can map neighbouring steps to the same RPM, so only the first step
                    // with each RPM is listed.
                    if (rpm != last_rpm)
                    {
                        cbFullRpm.Items.Add(new NameVal(rpm.ToString("#,#"), v));
                    }

                    last_rpm = rpm;
                }

                // Within the 50000 RPM maximum the begin comm time is at least 306, so i = 7
                // always gives an entry and index 0 exists.
                cbFullRpm.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Reverses the packing from ResetRangeOptions. For example, 32231 gives comm time 4028 and
        /// shift 7, so 3801 rounds to 3800 and 3926 rounds to 3900, giving "3,800 RPM to 3,900
        /// RPM".
        /// </summary>
        public static string FormatSettingValue(long val)
        {
            // Shifting right by 3 rather than 4 undoes the earlier ">> 1", so the recovered comm
            // time is the original with its low bit cleared.
            int full_on_comm_time = (int)((val & 0xFFF0) >> 3);
            int diff_shift_for_start = (int)(val & 0xF);
            int start_rpm = Round(CommTimeToRPM(full_on_comm_time));
            int full_rpm = Round(CommTimeToRPM(full_on_comm_time - (int)Math.Pow(2, diff_shift_for_start)));
            return start_rpm.ToString("#,#") + " RPM to " + full_rpm.ToString("#,#") + " RPM";
        }

        public ComboBoxItem GetResult()
        {
            return GetCBI((NameVal)cbFullRpm.SelectedItem);
        }


        public static ComboBoxItem GetCBI(NameVal rval)
        {
            return new ComboBoxItem()
            {
                Content = FormatSettingValue(rval.Value),
                Tag = rval,
            };
        }

        /// <summary>
        /// Rounds to the nearest 100, with halves going up for positive input. For example, 3925
        /// gives 3900 and 3950 gives 4000.
        /// </summary>
        private static int Round(int i)
        {
            int block_size = 100;

            i = (i + (block_size / 2)) / block_size;
            i *= block_size;
            return i;
        }

        /// <summary>
        /// Equals 1.53125E+07 / comm_time, which is the same formula as RPMToCommTime with RPM and
        /// comm time swapped. The result is truncated toward zero.
        /// </summary>
        private static int CommTimeToRPM(int comm_time)
        {
            return (int)(60.0 / (comm_time * 6) * 1.53125E+06);
        }

        private static int RPMToCommTime(int rpm)
        {
            return (int)(1.53125E+07 / rpm);
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            _result = LanreTra.DialogResult.Cancel;
            Close();
        }

        private void BtnOk_Click(object sender, RoutedEventArgs e)
        {
            _result = LanreTra.DialogResult.OK;
            Close();
        }
    }

    /// <summary>
    /// Owns one CheatRange control that it creates itself, and registers itself as the setting's
    /// Component. Each override forwards to that control, and falls back to false, null or the
    /// incoming y when the control is not a CheatRange.
    /// </summary>
    public class CheatRangeComponent : SettingComponent
    {
        private readonly ProductData.ControllerSettingValue _setting;
        private readonly UserControl _control;

        public CheatRangeComponent(ProductData.ControllerSettingValue setting)
        {
            _setting = setting;

            _setting.Component = this;
            _control = new CheatRange(this);
        }

        public ProductData.ControllerSettingValue Setting
        {
            get => _setting;
        }

        public UserControl Display
        {
            get => _control;
        }

        public override UserControl GetDisplay()
        {
            return _control;
        }

        public override ProductData.ControllerSettingValue GetSetting()
        {
            return _setting;
        }

        public override void Disable(bool disable)
        {
            (_control as CheatRange)?.Disable(disable);
        }

        public override void LoadSetting(Props settings, bool remove)
        {
            (_control as CheatRange)?.LoadSetting(settings, remove);
        }

        public override void LocalizeForm()
        {
            (_control as CheatRange)?.LocalizeForm();
        }

        public override void RealTimeSettingsUpdate()
        {
            (_control as CheatRange)?.RealTimeSettingsUpdate();
        }

        public override void SetDefault()
        {
            (_control as CheatRange)?.SetDefault();
        }

        public override void SetDisabledValue()
        {
            (_control as CheatRange)?.SetDisabledValue();
        }

        public override void SetFromMemoryArea(byte[] memoryArea)
        {
            (_control as CheatRange)?.SetFromMemoryArea(memoryArea);
        }

        public override void StoreSetting(Props settings)
        {
            (_control as CheatRange)?.StoreSetting(settings);
        }

        /// <summary>
        /// Answers empty directly, without asking the control.
        /// </summary>
        public override string GetDisabledSettingKeyList()
        {
            return "";
        }

        public override bool RealTimeUpdate()
        {
            return (_control as CheatRange)?.RealTimeUpdate() ?? false;
        }

        public override bool MemoryUpdate()
        {
            return (_control as CheatRange)?.MemoryUpdate() ?? false;
        }

        public override byte[] GetData()
        {
            return (_control as CheatRange)?.GetData();
        }

        public override float PrintSetting(System.Drawing.Printing.PrintPageEventArgs e, System.Drawing.Font printFont, float x, float y, float spacing)
        {
            // Returns the y position after printing, or the unchanged y when nothing is printed.
            return (_control as CheatRange)?.PrintSetting(e, printFont, x, y, spacing) ?? y;
        }

        /// <summary>
        /// A single setting, so the list holds only this component.
        /// </summary>
        public override List<SettingComponent> GetSettingComponents()
        {
            return new List<SettingComponent> { this };
        }
    }
}
