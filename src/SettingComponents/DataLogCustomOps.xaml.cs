/*
 * Drives the data-log panel of the controller settings: it reads scaling factors, the temperature
 * mode and excessive-value thresholds from the setting's options, then downloads, erases and shows
 * logged data. Setup fills the factor and threshold fields that ParseDownloadedData later hands to
 * Datalog_Session.ParseMultiSessionData. With a controller connected, download and erase run on
 * new threads, and the download thread fills _loggedData and _curCal before parsing. Parsed
 * sessions are flagged against the thresholds and opened in a GraphViewerWindow on the UI thread.
 * Without a controller, an embedded sample CSV is shown and erasing only waits. When smart display
 * is on, a bar and label show how much of the log is used.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using LanreTra.ProductData;
using LanreTra.UserData;

namespace LanreTra.SettingComponents
{
    /// <summary>
    /// Interaction logic for DataLogCustomOps.xaml
    /// </summary>
    public partial class DataLogOps : UserControl
    {
        /// <summary>
        /// Used only when the temperature option of the configured type is not found.
        /// </summary>
        private double _temperatureConst = 10200;
        /// <summary>
        /// Set from CURRENT_FACTOR divided by 10000, for example 12500 gives 1.25. It stays 0 when
        /// the option is absent and goes to the parser as given.
        /// </summary>
        private double _currentFactor;
        private double _voltageFactor;
        /// <summary>
        /// Kept unless a BEC_VOLTAGE_FACTOR option exists, in which case the raw value divided by
        /// 10000 replaces it.
        /// </summary>
        private double _becVoltageFactor = 0.05263157894736842;

        /// <summary>
        /// Stays -1 until a download returns non-null data, then holds the logger's current
        /// calibration read from the device; it is passed to the parser.
        /// </summary>
        private int _curCal = -1;
        private Datalog_Session.TemperatureType _temperatureType;
        /// <summary>
        /// Written by the download thread, read by ParseDownloadedData and handed to the viewer. It
        /// is set to null when an erase is confirmed or a download fails.
        /// </summary>
        private byte[] _loggedData;

        private DataLogOpsComponent _component;

        /// <summary>
        /// A value of -1 means unset. ParseDownloadedData only checks a threshold above 0, so -1 or
        /// 0 turns that check off. Values are the raw option values, not scaled.
        /// </summary>
        private double _excessiveVoltageThreshold = -1;
        private double _excessiveRippleThreshold = -1;
        private double _excessiveCurrentThreshold = -1;
        private double _excessiveTemperatureThreshold = -1;
        private double _excessiveSpeedThreshold = -1;
        private double _excessiveMotorTemperatureThreshold = -1;

        /// <summary>
        /// -1 marks a value as unknown. RealTimeSettingsUpdate keeps retrying the bar while either
        /// one is -1, and ClearData_Click sets the used length back to -1 so the bar is read again.
        /// </summary>
        private double _datalogLengthUsed = -1;
        private double _datalogSize = -1;

        /// <summary>
        /// Set to true whenever a SMART_DISPLAY option exists, whatever its value.
        /// </summary>
        private bool _smartDisplay;

        public DataLogOps(DataLogOpsComponent component)
        {
            _component = component;
            _component.Session.DataLogOps = this;
            // Setup and UpdateDatalogSizeBar write to named XAML elements, so they must run after
            // InitializeComponent.
            this.InitializeComponent();
            Setup();
            LocalizeForm();
            SetDefault();

            UpdateDatalogSizeBar();
        }

        private void Setup()
        {
            // Options are applied in ascending Value order, so a later match overwrites an earlier
            // one. NTC_PULLUP_RESISTANCE and TEMP_LINEAR_SLOPE are kept apart, and the one that
            // matches TEMP_MEAS_TYPE becomes _temperatureConst.
            double ntcPullup = _temperatureConst, linearSlope = _temperatureConst;
            foreach (ControllerSettingOption option in this._component.Setting.Base.Options.OrderBy(o => o.Value))
            {
                // Options are matched by exact, case-sensitive English title; names not listed
                // here are ignored.
                string optionName = option.Title.GetEnText();
                if (optionName.Equals("CURRENT_FACTOR"))
                {
                    this._currentFactor = option.Value / 10000.0;
                }
                else if (optionName.Equals("VOLTAGE_FACTOR"))
                {
                    this._voltageFactor = option.Value / 10000.0;
                }
                else if (optionName.Equals("BEC_VOLTAGE_FACTOR"))
                {
                    this._becVoltageFactor = option.Value / 10000.0;
                }
                else if (optionName.Equals("TEMP_MEAS_TYPE"))
                {
                    // The option's number is used directly as the enum's underlying value.
                    this._temperatureType = (Datalog_Session.TemperatureType)option.Value;
                }
                else if (optionName.Equals("NTC_PULLUP_RESISTANCE"))
                {
                    ntcPullup = option.Value;
                }
                else if (optionName.Equals("TEMP_LINEAR_SLOPE"))
                {
                    // Unlike the pull-up resistance, the slope is scaled: a value of 100 gives
                    // 0.01.
                    linearSlope = option.Value / 10000.0;
                }
                else if (optionName.Equals("SMART_DISPLAY"))
                {
                    this._smartDisplay = true;
                }
                else if (optionName.Equals("EXCESSIVE_VOLTAGE"))
                {
                    this._excessiveVoltageThreshold = option.Value;
                }
                else if (optionName.Equals("EXCESSIVE_RIPPLE"))
                {
                    this._excessiveRippleThreshold = option.Value;
                }
                else if (optionName.Equals("EXCESSIVE_CURRENT"))
                {
                    this._excessiveCurrentThreshold = option.Value;
                }
                else if (optionName.Equals("EXCESSIVE_TEMP"))
                {
                    this._excessiveTemperatureThreshold = option.Value;
                }
                else if (optionName.Equals("EXCESSIVE_SPEED"))
                {
                    this._excessiveSpeedThreshold = option.Value;
                }
                else if (optionName.Equals("EXCESSIVE_MOTOR_TEMP"))
                {
                    this._excessiveMotorTemperatureThreshold = option.Value;
                }
            }
            // Both locals start at the current _temperatureConst, so if the option matching the
            // type is missing, that default stays in place.
            this._temperatureConst = this._temperatureType == Datalog_Session.TemperatureType.Linear ? linearSlope : ntcPullup;

            // The download and clear buttons start enabled only while the session is idle.
            SetButtonEnabled(_component.Session.CurrentState.Equals(SessionState.idle));

            // Without smart display, the capacity rows collapse to zero height and both buttons
            // are enabled whatever the session state, overriding the call above.
            if (!_smartDisplay)
            {
                this.rdLogUsedLabel.Height = new GridLength(0);
                this.rdLogUsedBar.Height = new GridLength(0);
                btnDownloadData.IsEnabled = true;
                btnClearData.IsEnabled = true;
            }
        }
        /// <summary>
        /// Used by Setup and by outside callers to enable or disable both log buttons together.
        /// </summary>
        public void SetButtonEnabled(bool isEnabled)
        {
            this.btnDownloadData.IsEnabled = isEnabled;
            this.btnClearData.IsEnabled = isEnabled;
            this.InvalidateVisual();
        }
        public void Disable(bool disable)
        {
        }

        public void LoadSetting(Props settings, bool remove)
        {

        }
        public void LocalizeForm()
        {
            this.lblCapacityHeader.Content = AppData.Instance.MultiLang.GetStringByID("DatalogCapacity") + ":";
            this.grpLoggedData.Header = AppData.Instance.MultiLang.GetStringByID("LoggedData");
            this.btnDownloadData.Content = AppData.Instance.MultiLang.GetStringByID("DLlog");
            this.btnClearData.Content = AppData.Instance.MultiLang.GetStringByID("CLlog");
        }
        /// <summary>
        /// Queries the device only while the used length or the size is still unknown. Once both
        /// are known, later calls do nothing.
        /// </summary>
        public void RealTimeSettingsUpdate()
        {
            if (_smartDisplay)
            {
                if (_datalogLengthUsed == -1 || _datalogSize == -1)
                {
                    UpdateDatalogSizeBar();
                }
            }
        }
        public void SetDefault() { }

        public void SetDisabledValue() { }
        public void SetFromMemoryArea(byte[] memoryArea) { }
        public void StoreSetting(Props settings) { }
        public bool RealTimeUpdate() { return true; }
        public bool MemoryUpdate() { return false; }
        public byte[] GetData() { return new byte[0]; }

        /// <summary>
        /// Reads the used length from the device and the total size from the global
        /// data-log-enabled component, accepting either of its two component types. Any other type
        /// leaves _datalogSize unchanged. With no device the used length becomes 0. Any exception
        /// resets both values to -1, which shows "Unknown".
        /// </summary>
        private void UpdateDatalogSizeBar()
        {
            if (_smartDisplay)
            {
                try
                {
                    if (_component.Session.CommDevice != null)
                    {
                        _datalogLengthUsed = _component.Session.CommDevice.GetLoggedDataLength();
                        if (SettingComponent.DatalogEnabledSettingComp != null && SettingComponent.DatalogEnabledSettingComp.GetSetting() != null && SettingComponent.DatalogEnabledSettingComp.GetSetting().Base != null)
                        {
                            if (SettingComponent.DatalogEnabledSettingComp.GetSetting().Base.ComponentType == SettingComponentType.LoggingDataEnabled)
                            {
                                _datalogSize = ((DataLogEnabledComponent)SettingComponent.DatalogEnabledSettingComp).DatalogSize;
                            }
                            else if (SettingComponent.DatalogEnabledSettingComp.GetSetting().Base.ComponentType == SettingComponentType.LoggingDataEnabledV2)
                            {
                                _datalogSize = ((DataLogEnabledV2Component)SettingComponent.DatalogEnabledSettingComp).DatalogSize;
                            }
                        }
                    }
                    else
                    {
                        _datalogLengthUsed = 0;
                    }
                }
                catch (Exception)
                {
                    _datalogLengthUsed = -1;
                    _datalogSize = -1;
                }
                if (_datalogLengthUsed != -1 && _datalogSize != -1)
                {

                    // Example: 300 used of 1200 gives 25. The clamp keeps the bar between 0 and
                    // 100 even if the used length exceeds the size.
                    int ratio = (int)Math.Round((_datalogLengthUsed / _datalogSize) * 100, 0);
                    ratio = Math.Max(ratio, 0);
                    ratio = Math.Min(ratio, 100);
                    this.pbPercentFilled.Value = ratio;
                    // A used length of 0 shows "Empty". A rounded ratio of 100, for example 99.6%,
                    // shows "Full". Otherwise the label reads "used / size: N% Used".
                    if (_datalogLengthUsed == 0)
                    {
                        this.lblCapacity.Content = AppData.Instance.MultiLang.GetStringByID("Empty");
                    }
                    else if (ratio == 100)
                    {
                        this.lblCapacity.Content = AppData.Instance.MultiLang.GetStringByID("Full");
                    }
                    else
                    {
                        this.lblCapacity.Content = _datalogLengthUsed.ToString() + " / " + _datalogSize.ToString() + ": " + ((int)Math.Round((_datalogLengthUsed / _datalogSize) * 100, 0)).ToString("#0") + "% " + AppData.Instance.MultiLang.GetStringByID("Used");
                    }
                }
                else
                {
                    this.lblCapacity.Content = "Unknown";
                }
            }
        }

        private void DownloadData_Click(object sender, RoutedEventArgs e)
        {
            if (AppData.Instance.DebugMode)
            {
                Console.WriteLine("DEBUG - Reading Logged Data");
                Console.Out.Flush();
            }

            if (AppData.Instance.Current.Controller != null)
            {
                // With a controller, the transfer runs on a separate thread so the UI thread is
                // not blocked while data is read.
                System.Threading.Thread thread = new System.Threading.Thread(new System.Threading.ThreadStart(this.DownloadLoggedDataThread));
                thread.Start();
            }
            else
            {
                // Demo path: a notice is shown first, then the embedded sample CSV is parsed and
                // opened in the viewer.
                RichMessageBox.Show(AppData.Instance.Main, AppData.Instance.MultiLang.GetStringByID("demoDatalogMessage"), AppData.Instance.MultiLang.GetStringByID("demoCaption"));

                using var fileStream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("LanreTra.MyResources.ICESampleDataLog.csv");
                string notes, esc;
                int kv;
                double gearRatio;
                int numPoles;

                // The parser returns the sessions and sets the notes, ESC name, pole count, gear
                // ratio and kv through out parameters, all of which go to the viewer.
                var sessions = Datalog_Session.ParseMultiSessionFile(null, new System.IO.StreamReader(fileStream), out notes, out esc, out numPoles, out gearRatio, out kv);
                // An empty ESC name from the sample file is replaced so the viewer has
                // something to display.
                if (esc == "")
                {
                    esc = "Demo Mode";
                }

                // _loggedData is passed as it stands here; it may be null or hold data from an
                // earlier download.
                GraphViewerWindow graphViewerWindow = new GraphViewerWindow(notes, esc, this._loggedData, numPoles, gearRatio, kv);
                graphViewerWindow.Show();
                graphViewerWindow.AddSessions(sessions.ToList());
                graphViewerWindow.ShowFirstSession();
            }
            return;

        }

        private void ClearData_Click(object sender, RoutedEventArgs e)
        {
            // Nothing happens unless the user confirms with OK.
            if (RichMessageBox.Show(AppData.Instance.Main, AppData.Instance.MultiLang.GetStringByID("eraseConfirmTxt"), AppData.Instance.MultiLang.GetStringByID("EraseDataConfirmation"), RichMessageBoxButtons.OKCancel, RichMessageBoxIcon.Warning).Equals(RichDialogResult.OK))
            {
                this._loggedData = null;
                System.Threading.Thread thread;
                if (AppData.Instance.Current.Controller != null)
                {
                    thread = new System.Threading.Thread(new System.Threading.ThreadStart(this.EraseLoggedDataThread));
                }
                else
                {
                    // With no controller, a simulated erase runs instead of a device call.
                    thread = new System.Threading.Thread(new System.Threading.ThreadStart(this.MockEraseLoggedDataThread));
                }
                thread.Name = "Erase Logged Data Thread";
                thread.Start();
                // This is reset right after the thread starts, not after the erase finishes, so
                // the next RealTimeSettingsUpdate reads the bar again.
                _datalogLengthUsed = -1;
            }
        }
        /// <summary>
        /// A length of 0 or less does nothing and shows no message. The progress bar wraps only the
        /// query. Parsing then runs on this same background thread.
        /// </summary>
        private void DownloadLoggedDataThread()
        {
            try
            {
                int length = _component.Session.CommDevice.GetLoggedDataLength();
                if (length > 0)
                {
                    _component.Session.ShowProgressBar(0, 100, "");
                    _loggedData = _component.Session.QueryLoggedData(length);
                    _component.Session.HideProgressBar();
                    if (_loggedData != null)
                    {
                        // The calibration is read only after data arrived, so a null result keeps
                        // the earlier _curCal.
                        _curCal = _component.Session.CommDevice.GetLoggerCurrentCalibration();
                    }
                    ParseDownloadedData();
                }
            }
            catch (Exception ex)
            {
                // Download failures are shown to the user, and in debug mode also on the console.
                this._loggedData = null;
                _component.Session.HideProgressBar();
                if (AppData.Instance.DebugMode)
                {
                    Console.WriteLine("DEBUG - Error Downloading Logged Data:\n" + ex.ToString());
                    Console.Out.Flush();
                }
                RichMessageBox.Show(AppData.Instance.Main, AppData.Instance.MultiLang.GetStringByID("dowloadLogErr"), AppData.Instance.MultiLang.GetStringByID("CommErr"),
                    RichMessageBoxButtons.OK, RichMessageBoxIcon.Error);
            }
        }

        private void EraseLoggedDataThread()
        {
            try
            {
                // Erasing is done by the session. Errors are reported below, and in debug mode
                // also on the console.
                _component.Session.EraseLoggedData();
                return;
            }
            catch (Exception ex)
            {
                if (AppData.Instance.DebugMode)
                {
                    Console.WriteLine("DEBUG - Error Deleting Logged Data:\n" + ex.ToString());
                    Console.Out.Flush();
                }
                RichMessageBox.Show(AppData.Instance.Main, AppData.Instance.MultiLang.GetStringByID("eraseLogErr"), AppData.Instance.MultiLang.GetStringByID("CommErr"),
                    RichMessageBoxButtons.OK, RichMessageBoxIcon.Error);
                return;
            }
        }
        /// <summary>
        /// A null buffer means the download failed, and an empty one means the log has nothing in
        /// it. Each case gets its own message. Otherwise the sessions are parsed with the factors
        /// and temperature settings taken in Setup.
        /// </summary>
        private void ParseDownloadedData()
        {
            if (this._loggedData == null)
            {
                RichMessageBox.Show(AppData.Instance.Main, AppData.Instance.MultiLang.GetStringByID("dowloadLogErr"), AppData.Instance.MultiLang.GetStringByID("CommErr"), RichMessageBoxButtons.OK, RichMessageBoxIcon.Error);
            }
            else if (this._loggedData.Length == 0)
            {
                RichMessageBox.Show(AppData.Instance.Main, AppData.Instance.MultiLang.GetStringByID("nodataTxt"), AppData.Instance.MultiLang.GetStringByID("nodataCap"), RichMessageBoxButtons.OK, RichMessageBoxIcon.Error);
            }
            else
            {
                try
                {
                    var sessions = Datalog_Session.ParseMultiSessionData(this._loggedData, this._curCal, this._currentFactor, this._voltageFactor, this._becVoltageFactor, this._temperatureType, this._temperatureConst);
                    foreach (Datalog_Session sess in sessions)
                    {
                        // Every flag is cleared first and then set only from this control's
                        // thresholds, so flags set during parsing do not carry over.
                        sess.showExcessiveVoltageError = false;
                        sess.excessiveVoltageThreshold = this._excessiveVoltageThreshold;

                        sess.showExcessiveRippleError = false;
                        sess.excessiveRippleThreshold = this._excessiveRippleThreshold;

                        sess.showExcessiveCurrentError = false;
                        sess.excessiveCurrentThreshold = this._excessiveCurrentThreshold;

                        sess.showExcessiveTemperatureError = false;
                        sess.excessiveTemperatureThreshold = this._excessiveTemperatureThreshold;

                        sess.showExcessiveSpeedError = false;
                        sess.excessiveSpeedThreshold = this._excessiveSpeedThreshold;

                        sess.showExcessiveMotorTemperatureError = false;
                        sess.excessiveMotorTemperatureThreshold = this._excessiveMotorTemperatureThreshold;

                        // Only each session's maximum point is compared. Example: with a threshold
                        // of 60 and a maximum voltage of 61.2, the voltage flag is set.
                        DataPoint max = sess.Max;
                        if (this._excessiveVoltageThreshold > 0 && max.Voltage > this._excessiveVoltageThreshold)
                        {
                            sess.showExcessiveVoltageError = true;
                        }
                        if (this._excessiveRippleThreshold > 0 && max.Ripple > this._excessiveRippleThreshold)
                        {
                            sess.showExcessiveRippleError = true;
                        }
                        if (this._excessiveCurrentThreshold > 0 && max.Current > this._excessiveCurrentThreshold)
                        {
                            sess.showExcessiveCurrentError = true;
                        }
                        if (this._excessiveTemperatureThreshold > 0 && max.Temperature > this._excessiveTemperatureThreshold)
                        {
                            sess.showExcessiveTemperatureError = true;
                        }
                        if (this._excessiveSpeedThreshold > 0 && max.Speed > this._excessiveSpeedThreshold)
                        {
                            sess.showExcessiveSpeedError = true;
                        }
                        if (this._excessiveMotorTemperatureThreshold > 0 && max.MotorTemperature > this._excessiveMotorTemperatureThreshold)
                        {
                            sess.showExcessiveMotorTemperatureError = true;
                        }
                    }

                    // WPF windows must be created on the UI thread, so the viewer is built through
                    // the dispatcher. If Application.Current is null, no window opens.
                    Application.Current?.Dispatcher.Invoke(delegate
                    {
                        // The viewer gets empty notes, the controller's name and the fixed values
                        // 2, 1 and 0, in the same argument order as the demo call.
                        GraphViewerWindow graphViewerWindow = new GraphViewerWindow("", AppData.Instance.Current.Controller.Name, this._loggedData, 2, 1, 0);
                        graphViewerWindow.Show();
                        graphViewerWindow.AddSessions(sessions);
                        graphViewerWindow.ShowFirstSession();
                    });
                }
                catch (Exception ex)
                {
                    if (AppData.Instance.DebugMode)
                    {
                        Console.WriteLine("DEBUG - Error Parsing Logged Data:\n" + ex.ToString());
                        Console.Out.Flush();
                        // In debug mode the message adds the debug-log text and uses Yes/No
                        // buttons.
                        RichMessageBox.Show(AppData.Instance.Main, AppData.Instance.MultiLang.GetStringByID("logParseErr") + " " + AppData.Instance.MultiLang.GetStringByID("DebugLogMessage"), AppData.Instance.MultiLang.GetStringByID("dataErr"),
                            RichMessageBoxButtons.YesNo, RichMessageBoxIcon.Error);
                    }
                    else
                    {
                        RichMessageBox.Show(AppData.Instance.Main, AppData.Instance.MultiLang.GetStringByID("logParseErr"), AppData.Instance.MultiLang.GetStringByID("dataErr"),
                            RichMessageBoxButtons.OK, RichMessageBoxIcon.Error);
                    }

                }
            }
        }
        /// <summary>
        /// Stands in for a device erase when no controller is connected: it sleeps 100 times for 15
        /// ms, about 1.5 seconds in all.
        /// </summary>
        private void MockEraseLoggedDataThread()
        {
            try
            {
                int delay = 15;
                for (int sector = 0; sector < 100; sector++)
                {
                    System.Threading.Thread.Sleep(delay);
                }
            }
            catch (Exception ex)
            {
                if (AppData.Instance.DebugMode)
                {
                    Console.WriteLine("DEBUG - Error Deleting Logged Data:\n" + ex.ToString());
                    Console.Out.Flush();
                }
                RichMessageBox.Show(AppData.Instance.Main, AppData.Instance.MultiLang.GetStringByID("eraseLogErr"), AppData.Instance.MultiLang.GetStringByID("CommErr"),
                    RichMessageBoxButtons.OK, RichMessageBoxIcon.Error);
                RichMessageBox.Show(AppData.Instance.Main, "An error occured while trying to erase the Logged data, please try again", "Communication Error",
                    RichMessageBoxButtons.OK, RichMessageBoxIcon.Error);
                return;
            }
        }
    }
}
