using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Media;

using LanreTra.ProductData;
using LanreTra.SettingComponents;
using LanreTra.UserData;

namespace LanreTra
{
    /// <summary>
    /// Application-wide state: the product data loaded from the data folder, the open sessions
    /// and the displayed one, the graph viewer preferences, the main window and a few helpers.
    /// One instance exists; the constructor publishes it in Instance before anything is parsed,
    /// because the parsers call back into it. The constructor touches no WPF type, so the data
    /// can be loaded without a window.
    /// </summary>
    public class AppData
    {
        /// <summary>
        /// The data files, all read from the folder given to the constructor.
        /// </summary>
        private const string StringsFile = "Strings.json";
        private const string LanguagesFile = "Languages.json";
        private const string IconsFile = "Icons.json";
        private const string CatalogueFile = "Catalogue.json";

        /// <summary>
        /// The App.config appSetting holding the beta-test sign-up URL.
        /// </summary>
        private const string SignUpUrlSetting = "SignUpUrl";

        /// <summary>
        /// The command-line switch that turns on DebugMode.
        /// </summary>
        private const string DebugSwitch = "-debug";

        /// <summary>
        /// The graph settings file name in the user's folder, without the ".json" that
        /// JsonValue.WriteToFile appends.
        /// </summary>
        private const string GraphSettingsName = "GraphSettings";

        private static readonly HttpClient _httpClient = new HttpClient();

        private readonly List<Session> _sessionList;
        private readonly MultiLang _multiLang;
        private readonly CL_IconManager _icons;
        private readonly RevisionManager _revisionManager;
        private readonly FirmwareManager _firmwareManager;
        private readonly ControllerManager _controllerManager;
        private readonly FirmwareCodeManager _firmwareCodeManager;
        private readonly DemoControllerManger _demoControllerManger;
        private readonly UsbDeviceFirmwareManager _usbDeviceFirmwareManager;
        private readonly bool _debugMode;
        private GraphViewerSettings _graphSettings;
        private string _signUpUrl;

        /// <summary>
        /// Sets Instance, then loads the data files of dataFolder in the order the parsers need:
        /// strings (revisions, settings and options resolve their texts while being built),
        /// languages and the current language, icons, then from the catalogue the revisions
        /// (firmware versions look theirs up), an empty FirmwareManager (each firmware version
        /// registers itself), the controllers with their firmware versions and settings, the
        /// firmware codes, the demo controllers and the link firmware.
        /// </summary>
        /// <param name="dataFolder">The folder holding Strings.json, Languages.json, Icons.json and
        /// Catalogue.json (the output folder's Data/).</param>
        public AppData(string dataFolder)
        {
            Instance = this;
            _sessionList = new List<Session>();
            _debugMode = Environment.GetCommandLineArgs().Contains(DebugSwitch);

            _multiLang = new MultiLang(ReadDataFile(dataFolder, StringsFile));
            _multiLang.LoadLanguages(ReadDataFile(dataFolder, LanguagesFile));
            CurrentLanguage = _multiLang.DefaultLanguage;
            _icons = new CL_IconManager(ReadDataFile(dataFolder, IconsFile));

            JsonValue catalogue = ReadDataFile(dataFolder, CatalogueFile);
            _revisionManager = new RevisionManager(catalogue);
            _firmwareManager = new FirmwareManager();
            _controllerManager = new ControllerManager(catalogue);
            _firmwareCodeManager = new FirmwareCodeManager(catalogue);
            _demoControllerManger = new DemoControllerManger(catalogue);
            _usbDeviceFirmwareManager = new UsbDeviceFirmwareManager(catalogue);
        }

        /// <summary>
        /// The one instance; set by the constructor before it parses anything.
        /// </summary>
        public static AppData Instance { get; private set; }

        /// <summary>
        /// The main window; set by MainWindow's constructor.
        /// </summary>
        public MainWindow Main { get; set; }

        /// <summary>
        /// Every open session (device or demo).
        /// </summary>
        public List<Session> SessionList
        {
            get { return _sessionList; }
        }

        /// <summary>
        /// The session being displayed, or null while the connect help is shown.
        /// </summary>
        public Session Current { get; set; }

        public MultiLang MultiLang
        {
            get { return _multiLang; }
        }

        /// <summary>
        /// Starts as the first language of Languages.json; the language menu changes it.
        /// </summary>
        public CL_Language CurrentLanguage { get; set; }

        public CL_IconManager Icons
        {
            get { return _icons; }
        }

        public RevisionManager RevisionManager
        {
            get { return _revisionManager; }
        }

        public FirmwareManager FirmwareManager
        {
            get { return _firmwareManager; }
        }

        public ControllerManager ControllerManager
        {
            get { return _controllerManager; }
        }

        public FirmwareCodeManager FirmwareCodeManager
        {
            get { return _firmwareCodeManager; }
        }

        public DemoControllerManger DemoControllerManger
        {
            get { return _demoControllerManger; }
        }

        public UsbDeviceFirmwareManager UsbDeviceFirmwareManager
        {
            get { return _usbDeviceFirmwareManager; }
        }

        /// <summary>
        /// True when the program was started with the "-debug" switch; callers then log to the
        /// console and the main window offers the debug panel.
        /// </summary>
        public bool DebugMode
        {
            get { return _debugMode; }
        }

        /// <summary>
        /// The graph viewer preferences; null until LoadGraphSettings has run (every graph viewer
        /// constructor runs it first).
        /// </summary>
        public GraphViewerSettings GraphSettings
        {
            get { return _graphSettings; }
        }

        /// <summary>
        /// The folder in the user's application data where this program keeps its files.
        /// </summary>
        private static string UserFolder
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "LanreTra"); }
        }

        /// <summary>
        /// An id of this installation sent with the beta-test sign-up: the SHA-256 of the machine
        /// name and the user name, as lower-case hex. It stays the same for the same user on the
        /// same machine and reveals neither name.
        /// </summary>
        public string LocalHash
        {
            get
            {
                using (SHA256 sha = SHA256.Create())
                {
                    byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName + "|" + Environment.UserName));
                    return BitConverter.ToString(hash).Replace("-", "").ToLowerInvariant();
                }
            }
        }

        /// <summary>
        /// The URL SendPostReq posts to. Read from the App.config appSetting "SignUpUrl" on first
        /// use unless set before.
        /// </summary>
        public string SignUpUrl
        {
            get
            {
                if (_signUpUrl == null)
                {
                    _signUpUrl = ReadAppSetting(SignUpUrlSetting);
                }
                return _signUpUrl;
            }
            set { _signUpUrl = value; }
        }

        /// <summary>
        /// Marks s as the current session and shows its setting views in the main window's
        /// content area: the settings that have a component and are not hidden, ordered by
        /// Base.Index. Then applies the disabling rule. Runs on the main window's thread.
        /// </summary>
        public void SetDisplay(Session s)
        {
            Main.Dispatcher.Invoke(new Action(() =>
            {
                Current = s;
                List<SettingComponent> components = s.Settings.Values
                    .Where(v => v.Component != null && !v.Base.Hidden)
                    .OrderBy(v => v.Base.Index)
                    .Select(v => v.Component)
                    .ToList();
                Main.ShowSettings(components);
                UpdateDisabledSettings();
            }));
        }

        /// <summary>
        /// Closes s: removes it from SessionList, stops its poll, closes its link, and rebuilds the
        /// tab strip.
        /// If s was displayed, the first remaining session is shown instead, or the connect help
        /// when none is left.
        /// </summary>
        public void RemoveDisplay(Session s)
        {
            Main.Dispatcher.Invoke(new Action(() =>
            {
                _sessionList.Remove(s);
                s.Stop();
                if (s.CommDevice != null)
                {
                    try
                    {
                        s.CommDevice.Close();
                    }
                    catch (CommException)
                    {
                        // A link that went away cannot be closed; it is dropped all the same.
                    }
                }
                Main.Update();
                if (_sessionList.Count == 0)
                {
                    Current = null;
                    Main.ShowConnectHelp();
                }
                else if (Current == s)
                {
                    Session next = _sessionList[0];
                    Main.ClickSession(next.Header);
                    SetDisplay(next);
                }
            }));
        }

        /// <summary>
        /// Asks every component of the current session which settings it disables and disables
        /// exactly those, enabling all others (see ApplyDisabledSettings).
        /// </summary>
        public void UpdateDisabledSettings()
        {
            if (Current == null)
            {
                return;
            }
            ApplyDisabledSettings(
                Current.Settings.Values.Where(v => v.Component != null).ToList(),
                v => v.Base.Key,
                v => v.Component.GetDisabledSettingKeyList(),
                (v, disable) => v.Component.Disable(disable));
        }

        /// <summary>
        /// The disabling rule: each item names, in its disabled-key list, the keys of settings it
        /// disables (comma-separated, spaces around a key ignored, "" or null for none). Every item
        /// whose key is named by any item gets disable(item, true); every other item gets
        /// disable(item, false), so a setting no longer named is enabled again.
        /// </summary>
        /// <param name="items">The settings.</param>
        /// <param name="getKey">An item's setting key.</param>
        /// <param name="getDisabledKeyList">An item's disabled-key list.</param>
        /// <param name="disable">Disables (true) or enables (false) an item.</param>
        public static void ApplyDisabledSettings<T>(IList<T> items, Func<T, string> getKey, Func<T, string> getDisabledKeyList, Action<T, bool> disable)
        {
            HashSet<string> disabledKeys = new HashSet<string>();
            foreach (T item in items)
            {
                string keyList = getDisabledKeyList(item);
                if (!string.IsNullOrEmpty(keyList))
                {
                    foreach (string key in keyList.Split(','))
                    {
                        disabledKeys.Add(key.Trim());
                    }
                }
            }
            foreach (T item in items)
            {
                disable(item, disabledKeys.Contains(getKey(item)));
            }
        }

        /// <summary>
        /// Reads the graph viewer preferences from the user's folder. A missing file gives the
        /// defaults.
        /// </summary>
        public void LoadGraphSettings()
        {
            JsonValue json = JsonValue.ReadFileToJsonValue(Path.Combine(UserFolder, GraphSettingsName + ".json"));
            _graphSettings = new GraphViewerSettings(json ?? new JsonValue());
        }

        /// <summary>
        /// Writes the graph viewer preferences to the user's folder, creating it if needed.
        /// </summary>
        public void SaveGraphSettings()
        {
            Directory.CreateDirectory(UserFolder);
            _graphSettings.GetOutput().WriteToFile(Path.Combine(UserFolder, GraphSettingsName), true);
        }

        /// <summary>
        /// Posts values as an HTML form to SignUpUrl and returns the reply text. When the server
        /// cannot be reached, the error message is returned instead, which the caller shows as
        /// the failure reason.
        /// </summary>
        public async Task<string> SendPostReq(Dictionary<string, string> values)
        {
            try
            {
                HttpResponseMessage response = await _httpClient.PostAsync(SignUpUrl, new FormUrlEncodedContent(values));
                return await response.Content.ReadAsStringAsync();
            }
            catch (HttpRequestException e)
            {
                return e.Message;
            }
            catch (TaskCanceledException e)
            {
                // A server that takes the connection but never answers ends in a time-out.
                return e.Message;
            }
        }

        /// <summary>
        /// Hex text (two digits per byte) of an encoded image (PNG, JPEG, ...) to an image.
        /// "" or null gives null, which shows nothing.
        /// </summary>
        public static ImageSource GetImage(string hex)
        {
            if (string.IsNullOrEmpty(hex))
            {
                return null;
            }
            // CL_Language holds the hex decoding and the image loading (its flags are such images).
            CL_Language language = Instance.CurrentLanguage;
            return language.ByteToImage(language.StringToByteArray(hex));
        }

        /// <summary>
        /// Copies the ARGB of a System.Drawing colour into a WPF colour.
        /// </summary>
        public static Color ToMediaColor(System.Drawing.Color c)
        {
            return Color.FromArgb(c.A, c.R, c.G, c.B);
        }

        /// <summary>
        /// Copies the ARGB of a WPF colour into a System.Drawing colour.
        /// </summary>
        public static System.Drawing.Color ToDrawingColor(Color c)
        {
            return System.Drawing.Color.FromArgb(c.A, c.R, c.G, c.B);
        }

        /// <summary>
        /// Enables or disables a button; a disabled one is also drawn half transparent, so that
        /// image buttons look disabled too.
        /// </summary>
        public static void EnableButton(Control button, bool enable)
        {
            button.IsEnabled = enable;
            button.Opacity = enable ? 1.0 : 0.5;
        }

        /// <summary>
        /// Reads one data file; a missing file stops the start with its path named.
        /// </summary>
        private static JsonValue ReadDataFile(string dataFolder, string fileName)
        {
            string path = Path.Combine(dataFolder, fileName);
            JsonValue json = JsonValue.ReadFileToJsonValue(path);
            if (json == null)
            {
                throw new FileNotFoundException("Data file missing: " + path, path);
            }
            return json;
        }

        /// <summary>
        /// Reads an App.config appSetting. Kept out of line (never inlined) so that
        /// System.Configuration is loaded only when a setting is read, not when SignUpUrl is
        /// merely set.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string ReadAppSetting(string key)
        {
            return ConfigurationManager.AppSettings[key];
        }
    }
}
