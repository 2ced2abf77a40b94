/*
 * Builds a WPF control for choosing an RPM range as a start and an end, each picked from a
 * drop-down of presets or typed into a spin box when the drop-down shows Custom. Setup turns the
 * setting's options into presets and spin-box limits; the selection and value handlers then keep
 * the end at least one increment above the start through setStartRpm and setEndRpm, which rebuild
 * the end list and clamp the spin-box limits. Two flags coordinate this: _settingValue keeps the
 * range logic inert while the constructor runs, and _setItems makes the handlers ignore changes
 * made while lists are being rebuilt. The chosen range is saved to and loaded from Props as preset
 * titles or RPM numbers, read from and written to a four-byte memory block as two setting values,
 * and printed as key/value lines. Setting values are RPM divided by ten.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Text.RegularExpressions;
using System.Drawing.Printing;
using Xceed.Wpf.Toolkit;
using LanreTra.ProductData;

namespace LanreTra.SettingComponents
{
    /// <summary>
    /// Interaction logic for TimingRange.xaml
    /// </summary>
    public partial class TimingRange : UserControl
    {
        /// <summary>
        /// The Setting component
        /// </summary>
        private TimingRangeComponent _component;

        /// <summary>
        /// The Setting name
        /// </summary>
        private string _name;

        /// <summary>
        /// The start RPMS
        /// </summary>
        private List<ComboBoxItem> _startRpms;

        /// <summary>
        /// The end RPMS
        /// </summary>
        private List<ComboBoxItem> _endRpms;

        /// <summary>
        /// The custom start
        /// </summary>
        private ComboBoxItem _customStart;

        /// <summary>
        /// The custom end
        /// </summary>
        private ComboBoxItem _customEnd;

        /// <summary>
        /// Whether the setting is being changed
        /// </summary>
        private bool _settingValue;

        /// <summary>
        /// Whether the items are being set
        /// </summary>
        private bool _setItems;

        /// <summary>
        /// The default start value
        /// </summary>
        private ControllerSettingOption _defaultStart;

        /// <summary>
        /// The default end value
        /// </summary>
        private ControllerSettingOption _defaultEnd;

        /// <summary>
        /// Initializes a new instance of the <see cref="TimingRange"/> class.
        /// </summary>
        /// <param name="component">The Setting component</param>
        public TimingRange(TimingRangeComponent component)
        {
            // _component supplies the setting definition (limits, options, title, address and data
            // size) that every other method reads; the class assigns it only here.
            _component = component;
            // _settingValue stays true until construction ends, so SetItems, setStartRpm and
            // setEndRpm do nothing while Setup and SetDefault pick the initial items; the end list
            // therefore still holds every end preset at first.
            _settingValue = true;
            this.InitializeComponent();

            // Setup must run before SetDefault, because SetDefault chooses from _startRpms,
            // _endRpms and the combo items that Setup creates.
            Setup();
            SetDefault();

            LocalizeForm();
            // From here on the range logic is live, so a change to start or end rebuilds the end
            // list and clamps the spin-box limits.
            _settingValue = false;
            // _setItems is the second guard: while it is true the selection and value handlers
            // return at once, which keeps a list rebuild from triggering another rebuild.
            _setItems = false;
        }

        /// <summary>
        /// Sets up the form.
        /// </summary>
        private void Setup()
        {
            // The English title, not the localized one, prefixes the keys used by LoadSetting and
            // StoreSetting, so saved keys are the same in every language.
            _name = _component.Setting.Base.Title.GetEnText();

            // Start and end limits are offset by one increment so that a start has room below an
            // end. Example: minimum 1000, maximum 10000 and increment 100 give a start of 1000 to
            // 9900 and an end of 1100 to 10000.
            nudStartRpm.Minimum = (int)_component.Setting.Base.Minimum;
            nudStartRpm.Maximum = (int)(_component.Setting.Base.Maximum - _component.Setting.Base.Increment);
            nudStartRpm.Increment = (int)_component.Setting.Base.Increment;

            nudEndRpm.Minimum = (int)(_component.Setting.Base.Minimum + _component.Setting.Base.Increment);
            nudEndRpm.Maximum = (int)_component.Setting.Base.Maximum;
            nudEndRpm.Increment = (int)_component.Setting.Base.Increment;

            _startRpms = new List<ComboBoxItem>();
            _endRpms = new List<ComboBoxItem>();

            grdHelp.Children.Add(new HelpControl(_component.Setting));

            // Options are walked in ascending Value order, so the preset lists and the default
            // picks below follow that order, not the order stored in the setting.
            foreach (var option in _component.Setting.Base.Options.OrderBy(a => a.Value))
            {
                // Options titled MINIMUM, MAXIMUM or INCREMENT are not presets; they override the
                // limits above and set both spin boxes alike, without the one-increment offset
                // between start and end.
                if (option.Title.GetEnText().Equals("MINIMUM"))
                {
                    nudStartRpm.Minimum = (int)option.Value;
                    nudEndRpm.Minimum = (int)option.Value;
                }
                else if (option.Title.GetEnText().Equals("MAXIMUM"))
                {
                    nudStartRpm.Maximum = (int)option.Value;
                    nudEndRpm.Maximum = (int)option.Value;
                }
                else if (option.Title.GetEnText().Equals("INCREMENT"))
                {
                    nudStartRpm.Increment = (int)option.Value;
                    nudEndRpm.Increment = (int)option.Value;
                }
                else
                {
                    // The first option flagged as default becomes the start default and any later
                    // flagged option becomes the end default, so with three flagged options the
                    // last one is the end default.
                    if (option.DefaultValue)
                    {
                        if (_defaultStart != null)
                        {
                            _defaultEnd = option;
                        }
                        else
                        {
                            _defaultStart = option;
                        }
                    }

                    // Separate ComboBoxItem objects are built for the start and end lists because
                    // a WPF element can have only one logical parent; both items point at the same
                    // option through Tag.
                    ComboBoxItem startRpm = new ComboBoxItem();
                    startRpm.Content = option.Title.GetText();
                    startRpm.Tag = option;
                    _startRpms.Add(startRpm);

                    // This check comes after the Add, so the first preset (the lowest Value) is
                    // left out: the end list holds every preset except the lowest.
                    if (_startRpms.Count > 1)
                    {
                        ComboBoxItem endRpm = new ComboBoxItem();
                        endRpm.Content = option.Title.GetText();
                        endRpm.Tag = option;
                        _endRpms.Add(endRpm);
                    }
                }
            }

            foreach (ComboBoxItem startRpm in _startRpms)
            {
                // Presets enter each combo in ascending Value order, and Custom is appended after
                // them.
                cbStartRpm.Items.Add(startRpm);
            }

            foreach (ComboBoxItem endRpm in _endRpms)
            {
                cbEndRpm.Items.Add(endRpm);
            }

            // The Custom items carry no Tag; other methods recognize them by reference against
            // _customStart and _customEnd, and a tagless selection yields no preset value.
            _customStart = new ComboBoxItem();
            _customStart.Content = AppData.Instance.MultiLang.GetStringByID("Custom");
            cbStartRpm.Items.Add(_customStart);

            _customEnd = new ComboBoxItem();
            _customEnd.Content = AppData.Instance.MultiLang.GetStringByID("Custom");
            cbEndRpm.Items.Add(_customEnd);

        }

        /// <summary>
        /// Sets the items.
        /// </summary>
        private void SetItems()
        {
            // Rebuilds the end list from the start spin value and keeps the end selection when it
            // still fits; it does nothing while _settingValue is true, as during construction.
            try
            {
                if (!_settingValue)
                {
                    // Set before cbEndRpm is touched, so that EndRpm_SelectionChanged ignores the
                    // clearing and reselection below.
                    _setItems = true;
                    int startValue = nudStartRpm.Value.Value;
                    int endValue = nudEndRpm.Value.Value;
                    ComboBoxItem selectedItem = null;
                    if (cbEndRpm.SelectedItem != null)
                    {
                        if (cbEndRpm.SelectedItem is ComboBoxItem)
                        {
                            selectedItem = cbEndRpm.SelectedItem as ComboBoxItem;
                        }
                                
                    }

                    cbEndRpm.Items.Clear();

                    // An end preset is kept only when its number is above the start value.
                    // Example: with the start at 3000, presets titled 2500, 3000 and 3500 leave
                    // only 3500, plus Custom.
                    foreach (ComboBoxItem endRpm in _endRpms)
                    {
                        if (endRpm.Tag != null)
                        {
                            ControllerSettingOption option = endRpm.Tag as ControllerSettingOption;
                            if (option != null)
                            {
                                // NumericTitle caches the first run of digits in the English
                                // title, and zero means not yet parsed. Example: "4500 RPM" is
                                // parsed once and reused as 4500.
                                if (option.NumericTitle == 0)
                                {
                                    string title = option.Title.GetEnText();
                                    option.NumericTitle = int.Parse(Regex.Match(title, @"\d+").Value);
                                }

                                if (option.NumericTitle > startValue)
                                {
                                    cbEndRpm.Items.Add(endRpm);
                                }
                            }
                        }
                    }

                    // Custom is re-added last, so it stays at the bottom and is the only entry
                    // when no preset is above the start.
                    cbEndRpm.Items.Add(_customEnd);

                    // The previous end choice survives the rebuild when it is still listed, and
                    // the end spin box is reset to its number; Custom has no Tag, so with Custom
                    // the spin value stays as it was.
                    if (selectedItem != null && cbEndRpm.Items.Contains(selectedItem))
                    {
                        cbEndRpm.SelectedItem = selectedItem;


                        var option = selectedItem.Tag as ControllerSettingOption;
                        if (option != null)
                        {
                            nudEndRpm.Value = (int)option.NumericTitle;
                        }
                    }
                    else
                    {
                        // Otherwise the first remaining entry is chosen: the lowest preset above
                        // the start, or Custom when no preset is left.
                        if (cbEndRpm.Items.Count > 0)
                        {
                            cbEndRpm.SelectedIndex = 0;
                            var newItem = cbEndRpm.SelectedItem as ComboBoxItem;
                            if (newItem != null)
                            {
                                var option = newItem.Tag as ControllerSettingOption;
                                if (option != null)
                                {
                                    nudEndRpm.Value = (int)option.NumericTitle;
                                }
                            }
                        }
                    }
                    _setItems = false;
                }
            }
            catch(Exception e)
            {

            }
        }

        /// <summary>
        /// Handles the SelectionChanged event of the StartRpm control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="SelectionChangedEventArgs"/> instance containing the event data.</param>
        private void StartRpm_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Ignored during a list rebuild, when the selection change comes from code rather than
            // from the user.
            if (!_setItems)
            {
                int newValue = 0;

                // Choosing Custom shows the spin box and narrows the combo to one grid column; a
                // preset hides the spin box and widens the combo across three columns.
                if (cbStartRpm.SelectedItem == _customStart)
                {
                    nudStartRpm.Visibility = System.Windows.Visibility.Visible;
                    cbStartRpm.SetValue(Grid.ColumnSpanProperty, 1);
                    nudStartRpm.IsEnabled = true;
                    // For Custom the start is whatever the spin box already holds.
                    newValue = nudStartRpm.Value.Value;
                }
                else
                {
                    nudStartRpm.Visibility = System.Windows.Visibility.Hidden;
                    cbStartRpm.SetValue(Grid.ColumnSpanProperty, 3);
                    nudStartRpm.IsEnabled = false;

                    if (cbStartRpm.SelectedItem != null)
                    {
                        var comboBoxItem = cbStartRpm.SelectedItem as ComboBoxItem;
                        if (comboBoxItem != null && comboBoxItem.Tag != null)
                        {
                            var option = comboBoxItem.Tag as ControllerSettingOption;
                            if (option != null)
                            {
                                try
                                {
                                    string title = option.Title.GetEnText();
                                    // The preset's number is copied into the hidden spin box, so
                                    // nudStartRpm.Value holds the start whether a preset or Custom
                                    // is chosen.
                                    nudStartRpm.Value = int.Parse(Regex.Match(title, @"\d+").Value);
                                    newValue = nudStartRpm.Value.Value;
                                }
                                catch (Exception ex)
                                {

                                }
                            }
                        }
                    }
                }

                // newValue stays 0 when nothing usable is selected, and then the end is left
                // alone.
                if (newValue > 0)
                {
                    this.setStartRpm(newValue);
                }
            }
        }

        /// <summary>
        /// Handles the ValueChanged event of the StartRpm control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedPropertyChangedEventArgs{Object}"/> instance containing the event data.</param>
        private void StartRpm_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // A cleared spin box is put back to its minimum instead of passing on an empty value.
            if (nudStartRpm.Value.HasValue)
            {
                if (!_setItems)
                {
                    this.setStartRpm(nudStartRpm.Value.Value);
                }
            }
            else
            {
                nudStartRpm.Value = nudStartRpm.Minimum;
            }
        }

        /// <summary>
        /// Does for the end what StartRpm_SelectionChanged does for the start: Custom shows the end
        /// spin box, a preset copies its title number into it, and a positive result goes to
        /// setEndRpm to cap the start.
        /// </summary>
        private void EndRpm_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!_setItems)
            {
                Int32 newValue = 0;
                if (cbEndRpm.SelectedItem == _customEnd)
                {
                    nudEndRpm.Visibility = System.Windows.Visibility.Visible;
                    cbEndRpm.SetValue(Grid.ColumnSpanProperty, 1);
                    nudEndRpm.IsEnabled = true;
                    newValue = (Int32)nudEndRpm.Value;
                }
                else
                {
                    nudEndRpm.Visibility = System.Windows.Visibility.Hidden;
                    cbEndRpm.SetValue(Grid.ColumnSpanProperty, 3);
                    nudEndRpm.IsEnabled = false;

                    if (cbEndRpm.SelectedItem != null)
                    {
                        var comboBoxItem = cbEndRpm.SelectedItem as ComboBoxItem;
                        if (comboBoxItem != null && comboBoxItem.Tag != null)
                        {
                            var option = comboBoxItem.Tag as ControllerSettingOption;
                            if (option != null)
                            {

                                string title = option.Title.GetEnText();
                                // The end spin box takes the preset's number as well, so
                                // nudEndRpm.Value holds the end for either kind of choice.
                                nudEndRpm.Value = int.Parse(Regex.Match(title, @"\d+").Value);
                                newValue = nudEndRpm.Value.Value;
                            }
                        }
                    }
                }

                if (newValue > 0)
                {
                    this.setEndRpm(newValue);
                }
            }
        }

        /// <summary>
        /// Does for the end what StartRpm_ValueChanged does: an empty end spin box goes back to its
        /// minimum, and any other value caps the start unless a rebuild is under way.
        /// </summary>
        private void EndRpm_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (nudEndRpm.Value.HasValue)
            {
                if (!_setItems)
                {
                    this.setEndRpm(nudEndRpm.Value.Value);
                }
            }
            else
            {
                nudEndRpm.Value = nudEndRpm.Minimum;
            }
        }

        /// <summary>
        /// Applies a new start value. It raises the end's lower bound to one increment above the
        /// start, raises the end if it is now too low, and then rebuilds the end list as SetItems
        /// does, but from the given value rather than from the spin box.
        /// </summary>
        private void setStartRpm(int value)
        {
            if (!_settingValue)
            {
                _setItems = true;
                ComboBoxItem selectedItem = null;

                if (cbEndRpm.SelectedItem != null)
                {
                    if (cbEndRpm.SelectedItem is ComboBoxItem)
                    {
                        selectedItem = cbEndRpm.SelectedItem as ComboBoxItem;
                    }
                }

                //check to make sure the end is not the same as the beginning
                var newStart = value + (int)nudEndRpm.Increment;
                
                // Example: a start of 3000 with increment 100 gives 3100, so an end of 2800 is
                // raised to 3100 and the end spin box can no longer go below it.
                if (nudEndRpm.Value < newStart)
                {
                    nudEndRpm.Value = newStart;
                }

                nudEndRpm.Minimum = newStart;

                cbEndRpm.Items.Clear();

                foreach (ComboBoxItem endRpm in _endRpms)
                {
                    if (endRpm.Tag != null)
                    {
                        ControllerSettingOption option = endRpm.Tag as ControllerSettingOption;
                        if (option != null)
                        {
                            if (option.NumericTitle == 0)
                            {
                                string title = option.Title.GetEnText();
                                option.NumericTitle = int.Parse(Regex.Match(title, @"\d+").Value);
                            }

                            // Only presets above the new start remain; the previous end selection
                            // is then restored or replaced by the first entry, the same way
                            // SetItems does it.
                            if (option.NumericTitle > value)
                            {
                                cbEndRpm.Items.Add(endRpm);
                            }
                        }
                    }
                }

                cbEndRpm.Items.Add(_customEnd);

                if (selectedItem != null && cbEndRpm.Items.Contains(selectedItem))
                {
                    cbEndRpm.SelectedItem = selectedItem;


                    var option = selectedItem.Tag as ControllerSettingOption;
                    if (option != null)
                    {
                        nudEndRpm.Value = (int)option.NumericTitle;
                    }
                }
                else
                {
                    if (cbEndRpm.Items.Count > 0)
                    {
                        cbEndRpm.SelectedIndex = 0;
                        var newItem = cbEndRpm.SelectedItem as ComboBoxItem;
                        if (newItem != null)
                        {
                            var option = newItem.Tag as ControllerSettingOption;
                            if (option != null)
                            {
                                nudEndRpm.Value = (int)option.NumericTitle;
                            }
                        }
                    }
                }

                _setItems = false;
            }
        }

        /// <summary>
        /// Applies a new end value. It lowers the start's upper bound to one increment below the
        /// end, pulls the start down if it is now too high, and moves a start preset whose Value
        /// has reached the end.
        /// </summary>
        private void setEndRpm(int value)
        {
            if (!_settingValue)
            {
                _setItems = true;

                //check to make sure the start is not the same as the end
                var newEnd = value - (int)nudStartRpm.Increment;

                // Example: an end of 3000 with increment 100 gives a start cap of 2900, so a start
                // of 3200 is lowered to 2900.
                if (nudStartRpm.Value > newEnd)
                {
                    nudStartRpm.Value = newEnd;
                }

                nudStartRpm.Maximum = newEnd;

                var selectedItem = cbStartRpm.SelectedItem as ComboBoxItem;

                // A Custom start is already bounded by the spin-box maximum just set, so only a
                // preset start is checked here.
                if (selectedItem != null && !selectedItem.Equals(_customStart))
                {
                    var option = selectedItem.Tag as ControllerSettingOption;

                    if (option != null && option.Value >= value)
                    {
                        // Scans the start items in order and selects the item just before the
                        // first preset whose Value reaches the end value, or the first item if
                        // that one already reaches it; if no preset reaches it, the selection
                        // stays as it is.
                        var best = cbStartRpm.Items[0] as ComboBoxItem;

                        foreach (var item in cbStartRpm.Items)
                        {
                            var cbItem = item as ComboBoxItem;

                            var cbOption = cbItem.Tag as ControllerSettingOption;

                            if (cbOption != null && cbOption.Value >= value)
                            {
                                cbStartRpm.SelectedItem = best;
                                break;
                            }

                            best = cbItem;
                        }
                    }
                }

                _setItems = false;
            }
        }

        /// <summary>
        /// Disables the setting component.
        /// </summary>
        /// <param name="disable">indicator if the component should be disabled</param>
        public void Disable(bool disable)
        {
            // Disabling resets both choices to their defaults before the control is greyed out;
            // enabling leaves the current choices as they are.
            if (disable)
            {
                this.SetDefault();
            }

            this.IsEnabled = !disable;
        }

        /// <summary>
        /// Loads the setting.
        /// </summary>
        /// <param name="settings">The setting props</param>
        /// <param name="remove">Whether to remove the props from the setting after loading</param>
        /// <exception cref="System.Exception">No value to set the setting.</exception>
        public void LoadSetting(Props settings, bool remove)
        {
            // Keys are the English setting title plus a suffix, the same keys StoreSetting writes.
            string key = _name + " - Start RPM";
            string code = settings.GetProperty(key);

            // A missing start key resets both choices to defaults and throws, so the end key is
            // never read.
            if (code == null)
            {
                this.SetDefault();
                throw new Exception("No value to set '" + key + ".'");
            }

            bool set = false;
            foreach (ComboBoxItem item in cbStartRpm.Items)
            {
                if (item.Tag != null)
                {
                    var option = item.Tag as ControllerSettingOption;
                    if (option != null)
                    {
                        // A stored preset title is matched against each preset's English title,
                        // ignoring case.
                        if (option.Title.GetEnText().ToUpper().Equals(code.ToUpper()))
                        {
                            cbStartRpm.SelectedItem = item;
                            set = true;
                            break;
                        }
                    }
                }
            }

            if (!set)
            {
                // Otherwise the text must be a whole number of RPM. Example: "3455" becomes
                // setting value 345 by truncating division, which is shown as 3450 before rounding
                // to the increment.
                double realValue = GuiValueToInt(code);
                if (realValue != -1)
                {
                    SetStartFromSettingValue(CalculateSettingFromGuiValue(realValue));
                }
                else
                {
                    this.SetDefault();
                }
            }

            // The start key is removed before the end key is checked, so if the end key turns out
            // to be missing, the start key is already gone.
            if (remove)
            {
                settings.RemoveProperty(key);
            }

            // The end is looked up after the start has been applied, in cbEndRpm.Items as they
            // stand at that point.
            key = _name + " - End RPM";
            code = settings.GetProperty(key);

            if (code == null)
            {
                this.SetDefault();
                throw new Exception("No value to set '" + key + ".'");
            }

            set = false;
            foreach (ComboBoxItem item in cbEndRpm.Items)
            {
                if (item.Tag != null)
                {
                    var option = item.Tag as ControllerSettingOption;
                    if (option != null)
                    {
                        if (option.Title.GetEnText().ToUpper().Equals(code.ToUpper()))
                        {
                            cbEndRpm.SelectedItem = item;
                            set = true;
                            break;
                        }
                    }
                }
            }

            if (!set)
            {
                // An unreadable end text resets both choices to defaults, not just the end.
                double realValue = GuiValueToInt(code);
                if (realValue != -1)
                {
                    SetEndFromSettingValue(CalculateSettingFromGuiValue(realValue));
                }
                else
                {
                    this.SetDefault();
                }
            }

            if (remove)
            {
                settings.RemoveProperty(key);
            }

        }

        /// <summary>
        /// Converts the GUI value to int.
        /// </summary>
        /// <param name="val">The value.</param>
        /// <returns></returns>
        private int GuiValueToInt(String val)
        {
            // Returns -1 for text that is not an integer, so a stored "-1" is treated the same as
            // unparsable text.
            int result = 0;
            if (!int.TryParse(val, out result)) result = -1;
            return result;
        }

        /// <summary>
        /// Sets the start from setting value.
        /// </summary>
        /// <param name="value">The value.</param>
        public void SetStartFromSettingValue(int value)
        {
            // Presets are matched on their raw setting Value, not on the number in their title.
            bool set = false;
            foreach (ComboBoxItem item in cbStartRpm.Items)
            {
                if (item.Tag != null)
                {
                    var option = item.Tag as ControllerSettingOption;
                    if (option != null)
                    {
                        if (option.Value == value)
                        {
                            cbStartRpm.SelectedItem = item;
                            set = true;
                            break;
                        }
                    }
                }
            }

            if (!set)
            {
                // With no exact preset, the setting value is scaled to RPM and must lie within the
                // start spin-box limits; otherwise both choices return to defaults.
                double realValue = CalculateGuiValueFromSetting(value);
                if (realValue > nudStartRpm.Maximum || realValue < nudStartRpm.Minimum)
                {
                    this.SetDefault();
                }
                else
                {
                    // Custom is selected before the spin value is written, and the spin box is
                    // enabled to hold the custom RPM.
                    cbStartRpm.SelectedItem = _customStart;
                    nudStartRpm.IsEnabled = true;
                    // The RPM is rounded to the nearest multiple of the increment counted from
                    // zero, and an exact half rounds down. Example: with increment 100, 3470 has
                    // remainder 70 and becomes 3500, while 3450 has remainder 50 and becomes 3400.
                    var offset = (double)nudStartRpm.Increment;
                    var remainder = realValue % offset;
                    if (remainder > offset / 2)
                    {
                        realValue = realValue + offset - remainder;
                    }
                    else
                    {
                        realValue = realValue - remainder;
                    }
                    nudStartRpm.Value = (int)realValue;
                }
            }
        }

        /// <summary>
        /// Sets the end from setting value.
        /// </summary>
        /// <param name="value">The value.</param>
        public void SetEndFromSettingValue(int value)
        {
            // Same steps as SetStartFromSettingValue, but against the end list and the end
            // spin-box limits, which setStartRpm raises whenever the start changes.
            bool set = false;
            foreach (ComboBoxItem item in cbEndRpm.Items)
            {
                if (item.Tag != null)
                {
                    var option = item.Tag as ControllerSettingOption;
                    if (option != null)
                    {
                        if (option.Value == value)
                        {
                            cbEndRpm.SelectedItem = item;
                            set = true;
                            break;
                        }
                    }
                }
            }

            if (!set)
            {
                double realValue = CalculateGuiValueFromSetting(value);
                if (realValue > nudEndRpm.Maximum || realValue < nudEndRpm.Minimum)
                {
                    this.SetDefault();
                }
                else
                {
                    cbEndRpm.SelectedItem = _customEnd;
                    nudEndRpm.IsEnabled = true;
                    // Example: with increment 250, setting value 312 gives 3120; the remainder 120
                    // is not over 125, so the end becomes 3000.
                    var offset = (double)nudEndRpm.Increment;
                    var remainder = realValue % offset;
                    if (remainder > offset / 2)
                    {
                        realValue = realValue + offset - remainder;
                    }
                    else
                    {
                        realValue = realValue - remainder;
                    }
                    nudEndRpm.Value = (int)realValue;
                }
            }
        }

        /// <summary>
        /// Calculates the custom setting value given the gui value.
        /// </summary>
        /// <param name="customGui">The gui value</param>
        /// <returns>the setting value</returns>
        private int CalculateSettingFromGuiValue(double customGui)
        {
            // Truncating integer division: 3455 becomes 345, so the last digit of a custom RPM is
            // dropped.
            return (int)(customGui / 10);
        }

        /// <summary>
        /// Calculates the custom GUI value given the custom setting value.
        /// </summary>
        /// <param name="customSetting">The setting value</param>
        /// <returns>the gui value</returns>
        private double CalculateGuiValueFromSetting(int customSetting)
        {
            // Example: 345 becomes 3450. Used only for values that matched no preset.
            return customSetting * 10;
        }

        /// <summary>
        /// Localizes the form.
        /// </summary>
        public void LocalizeForm()
        {
        }

        /// <summary>
        /// Realtimes the settings update.
        /// </summary>
        public void RealTimeSettingsUpdate()
        {
        }

        /// <summary>
        /// Sets to the default value.
        /// </summary>
        public void SetDefault()
        {
            // The start takes the preset flagged as its default, else its first preset. SetItems
            // rebuilds the end list for that start before the end takes its flagged default if
            // that is still listed, else its first remaining entry.
            cbStartRpm.SelectedItem = _startRpms.FirstOrDefault(i => i.Tag == _defaultStart) ?? cbStartRpm.Items[0];
            // While the constructor runs this call does nothing, because _settingValue is still
            // true, so the end default is found in the full end list; after construction it
            // narrows the end list to presets above the chosen start.
            this.SetItems();
            cbEndRpm.SelectedItem = _endRpms.FirstOrDefault(i => i.Tag == _defaultEnd && cbEndRpm.Items.Contains(i)) ?? cbEndRpm.Items[0];
        }

        /// <summary>
        /// Sets to the disabled value.
        /// </summary>
        public void SetDisabledValue()
        {
            // Unlike SetDefault, this ignores the flagged defaults: it takes the lowest start
            // entry, then the first end entry left after the rebuild for that start.
            cbStartRpm.SelectedItem = cbStartRpm.Items[0];
            this.SetItems();
            cbEndRpm.SelectedItem = cbEndRpm.Items[0];
        }

        /// <summary>
        /// Sets the value based on data loaded from a Cygnal.
        /// </summary>
        /// <param name="memoryArea">The loaded data</param>
        public void SetFromMemoryArea(byte[] memoryArea)
        {
            // Only a four-byte multibyte setting is read; any other data type or size leaves the
            // control unchanged.
            if (_component.Setting.Base.DataType == SettingDataType.Multibyte
                && _component.Setting.Base.DataSize == 4)
            {
                // Each half is a big-endian 16-bit setting value: the start at Address and
                // Address+1, the end at Address+2 and Address+3. Example: bytes 0x01 0x5E give
                // 350, shown as 3500 unless a preset has Value 350.
                var start = (memoryArea[_component.Setting.Base.Address] << 8) + memoryArea[_component.Setting.Base.Address + 1];
                // The start is applied first, so the end is placed against limits already adjusted
                // for the new start.
                SetStartFromSettingValue(start);
                var end = (memoryArea[_component.Setting.Base.Address + 2] << 8) + memoryArea[_component.Setting.Base.Address + 3];
                SetEndFromSettingValue(end);
            }
        }

        /// <summary>
        /// Stores the setting in the timing range.
        /// </summary>
        /// <param name="settings">The settings props</param>
        public void StoreSetting(Props settings)
        {
            string data = "";
            if (cbStartRpm.SelectedItem != null)
            {
                var comboBoxItem = cbStartRpm.SelectedItem as ComboBoxItem;
                if (comboBoxItem != null)
                {
                    // Custom stores the spin-box number as text and a preset stores its English
                    // title; LoadSetting reads both forms back.
                    if (comboBoxItem.Equals(_customStart))
                    {
                        data = nudStartRpm.Value.ToString();
                    }
                    else if (comboBoxItem.Tag != null)
                    {
                        var option = comboBoxItem.Tag as ControllerSettingOption;
                        if (option != null)
                        {
                            data = option.Title.GetEnText();
                        }
                    }
                }
            }
            // With nothing selected the start is stored as an empty string, which LoadSetting can
            // neither match nor parse, so a later load turns it into defaults.
            settings.SetProperty(_name + " - Start RPM", data);

            if (cbEndRpm.SelectedItem != null)
            {
                var comboBoxItem = cbEndRpm.SelectedItem as ComboBoxItem;
                if (comboBoxItem != null)
                {
                    if (comboBoxItem.Equals(_customEnd))
                    {
                        data = nudEndRpm.Value.ToString();
                    }
                    else if (comboBoxItem.Tag != null)
                    {
                        var option = comboBoxItem.Tag as ControllerSettingOption;
                        if (option != null)
                        {
                        data = option.Title.GetEnText();
                        }
                    }
                }
            }
            settings.SetProperty(_name + " - End RPM", data);
        }

        /// <summary>
        /// Returns if this setting can be updated in real time with throttle movement
        /// </summary>
        /// <returns>Whether the setting can be updated in real time</returns>
        public bool RealTimeUpdate()
        {
            return false;
        }

        /// <summary>
        /// Returns if this setting can be updated in memory
        /// </summary>
        /// <returns>Whether the setting can be updated in memory</returns>
        public bool MemoryUpdate()
        {
            return true;
        }

        /// <summary>
        /// Gets the data to set into memory
        /// </summary>
        /// <returns>the bytes to write to memory</returns>
        public byte[] GetData()
        {
            // The result holds the start in its first half and the end in its second, the layout
            // SetFromMemoryArea reads back.
            byte[] bytes = new byte[_component.Setting.Base.DataSize];
            byte[] start = new byte[_component.Setting.Base.DataSize / 2];

            if (((ComboBoxItem)cbStartRpm.SelectedItem).Equals(_customStart))
            {
                // A custom RPM becomes a setting value by dividing by ten in long arithmetic, as
                // CalculateSettingFromGuiValue does; for example 3500 gives 350.
                start = SettingComponent.ToCygnalShort(nudStartRpm.Value.Value / 10L, true);
            }
            else
            {
                if (cbStartRpm.SelectedItem != null)
                {
                    var comboBoxItem = cbStartRpm.SelectedItem as ComboBoxItem;
                    if (comboBoxItem != null && comboBoxItem.Tag != null)
                    {
                        var option = comboBoxItem.Tag as ControllerSettingOption;
                        if (option != null)
                        {
                            // A preset writes its raw Value, not the number in its title.
                            start = SettingComponent.ToCygnalShort(option.Value, true);
                        }
                    }
                }
            }

            byte[] end = new byte[_component.Setting.Base.DataSize / 2];

            if (((ComboBoxItem)cbEndRpm.SelectedItem).Equals(_customEnd))
            {
                end = SettingComponent.ToCygnalShort(nudEndRpm.Value.Value / 10L, true);
            }
            else
            {
                if (cbEndRpm.SelectedItem != null)
                {
                    var comboBoxItem = cbEndRpm.SelectedItem as ComboBoxItem;
                    if (comboBoxItem != null && comboBoxItem.Tag != null)
                    {
                        var option = comboBoxItem.Tag as ControllerSettingOption;
                        if (option != null)
                        {
                            end = SettingComponent.ToCygnalShort(option.Value, true);
                        }
                    }
                }
            }

            // The start bytes fill the array from index 0 and the end bytes follow directly after
            // them, offset by the length of the start.
            for (int i = 0; i < start.Length; i++)
            {
                bytes[i] = start[i];
            }
            
            for (int i = 0; i < end.Length; i++)
            {
                bytes[(i + start.Length)] = end[i];
            }

            return bytes;
        }

        /// <summary>
        /// Prints the setting.
        /// </summary>
        /// <param name="e">PrintPageEventArgs</param>
        /// <param name="printFont">Print Font</param>
        /// <param name="x">X value</param>
        /// <param name="y">Y value</param>
        /// <param name="spacing">Spacing </param>
        /// <returns>
        /// next Y value
        /// </returns>
        public float PrintSetting(PrintPageEventArgs e, System.Drawing.Font printFont, float x, float y, float spacing)
        {
            // Printing reuses StoreSetting, so the printed lines carry the same keys and texts as
            // a saved file.
            Props props = new Props();
            StoreSetting(props);
            using System.Drawing.Font boldFont = new System.Drawing.Font(printFont, System.Drawing.FontStyle.Bold);
            foreach (string key in props.GetPropertyNames())
            {
                // Each key is drawn in bold at x and its value at a fixed offset to the right; y
                // moves down one font size plus spacing per line, and the returned y is where the
                // next setting starts.
                e.Graphics.DrawString(key, boldFont, System.Drawing.Brushes.Black, x, y);
                e.Graphics.DrawString(props.GetProperty(key), printFont, System.Drawing.Brushes.Black, x + SettingComponent.PRINT_VALUE_OFFSET, y);
                y += printFont.Size + spacing;
            }
            return y;
        }
    }
}
