using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using LanreTra.ProductData;
using LanreTra.SettingComponents;
using Microsoft.Win32;

namespace LanreTra.UserData
{
    /// <summary>
    /// One connected ESC (through a link) or one demo controller: its identity, its settings and
    /// their components, and the jobs run on it (settings read and write, settings files, ESC
    /// firmware update, data logs).
    /// <para>
    /// The device work (identify, ReadMemoryArea, WriteMemoryArea, SendFirmware, QueryLoggedData,
    /// EraseLoggedData) touches no WPF type, so it runs without a window. Everything that does
    /// (the header, components, dialogs, message boxes) is kept in its own members and only runs
    /// once the UI has attached: the Header was created or components were built. Start, called on
    /// the UI thread after a device session is created, builds the components and starts the
    /// poll that keeps the header's two lights up to date.
    /// </para>
    /// </summary>
    public class Session
    {
        /// <summary>
        /// Tries, delay (ms) and timeout (ms) of every request the session sends.
        /// </summary>
        private const int Retries = 5;
        private const int Delay = 0;
        private const int Timeout = 250;

        /// <summary>
        /// Bytes carried by one settings, firmware or log packet.
        /// </summary>
        private const int PacketBodySize = 8;

        /// <summary>
        /// Time between two polls of the link and the ESC, in ms.
        /// </summary>
        private const double PollInterval = 1000;

        /// <summary>
        /// First key and key step of the firmware de-scrambling (as UsbDeviceFirmware uses them).
        /// </summary>
        private const byte FirmwareXorKey = 7;
        private const byte FirmwareXorStep = 13;

        private readonly CommDevice _commDevice;
        private readonly DemoController _demoController;
        private readonly object _identifyLock = new object();
        private Controller _controller;
        private FirmwareVersion _currentFirmwareVersion;
        private SessionState _currentState;
        private Dictionary<string, ControllerSettingValue> _settings;

        /// <summary>
        /// The bytes of each memory area as last read from or written to the ESC.
        /// </summary>
        private Dictionary<MemoryArea, byte[]> _memoryAreas;

        /// <summary>
        /// Set once the header exists or components were built; UI updates run only then.
        /// </summary>
        private volatile bool _uiAttached;

        /// <summary>
        /// True between Start and Stop.
        /// </summary>
        private volatile bool _running;
        private System.Timers.Timer _pollTimer;
        private SessionHeader _header;
        private List<FirmwareLine> _firmwareLines;
        private DataLogOps _dataLogOps;
        private DataLogOpsV2 _dataLogOpsV2;
        private FileOperations _fileOps;

        /// <summary>
        /// A session for a link the scan found (the link must be open). Asks the ESC its firmware
        /// version; a version of the catalogue sets Controller and CurrentFirmwareVersion and the
        /// ESC's settings are read (state idle). No answer or an unknown version leaves both null
        /// and the state noDevice; the poll started by Start asks again. Creates no WPF object.
        /// </summary>
        /// <param name="commDevice">The open link</param>
        public Session(CommDevice commDevice)
        {
            _commDevice = commDevice;
            _settings = new Dictionary<string, ControllerSettingValue>();
            _memoryAreas = new Dictionary<MemoryArea, byte[]>();
            _currentState = SessionState.noDevice;
            Identify();
        }

        /// <summary>
        /// A demo session (UI thread): the newest firmware version whose version number starts
        /// with the demo controller's ghost device ("gd"), its settings at their defaults, state
        /// demoMode. Controller and CommDevice stay null.
        /// </summary>
        /// <param name="demoController">The controller to show</param>
        public Session(DemoController demoController)
        {
            _demoController = demoController;
            _settings = new Dictionary<string, ControllerSettingValue>();
            _memoryAreas = new Dictionary<MemoryArea, byte[]>();
            _currentState = SessionState.demoMode;
            _currentFirmwareVersion = AppData.Instance.FirmwareManager.GetDemoVersion(demoController.GhostDevice);
            if (_currentFirmwareVersion != null)
            {
                _settings = CreateSettingValues(_currentFirmwareVersion);
            }
            BuildComponents();
        }

        #region Properties

        /// <summary>
        /// The session's tab, created on first get (UI thread).
        /// </summary>
        public SessionHeader Header
        {
            get
            {
                if (_header == null)
                {
                    _header = new SessionHeader(this);
                    _uiAttached = true;
                }
                return _header;
            }
        }

        /// <summary>
        /// The link, null in demo mode.
        /// </summary>
        public CommDevice CommDevice
        {
            get { return _commDevice; }
        }

        /// <summary>
        /// The demo controller, null for a device session.
        /// </summary>
        public DemoController DemoController
        {
            get { return _demoController; }
        }

        /// <summary>
        /// The identified ESC's controller; null in demo mode and while no known ESC answers.
        /// </summary>
        public Controller Controller
        {
            get { return _controller; }
        }

        /// <summary>
        /// The ESC's firmware version (the demo version in demo mode), null while unknown.
        /// </summary>
        public FirmwareVersion CurrentFirmwareVersion
        {
            get { return _currentFirmwareVersion; }
        }

        /// <summary>
        /// What the session is doing.
        /// </summary>
        public SessionState CurrentState
        {
            get { return _currentState; }
        }

        /// <summary>
        /// One value per setting of the current firmware version, by setting Key.
        /// </summary>
        public Dictionary<string, ControllerSettingValue> Settings
        {
            get { return _settings; }
        }

        /// <summary>
        /// The data-log panel (V1), registered by the panel itself.
        /// </summary>
        public DataLogOps DataLogOps
        {
            get { return _dataLogOps; }
            set { _dataLogOps = value; }
        }

        /// <summary>
        /// The data-log panel (V2), registered by the panel itself.
        /// </summary>
        public DataLogOpsV2 DataLogOpsV2
        {
            get { return _dataLogOpsV2; }
            set { _dataLogOpsV2 = value; }
        }

        /// <summary>
        /// The settings-file panel, registered by the panel itself.
        /// </summary>
        public FileOperations FileOps
        {
            get { return _fileOps; }
            set { _fileOps = value; }
        }

        /// <summary>
        /// The firmware lines shown by the firmware component; made on first get.
        /// </summary>
        public List<FirmwareLine> FirmwareLines
        {
            get
            {
                if (_firmwareLines == null)
                {
                    _firmwareLines = new List<FirmwareLine>();
                }
                return _firmwareLines;
            }
        }

        #endregion

        #region State and poll

        /// <summary>
        /// Sets the state. Once the UI is attached, the panels' buttons (settings file, data logs,
        /// firmware lines) are enabled in states idle and demoMode and disabled otherwise.
        /// </summary>
        /// <param name="s">The new state</param>
        public void SetCurrentState(SessionState s)
        {
            _currentState = s;
            if (_uiAttached)
            {
                RunOnUi(UpdateButtons);
            }
        }

        /// <summary>
        /// Starts the device session on the UI thread: builds the setting components and starts
        /// polling the link and the ESC once a second.
        /// </summary>
        public void Start()
        {
            ShowSettings();
            if (_pollTimer == null)
            {
                _pollTimer = new System.Timers.Timer(PollInterval);
                _pollTimer.AutoReset = false;
                _pollTimer.Elapsed += PollTimer_Elapsed;
            }
            _running = true;
            _pollTimer.Start();
        }

        /// <summary>
        /// Stops polling (the link is going away).
        /// </summary>
        public void Stop()
        {
            _running = false;
            _pollTimer?.Stop();
        }

        /// <summary>
        /// One poll, skipped while a job runs: the link answering (PC_PING) and the ESC answering
        /// (PING) go to the header's lights. The state follows them: noLink, noDevice, and when
        /// the ESC answers while not identified it is identified again and its settings shown.
        /// While idle, components asking for real-time updates get them on the UI thread.
        /// </summary>
        private void PollTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                SessionState state = _currentState;
                if (state == SessionState.idle || state == SessionState.noDevice || state == SessionState.noLink)
                {
                    bool link = Ping(PacketTypes.PC_PING, PacketTypes.PC_PING_RESP);
                    bool device = link && Ping(PacketTypes.PING, PacketTypes.PING_RESP);
                    RunOnUi(() => _header?.Update(link, device));

                    if (!link)
                    {
                        SetCurrentState(SessionState.noLink);
                    }
                    else if (!device)
                    {
                        SetCurrentState(SessionState.noDevice);
                    }
                    else if (state != SessionState.idle)
                    {
                        bool hadSettings = _settings.Count > 0;
                        if (Identify() || hadSettings)
                        {
                            RunOnUi(ShowSettings);
                        }
                    }
                    else
                    {
                        RunOnUi(RealTimeSettingsUpdate);
                    }
                }
            }
            finally
            {
                if (_running)
                {
                    _pollTimer.Start();
                }
            }
        }

        /// <summary>
        /// Sends a request of type request and tells whether a reply of type response came.
        /// </summary>
        private bool Ping(PacketTypes request, PacketTypes response)
        {
            Packet reply = _commDevice.WritePacketWithResponse(new Packet(request), Retries, Delay, Timeout);
            return (reply != null) && (reply.PacketType == response);
        }

        /// <summary>
        /// Asks the ESC its firmware version and looks it up in the catalogue. A known version
        /// sets Controller and CurrentFirmwareVersion and reads the settings (state idle, true).
        /// Otherwise, or when the read fails, both are null, Settings is empty and the state is
        /// noDevice (false).
        /// </summary>
        private bool Identify()
        {
            lock (_identifyLock)
            {
                string versionText = _commDevice.GetDragonSLVersion();
                FirmwareVersion version = versionText == null ? null : AppData.Instance.FirmwareManager.GetVersion(versionText);
                _currentFirmwareVersion = version;
                _controller = version?.Controller;
                if (version != null)
                {
                    SetCurrentState(SessionState.reqSettings);
                    if (ReadSettings())
                    {
                        SetCurrentState(SessionState.idle);
                        return true;
                    }
                }
                _currentFirmwareVersion = null;
                _controller = null;
                _settings = new Dictionary<string, ControllerSettingValue>();
                _memoryAreas = new Dictionary<MemoryArea, byte[]>();
                SetCurrentState(SessionState.noDevice);
                return false;
            }
        }

        #endregion

        #region Settings memory

        /// <summary>
        /// Reads every memory area of CurrentFirmwareVersion from the ESC and makes a fresh
        /// ControllerSettingValue for each of its settings (components are built later, on the UI
        /// thread). Returns false, changing nothing, when an area could not be read.
        /// </summary>
        public bool ReadSettings()
        {
            Dictionary<MemoryArea, byte[]> areas = new Dictionary<MemoryArea, byte[]>();
            foreach (KeyValuePair<MemoryArea, int> area in _currentFirmwareVersion.MemoryAreaSizes)
            {
                byte[] bytes = ReadMemoryArea(area.Key, area.Value);
                if (bytes == null)
                {
                    return false;
                }
                areas[area.Key] = bytes;
            }
            _memoryAreas = areas;
            _settings = CreateSettingValues(_currentFirmwareVersion);
            return true;
        }

        /// <summary>
        /// Reads size bytes of an area from the ESC in 8-byte packets (REQ_PROGRAM_VALS or
        /// REQ_THROTTLE_VALS, DestAddr = offset). The Software area has no packet and reads as
        /// 0xFF. Returns null when a reply is missing, short, of another type or for another
        /// offset.
        /// </summary>
        /// <param name="area">The memory area</param>
        /// <param name="size">Its size in bytes</param>
        public byte[] ReadMemoryArea(MemoryArea area, int size)
        {
            byte[] data = Enumerable.Repeat((byte)0xFF, size).ToArray();
            PacketTypes type;
            switch (area)
            {
                case MemoryArea.ProgramSettings:
                    type = PacketTypes.REQ_PROGRAM_VALS;
                    break;
                case MemoryArea.ThrottleCurves:
                    type = PacketTypes.REQ_THROTTLE_VALS;
                    break;
                default:
                    return data;
            }

            for (int offset = 0; offset < size; offset += PacketBodySize)
            {
                Packet request = new Packet(type);
                request.DestAddr = offset;
                request.SetChecksum();
                Packet reply = _commDevice.WritePacketWithResponse(request, Retries, Delay, Timeout);
                if ((reply == null) || (reply.PacketType != type) || (reply.DestAddr != offset))
                {
                    return null;
                }
                Array.Copy(reply.Body, 0, data, offset, Math.Min(PacketBodySize, size - offset));
            }
            return data;
        }

        /// <summary>
        /// Writes an area to the ESC: erase (ERASE_PROGRAM_VALS or ERASE_THROTTLE_VALS), then the
        /// bytes in 8-byte packets (SET_PROGRAM_VALS or SET_THROTTLE_VALS, DestAddr = offset),
        /// each answered by ACK. Moves the header's progress bar (0-100) when there is one.
        /// Returns false when a reply is missing or not ACK, and for the Software area, which has
        /// no packets.
        /// </summary>
        /// <param name="area">The memory area</param>
        /// <param name="data">All bytes of the area</param>
        public bool WriteMemoryArea(MemoryArea area, byte[] data)
        {
            PacketTypes eraseType;
            PacketTypes setType;
            switch (area)
            {
                case MemoryArea.ProgramSettings:
                    eraseType = PacketTypes.ERASE_PROGRAM_VALS;
                    setType = PacketTypes.SET_PROGRAM_VALS;
                    break;
                case MemoryArea.ThrottleCurves:
                    eraseType = PacketTypes.ERASE_THROTTLE_VALS;
                    setType = PacketTypes.SET_THROTTLE_VALS;
                    break;
                default:
                    return false;
            }

            if (!SendExpectingAck(new Packet(eraseType)))
            {
                return false;
            }
            for (int offset = 0; offset < data.Length; offset += PacketBodySize)
            {
                Packet request = new Packet(setType);
                request.DestAddr = offset;
                request.SetBody(data, offset, Math.Min(PacketBodySize, data.Length - offset));
                request.SetChecksum();
                if (!SendExpectingAck(request))
                {
                    return false;
                }
                SetProgress((offset + PacketBodySize) * 100 / data.Length);
            }
            return true;
        }

        /// <summary>
        /// Sends the settings to the ESC (UI thread, from the header's Update and Defaults): each
        /// component that writes memory puts its GetData() at its setting's addresses in copies of
        /// the area bytes, then a worker thread writes every area (Software excepted) and the user
        /// is told the result.
        /// </summary>
        public void SendSettings()
        {
            Dictionary<MemoryArea, byte[]> areas = CollectMemoryAreas();
            SetCurrentState(SessionState.sendingSettings);
            Thread thread = new Thread(() => SendSettingsThread(areas));
            thread.Name = "Send Settings Thread";
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Writes the areas, keeps them as the ESC's bytes when all were written, hides the
        /// progress bar and shows the result.
        /// </summary>
        private void SendSettingsThread(Dictionary<MemoryArea, byte[]> areas)
        {
            bool written = true;
            foreach (KeyValuePair<MemoryArea, byte[]> area in areas)
            {
                if (area.Key != MemoryArea.Software)
                {
                    written = WriteMemoryArea(area.Key, area.Value);
                    if (!written)
                    {
                        break;
                    }
                }
            }
            if (written)
            {
                _memoryAreas = areas;
            }
            HideProgressBar();
            SetCurrentState(SessionState.idle);
            ShowMessage(AppData.Instance.MultiLang.GetStringByID(written ? "settingsSent" : "settingsSendFailed"));
        }

        /// <summary>
        /// Copies of the area bytes with every memory-writing component's data placed in them.
        /// </summary>
        private Dictionary<MemoryArea, byte[]> CollectMemoryAreas()
        {
            Dictionary<MemoryArea, byte[]> areas = new Dictionary<MemoryArea, byte[]>();
            foreach (KeyValuePair<MemoryArea, byte[]> area in _memoryAreas)
            {
                areas[area.Key] = (byte[])area.Value.Clone();
            }
            foreach (ControllerSettingValue value in _settings.Values)
            {
                if (value.Component == null)
                {
                    continue;
                }
                foreach (SettingComponent component in value.Component.GetSettingComponents())
                {
                    ControllerSetting setting = component.GetSetting().Base;
                    if (component.MemoryUpdate() && areas.TryGetValue(setting.MemoryArea, out byte[] bytes))
                    {
                        PlaceData(bytes, setting.MemoryAddressList, component.GetData());
                    }
                }
            }
            return areas;
        }

        /// <summary>
        /// Puts data[i] at addresses[i]; bytes beyond the list go to the addresses after the
        /// last one (a 4-byte CygnalInt lists only its first address). Addresses past the area are
        /// left out.
        /// </summary>
        private static void PlaceData(byte[] area, List<int> addresses, byte[] data)
        {
            int address = -1;
            for (int i = 0; i < data.Length; i++)
            {
                address = i < addresses.Count ? addresses[i] : address + 1;
                if ((address >= 0) && (address < area.Length))
                {
                    area[address] = data[i];
                }
            }
        }

        /// <summary>
        /// A ControllerSettingValue for every setting of version, by Key.
        /// </summary>
        private static Dictionary<string, ControllerSettingValue> CreateSettingValues(FirmwareVersion version)
        {
            Dictionary<string, ControllerSettingValue> settings = new Dictionary<string, ControllerSettingValue>();
            foreach (ControllerSetting setting in version.Settings.Values)
            {
                settings[setting.Key] = new ControllerSettingValue(setting);
            }
            return settings;
        }

        #endregion

        #region Components (UI thread)

        /// <summary>
        /// Builds a component for every setting the factory has one for, in Index order, and gives
        /// it the ESC's area bytes (or its defaults in demo mode). When a required setting's bytes
        /// differ from its default, the ESC's settings do not fit this layout: every component is
        /// set to its default and the user is told. A component that rejects the ESC's bytes has
        /// already selected its default; the user is told which ones did.
        /// </summary>
        private void BuildComponents()
        {
            _uiAttached = true;
            bool resetToDefaults = false;
            List<string> rejected = new List<string>();
            foreach (ControllerSettingValue value in _settings.Values.OrderBy(v => v.Base.Index))
            {
                SettingComponent component = SettingComponent.GetComponent(this, value);
                if (component == null)
                {
                    continue;
                }
                value.Component = component;
                if (_demoController != null)
                {
                    component.SetDefault();
                }
                else if (_memoryAreas.TryGetValue(value.Base.MemoryArea, out byte[] area))
                {
                    try
                    {
                        component.SetFromMemoryArea(area);
                    }
                    catch (ResetToDefaultsException)
                    {
                        resetToDefaults = true;
                    }
                    catch (Exception ex)
                    {
                        rejected.Add(ex.Message);
                    }
                }
            }
            if (resetToDefaults)
            {
                foreach (ControllerSettingValue value in _settings.Values.Where(v => v.Component != null).OrderBy(v => v.Base.Index))
                {
                    value.Component.SetDefault();
                }
                ShowMessage(AppData.Instance.MultiLang.GetStringByID("settingsResetToDefaults"));
            }
            else if (rejected.Count > 0)
            {
                ShowMessage(AppData.Instance.MultiLang.GetStringByID("settingsSetToDefault") + Environment.NewLine + string.Join(Environment.NewLine, rejected));
            }
        }

        /// <summary>
        /// Builds the components, shows them when this session is displayed and updates the title.
        /// </summary>
        private void ShowSettings()
        {
            BuildComponents();
            if (AppData.Instance.Current == this)
            {
                AppData.Instance.SetDisplay(this);
                AppData.Instance.Main.ClickSession(Header);
            }
            _header?.Update();
        }

        /// <summary>
        /// Gives the components that ask for it their real-time update, unless a job started since
        /// the poll saw the state idle (the V2 log panel sets the state and would end that job's).
        /// </summary>
        private void RealTimeSettingsUpdate()
        {
            if (_currentState != SessionState.idle)
            {
                return;
            }
            foreach (ControllerSettingValue value in _settings.Values)
            {
                if ((value.Component != null) && value.Component.RealTimeUpdate())
                {
                    value.Component.RealTimeSettingsUpdate();
                }
            }
        }

        /// <summary>
        /// Enables the panels' buttons while nothing runs (state idle, or demoMode) and disables
        /// them otherwise.
        /// </summary>
        private void UpdateButtons()
        {
            bool free = (_currentState == SessionState.idle) || (_currentState == SessionState.demoMode);
            _fileOps?.SetButtonEnabled(free);
            _dataLogOps?.SetButtonEnabled(free);
            _dataLogOpsV2?.SetButtonEnabled(free);
            foreach (FirmwareLine line in FirmwareLines)
            {
                line.SetButtonEnabled(free);
            }
        }

        /// <summary>
        /// Forgets the firmware lines (the firmware component is being rebuilt).
        /// </summary>
        public void ResetFirmwareLines()
        {
            _firmwareLines = new List<FirmwareLine>();
        }

        /// <summary>
        /// Runs action on the UI thread (the header's dispatcher, else the application's) and
        /// waits for it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RunOnUi(Action action)
        {
            Dispatcher dispatcher = _header != null ? _header.Dispatcher : Application.Current?.Dispatcher;
            dispatcher?.Invoke(action);
        }

        /// <summary>
        /// Shows text to the user in a message box owned by the main window.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowMessage(string text)
        {
            RunOnUi(() => RichMessageBox.Show(AppData.Instance.Main, text));
        }

        #endregion

        #region Progress

        /// <summary>
        /// Shows the header's progress bar, when there is a header.
        /// </summary>
        /// <param name="min">Minimum value</param>
        /// <param name="max">Maximum value</param>
        /// <param name="text">Status text</param>
        public void ShowProgressBar(int min, int max, string text)
        {
            if (_uiAttached)
            {
                HeaderShowProgressBar(min, max, text);
            }
        }

        /// <summary>
        /// Hides the header's progress bar, when there is a header.
        /// </summary>
        public void HideProgressBar()
        {
            if (_uiAttached)
            {
                HeaderHideProgressBar();
            }
        }

        /// <summary>
        /// Moves the header's progress bar, when there is a header.
        /// </summary>
        private void SetProgress(int value)
        {
            if (_uiAttached)
            {
                HeaderSetProgress(value);
            }
        }

        /// <summary>
        /// Shows the header's progress bar on its dispatcher.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HeaderShowProgressBar(int min, int max, string text)
        {
            _header?.Dispatcher.Invoke(new Action(() => _header.ShowProgressBar(min, max, text)));
        }

        /// <summary>
        /// Hides the header's progress bar on its dispatcher.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HeaderHideProgressBar()
        {
            _header?.Dispatcher.Invoke(new Action(() => _header.HideProgressBar()));
        }

        /// <summary>
        /// Moves the header's progress bar on its dispatcher.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HeaderSetProgress(int value)
        {
            _header?.Dispatcher.Invoke(new Action(() => _header.SetProgress(value)));
        }

        #endregion

        #region Settings files

        /// <summary>
        /// Asks for a file name and saves every component's setting into it; errors are shown.
        /// </summary>
        public void SaveToFile()
        {
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.Filter = SettingsFileFilter();
            dialog.FileName = ToString();
            if (dialog.ShowDialog(AppData.Instance.Main) == true)
            {
                try
                {
                    SaveToFile(dialog.FileName);
                }
                catch (Exception ex)
                {
                    ShowMessage(AppData.Instance.MultiLang.GetStringByID("Error") + ": " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Asks for a settings file and loads it into the components; errors are shown.
        /// </summary>
        public void LoadFromFile()
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = SettingsFileFilter();
            if (dialog.ShowDialog(AppData.Instance.Main) == true)
            {
                try
                {
                    LoadFromFile(dialog.FileName);
                }
                catch (Exception ex)
                {
                    ShowMessage(AppData.Instance.MultiLang.GetStringByID("Error") + ": " + ex.Message);
                }
                AppData.Instance.UpdateDisabledSettings();
            }
        }

        /// <summary>
        /// Writes every component's StoreSetting, in Index order, into one Props file (Props.Write).
        /// </summary>
        /// <param name="path">The file</param>
        public void SaveToFile(string path)
        {
            SessionState previous = _currentState;
            SetCurrentState(SessionState.fileOp);
            try
            {
                Props props = new Props();
                foreach (ControllerSettingValue value in _settings.Values.OrderBy(v => v.Base.Index))
                {
                    value.Component?.StoreSetting(props);
                }
                using (StreamWriter writer = new StreamWriter(path))
                {
                    props.Write(writer);
                }
            }
            finally
            {
                SetCurrentState(previous);
            }
        }

        /// <summary>
        /// Reads a Props file and gives it to every component (LoadSetting(props, true)). A
        /// component that cannot take its value does not stop the others; their messages are
        /// thrown together, one a line, once all were tried.
        /// </summary>
        /// <param name="path">The file</param>
        public void LoadFromFile(string path)
        {
            SessionState previous = _currentState;
            SetCurrentState(SessionState.fileOp);
            List<string> errors = new List<string>();
            try
            {
                Props props;
                using (StreamReader reader = new StreamReader(path))
                {
                    props = Props.Read(reader);
                }
                foreach (ControllerSettingValue value in _settings.Values.OrderBy(v => v.Base.Index))
                {
                    try
                    {
                        value.Component?.LoadSetting(props, true);
                    }
                    catch (Exception ex)
                    {
                        errors.Add(ex.Message);
                    }
                }
            }
            finally
            {
                SetCurrentState(previous);
            }
            if (errors.Count > 0)
            {
                throw new Exception(string.Join(Environment.NewLine, errors));
            }
        }

        /// <summary>
        /// File dialog filter: settings files (*.txt) or all files.
        /// </summary>
        private static string SettingsFileFilter()
        {
            return AppData.Instance.MultiLang.GetStringByID("SetttingFiles") + " (*.txt)|*.txt|" + AppData.Instance.MultiLang.GetStringByID("Allfiles") + " (*.*)|*.*";
        }

        #endregion

        #region Firmware

        /// <summary>
        /// Installs version on the ESC (UI thread, state sendingFirmware set by the caller): its
        /// firmware code from the catalogue is sent by a worker thread with the header's progress
        /// bar; then the ESC is identified again and its settings shown, and the user is told the
        /// result. manualOK is taken for the callers and not used (they all pass false).
        /// </summary>
        /// <param name="version">The version to install</param>
        /// <param name="manualOK">Not used</param>
        public void UpdateEscFirmware(FirmwareVersion version, bool manualOK)
        {
            List<HexRecord> records;
            try
            {
                records = GetEscFirmware(version);
            }
            catch (Exception)
            {
                records = null;
            }
            if (records == null)
            {
                SetCurrentState(SessionState.idle);
                ShowMessage(AppData.Instance.MultiLang.GetStringByID("noFirmwareCode") + " " + version.CustomerVersionNumber);
                return;
            }

            SetCurrentState(SessionState.sendingFirmware);
            ShowProgressBar(0, 100, AppData.Instance.MultiLang.GetStringByID("UpdateFirmware"));
            Thread thread = new Thread(() => UpdateEscFirmwareThread(version, records));
            thread.Name = "ESC Firmware Thread";
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Sends the records, identifies the ESC again and reports. A failed send keeps the
        /// identity, so the user can try again.
        /// </summary>
        private void UpdateEscFirmwareThread(FirmwareVersion version, List<HexRecord> records)
        {
            bool sent = SendFirmware(records);
            bool identified = sent && Identify();
            HideProgressBar();
            if (sent)
            {
                RunOnUi(ShowSettings);
            }
            else
            {
                SetCurrentState(SessionState.idle);
            }

            if (identified)
            {
                ShowMessage(AppData.Instance.MultiLang.GetStringByID("firmwareUpdated") + " " + _currentFirmwareVersion.CustomerVersionNumber);
            }
            else if (sent)
            {
                ShowMessage(AppData.Instance.MultiLang.GetStringByID("firmwareUnknownAfterUpdate"));
            }
            else
            {
                ShowMessage(AppData.Instance.MultiLang.GetStringByID("firmwareUpdateFailed") + " " + version.CustomerVersionNumber);
            }
        }

        /// <summary>
        /// The ESC firmware of version as Intel HEX records, de-scrambled as UsbDeviceFirmware
        /// does (xor on data records, key 7, step 13, carried across records); null when the
        /// catalogue has no firmware code for the version.
        /// </summary>
        /// <param name="version">The firmware version</param>
        public List<HexRecord> GetEscFirmware(FirmwareVersion version)
        {
            FirmwareCode code = AppData.Instance.FirmwareCodeManager.GetCodeForVersion(version.VersionNumber);
            if (code == null)
            {
                return null;
            }
            List<HexRecord> records = HexRecord.CreateHexRecords(hex2bin(code.DslCode));
            byte sum = FirmwareXorKey;
            for (int i = 0; i < records.Count; i++)
            {
                if (records[i].Type == 0)
                {
                    sum = records[i].xor(sum, FirmwareXorStep);
                }
            }
            return records;
        }

        /// <summary>
        /// Flashes the ESC: ERASE_FLASH (ACK), every data record as PROGRAM_FLASH packets, each
        /// answered by PROGRAM_FL_REPORT for its address, then RESET (ACK). Moves the header's
        /// progress bar (0-100) when there is one. False at the first missing or wrong reply.
        /// </summary>
        /// <param name="records">The firmware, de-scrambled</param>
        public bool SendFirmware(List<HexRecord> records)
        {
            return SendExpectingAck(new Packet(PacketTypes.ERASE_FLASH))
                && SendRecords(records, PacketTypes.PROGRAM_FLASH, PacketTypes.PROGRAM_FL_REPORT)
                && SendExpectingAck(new Packet(PacketTypes.RESET));
        }

        /// <summary>
        /// Sends every data record as packets of type programType, each answered by replyType (a
        /// PROGRAM_FL_REPORT for the packet's own address), moving the header's progress bar
        /// (0-100) when there is one. False at the first missing or wrong reply.
        /// </summary>
        private bool SendRecords(List<HexRecord> records, PacketTypes programType, PacketTypes replyType)
        {
            List<Packet> packets = new List<Packet>();
            foreach (HexRecord record in records)
            {
                if (record.Type == 0)
                {
                    packets.AddRange(record.GeneratePackets(programType));
                }
            }

            for (int i = 0; i < packets.Count; i++)
            {
                Packet reply = _commDevice.WritePacketWithResponse(packets[i], Retries, Delay, Timeout);
                if ((reply == null) || (reply.PacketType != replyType)
                    || ((replyType == PacketTypes.PROGRAM_FL_REPORT) && (reply.DestAddr != packets[i].DestAddr)))
                {
                    return false;
                }
                SetProgress((i + 1) * 100 / packets.Count);
            }
            return true;
        }

        /// <summary>
        /// Installs the catalogue's firmware for this link (UI thread, from the main window): the
        /// entry whose data type is the link's (UsbDeviceFirmwareManager.Get(getDataType())), its
        /// bootloader and flash records sent by a worker thread in state updatingLink with the
        /// header's progress bar; the user is told the result.
        /// </summary>
        public void UpdateLinkFirmware()
        {
            UsbDeviceFirmware firmware = AppData.Instance.UsbDeviceFirmwareManager.Get(_commDevice.getDataType());
            List<HexRecord> records = null;
            try
            {
                if (firmware != null)
                {
                    records = firmware.GetBootloader(this);
                    records.AddRange(firmware.GetFlash(this));
                }
            }
            catch (Exception)
            {
                records = null;
            }
            if (records == null)
            {
                ShowMessage(AppData.Instance.MultiLang.GetStringByID("linkNoFirmware"));
                return;
            }

            SessionState previous = _currentState;
            SetCurrentState(SessionState.updatingLink);
            ShowProgressBar(0, 100, firmware.Name);
            Thread thread = new Thread(() =>
            {
                bool sent = SendLinkFirmware(records);
                HideProgressBar();
                SetCurrentState(previous);
                ShowMessage(AppData.Instance.MultiLang.GetStringByID(sent ? "linkFirmwareUpdated" : "linkFirmwareFailed"));
            });
            thread.Name = "Link Firmware Thread";
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Flashes the link: USB_ERASE_FLASH, every data record as USB_PROGRAM_FLASH packets, then
        /// USB_INSTALL_FLASH and USB_RESET_PROCESSOR, each answered by ACK. Moves the header's
        /// progress bar (0-100) when there is one. False at the first missing or wrong reply.
        /// </summary>
        /// <param name="records">The link firmware, de-scrambled</param>
        public bool SendLinkFirmware(List<HexRecord> records)
        {
            return SendExpectingAck(new Packet(PacketTypes.USB_ERASE_FLASH))
                && SendRecords(records, PacketTypes.USB_PROGRAM_FLASH, PacketTypes.ACK)
                && SendExpectingAck(new Packet(PacketTypes.USB_INSTALL_FLASH))
                && SendExpectingAck(new Packet(PacketTypes.USB_RESET_PROCESSOR));
        }

        /// <summary>
        /// Turns hex-encoded text into the text it encodes, two hex digits a character: the
        /// catalogue stores Intel HEX text this way ("3A3130" gives ":10").
        /// </summary>
        /// <param name="hex">Hex digit pairs</param>
        public string hex2bin(string hex)
        {
            StringBuilder text = new StringBuilder(hex.Length / 2);
            for (int i = 0; i + 1 < hex.Length; i += 2)
            {
                text.Append((char)Convert.ToByte(hex.Substring(i, 2), 16));
            }
            return text.ToString();
        }

        #endregion

        #region Data logs

        /// <summary>
        /// Downloads the first length bytes of the ESC's log memory (REQ_LOGGER_DATA, 8 bytes a
        /// packet, DestAddr = offset), moving the header's progress bar (0-100) when there is one.
        /// Null on a comm error; empty for length 0.
        /// </summary>
        /// <param name="length">Bytes to read</param>
        public byte[] QueryLoggedData(int length)
        {
            SessionState previous = _currentState;
            SetCurrentState(SessionState.reqLog);
            byte[] data = ReadLoggedData(0, length);
            SetCurrentState(previous);
            return data;
        }

        /// <summary>
        /// Downloads and parses the checked sessions of the V2 panel (UI thread): for each,
        /// SET_SESSION gives its offset and length in log memory, which is read and parsed with
        /// the logger's current calibration and the given factors. On a comm error the user is
        /// told and the sessions downloaded so far are returned.
        /// </summary>
        public List<Datalog_Session> QueryLoggedData(List<Datalog_Session.Datalog_Session_Header> headers, double currentFactor, double voltageFactor, double becVoltageFactor, Datalog_Session.TemperatureType tt, double temperatureConst)
        {
            List<Datalog_Session> sessions = new List<Datalog_Session>();
            SessionState previous = _currentState;
            SetCurrentState(SessionState.reqLog);
            ShowProgressBar(0, 100, "");
            int curCal = _commDevice.GetLoggerCurrentCalibration();
            foreach (Datalog_Session.Datalog_Session_Header header in headers.Where(h => h.IsChecked))
            {
                Packet request = new Packet(PacketTypes.SET_SESSION);
                request.SetBodyShort(header.Index, 0);
                request.SetChecksum();
                Packet reply = _commDevice.WritePacketWithResponse(request, Retries, Delay, Timeout);
                byte[] data = null;
                if ((reply != null) && (reply.PacketType == PacketTypes.SET_SESSION))
                {
                    data = ReadLoggedData((int)reply.GetBodyInt(0), (int)reply.GetBodyInt(4));
                }
                if (data == null)
                {
                    if (_uiAttached)
                    {
                        ShowMessage(AppData.Instance.MultiLang.GetStringByID("dowloadLogErr"));
                    }
                    break;
                }
                sessions.AddRange(Datalog_Session.ParseMultiSessionData(data, curCal, currentFactor, voltageFactor, becVoltageFactor, tt, temperatureConst));
            }
            HideProgressBar();
            SetCurrentState(previous);
            return sessions;
        }

        /// <summary>
        /// Empties the ESC's log memory (ERASE_LOGGER_DATA). Throws CommException when the ESC does
        /// not answer with ACK.
        /// </summary>
        public void EraseLoggedData()
        {
            SessionState previous = _currentState;
            SetCurrentState(SessionState.clearingLoggedData);
            bool erased = SendExpectingAck(new Packet(PacketTypes.ERASE_LOGGER_DATA));
            SetCurrentState(previous);
            if (!erased)
            {
                throw new CommException("The ESC did not confirm erasing the logged data");
            }
        }

        /// <summary>
        /// Reads length bytes of log memory from start, 8 a packet; null on a missing reply or one
        /// for another offset.
        /// </summary>
        private byte[] ReadLoggedData(int start, int length)
        {
            byte[] data = new byte[length];
            for (int offset = 0; offset < length; offset += PacketBodySize)
            {
                Packet request = new Packet(PacketTypes.REQ_LOGGER_DATA);
                request.DestAddr = start + offset;
                request.SetChecksum();
                Packet reply = _commDevice.WritePacketWithResponse(request, Retries, Delay, Timeout);
                if ((reply == null) || (reply.DestAddr != request.DestAddr))
                {
                    return null;
                }
                Array.Copy(reply.Body, 0, data, offset, Math.Min(PacketBodySize, length - offset));
                SetProgress((offset + PacketBodySize) * 100 / length);
            }
            return data;
        }

        #endregion

        /// <summary>
        /// Sends request and tells whether the reply is ACK.
        /// </summary>
        private bool SendExpectingAck(Packet request)
        {
            Packet reply = _commDevice.WritePacketWithResponse(request, Retries, Delay, Timeout);
            return (reply != null) && (reply.PacketType == PacketTypes.ACK);
        }

        /// <summary>
        /// The tab title: the controller's name, else the demo controller's, else the link's.
        /// </summary>
        public override string ToString()
        {
            if (_controller != null)
            {
                return _controller.Name;
            }
            if (_demoController != null)
            {
                return _demoController.Name;
            }
            return _commDevice.GetName();
        }
    }
}
