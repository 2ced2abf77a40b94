using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;

using LanreTra.ProductData;
using LanreTra.SettingComponents;
using LanreTra.UserData;

namespace LanreTra
{
    /// <summary>
    /// The shell: menus, the tab strip of open sessions, the content area (the connect help when
    /// no session is displayed, otherwise the displayed session's setting views) and a table of
    /// child windows kept one per key.
    /// </summary>
    public partial class MainWindow : Window
    {
        private readonly Dictionary<string, Window> _windows;
        private readonly DeviceScanner _deviceScanner;

        /// <summary>
        /// Loads the product data from the output folder's Data/ (ConnectHelp reads it while the
        /// XAML is built), builds the menus, localizes everything and starts the device scan.
        /// </summary>
        public MainWindow()
        {
            new AppData(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data"));
            AppData.Instance.Main = this;
            _windows = new Dictionary<string, Window>();
            InitializeComponent();
            miDebug.Visibility = AppData.Instance.DebugMode ? Visibility.Visible : Visibility.Collapsed;
            BuildLanguageMenu();
            CheckLanguage();
            _deviceScanner = new DeviceScanner();
            _deviceScanner.Start();
        }

        /// <summary>
        /// Shows window under key, owned by this window: modal when showDialog (the call returns
        /// after it closed, so the caller can read its result), otherwise modeless. If a window is
        /// already open under key, that one is activated and window is not shown. The key is
        /// freed when the window closes.
        /// </summary>
        public void AddWindow(string key, Window window, bool showDialog)
        {
            if (_windows.ContainsKey(key))
            {
                _windows[key].Activate();
                return;
            }
            _windows.Add(key, window);
            window.Owner = this;
            window.Closing += (sender, e) =>
            {
                if (!e.Cancel && _windows.ContainsKey(key) && _windows[key] == window)
                {
                    _windows.Remove(key);
                }
            };
            if (showDialog)
            {
                window.ShowDialog();
            }
            else
            {
                window.Show();
            }
        }

        /// <summary>
        /// Forgets the window under key (called by windows that are closing themselves).
        /// </summary>
        public void RemoveWindow(string key)
        {
            _windows.Remove(key);
        }

        /// <summary>
        /// Closes the window under key if it is still open, and forgets it.
        /// </summary>
        public void CloseWindow(string key)
        {
            if (_windows.ContainsKey(key))
            {
                Window window = _windows[key];
                _windows.Remove(key);
                window.Close();
            }
        }

        /// <summary>
        /// Rebuilds the tab strip from AppData.SessionList, one SessionHeader per session.
        /// </summary>
        public void Update()
        {
            Dispatcher.Invoke(new Action(() =>
            {
                spSessions.Children.Clear();
                foreach (Session s in AppData.Instance.SessionList)
                {
                    s.Header.SetFontSize(App.GlobalFontSize);
                    spSessions.Children.Add(s.Header);
                }
            }));
        }

        /// <summary>
        /// Selects the tab of header and deselects all other tabs.
        /// </summary>
        public void ClickSession(SessionHeader header)
        {
            Dispatcher.Invoke(new Action(() =>
            {
                foreach (Session s in AppData.Instance.SessionList)
                {
                    if (s.Header == header)
                    {
                        s.Header.Select();
                    }
                    else
                    {
                        s.Header.Deselect();
                    }
                }
            }));
        }

        /// <summary>
        /// Puts every text into the current language: the title and menus, the connect help, the
        /// settings bar, each session tab and each setting view of every session.
        /// </summary>
        public void CheckLanguage()
        {
            MultiLang ml = AppData.Instance.MultiLang;
            Title = ml.GetStringByID("appTitle");
            miFile.Header = ml.GetStringByID("menuFile");
            miExit.Header = ml.GetStringByID("menuExit");
            miView.Header = ml.GetStringByID("menuView");
            miLanguage.Header = ml.GetStringByID("menuLanguage");
            miTheme.Header = ml.GetStringByID("menuTheme");
            miThemeLight.Header = ml.GetStringByID("menuThemeLight");
            miThemeDark.Header = ml.GetStringByID("menuThemeDark");
            miFontUp.Header = ml.GetStringByID("menuFontUp");
            miFontDown.Header = ml.GetStringByID("menuFontDown");
            miTools.Header = ml.GetStringByID("menuTools");
            miGraphViewer.Header = ml.GetStringByID("menuGraphViewer");
            miJoinTest.Header = ml.GetStringByID("menuJoinTest");
            miDebug.Header = ml.GetStringByID("menuDebug");
            miHistory.Header = ml.GetStringByID("menuHistory");
            miLinkFirmware.Header = ml.GetStringByID("menuLinkFirmware");
            foreach (MenuItem item in miLanguage.Items)
            {
                item.IsChecked = item.Tag == AppData.Instance.CurrentLanguage;
            }

            connectHelp.Update();
            settingsControls.Update();
            foreach (Session s in AppData.Instance.SessionList)
            {
                s.Header.Update();
                foreach (ControllerSettingValue v in s.Settings.Values)
                {
                    if (v.Component != null)
                    {
                        v.Component.LocalizeForm();
                    }
                }
            }
        }

        /// <summary>
        /// Back to the start state: the language menu and the connect help list are rebuilt, no
        /// tab is selected and the connect help is shown.
        /// </summary>
        public void ResetWindow()
        {
            BuildLanguageMenu();
            connectHelp.UpdateConnectHelpList();
            CheckLanguage();
            foreach (Session s in AppData.Instance.SessionList)
            {
                s.Header.Deselect();
            }
            AppData.Instance.Current = null;
            ShowConnectHelp();
        }

        /// <summary>
        /// Shows the views of components, in the given order, in the content area (called by
        /// AppData.SetDisplay). A view already hosted elsewhere (a group's sub-setting) is left
        /// where it is.
        /// </summary>
        internal void ShowSettings(List<SettingComponent> components)
        {
            spSettings.Children.Clear();
            foreach (SettingComponent component in components)
            {
                UserControl display = component.GetDisplay();
                if (display != null && display.Parent == null)
                {
                    spSettings.Children.Add(display);
                }
            }
            connectHelp.Visibility = Visibility.Collapsed;
            svSettings.Visibility = Visibility.Visible;
            settingsControls.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Shows the connect help instead of any setting views (no session displayed).
        /// </summary>
        internal void ShowConnectHelp()
        {
            spSettings.Children.Clear();
            svSettings.Visibility = Visibility.Collapsed;
            settingsControls.Visibility = Visibility.Collapsed;
            connectHelp.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// One entry per language of the string table, with its flag.
        /// </summary>
        private void BuildLanguageMenu()
        {
            Style style = (Style)FindResource("languageMenuStyle");
            miLanguage.Items.Clear();
            foreach (CL_Language language in AppData.Instance.MultiLang.Languages)
            {
                miLanguage.Items.Add(language.GetMenuItem(style));
            }
        }

        /// <summary>
        /// Applies the font size to the session tabs after a change.
        /// </summary>
        private void UpdateHeaderFontSize()
        {
            foreach (Session s in AppData.Instance.SessionList)
            {
                s.Header.SetFontSize(App.GlobalFontSize);
            }
        }

        private void MiExit_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void MiThemeLight_Click(object sender, RoutedEventArgs e)
        {
            ((App)Application.Current).ChangeTheme(new Uri("/Themes/Light.xaml", UriKind.Relative));
        }

        private void MiThemeDark_Click(object sender, RoutedEventArgs e)
        {
            ((App)Application.Current).ChangeTheme(new Uri("/Themes/Dark.xaml", UriKind.Relative));
        }

        private void MiFontUp_Click(object sender, RoutedEventArgs e)
        {
            ((App)Application.Current).IncressFontSize();
            UpdateHeaderFontSize();
        }

        private void MiFontDown_Click(object sender, RoutedEventArgs e)
        {
            ((App)Application.Current).DecressFontSize();
            UpdateHeaderFontSize();
        }

        /// <summary>
        /// The history needs a session with a known controller, the debug panel and the link's
        /// firmware update one with a link that no job is using (idle, or no ESC answering): a
        /// second update, or one during a settings, firmware or log transfer, would mix packets.
        /// </summary>
        private void MiTools_SubmenuOpened(object sender, RoutedEventArgs e)
        {
            Session current = AppData.Instance.Current;
            miHistory.IsEnabled = current != null && current.Controller != null;
            miDebug.IsEnabled = current != null && current.CommDevice != null
                && (current.CurrentState == SessionState.idle || current.CurrentState == SessionState.noDevice);
            miLinkFirmware.IsEnabled = miDebug.IsEnabled;
        }

        private void MiGraphViewer_Click(object sender, RoutedEventArgs e)
        {
            new GraphViewerWindow().Show();
        }

        /// <summary>
        /// Every version of the current session's controller.
        /// </summary>
        private void MiHistory_Click(object sender, RoutedEventArgs e)
        {
            Session current = AppData.Instance.Current;
            UserController controller = new UserController(current.Controller);
            AddWindow("history", new RevisionLogDisplay(controller, true), false);
        }

        private void MiLinkFirmware_Click(object sender, RoutedEventArgs e)
        {
            AppData.Instance.Current.UpdateLinkFirmware();
        }

        private void MiJoinTest_Click(object sender, RoutedEventArgs e)
        {
            AddWindow("joinTest", new JoinTest(), false);
        }

        private void MiDebug_Click(object sender, RoutedEventArgs e)
        {
            new DebugPanel(AppData.Instance.Current) { Owner = this }.ShowDialog();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            _deviceScanner.Stop();
        }
    }
}
