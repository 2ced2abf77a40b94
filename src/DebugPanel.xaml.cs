/*
 * A WPF window that reads diagnostic values from the session's communication device and shows them
 * in labels, collapsing the row of any value that is unavailable or whose read throws. The
 * constructor calls PopulateData once. PopulateData reads versions, a packed current calibration,
 * a UID, an FID mask, an on-time string and three device log types; the logs supply the session
 * count and maxima. The FID unlock box checks its text on each change to enable the write button.
 * The write handler parses the text again, sends the unlock, then reruns PopulateData so the
 * labels show the new state.
 */
namespace LanreTra
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using LanreTra.UserData;

    /// <summary>
    /// Interaction logic for DebugPanel.xaml
    /// </summary>
    public partial class DebugPanel : Window
    {
        /// <summary>
        /// Supplies Controller, which gates PopulateData, and CommDevice, through which every
        /// device read and the FID unlock pass.
        /// </summary>
        private Session _session;

        /// <summary>
        /// Initializes a new instance of the <see cref="DebugPanel"/> class.
        /// </summary>
        public DebugPanel(Session session)
        {
            this._session = session;
            // InitializeComponent must run before PopulateData, which writes to the named labels
            // and grids it creates.
            InitializeComponent();
            PopulateData();
        }

        private void PopulateData()
        {
            // Only Controller is checked here, though every read below uses CommDevice; without a
            // controller each label keeps its XAML default.
            if (_session.Controller != null)
            {
                lblBlVersion.Content = _session.CommDevice.GetBootloaderVersion();
                lblCdVersion.Content = _session.CommDevice.GetDragonSLVersion();

                // Current cal
                try
                {
                    // The result is packed: the low byte holds the 40x value, the next byte the
                    // 15x value and the third byte a temperature.
                    int calRes = _session.CommDevice.GetLoggerCurrentCalibration();
                    var curr40x = calRes & 0x0000FF;
                    var curr15x = (calRes & 0x00FF00) >> 8;
                    var calTemp = (calRes & 0xFF0000) >> 16;

                    string content;
                    // -1 is tested before the masked bytes, because -1 would otherwise give 0xFF
                    // in every byte and read as uncalibrated.
                    if (calRes == -1)
                    {
                        content = "N/A";
                    }
                    else if (curr40x == 255)
                    {
                        content = $"Uncalibrated";
                    }
                    else
                    {
                        // For example, calRes 0x123456 gives curr40x 0x56, curr15x 0x34 and
                        // calTemp 0x12, shown as "0x12 15x34 40x56".
                        content = $"0x{calTemp.ToString("X2")} 15x{curr15x.ToString("X2")} 40x{curr40x.ToString("X2")}";
                    }

                    lblCurrentCal.Content = content;
                }
                catch (Exception ex)
                {
                    lblCurrentCal.Content = "N/A";
                }

                // UID
                try
                {
                    uint uid = _session.CommDevice.GetUID();

                    // A UID of 0 or 1 hides the row instead of showing a value.
                    if (uid > 1)
                    {
                        // "X2" gives at least two hex digits and PadLeft widens them to four, so
                        // uid 26 shows as "0x001A  26".
                        lblUID.Content = $"0x{uid.ToString("X2").PadLeft(4, '0')}  {uid.ToString()}";
                    }
                    else
                    {
                        grdUID.Visibility = Visibility.Collapsed;
                    }
                }
                catch (Exception ex)
                {
                    grdUID.Visibility = Visibility.Collapsed;
                }

                // FID MASK
                try
                {
                    uint fid = _session.CommDevice.GetFIDMask();

                    // A zero mask hides the unlock row as well, so no unlock can be entered.
                    if (fid > 0)
                    {
                        // The mask is shown in binary padded to ten digits, so 5 becomes
                        // 0b0000000101; longer masks are not cut.
                        lblFidMask.Content = $"0b{Convert.ToString(fid, 2).PadLeft(10, '0')}";
                    }
                    else
                    {
                        grdFID.Visibility = Visibility.Collapsed;
                        grdFIDUnlock.Visibility = Visibility.Collapsed;
                    }
                }
                catch (Exception ex)
                {
                    grdFID.Visibility = Visibility.Collapsed;
                    grdFIDUnlock.Visibility = Visibility.Collapsed;
                }

                // On Time
                try
                {
                    string onTime = _session.CommDevice.GetOnTime();

                    if (onTime != null)
                    {
                        lblOnTime.Content = onTime;
                    }
                    else
                    {
                        grdOnTime.Visibility = Visibility.Collapsed;
                    }
                }
                catch (Exception ex)
                {
                    grdOnTime.Visibility = Visibility.Collapsed;
                }

                // Pull maxes
                int logType = 0;
                // Log type 0 is the header: its body holds the record count at byte offset 4. If
                // it is null, all six statistic rows are hidden and the method returns, leaving
                // the labels set above unchanged.
                var logRes = _session.CommDevice.QueryDevLog(logType);
                if (logRes == null)
                {
                    grdNumSession.Visibility = Visibility.Collapsed;
                    grdMaxRpm.Visibility = Visibility.Collapsed;
                    grdMaxCurrent.Visibility = Visibility.Collapsed;
                    grdMaxRipple.Visibility = Visibility.Collapsed;
                    grdMaxTemp.Visibility = Visibility.Collapsed;
                    grdMaxTiming.Visibility = Visibility.Collapsed;
                    return;
                }
                var startup = logRes.GetBodyInt(0);
                uint numRecords = logRes.GetBodyInt(4);
                uint rpm = 0;
                int current = 0;
                int ripple = 0;
                int temp = 0;
                int timing = 0;

                var numLogs = 3;
                // Covers log types 1 and 2. A null response for either is skipped, so its values
                // stay at zero rather than having their rows hidden.
                for (logType = 1; logType < numLogs; logType++)
                {
                    logRes = _session.CommDevice.QueryDevLog(logType);
                    if (logRes == null)
                    {
                        continue;
                    }
                    switch (logType)
                    {
                        case 1:
                            // Type 1 holds a 32-bit RPM at offset 0 and 16-bit current and ripple
                            // at offsets 4 and 6.
                            rpm = logRes.GetBodyInt(0);
                            current = logRes.GetBodyShort(4);
                            ripple = logRes.GetBodyShort(6);
                            break;
                        case 2:
                            // Type 2 holds 16-bit temperature and timing at offsets 0 and 2.
                            temp = logRes.GetBodyShort(0);
                            timing = logRes.GetBodyShort(2);
                            break;
                    }
                }

                lblNumSessions.Content = numRecords;
                lblMaxRpm.Content = rpm;
                lblMaxCurrent.Content = current;
                lblMaxRipple.Content = ripple;
                lblMaxTemp.Content = temp;
                lblMaxTiming.Content = timing;
            }
        }

        private void CloseWindow_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }

        private void TitleBarBorder_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove needs the left button held down, so other buttons are ignored.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                GetWindow(this)?.DragMove();
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void tbxFidUnlock_TextChanged(object sender, TextChangedEventArgs e)
        {
            bool canConvert = false;
            uint newFid = 0;

            // A "0x" prefix selects hex parsing, so "0x1F" yields 31; other text is parsed as
            // decimal.
            if (tbxFidUnlock.Text.StartsWith("0x"))
            {
                canConvert = uint.TryParse(tbxFidUnlock.Text.Replace("0x", ""), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out newFid);
            }
            else
            {
                canConvert = uint.TryParse(tbxFidUnlock.Text, out newFid);
            }

            // Text that parses turns black and enables writing; empty or non-numeric text turns
            // red and disables the button.
            if (canConvert && 0 <= newFid && newFid <= uint.MaxValue)
            {
                tbxFidUnlock.Foreground = Brushes.Black;
                btnWriteFid.IsEnabled = true;
            }
            else
            {
                tbxFidUnlock.Foreground = Brushes.Red;
                btnWriteFid.IsEnabled = false;
            }
        }

        private void btnWriteFid_Click(object sender, RoutedEventArgs e)
        {
            bool canConvert = false;
            uint newFid = 0;

            this.IsEnabled = false;

            // The text is parsed again here because the button state alone does not carry the
            // value.
            if (tbxFidUnlock.Text.StartsWith("0x"))
            {
                canConvert = uint.TryParse(tbxFidUnlock.Text.Replace("0x", ""), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out newFid);
            }
            else
            {
                canConvert = uint.TryParse(tbxFidUnlock.Text, out newFid);
            }
            if (canConvert && 0 <= newFid && newFid <= uint.MaxValue)
            {
                try
                {
                    // The device is unlocked first and then reread. An exception from either call
                    // shows the same error message, and text that fails to parse does nothing
                    // without any message.
                    _session.CommDevice.UnlockFID(newFid);
                    PopulateData();
                }
                catch (Exception ex)
                {
                    RichMessageBox.Show(this, "An error occured when trying to write to the controller.", "Error");
                }
            }

            this.IsEnabled = true;
        }
    }
}
