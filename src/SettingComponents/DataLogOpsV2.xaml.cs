/*
 * Lists the data-log sessions stored on the connected controller, lets the user tick some of them,
 * downloads those sessions and opens them in a graph window. Setup reads scaling factors and
 * excessive-value limits from the setting's options once, at construction. RealTimeSettingsUpdate
 * reads the session headers while the session is in the reqLog state and returns it to idle
 * afterwards. DownloadData_Click hands the factors to QueryLoggedData and flags every log whose
 * maximum exceeds a positive limit. SelectionChanged and the select-all handler keep the download
 * button and the select-all box in step with the headers, and cbLockout stops them from
 * re-entering each other.
 */
using LanreTra.ProductData;
using LanreTra.UserData;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using static LanreTra.UserData.Datalog_Session;
namespace LanreTra.SettingComponents
{
    public partial class DataLogOpsV2 : UserControl
    {
        private DataLogOpsV2Component _component;
        private TemperatureType _temperatureType;

        /// <summary>
        /// Set once a session list with at most 32 entries has been read; RealTimeUpdate returns
        /// its negation, so it reports true only until that first successful read.
        /// </summary>
        private bool _pinged;

        /// <summary>
        /// True while the checkboxes are being changed in code, so that a nested SelectionChanged
        /// call returns at once instead of recounting mid-update.
        /// </summary>
        public bool cbLockout;

        /// <summary>
        /// A factor of 1 leaves values unscaled when the matching option is absent.
        /// </summary>
        private double _currentFactor = 1;
        private double _voltageFactor = 1;
        /// <summary>
        /// Used only when neither NTC_PULLUP_RESISTANCE nor TEMP_LINEAR_SLOPE is present, because
        /// both locals in Setup start from this value.
        /// </summary>
        private double _temperatureConst = 10200.0;
        private double _becVoltageFactor = 1 / 19.0;
        /// <summary>
        /// A limit of -1 turns its check off, since DownloadData_Click flags a value only when the
        /// limit is greater than zero.
        /// </summary>
        private double _excessiveVoltageThreshold = -1;
        private double _excessiveRippleThreshold = -1;
        private double _excessiveCurrentThreshold = -1;
        private double _excessiveTemperatureThreshold = -1;
        private double _excessiveSpeedThreshold = -1;
        private double _excessiveMotorTemperatureThreshold = -1;
        private List<Datalog_Session_Header> _headers;

        public DataLogOpsV2(DataLogOpsV2Component component)
        {
            _component = component;

            InitializeComponent();

            // Gives the session a reference back to this control.
            _component.Session.DataLogOpsV2 = this;

            // Starts with an empty list, so the selection handlers and the download handler have
            // nothing to iterate before the first query rather than a null list.
            _headers = new List<Datalog_Session_Header>();

            Setup();
        }

        private void Setup()
        {
            // Options are applied in ascending Value order, so a later title overwrites an earlier
            // one. NTC_PULLUP_RESISTANCE and TEMP_LINEAR_SLOPE are kept apart, and the one that
            // matches TEMP_MEAS_TYPE becomes _temperatureConst.
            double ntcPullup = _temperatureConst, linearSlope = _temperatureConst;
            foreach (ControllerSettingOption option in _component.Setting.Base.Options.OrderBy(o => o.Value))
            {
                string title = option.Title.GetEnText();
                if (title.Equals("CURRENT_FACTOR"))
                    _currentFactor = option.Value;
                else if (title.Equals("VOLTAGE_FACTOR"))
                    _voltageFactor = option.Value / 10000.0;
                else if (title.Equals("BEC_VOLTAGE_FACTOR"))
                    _becVoltageFactor = option.Value / 10000.0;
                else if (title.Equals("TEMP_MEAS_TYPE"))
                    _temperatureType = (TemperatureType)option.Value;
                else if (title.Equals("NTC_PULLUP_RESISTANCE"))
                    ntcPullup = option.Value;
                else if (title.Equals("TEMP_LINEAR_SLOPE"))
                    linearSlope = option.Value / 10000.0;
                else if (title.Equals("EXCESSIVE_VOLTAGE"))
                    _excessiveVoltageThreshold = option.Value;
                else if (title.Equals("EXCESSIVE_RIPPLE"))
                    _excessiveRippleThreshold = option.Value;
                else if (title.Equals("EXCESSIVE_CURRENT"))
                    _excessiveCurrentThreshold = option.Value;
                else if (title.Equals("EXCESSIVE_TEMP"))
                    _excessiveTemperatureThreshold = option.Value;
                else if (title.Equals("EXCESSIVE_SPEED"))
                    _excessiveSpeedThreshold = option.Value;
                else if (title.Equals("EXCESSIVE_MOTOR_TEMP"))
                    _excessiveMotorTemperatureThreshold = option.Value;
            }
            // For example, with TEMP_MEAS_TYPE set to Linear and TEMP_LINEAR_SLOPE at 50, the
            // constant becomes 0.005; for any other type, NTC_PULLUP_RESISTANCE is used as it
            // stands.
            _temperatureConst = _temperatureType == TemperatureType.Linear ? linearSlope : ntcPullup;

            grdHelp.Children.Add(new HelpControl(_component.Setting));
        }

        public void SetButtonEnabled(bool isEnabled)
        {
            btnDownloadData.IsEnabled = isEnabled;
            InvalidateVisual();
        }
        public void Disable(bool disable)
        {
        }
        public void LoadSetting(Props settings, bool remove)
        {
        }
        public void LocalizeForm()
        {
            grpLoggedData.Header = AppData.Instance.MultiLang.GetStringByID("LoggedData");
            btnDownloadData.Content = AppData.Instance.MultiLang.GetStringByID("DLlog");
        }
        public void RealTimeSettingsUpdate()
        {
            // The session stays in reqLog for the whole query and is set back to idle at the end;
            // SelectionChanged enables the download button only in the idle state.
            _component.Session.SetCurrentState(SessionState.reqLog);

            // A fresh list replaces the old one, so headers from an earlier query never pile up.
            _headers = new List<Datalog_Session_Header>();

            uint sessionsCount = _component.Session.CommDevice.QueryNumDataLogSessions();
            // A count above 32 leaves the new list empty and unbound and _pinged unchanged, so
            // RealTimeUpdate keeps asking for another attempt.
            if (sessionsCount <= 32)
            {
                _pinged = true;

                // Sessions are numbered from 1 to the count inclusive, and that number is passed
                // into each header.
                for (int i = 1; i <= sessionsCount; i++)
                {
                    var sessionInfo = _component.Session.CommDevice.QueryLogSessionInfo(i);
                    // A missing reply ends the loop early, keeping the headers read so far.
                    if (sessionInfo == null)
                        break;
                    // Each header is built from fixed body offsets: a short at 0, an int at 2 and
                    // single bytes at 6 and 7; the control itself is passed in as well.
                    Datalog_Session_Header header = new Datalog_Session_Header(i, sessionInfo.GetBodyShort(0, true),
                                                                                sessionInfo.GetBodyInt(2, true), sessionInfo.GetBodyByte(6), sessionInfo.GetBodyByte(7), this);
                    _headers.Add(header);
                }

                lvSessions.ItemsSource = _headers;
            }

            _component.Session.SetCurrentState(SessionState.idle);
        }
        public void SetDefault()
        {
        }
        public void SetDisabledValue()
        {
        }
        public void SetFromMemoryArea(byte[] memoryArea)
        {
        }
        public void StoreSetting(Props settings)
        {
        }
        public bool RealTimeUpdate()
        {
            return !_pinged;
        }
        public bool MemoryUpdate()
        {
            return false;
        }
        public byte[] GetData()
        {
            return new byte[0];
        }

        private void DownloadData_Click(object sender, RoutedEventArgs e)
        {
            List<Datalog_Session_Header> selHeaders = new List<Datalog_Session_Header>();
            foreach (Datalog_Session_Header header in _headers)
            {
                if (header.IsChecked)
                    selHeaders.Add(header);
            }

            // With nothing ticked, no download is attempted and no window opens.
            if (selHeaders.Count > 0)
            {
                List<Datalog_Session> logs = _component.Session.QueryLoggedData(selHeaders, _currentFactor, _voltageFactor, _becVoltageFactor,
                                                                                _temperatureType, _temperatureConst);

                foreach (Datalog_Session log in logs)
                {
                    // Each flag is cleared first and the limits are copied onto the log, so every
                    // log carries its own limits along with the verdict.
                    log.showExcessiveVoltageError = false;
                    log.excessiveVoltageThreshold = _excessiveVoltageThreshold;
                    log.showExcessiveRippleError = false;
                    log.excessiveRippleThreshold = _excessiveRippleThreshold;
                    log.showExcessiveCurrentError = false;
                    log.excessiveCurrentThreshold = _excessiveCurrentThreshold;
                    log.showExcessiveTemperatureError = false;
                    log.excessiveTemperatureThreshold = _excessiveTemperatureThreshold;
                    log.showExcessiveSpeedError = false;
                    log.excessiveSpeedThreshold = _excessiveSpeedThreshold;
                    log.showExcessiveMotorTemperatureError = false;
                    log.excessiveMotorTemperatureThreshold = _excessiveMotorTemperatureThreshold;

                    // Only the session's maximum is compared. A value that is above a limit for
                    // just one sample is still flagged, and a value equal to the limit is not.
                    DataPoint max = log.Max;
                    if (_excessiveVoltageThreshold > 0 && max.Voltage > _excessiveVoltageThreshold)
                    {
                        log.showExcessiveVoltageError = true;
                    }
                    if (_excessiveRippleThreshold > 0 && max.Ripple > _excessiveRippleThreshold)
                    {
                        log.showExcessiveRippleError = true;
                    }
                    if (_excessiveCurrentThreshold > 0 && max.Current > _excessiveCurrentThreshold)
                    {
                        log.showExcessiveCurrentError = true;
                    }
                    if (_excessiveTemperatureThreshold > 0 && max.Temperature > _excessiveTemperatureThreshold)
                    {
                        log.showExcessiveTemperatureError = true;
                    }
                    if (_excessiveSpeedThreshold > 0 && max.Speed > _excessiveSpeedThreshold)
                    {
                        log.showExcessiveSpeedError = true;
                    }
                    if (_excessiveMotorTemperatureThreshold > 0 && max.MotorTemperature > _excessiveMotorTemperatureThreshold)
                    {
                        log.showExcessiveMotorTemperatureError = true;
                    }
                }

                // The window is created on the UI dispatcher; if Application.Current is null, the
                // logs are downloaded but nothing is shown.
                Application.Current?.Dispatcher.Invoke(() =>
                {
                    GraphViewerWindow graphWindow = new GraphViewerWindow("", AppData.Instance.Current.Controller.Name, null, 2, 1, 0);
                    graphWindow.Show();
                    // Sessions are added after the window is shown, and the first of them is
                    // displayed last.
                    graphWindow.AddSessions(logs);
                    graphWindow.ShowFirstSession();
                });
            }
        }

        public void SelectionChanged()
        {
            if (!cbLockout)
            {
                cbLockout = true;
                int selected = 0;
                foreach (Datalog_Session_Header header in _headers)
                {
                    selected += header.IsChecked ? 1 : 0;
                }
                // For example, two ticked headers while the session is in reqLog still leave the
                // button disabled.
                btnDownloadData.IsEnabled = selected > 0 && _component.Session.CurrentState == SessionState.idle;
                // With no headers, zero equals zero, so the select-all box shows as ticked.
                cbSelectAll.IsChecked = _headers.Count == selected;
                cbLockout = false;
            }
        }

        private void cbSelectAll_Click(object sender, RoutedEventArgs e)
        {
            cbLockout = true;
            // Clearing ItemsSource and binding the list again makes the list view pick up the
            // changed check states.
            lvSessions.ItemsSource = null;
            foreach (Datalog_Session_Header header in _headers)
            {
                header.IsChecked = (sender as CheckBox).IsChecked == true;
            }
            lvSessions.ItemsSource = _headers;
            cbLockout = false;

            // Called after cbLockout is released, otherwise it would return without updating the
            // button and the select-all box.
            SelectionChanged();

            if (_headers.Count > 0)
                _headers[0].IsChecked = _headers[0].IsChecked;
        }
    }
}
