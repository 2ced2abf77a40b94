using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace LanreTra.SettingComponents
{
    public partial class BatteryVoltageForm : Window
    {
        #region Fields

        private BatteryType _currentBatteryType; // Holds the selected battery type
        private bool _lock; // Locks property updates while a battery type is being applied
        /// <summary>
        /// The key lets the same form be open more than once at a time, for example once for ESC
        /// and once for SBEC.
        /// </summary>
        private string _windowKey; // Key for the form instance, since the same form can be opened multiple times (for ESC and SBEC)
        private int _numberOfCells; // Number of cells selected in the form
        /// <summary>
        /// Set only by the OK, Cancel and X handlers. Closing the window any other way leaves the
        /// default value.
        /// </summary>
        private DialogResult _result; // Dialog result for the form

        /// <summary>
        /// Used only when the controller reports no positive maximum. Example: 12 cells × 4.2 V is
        /// 50.4.
        /// </summary>
        private double _maxVoltage = 50.4; // Default value, updated from the controller of the current firmware version
        private double _minVoltage = 6.0; // Default value, updated from the controller of the current firmware version
        #endregion Fields

        #region Constructor

        public BatteryVoltageForm(string windowKey)
        {
            _windowKey = windowKey; // Set the unique window key

            InitializeComponent(); // Initialize the form

            // Populate battery type combobox
            foreach (BatteryType type in BatteryType.GetTypes())
            {
                cbBatteryType.Items.Add(new ComboBoxItem { Content = type.Name, Tag = type });
            }

            // Get voltage limits from the current firmware version
            if (AppData.Instance.Current.CurrentFirmwareVersion != null &&
                AppData.Instance.Current.CurrentFirmwareVersion.Controller != null)
            {
                // A controller limit of zero or less is ignored, and the default is kept.
                if (AppData.Instance.Current.CurrentFirmwareVersion.Controller.MaxVoltage > 0)
                    _maxVoltage = AppData.Instance.Current.CurrentFirmwareVersion.Controller.MaxVoltage;

                if (AppData.Instance.Current.CurrentFirmwareVersion.Controller.MinVoltage > 0)
                    _minVoltage = AppData.Instance.Current.CurrentFirmwareVersion.Controller.MinVoltage;
            }

            // Minimum is set before Value, so 2 is within range. Setting Value raises ValueChanged
            // while no type is selected, so the handler only stores 2 in _numberOfCells.
            nudNumberOfCells.Minimum = 2; // Minimum cells
            nudNumberOfCells.Value = 2; // Default value
            nudNumberOfCells.Maximum = 50; // Maximum cells
        }

        #endregion Constructor

        #region Event Handlers

        // Handles battery type selection change
        private void CbBatteryTpe_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Setting the three text boxes below fires their TextChanged handlers. While this flag
            // is set, those handlers skip writing the text back into the battery type and skip
            // recomputing the pack values, so only this method updates them.
            _lock = true; // Lock property updates while the type is applied

            if (cbBatteryType.SelectedItem != null)
            {
                var selectedType = (((ComboBoxItem)cbBatteryType.SelectedItem).Tag as BatteryType);

                if (selectedType != null)
                {
                    _currentBatteryType = selectedType; // Set the current battery type

                    // Update UI with battery values
                    tbxChargedCell.Text = selectedType.ChargedVoltage.ToString();
                    tbxDischargedCell.Text = selectedType.DischargedVoltage.ToString();
                    tbxNominalCell.Text = selectedType.NominalVoltage.ToString();

                    // The pack labels are later parsed back by CheckForErrors, so they must hold
                    // plain numbers. Example: 4 cells × 3.7 V gives 14.8.
                    lblChargedPack.Content = (NumberOfCells * ChargedCellVoltage).ToString();
                    lblNominalPack.Content = (NumberOfCells * NominalCellVoltage).ToString();
                    lblDischargedPack.Content = (NumberOfCells * DischargedCellVoltage).ToString();

                    // Only custom types are editable. Built-in types show their stored values
                    // read-only.
                    tbxChargedCell.IsEnabled = selectedType.Custom;
                    tbxNominalCell.IsEnabled = selectedType.Custom;
                    tbxDischargedCell.IsEnabled = selectedType.Custom;

                    CheckForErrors(); // Check for voltage errors
                }
                else
                {
                    // Reset voltages if type is invalid
                    tbxChargedCell.Text = "0.0";
                    tbxDischargedCell.Text = "0.0";
                    tbxNominalCell.Text = "0.0";
                }
            }
            else
            {
                // Reset voltages if no type is selected
                tbxChargedCell.Text = "0.0";
                tbxDischargedCell.Text = "0.0";
                tbxNominalCell.Text = "0.0";
            }

            _lock = false; // Unlock property updates
        }

        // Checks if voltages are within limits and updates UI
        private void CheckForErrors()
        {
            try
            {
                // The label text is parsed rather than recomputed. A value that fails to parse
                // lands in the catch and is shown red.
                double chargedPack = Convert.ToDouble(lblChargedPack.Content);
                // Both limits are inclusive. With the default 6.0 minimum, 2 cells × 3.0 V = 6.0
                // stays blue, while 2 × 2.9 = 5.8 is red.
                if (chargedPack > _maxVoltage || chargedPack < _minVoltage)
                {
                    lblChargedPack.Foreground = Brushes.Red;
                }
                else
                {
                    // If the brush is missing, the label keeps its current color, so a label that
                    // was red stays red.
                    var resource = Application.Current.Resources["blueColorBrush"];
                    if (resource != null)
                    {
                        var brush = resource as SolidColorBrush;
                        if (brush != null)
                        {
                            lblChargedPack.Foreground = brush;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
                lblChargedPack.Foreground = Brushes.Red;
            }

            try
            {
                double nominalPack = Convert.ToDouble(lblNominalPack.Content);
                if (nominalPack > _maxVoltage || nominalPack < _minVoltage)
                {
                    lblNominalPack.Foreground = Brushes.Red;
                }
                else
                {
                    var resource = Application.Current.Resources["blueColorBrush"];
                    if (resource != null)
                    {
                        var brush = resource as SolidColorBrush;
                        if (brush != null)
                        {
                            lblNominalPack.Foreground = brush;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
                lblNominalPack.Foreground = Brushes.Red;
            }

            try
            {
                double dischargedPack = Convert.ToDouble(lblDischargedPack.Content);
                if (dischargedPack > _maxVoltage || dischargedPack < _minVoltage)
                {
                    lblDischargedPack.Foreground = Brushes.Red;
                }
                else
                {
                    var resource = Application.Current.Resources["blueColorBrush"];
                    if (resource != null)
                    {
                        var brush = resource as SolidColorBrush;
                        if (brush != null)
                        {
                            lblDischargedPack.Foreground = brush;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
                lblDischargedPack.Foreground = Brushes.Red;
            }
        }

        // Handles number of cells change
        private void NudNumberOfCells_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            try
            {
                // Value is int?. When the spinner is cleared, .Value throws and the count falls
                // back to 2.
                _numberOfCells = nudNumberOfCells.Value.Value; // Update number of cells
            }
            catch (Exception)
            {
                _numberOfCells = 2;
            }

            // Before a type is chosen, only the count is stored and the pack labels are left as
            // they are.
            if (_currentBatteryType != null) // Only update if a battery type is selected
            {
                lblChargedPack.Content = (NumberOfCells * ChargedCellVoltage).ToString();
                lblNominalPack.Content = (NumberOfCells * NominalCellVoltage).ToString();
                lblDischargedPack.Content = (NumberOfCells * DischargedCellVoltage).ToString();

                CheckForErrors(); // Check for voltage errors
            }
        }

        // Handles charged voltage text change
        private void TbxChargedCell_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            try
            {
                if (!_lock && _currentBatteryType != null) // Only update if not locked and type is selected
                {
                    _currentBatteryType.ChargedVoltage = Convert.ToDouble(tbxChargedCell.Text);
                    lblChargedPack.Content = (NumberOfCells * ChargedCellVoltage).ToString();

                    // A successful parse clears any earlier red on this box. If the resource is
                    // missing or is not a SolidColorBrush, the box keeps its current color.
                    var resource = Application.Current.Resources["textColorBrush"];
                    if (resource != null)
                    {
                        var brush = resource as SolidColorBrush;
                        if (brush != null)
                        {
                            tbxChargedCell.Foreground = brush;
                        }
                    }
                    CheckForErrors(); // Check for voltage errors
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
                tbxChargedCell.Foreground = Brushes.Red;
            }
        }

        // Handles nominal voltage text change
        private void TbxNominalCell_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            try
            {
                if (!_lock && _currentBatteryType != null) // Only update if not locked and type is selected
                {
                    _currentBatteryType.NominalVoltage = Convert.ToDouble(tbxNominalCell.Text);
                    lblNominalPack.Content = (NumberOfCells * NominalCellVoltage).ToString();

                    var resource = Application.Current.Resources["textColorBrush"];
                    if (resource != null)
                    {
                        var brush = resource as SolidColorBrush;
                        if (brush != null)
                        {
                            tbxNominalCell.Foreground = brush;
                        }
                    }
                    CheckForErrors(); // Check for voltage errors
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
                tbxNominalCell.Foreground = Brushes.Red;
            }
        }

        // Handles discharged voltage text change
        private void TbxDischargedCell_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (!_lock && _currentBatteryType != null) // Only update if not locked and type is selected
                {
                    _currentBatteryType.DischargedVoltage = Convert.ToDouble(tbxDischargedCell.Text);
                    lblDischargedPack.Content = (NumberOfCells * DischargedCellVoltage).ToString();

                    var resource = Application.Current.Resources["textColorBrush"];
                    if (resource != null)
                    {
                        var brush = resource as SolidColorBrush;
                        if (brush != null)
                        {
                            tbxDischargedCell.Foreground = brush;
                        }
                    }
                    CheckForErrors(); // Check for voltage errors
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
                tbxDischargedCell.Foreground = Brushes.Red;
            }
        }
        #endregion Event Handlers

        #region Properties

        public BatteryType CurrentBatteryType // Gets or sets the current battery type
        {
            get => _currentBatteryType;
            set => _currentBatteryType = value;
        }
        public double ChargedCellVoltage // Gets the charged cell voltage
        {
            get => _currentBatteryType?.ChargedVoltage ?? 0;
        }
        public double NominalCellVoltage // Gets the nominal cell voltage
        {
            get => _currentBatteryType?.NominalVoltage ?? 0;
        }
        public double DischargedCellVoltage // Gets the discharged cell voltage
        {
            get => _currentBatteryType?.DischargedVoltage ?? 0;
        }
        public int NumberOfCells // Gets the number of cells
        {
            get => _numberOfCells;
            set => _numberOfCells = value;
        }
        public double NominalPackVoltage // Gets the nominal pack voltage
        {
            // Computed from the current type and count, not read from the label.
            get => NumberOfCells * NominalCellVoltage;
        }
        public string WindowKey // Gets the window key
        {
            get => _windowKey;
        }
        public DialogResult Result // Gets the dialog result
        {
            get => _result;
        }

        #endregion Properties

        #region Button and Title Bar Handlers

        // Handles OK button click
        private void BtnOk_Click(object sender, RoutedEventArgs e)
        {
            _result = LanreTra.DialogResult.OK; // Set result to OK
            this.Close(); // Close the form
        }

        // Handles close window click
        private void CloseWindow_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            _result = LanreTra.DialogResult.Cancel; // Set result to Cancel
            this.Close(); // Close the form
        }

        // Handles cancel button click
        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            _result = LanreTra.DialogResult.Cancel; // Set result to Cancel
            this.Close(); // Close the form
        }

        // Allows window dragging
        private void TitleBarBorder_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // For this form, GetWindow returns the form itself. DragMove is only valid while
                // the left button is down.
                var win = Window.GetWindow(this);
                if (win != null)
                {
                    win.DragMove();
                }
            }
        }

        // Removes the form from the AppData windows list on close
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // OK, Cancel and the X all go through Close, so every path removes this key, not just
            // one of them.
            AppData.Instance.Main.RemoveWindow(_windowKey);
        }

        // Called when the window is fully rendered and ready
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // The caller may set CurrentBatteryType to an object that is not one of the combo's
            // Tag instances, so the match is made by Name. The loop does not stop at the first
            // match, so if two names match, the last one wins. Selecting an item runs the
            // SelectionChanged handler, which then makes the combo's instance the current type.
            if (cbBatteryType != null && _currentBatteryType != null)
            {
                foreach (ComboBoxItem battery in cbBatteryType.Items)
                {
                    var tag = battery.Tag as BatteryType;
                    if (tag != null && tag.Name.Equals(_currentBatteryType.Name))
                    {
                        cbBatteryType.SelectedItem = battery;
                    }
                }
            }
            // A count the caller never set (0) or set below 2 is raised to the spinner minimum of
            // 2.
            if (_numberOfCells <= 2)
            {
                _numberOfCells = 2;
            }
            // This runs after the type is selected, so setting the value raises ValueChanged,
            // which recomputes the pack labels with the restored cell count.
            nudNumberOfCells.Value = _numberOfCells;
        }
        #endregion Button and Title Bar Handlers
    }
}
