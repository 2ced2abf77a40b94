/*
 * A WPF tab header for one Session that shows its title, USB and device connection lights, buttons
 * to exit demo mode or send or reset settings, and a progress bar with status text. Layout works
 * by setting grid rows to height zero and restoring them later. Setup collapses every optional
 * row, Select and Deselect show or hide the demo and USB-button rows, and the progress methods
 * swap those rows for the progress row. _progressShown is shared by ShowProgressBar, Select and
 * HideProgressBar, so the buttons stay hidden while progress is visible. Most updaters run
 * synchronously through the application dispatcher, but the nullable Update overload, Select,
 * Deselect and SetFontSize touch controls directly.
 */
using LanreTra.ProductData;
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace LanreTra.UserData
{
    /// <summary>
    /// Interaction logic for SessionHeader.xaml
    /// </summary>
    public partial class SessionHeader : UserControl
    {
        private bool _selected = false;
        private Session _session = null;
        /// <summary>
        /// True from the first ShowProgressBar call until HideProgressBar; while set, Select does
        /// not bring back the USB buttons row.
        /// </summary>
        private bool _progressShown = false;
        /// <summary>
        /// Last states passed to an Update overload, exposed through UsbState and DeviceState.
        /// </summary>
        private bool _usbState = false;
        private bool _deviceState = false;

        public bool Selected
        {
            get
            {
                return _selected;
            }
        }

        public Session Display
        {
            get
            {
                return _session;
            }
        }

        public bool UsbState
        {
            get
            {
                return _usbState;
            }
        }

        public bool DeviceState
        {
            get
            {
                return _deviceState;
            }
        }

        /// <summary>
        /// The session is stored before Setup runs because Setup reads it to decide which rows to
        /// collapse.
        /// </summary>
        public SessionHeader(Session display)
        {
            _session = display;
            InitializeComponent();
            Setup();
        }

        /// <summary>
        /// With a null session nothing is collapsed, so every row keeps its XAML height.
        /// </summary>
        private void Setup()
        {
            if (_session != null)
            {
                if (_session.CommDevice == null)
                {
                    // The lights row is hidden when the session has no CommDevice, and no code in
                    // this class shows it again.
                    rdLightsRow.Height = new GridLength(0);
                }
                _progressShown = false;
                tbTitle.Text = _session.ToString();
                rdExitDemo.Height = new GridLength(0);
                rdUsbButtonsRow.Height = new GridLength(0);
                rdProgress.Height = new GridLength(0);
                rdStatus.Height = new GridLength(0);
            }
            return;
        }

        /// <summary>
        /// Update title, connected status
        /// </summary>
        /// <param name="usb">USB connected</param>
        /// <param name="device">Device connected</param>
        public void Update(bool usb, bool device)
        {
            // Invoke blocks until the UI thread has run the delegate; when Application.Current is
            // null nothing runs, so _usbState and _deviceState are not updated either.
            Application.Current?.Dispatcher.Invoke(new Action(delegate
            {
                tbTitle.Text = _session.ToString();
                bdrUsbLight.Background = usb ? Brushes.Green : Brushes.Red;
                tbUsbState.Text = AppData.Instance.MultiLang.GetStringByID(usb ? "USBConnected" : "USBDisconnected");
                bdrDeviceLight.Background = device ? Brushes.Green : Brushes.Red;
                tbDeviceState.Text = AppData.Instance.MultiLang.GetStringByID(device ? "DeviceConnected" : "DeviceDisconnected");
                _usbState = usb;
                _deviceState = device;
            }));
        }

        /// <summary>
        /// Update connected status
        /// </summary>
        /// <param name="usb">USB connected</param>
        /// <param name="device">Device connected</param>
        public void Update(bool? usb = null, bool? device = null)
        {
            // A null argument leaves that indicator as it was, so Update(device: false) turns only
            // the device light red. A named call with one argument can only bind to this overload,
            // because the bool overload needs both.
            if (usb != null)
            {
                bdrUsbLight.Background = usb == true ? Brushes.Green : Brushes.Red;
                tbUsbState.Text = AppData.Instance.MultiLang.GetStringByID(usb == true ? "USBConnected" : "USBDisconnected");
                _usbState = usb == true;
            }

            if (device != null)
            {
                bdrDeviceLight.Background = device == true ? Brushes.Green : Brushes.Red;
                tbDeviceState.Text = AppData.Instance.MultiLang.GetStringByID(device == true ? "DeviceConnected" : "DeviceDisconnected");
                _deviceState = device == true;
            }
        }

        /// <summary>
        /// Update title
        /// </summary>
        public void Update()
        {
            Application.Current?.Dispatcher.Invoke(new Action(delegate
            {
                tbTitle.Text = _session.ToString();
            }));
        }

        public void Select()
        {
            _selected = true;
            // The exit-demo row gets a fixed 50 units only for sessions that have a
            // DemoController.
            if (_session.DemoController != null)
            {
                rdExitDemo.Height = new GridLength(50);
            }
            if ((_session.CommDevice != null) && (_session.Controller != null))
            {
                // While the progress bar is up, the buttons stay hidden; HideProgressBar restores
                // them if the header is still selected.
                if (!_progressShown)
                {
                    rdUsbButtonsRow.Height = new GridLength(1, GridUnitType.Auto);
                }
            }
            bdrSelected.Background = Brushes.White;
            // A translucent white tab marks the selection; the mouse handlers leave it alone
            // because they act only while unselected.
            bdrTab.Background = new SolidColorBrush(Colors.White) { Opacity = 0.4 };
        }

        public void Deselect()
        {
            _selected = false;
            rdExitDemo.Height = new GridLength(0);
            rdUsbButtonsRow.Height = new GridLength(0);
            bdrSelected.Background = Brushes.Transparent;
            bdrTab.Background = Brushes.Transparent;
        }

        private void Tab_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (!_selected)
            {
                bdrTab.Background = new SolidColorBrush(Colors.LightGray) { Opacity = 0.4 };
            }
        }

        private void Tab_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (!_selected)
            {
                bdrTab.Background = Brushes.Transparent;
            }
        }

        /// <summary>
        /// Clicking anywhere on the tab hands this header to the main window and makes its session
        /// the current display.
        /// </summary>
        private void Tab_MouseDown(object sender, MouseButtonEventArgs e)
        {
            AppData.Instance.Main.ClickSession(this);
            AppData.Instance.SetDisplay(_session);
        }

        private void btnExitDemoMode_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            AppData.Instance.RemoveDisplay(_session);
        }

        private void BtnUpdate_Click(object sender, RoutedEventArgs e)
        {
            // Showing progress first also hides the update and defaults buttons while the settings
            // are sent; nothing here hides the bar again.
            ShowProgressBar(0, 100);
            _session.SendSettings();
        }

        private void BtnDefaults_Click(object sender, RoutedEventArgs e)
        {
            ShowProgressBar(0, 100);
            // Settings without a Component are skipped; the rest are reset to their defaults
            // before the settings are sent.
            foreach (ControllerSettingValue cv in _session.Settings.Values)
            {
                if (cv.Component != null)
                {
                    cv.Component.SetDefault();
                }
            }
            _session.SendSettings();
        }


        /// <summary>
        /// Show the progress bar
        /// </summary>
        /// <param name="min">Minimum value</param>
        /// <param name="max">Maximum value</param>
        /// <param name="message">Status text</param>
        public void ShowProgressBar(int min, int max, string message = "")
        {
            Application.Current?.Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(delegate
            {
                // The foreground is reset each time because ShowProgressError turns it red.
                pbProgress.Foreground = new SolidColorBrush(Color.FromRgb(80, 165, 217));
                pbProgress.Value = min;
                pbProgress.Minimum = min;
                pbProgress.Maximum = max;
                // An empty or null message collapses the status row, so a later call without a
                // message removes text left by an earlier call.
                if ((message != null) && (message.Length > 0))
                {
                    rdStatus.Height = new GridLength(1, GridUnitType.Auto);
                }
                else
                {
                    rdStatus.Height = new GridLength(0);
                }
                tbStatus.Text = message;
                // Only the first call swaps the rows; repeated calls just change the range and
                // message.
                if (!_progressShown)
                {
                    rdProgress.Height = new GridLength(20);
                    rdExitDemo.Height = new GridLength(0);
                    rdUsbButtonsRow.Height = new GridLength(0);
                    _progressShown = true;
                }
            }));
        }


        /// <summary>
        /// Update the progress bar with a delay for more is happening
        /// </summary>
        /// <param name="delay">Delay in ms</param>
        public void ProgressDelay(int delay, string message = "", int inc = 100)
        {
            // This blocks the calling thread for about the whole delay. On the UI thread the bar
            // would not repaint between steps.
            int prog;

            if (delay > 0)
            {
                ShowProgressBar(0, delay, message);
                // With delay 250 and inc 100, progress goes 0, 100, 200 with 100 ms sleeps, so 300
                // ms in total, and then jumps to 250.
                for (prog = 0; prog < delay; prog += inc)
                {
                    SetProgress(prog);
                    System.Threading.Thread.Sleep(inc);
                }
                SetProgress(delay);
            }
        }


        /// <summary>
        /// Set the progress value
        /// </summary>
        /// <param name="prog"></param>
        public void SetProgress(int prog)
        {

            // Background priority is lower than the Normal priority used by ShowProgressBar, but
            // Invoke still waits until the value is set.
            Application.Current?.Dispatcher.Invoke(DispatcherPriority.Background, new ThreadStart(delegate
            {
                pbProgress.Value = prog;
            }));
        }


        /// <summary>
        /// Set the progress to max and the error status, stays on the screen
        /// </summary>
        /// <param name="message">Status message</param>
        public void ShowProgressError(string message = "")
        {
            // The bar stays on screen in red and _progressShown stays true until HideProgressBar
            // is called. An empty message leaves the status row height unchanged.
            Application.Current?.Dispatcher.Invoke(DispatcherPriority.Background, new ThreadStart(delegate
            {
                if ((message != null) && (message.Length > 0))
                {
                    rdStatus.Height = new GridLength(1, GridUnitType.Auto);
                }
                tbStatus.Text = message;
                pbProgress.Maximum = 100;
                pbProgress.Value = 100;
                pbProgress.Foreground = Brushes.Red;
            }));
        }


        /// <summary>
        /// Hide the progress bar
        /// </summary>
        public void HideProgressBar()
        {
            Application.Current?.Dispatcher.Invoke(DispatcherPriority.Background, new ThreadStart(delegate
            {
                rdProgress.Height = new GridLength(0);
                rdStatus.Height = new GridLength(0);
                // The button rows are restored only for the selected header, matching Select, so
                // unselected tabs stay compact.
                if (_selected)
                {
                    if (_session.DemoController != null)
                    {
                        rdExitDemo.Height = new GridLength(50);
                    }
                    if ((_session.CommDevice != null) && (_session.Controller != null))
                    {
                        rdUsbButtonsRow.Height = new GridLength(1, GridUnitType.Auto);
                    }
                }
                _progressShown = false;
            }));
        }

        public void SetFontSize(double size)
        {
            // The title is drawn 2 units larger than the size the caller requests.
            tbTitle.FontSize = size + 2;
        }
    }
}
