/*
 * Shows logged sessions as ScottPlot graphs in a WPF window with its own title bar, file menus and
 * unit settings. Sessions arrive through AddSessions or LoadDataFile and are listed in the
 * Sessions menu and the cbSessions combo box at the same index. A choice from either list ends in
 * ShowSession, which rebuilds the plot, the side panels and the axis setup from fresh DataSet
 * objects. Fourteen extra Y axes are created once in Setup and reused, each data set claiming one
 * by its Index, while X values are sample indexes shared by all. A click locks a crosshair on one
 * sample, and the trim menu items cut points before or after it. Unit and style choices live in
 * the shared AppData graph settings, are saved on each change and are applied by redrawing the
 * current session.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Ports;
using System.Linq;
using LanreTra.UserData;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Security.Policy;
using System.Text;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Color = System.Drawing.Color;
using Point = System.Windows.Point;

namespace LanreTra
{    
    /// <summary>
    /// Interaction logic for GraphViewerWindow.xaml
    /// </summary>
    public partial class GraphViewerWindow : Window
    {
        //user variables
        public string Esc
        {
            get
            {
                return _esc;
            }
            set
            {
                _esc = value;
            }
        }
        /// <summary>
        /// Stored in the log file: LoadDataFile replaces it unless the parser returns -1, and
        /// miEditPoleCount_Click replaces it from the motor form.
        /// </summary>
        public double GearRatio
        {
            get 
            {
                return _gearRatio;
            } 
            set 
            { 
                _gearRatio = value;
            }
        }
        public int NumPoles
        {
            get
            {
                return _numPoles;
            }
            set
            {
                _numPoles = value;
            }
        }
        public int Kv 
        {
            get
            {
                return _kv;
            }
            set
            {
                _kv = value; 
            }
        }
        /// <summary>
        /// Not read from or written to log files here; only this setter and the motor form change
        /// it, and its value seeds that form.
        /// </summary>
        public int PinonSize
        {
            get
            {
                return _pinonSize;
            }
            set
            {
                _pinonSize = value;
            }
        }
        /// <summary>
        /// Backed by _mainGearSize, the value passed to and filled from the motor form as its main
        /// gear.
        /// </summary>
        public int SpurSize
        {
            get
            {
                return _mainGearSize;
            }
            set
            {
                _mainGearSize = value;
            }
        }
        /// <summary>
        /// Counts the list last given to AddSessions; it is 0 after ClearSessions, which Setup runs
        /// while the window is built.
        /// </summary>
        public int NumSessions
        {
            get
            {
                return _sessions.Count;
            }
        }
        //graph stuff
        private List<Datalog_Session> _sessions;
        /// <summary>
        /// One index serves _sessions, the Sessions menu and cbSessions alike; the settings
        /// handlers redraw whatever this index names.
        /// </summary>
        private int _currentSessionNumber;
        private Datalog_Session _currentSession;
        /// <summary>
        /// Fourteen axes built in Setup; a data set's Index selects its axis, so Index has to stay
        /// within 0 to 13.
        /// </summary>
        private List<ScottPlot.Renderable.Axis> _axes;
        private List<DataSet> _dataSets;
        /// <summary>
        /// Set only while a click has locked a sample; the second click and ShowSession without
        /// keepShown both drop it.
        /// </summary>
        private ScottPlot.Plottable.Crosshair _crosshair;
        //misc. variables
        private string _esc = "";
        /// <summary>
        /// Raw bytes handed to the second constructor; read only when saving to a .debug.csv name,
        /// and null for windows opened empty.
        /// </summary>
        private byte[] _loggedData;
        /// <summary>
        /// False until a load or a successful save; trimming points sets it back to false, which
        /// makes the close paths ask to save.
        /// </summary>
        private bool _saved;
        /// <summary>
        /// Press position on the title bar of a maximized window; (0,0) means no press is pending,
        /// which Window_MouseMove checks.
        /// </summary>
        private Point _mouseDown = new Point(0, 0);
        /// <summary>
        /// Notes for the whole file, kept apart from each session's own Notes edited by
        /// btnSessionNotes_Click.
        /// </summary>
        private string _notes;
        /// <summary>
        /// File name without its folder, shown in the title bar and used to pre-fill the save
        /// dialog.
        /// </summary>
        private string _fileName;
        private int _pinonSize;
        private int _mainGearSize;
        private double _gearRatio;
        private int _numPoles;
        private int _kv;
        /// <summary>
        /// True while a clicked crosshair freezes the side panels; mouse moves then stop updating
        /// them.
        /// </summary>
        private bool _clickLock;
        
        /// <summary>
        /// Settings are loaded before InitializeComponent and Setup so CheckMenus ticks the stored
        /// choices. Defaults of 2 poles and a 1.0 ratio stand until a file or the motor form
        /// supplies others.
        /// </summary>
        public GraphViewerWindow() 
        {
            AppData.Instance.LoadGraphSettings();

            _notes = "";
            _esc = "";
            _loggedData = null;
            _numPoles = 2;
            _gearRatio = 1.0;
            _kv = 0;
            _clickLock = false;
            InitializeComponent();
            Setup();
        }
        /// <summary>
        /// Opens a window with data already in hand; loggedData is kept only for debug saves, and
        /// the sessions still have to be passed to AddSessions.
        /// </summary>
        public GraphViewerWindow(string notes, string esc, byte[] loggedData, int numPoles, double gearRatio, int kv)
        {
            AppData.Instance.LoadGraphSettings();

            _notes = notes;
            _esc = esc;
            _loggedData = loggedData;
            _numPoles = numPoles;
            _gearRatio = gearRatio;
            _kv = kv;
            InitializeComponent();
            Setup();
        }

        /// <summary>
        /// Has to run after InitializeComponent because it touches named controls; it builds the
        /// axis list that ShowSession, ShowAxis, SetAxisColor and SetAxisRange index into.
        /// </summary>
        private void Setup()
        {
            ClearSessions();
            this.MaxHeight = WindowHelpers.MaxHeight(this);
            this.MaxWidth = WindowHelpers.MaxWidth(this);

            //set the graph's layout
            plotGraph.Plot.Legend(enable: false, location: ScottPlot.Alignment.LowerCenter);
            // The same two gray shades are restored by SaveImage and miPrint_Click after their
            // white renders, so changing them means changing all three places.
            plotGraph.Plot.Style(figureBackground: Color.FromArgb(255, 200, 200, 200));
            plotGraph.Plot.Style(dataBackground: Color.FromArgb(255, 220, 220, 220));
            // The built-in Y axis stays hidden; every data set is drawn against one of the added
            // axes instead.
            plotGraph.Plot.YAxis.Hide(true);
            plotGraph.Plot.XAxis.Color(color: Color.White);
            // X values are sample indexes, and customTickFormatter turns them into time labels at
            // each render.
            plotGraph.Plot.XAxis.TickLabelFormat(customTickFormatter);
            plotGraph.Configuration.DoubleClickBenchmark = false;
            plotGraph.Configuration.RightClickDragZoom = true;

            _axes = new List<ScottPlot.Renderable.Axis>();
            //add axes to graph
            for(int i = 0; i < 14; i++)
            {
                // Even indexes go on the left edge and odd ones on the right, so 0 is left, 1
                // right, 2 left and so on through 13; all start hidden until a data set claims
                // one.
                _axes.Add(plotGraph.Plot.AddAxis(i % 2 == 0 ? ScottPlot.Renderable.Edge.Left : ScottPlot.Renderable.Edge.Right));
                _axes[i].IsVisible = false;
            }
            CheckMenus();

            // Not awaited: the constructor returns while the delayed maximize is still pending.
            RunStartupTimedEvent();
        }

        /// <summary>
        /// After a 250 ms delay on the UI thread, recomputes the size limits and maximizes the
        /// window; nothing waits for it.
        /// </summary>
        private async void RunStartupTimedEvent()
        {
            await Task.Delay(250);
            this.MaxHeight = WindowHelpers.MaxHeight(this);
            this.MaxWidth = WindowHelpers.MaxWidth(this);
            WindowState = WindowState.Maximized;
        }

        /// <summary>
        /// Refreshes the check marks of every settings group from AppData so the menus match the
        /// stored settings.
        /// </summary>
        private void CheckMenus()
        {
            CheckPower();
            CheckTemperature();
            CheckThickness();
            CheckCapactiy();
            CheckTimeScale();
            CheckSmoothing();
        }

        /// <summary>
        /// Replaces the list rather than clearing it, so a list handed to AddSessions earlier is
        /// left intact. Clearing cbSessions can raise SelectionChanged with index -1, which the
        /// range check in ShowSession ignores.
        /// </summary>
        public void ClearSessions()
        {
            _sessions = new List<Datalog_Session>();
            cbSessions.Items.Clear();
            miSessions.Items.Clear();
        }
        /// <summary>
        /// Keeps a reference to the caller's list instead of copying it. Menu items and combo items
        /// are added in list order, so position i means the same session in all three.
        /// </summary>
        public void AddSessions(List<Datalog_Session> sessions)
        {
            ClearSessions();
            _sessions = sessions;
            for(int i = 0; i < _sessions.Count; i++)
            {
                Datalog_Session session = _sessions[i];
                //add to menus
                MenuItem item = new MenuItem();
                // Borrows the style of miAbout so added items look like the built-in ones.
                item.Style = miAbout.Style;
                item.Header = session.ToString();
                // The index is read back by sessionClick.
                item.Tag = i;
                item.Click += sessionClick;
                miSessions.Items.Add(item);

                //add to dropdown
                ComboBoxItem cbitem = new ComboBoxItem();
                cbitem.Content = session.ToString();
                cbSessions.Items.Add(cbitem);
            }
        }
        /// <summary>
        /// Routes a menu choice through cbSessions: changing SelectedIndex raises
        /// cbSessions_SelectionChanged, which draws the session. Items whose Tag is not an int do
        /// nothing.
        /// </summary>
        void sessionClick(object sender, RoutedEventArgs e)
        {
            MenuItem item = sender as MenuItem;
            if (item != null && item.Tag != null)
            {
                int index = 0;
                if (item.Tag is int)
                {
                    index = (int)item.Tag;
                    cbSessions.SelectedIndex = index;
                }
            }
        }
        /// <summary>
        /// With a non-empty list this selects the first entry, and the SelectionChanged handler
        /// draws it.
        /// </summary>
        public void ShowFirstSession()
        {
            cbSessions.SelectedIndex = 0;
        }
        /// <summary>
        /// Rebuilds all that is shown for one session: clears the plot and side panels, makes new
        /// DataSet objects, assigns their axes and cutoff lines and sets the X range. With
        /// keepShown each data set's Visible flag carries over by Name; otherwise the crosshair and
        /// click lock are reset. Numbers out of range return before anything is cleared. Exceptions
        /// go to the console, and the session menu ticks are updated either way.
        /// </summary>
        public void ShowSession(int sessionNumber, bool keepShown = false)
        {
            if (_sessions == null || sessionNumber >= _sessions.Count || sessionNumber < 0)
                return;
            try
            {
                // Dictionary.Add throws if two data sets share a Name, and that exception reaches
                // the catch below.
                Dictionary<string, bool> shownStates = new Dictionary<string, bool>();
                if (_dataSets != null && keepShown)
                {
                    foreach (DataSet ds in _dataSets)
                    {
                        shownStates.Add(ds.Name, ds.Visible);
                    }
                }
                else
                    keepShown = false;
                _currentSessionNumber = sessionNumber;
                _currentSession = _sessions[sessionNumber];
                // Removes the plottables, including cutoff lines from the previous draw; the axes
                // made in Setup survive and are reset in the loop below.
                plotGraph.Plot.Clear();
                spGraphs.Children.Clear();

                _dataSets = DataSet.GetDataSetsFromSession(_currentSession, this);
                // All fourteen are hidden first so axes used by the previous session but not by
                // this one disappear.
                for (int i = 0; i < _axes.Count; i++)
                {
                    _axes[i].IsVisible = false;
                }
                foreach (DataSet ds in _dataSets)
                {
                    spGraphs.Children.Add(ds.Panel);
                    _axes[ds.Index].IsVisible = true;
                    _axes[ds.Index].Label(ds.Name);
                    _axes[ds.Index].TickLabelFormat(ds.AxisLabel);
                    // Both boundaries get the same range, so the view of this axis is held to the
                    // data set's BoundMin to BoundMax.
                    _axes[ds.Index].SetBoundary(ds.BoundMin, ds.BoundMax);
                    _axes[ds.Index].SetInnerBoundary(ds.BoundMin, ds.BoundMax);
                    //check for cutoff
                    if (ds.RawName.Equals("Battery Voltage") && _currentSession.VoltageCutoff > 5.0)
                    {
                        // Cutoffs are drawn only when set, the voltage one above 5.0 and the
                        // temperature ones above 0. The session value is multiplied by ds.Scale so
                        // the dashed line sits in the same units as the plotted data, in the data
                        // set's colour and the current line thickness.
                        ds.cutoffLine = plotGraph.Plot.AddHorizontalLine(_currentSession.VoltageCutoff * ds.Scale, ds.GraphColor, (int)AppData.Instance.GraphSettings.LineThickness, ScottPlot.LineStyle.Dash);
                        // Ties the line to the data set's own axis; the default index would place
                        // it against the hidden built-in Y axis.
                        ds.cutoffLine.YAxisIndex = _axes[ds.Index].AxisIndex;
                        // Keeps the user from dragging the reference line away.
                        ds.cutoffLine.DragEnabled = false;
                    }
                    else if (ds.RawName.Equals("Controller Temperature") && _currentSession.TemperatureCutoff > 0)
                    {
                        ds.cutoffLine = plotGraph.Plot.AddHorizontalLine(_currentSession.TemperatureCutoff * ds.Scale, ds.GraphColor, (int)AppData.Instance.GraphSettings.LineThickness, ScottPlot.LineStyle.Dash);
                        ds.cutoffLine.YAxisIndex = _axes[ds.Index].AxisIndex;
                        ds.cutoffLine.DragEnabled = false;
                    }
                    else if (ds.RawName.Equals("Motor Temperature") && _currentSession.MotorTempCutoff > 0)
                    {
                        ds.cutoffLine = plotGraph.Plot.AddHorizontalLine(_currentSession.MotorTempCutoff * ds.Scale, ds.GraphColor, (int)AppData.Instance.GraphSettings.LineThickness, ScottPlot.LineStyle.Dash);
                        ds.cutoffLine.YAxisIndex = _axes[ds.Index].AxisIndex;
                        ds.cutoffLine.DragEnabled = false;
                    }
                }
                // The X range runs from sample 0 to the Length of the first data set; the lengths
                // of the other sets play no part.
                if (_dataSets.Count > 0)
                    plotGraph.Plot.XAxis.SetBoundary(0, _dataSets[0].Length);
                // Visibility is restored by Name once the new data sets exist; names new to this
                // draw keep their default.
                if (keepShown)
                {                    
                    foreach (DataSet ds in _dataSets)
                    {
                        if (shownStates.ContainsKey(ds.Name))
                            ds.Visible = shownStates[ds.Name];
                    }
                }
                else
                {
                    // A fresh view drops the locked crosshair, so the next click starts a new one.
                    if (_crosshair != null)
                    {
                        _crosshair.IsVisible = false;
                        _crosshair = null;
                    }
                    _clickLock = false;
                    // miIndicator is enabled only while a crosshair is shown.
                    miIndicator.IsEnabled = false;
                }
                plotGraph.Refresh();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
            }
            // Runs even after an exception so the menu ticks follow _currentSessionNumber.
            CheckSession();
        }
        /// <summary>
        /// Unticks every session menu item, then ticks the one at _currentSessionNumber if the menu
        /// has that many items.
        /// </summary>
        private void CheckSession()
        {
            foreach (MenuItem item in miSessions.Items)
            {
                item.IsChecked = false;
            }
            if(miSessions.Items.Count > _currentSessionNumber)
            {
                MenuItem item = miSessions.Items[_currentSessionNumber] as MenuItem;
                if(item != null)
                    item.IsChecked = true;
            }
        }
        /// <summary>
        /// idx has to be within 0 to 13, the range of _axes.
        /// </summary>
        public void ShowAxis(int idx, bool show)
        {
            _axes[idx].IsVisible = show;
        }
        public void SetAxisColor(int axis, System.Drawing.Color color)
        {
            _axes[axis].Color(color);
        }        
        /// <summary>
        /// Applies both boundaries and a zoom-in limit of 8 to the axis picked by index.
        /// </summary>
        public void SetAxisRange(int axis, double min, double max)
        {
            _axes[axis].SetBoundary(min, max);
            _axes[axis].SetInnerBoundary(min, max);
            _axes[axis].SetZoomInLimit(8);
        }
        /// <summary>
        /// Turns an X position, a sample index, into a label by multiplying by the session's
        /// SampleTime, then formats it by the stored TimeScale, read at each render so a change of
        /// setting needs only a refresh. Without a session the raw position is shown; a TimeScale
        /// outside the three cases gives an empty label. With SampleTime 0.5 and position 151 the
        /// time is 75.5: seconds shows 75.5 and minutes shows 1:15.5.
        /// </summary>
        private string customTickFormatter(double position)
        {
            string ret = "";
            if (_currentSession != null)
            {
                double time = position * _currentSession.SampleTime;
                GraphTimeScale format = AppData.Instance.GraphSettings.TimeScale;
                switch (format)
                {
                    case GraphTimeScale.seconds:
                        ret += string.Format("{0:0.##}", Math.Round(time, 2));
                        break;
                    case GraphTimeScale.minutes:
                        // (int)time is taken before dividing, so this is whole-number division:
                        // 75.5 s gives 1 minute and a remainder of 15.5. After a minute count the
                        // seconds are padded to two digits, so 5.25 prints as 05.25.
                        int minutes = (int)time / 60;
                        double minutesFrac = time % 60;
                        if (minutes > 0)
                        {
                            ret += minutes.ToString() + ":";
                            ret += string.Format("{0:00.##}", Math.Round(minutesFrac, 2));
                        }
                        else
                        {
                            ret += string.Format("{0:0.##}", Math.Round(minutesFrac, 2));
                        }
                        break;
                    case GraphTimeScale.hours:
                        // Same pattern on an hour scale: 3725 s gives hours 1, minutes2 62 % 60 =
                        // 2 and seconds 5, shown as 1:2:05. The minute field is not padded.
                        int hours = (int)time / 3600;
                        int minutes2 = (int)(time / 60) % 60;
                        double seconds = (time % 60);
                        if (hours > 0)
                        {
                            ret += hours.ToString() + ":";
                        }
                        if (minutes2 > 0)
                        {
                            ret += minutes2.ToString() + ":";
                            ret += string.Format("{0:00.##}", Math.Round(seconds, 2));
                        }
                        else
                        {
                            ret += string.Format("{0:0.##}", Math.Round(seconds, 2));
                        }
                        break;
                    default:
                        break;
                }
            }
            else
                ret = position.ToString();
            return ret;
        }        
        /// <summary>
        /// Each click toggles the lock. The first click places a vertical-only crosshair at the
        /// rounded sample and freezes the panels there; the next click hides and drops it. Clicks
        /// left of sample 0 do nothing.
        /// </summary>
        private void plotGraph_MouseDown(object sender, MouseButtonEventArgs e)
        {
            double x = plotGraph.GetMouseCoordinates().x;
            // Rounding snaps to the nearest sample, so 41.6 selects sample 42.
            x = Math.Round(x);
            if (x >= 0)
            {

                if(_clickLock)
                {
                    _clickLock = false;
                    if (_crosshair != null)
                        _crosshair.IsVisible = false;
                    _crosshair = null;
                } else
                {
                    _clickLock = true;
                    if (_crosshair == null)
                    { 
                        // Created once per lock; the horizontal part and both position labels are
                        // turned off so only the vertical marker shows.
                        _crosshair = plotGraph.Plot.AddCrosshair(x, 0);
                        _crosshair.HorizontalLine.IsVisible = false;
                        _crosshair.HorizontalLine.PositionLabel = false;
                        _crosshair.VerticalLine.PositionLabel = false;
                    }
                    _crosshair.X = x;
                }
                miIndicator.IsEnabled = _crosshair != null && _crosshair.IsVisible;
                // Panels get the clicked index even on the unlocking click; an index at or past a
                // panel's Set.Length is skipped.
                foreach (UIElement ui in spGraphs.Children)
                {
                    DataSetPanel dsp = ui as DataSetPanel;
                    if (dsp != null)
                    {
                        if (x < dsp.Set.Length)
                        {
                            dsp.SetLinePostion((int)x);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Hovering moves the panels' readout only while unlocked, so a locked crosshair keeps its
        /// values.
        /// </summary>
        private void plotGraph_MouseMove(object sender, MouseEventArgs e)
        {
            if(!_clickLock)
            {
                double x = plotGraph.GetMouseCoordinates().x;
                x = Math.Round(x);
                if (x >= 0)
                {
                    foreach (UIElement ui in spGraphs.Children)
                    {
                        DataSetPanel dsp = ui as DataSetPanel;
                        if (dsp != null)
                        {
                            if (x < dsp.Set.Length)
                            {
                                dsp.SetMousePosition((int)x);
                            }
                        }
                    }
                }
            }
        }

        
        private void Window_Closing(object sender, CancelEventArgs e)
        {
        }


        /// <summary>
        /// Yes saves but leaves the window open, No closes without saving, and Cancel does nothing.
        /// Unlike the close button, this asks even when no session is loaded.
        /// </summary>
        private void ExitMenuItem_Click(object sender, RoutedEventArgs e)
        {
            if (_saved == false)
            {
                RichDialogResult result = RichMessageBox.Show(this, AppData.Instance.MultiLang.GetStringByID("savelogData"), AppData.Instance.MultiLang.GetStringByID("DataNotSaved"), RichMessageBoxButtons.YesNoCancel, RichMessageBoxIcon.Warning);
                if (result.Equals(RichDialogResult.Yes))
                {
                    SaveLog();
                }
                else if (result.Equals(RichDialogResult.No))
                    Close();
            }
            else
                Close();
        }

        #region title_bar
        
        /// <summary>
        /// Asks to save only when a session is shown and unsaved; otherwise closes straight away.
        /// </summary>
        private void CloseWindow_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            //close window
            if(_currentSession != null && _saved == false)
            {
                RichDialogResult result = RichMessageBox.Show(this, AppData.Instance.MultiLang.GetStringByID("savelogData"), AppData.Instance.MultiLang.GetStringByID("DataNotSaved"), RichMessageBoxButtons.YesNoCancel, RichMessageBoxIcon.Warning);
                if (result.Equals(RichDialogResult.Yes))
                {
                    SaveLog();
                } else if (result.Equals(RichDialogResult.No))
                    Close();
            } else
                Close();
        }
        /// <summary>
        /// A drag on a maximized window is deferred: the press point is stored and Window_MouseMove
        /// restores and drags once the pointer has moved far enough. A normal window drags at once.
        /// </summary>
        private void TitleBarBorder_MouseDown(object sender, MouseButtonEventArgs e)
        {
            //resize window down from maximized if needed
            if(e.LeftButton == MouseButtonState.Pressed)
            {
                if (WindowState == WindowState.Maximized)
                {
                    _mouseDown = e.GetPosition(this);
                    return;
                }
                else
                {
                    Window.GetWindow(this)?.DragMove();
                }

            }
        }
        /// <summary>
        /// Hover highlight for the window-control borders, light gray at 40% opacity, cleared on
        /// leave; senders other than Border are ignored.
        /// </summary>
        private void WindowControl_MouseEnter(object sender, MouseEventArgs e)
        {
            Border brd = sender as Border;
            if (brd != null)
            {
                brd.Background = new SolidColorBrush(Colors.LightGray) { Opacity = 0.4 };
            }
        }

        private void WindowControl_MouseLeave(object sender, MouseEventArgs e)
        {
            Border brd = sender as Border;
            if (brd != null)
            {
                brd.Background = System.Windows.Media.Brushes.Transparent;
            }
        }

        /// <summary>
        /// Toggles between maximized and normal; a minimized window is maximized.
        /// </summary>
        private void lblTitleBar_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            //toggle maximized
            if (WindowState == WindowState.Maximized)
            {
                WindowState = WindowState.Normal;
            }
            else
            {
                WindowState = WindowState.Maximized;
            }
        }

        private void MinimizedWindow(object sender, MouseButtonEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// Same toggle as the title double-click; Window_StateChanged swaps the Maximize and
        /// Restore borders so only the fitting one shows.
        /// </summary>
        private void RestoreWindow(object sender, MouseButtonEventArgs e)
        {
            //toggle maximized
            if (WindowState == WindowState.Maximized)
            {
                WindowState = WindowState.Normal;
            }
            else
            {
                WindowState = WindowState.Maximized;
            }
        }
        private void MaximizedWindow(object sender, MouseButtonEventArgs e)
        {
            //toggle maximized
            if (WindowState == WindowState.Maximized)
            {
                WindowState = WindowState.Normal;
            }
            else
            {
                WindowState = WindowState.Maximized;
            }
        }
        /// <summary>
        /// Maximized: limits recomputed, square corners, Restore shown and resizing off. Normal:
        /// corners rounded to 10, Maximize shown and resizing on. Minimized changes nothing here.
        /// </summary>
        private void Window_StateChanged(object sender, EventArgs e)
        {
            if (WindowState == WindowState.Maximized)
            {
                this.MaxHeight = WindowHelpers.MaxHeight(this);
                this.MaxWidth = WindowHelpers.MaxWidth(this);
                brdMain.CornerRadius = new CornerRadius(0);
                brdrMaximize.Visibility = Visibility.Collapsed;
                brdrRestore.Visibility = Visibility.Visible;
                ResizeMode = ResizeMode.NoResize;

            }
            else if (WindowState == WindowState.Normal)
            {
                brdrMaximize.Visibility = Visibility.Visible;
                brdrRestore.Visibility = Visibility.Collapsed;
                brdMain.CornerRadius = new CornerRadius(10);
                ResizeMode = ResizeMode.CanResize;
            }
        }

        /// <summary>
        /// Limits are recomputed on every move so they reflect the window's latest position.
        /// </summary>
        private void Window_LocationChanged(object sender, EventArgs e)
        {
            this.MaxHeight = WindowHelpers.MaxHeight(this);
            this.MaxWidth = WindowHelpers.MaxWidth(this);
        }
        #endregion
        #region File Menu
        /// <summary>
        /// Offers .csv and all files; the chosen path goes to LoadDataFile, whose result is not
        /// used here.
        /// </summary>
        private void miLoadData_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog ofd = new Microsoft.Win32.OpenFileDialog();
            ofd.Filter = AppData.Instance.MultiLang.GetStringByID("DataLogFiles") + " (*.csv)|*.csv|" + AppData.Instance.MultiLang.GetStringByID("Allfiles") + " (*.*)|*.*";
            ofd.FilterIndex = 1;
            ofd.RestoreDirectory = true;
            bool? result = ofd.ShowDialog();
            if (result == true)
            {
                LoadDataFile(ofd.FileName);
            }
        }

        /// <summary>
        /// Reads a multi-session log, hands its sessions to AddSessions, takes the file notes, the
        /// esc string and the motor values from it and shows the first session. Any failure shows a
        /// localized error box and returns false; state changed before the failure stays changed.
        /// </summary>
        private bool LoadDataFile(string path)
        {
            try
            {
                // Blank lines are removed before parsing, and the file is rewritten in place when
                // any were found. Errors in this step are ignored, so a file that cannot be
                // rewritten is still parsed as it is.
                try
                {
                    string[] lines = File.ReadAllLines(path, Encoding.ASCII);
                    List<string> newLines = new List<string>();
                    foreach(string s in lines)
                    {
                        if(s != string.Empty)
                        {
                            newLines.Add(s);
                        }
                    }
                    if(newLines.Count != lines.Length)
                    {
                        File.WriteAllLines(path, newLines.ToArray(), Encoding.ASCII);
                    }
                } catch { }

                using StreamReader sr = new StreamReader(path, Encoding.ASCII);
                string notes = null;
                string esc = null;

                int numPoles = -1;
                double gearRatio = -1;
                int kv = -1;
                // The parser fills the out values; a -1 for poles, ratio or KV leaves the window's
                // current value in place.
                AddSessions(Datalog_Session.ParseMultiSessionFile(this, sr, out notes, out esc, out numPoles, out gearRatio, out kv));
                _notes = notes.Trim();
                _esc = esc;
                if(numPoles != -1)
                    _numPoles = numPoles;
                if(gearRatio != -1)
                    _gearRatio = gearRatio;
                if(kv != -1)
                    _kv = kv;

                // A freshly loaded file counts as saved, so closing right away does not prompt.
                _saved = true;
                _fileName = new FileInfo(path).Name;
                lblTitleBar.Content = AppData.Instance.MultiLang.GetStringByID("TeldaRelDataLog") + " - " + _fileName;
                if (AppData.Instance.DebugMode)
                    lblTitleBar.Content += " - " + AppData.Instance.MultiLang.GetStringByID("DebugMode");
                ShowFirstSession();
                return true;
            } catch (Exception e) {
                RichMessageBox.Show(this, AppData.Instance.MultiLang.GetStringByID("logFileReadErr") + ":\n\n" + e.Message, AppData.Instance.MultiLang.GetStringByID("Error"), RichMessageBoxButtons.OK, RichMessageBoxIcon.Error);
                return false;
            }
        }
        private void miSaveData_Click(object sender, RoutedEventArgs e)
        {
            SaveLog();
        }
        /// <summary>
        /// Notes come first, and cancelling that dialog cancels the save. The file name then picks
        /// the format: a .debug.csv ending, in any letter case, writes the debug form and returns
        /// early, leaving _saved, _fileName and _notes as they were; any other name writes the
        /// normal multi-session file.
        /// </summary>
        private void SaveLog()
        {
            GraphViewerNotes dialog = new GraphViewerNotes(this, false);
            if (_notes != null && _notes.Trim() != "")
            {
                dialog.Notes = _notes;
            }
            bool? result = dialog.ShowDialog();
            if (result == true)
            {
                Microsoft.Win32.SaveFileDialog sfd = new Microsoft.Win32.SaveFileDialog();
                // The debug filter is offered only in debug mode with sessions loaded, but a typed
                // .debug.csv name takes the debug path in any mode.
                if(AppData.Instance.DebugMode && _sessions != null && _sessions.Count > 0)
                {
                    sfd.Filter = AppData.Instance.MultiLang.GetStringByID("DataLogFiles") + " (*.csv)|*.csv|" + AppData.Instance.MultiLang.GetStringByID("DebugDataLogFiles") + " (*.debug.csv)|*.debug.csv|" + AppData.Instance.MultiLang.GetStringByID("Allfiles") + " (*.*)|*.*";
                } else
                {
                    sfd.Filter = AppData.Instance.MultiLang.GetStringByID("DataLogFiles") + " (*.csv)|*.csv|" + AppData.Instance.MultiLang.GetStringByID("Allfiles") + " (*.*)|*.*";
                }
                sfd.FilterIndex = 1;
                sfd.RestoreDirectory = true;
                if(_fileName != null && _fileName != "")
                    sfd.FileName = _fileName;
                result = sfd.ShowDialog();
                if (result == true)
                {
                    string path = sfd.FileName;
                    if(sfd.FileName.ToUpper().EndsWith(".DEBUG.CSV"))
                    {
                        // Raw bytes from the constructor are written as they came; without them, a
                        // header line with _esc is followed by each session's debug text in list
                        // order.
                        if(_loggedData != null)
                        {
                            Datalog_Session.StoreDebugLogFile(sfd.FileName, _loggedData, _esc);
                        }
                        else
                        {
                            string s = "Log From " + _esc + Environment.NewLine + Environment.NewLine;
                            foreach(Datalog_Session session in _sessions)
                            {
                                s += session.GetDebugLogFile();
                            }
                            File.WriteAllText(sfd.FileName, s);
                        }
                        return;
                    }
                    try
                    {
                        using StreamWriter sw = new StreamWriter(path, false, Encoding.ASCII);
                        // Writes every session with the notes just entered rather than the old
                        // _notes, along with _esc and the motor values.
                        Datalog_Session.StoreMultiSessionFile(sw, _sessions, dialog.Notes, _esc, _numPoles, _gearRatio, _kv);
                        sw.Flush();
                        sw.Close();
                        _saved = true;
                        _fileName = new FileInfo(sfd.FileName).Name;
                        lblTitleBar.Content = AppData.Instance.MultiLang.GetStringByID("TeldaRelDataLog") + " - " + _fileName;
                        if (AppData.Instance.DebugMode)
                            lblTitleBar.Content += " - " + AppData.Instance.MultiLang.GetStringByID("DebugMode");
                    } catch (Exception ex) { 
                        RichMessageBox.Show(this, AppData.Instance.MultiLang.GetStringByID("logFileWriteErr") + ":\n\n" + ex.Message, AppData.Instance.MultiLang.GetStringByID("Error"), RichMessageBoxButtons.OK, RichMessageBoxIcon.Error);
                    }
                    // Stored even when writing failed, so the edited notes are kept.
                    _notes = dialog.Notes;
                    plotGraph.Refresh();
                    
                }
            }
        }
        /// <summary>
        /// Edits only the in-memory file notes; they reach disk on the next save and do not change
        /// _saved.
        /// </summary>
        private void miViewNotes_Click(object sender, RoutedEventArgs e)
        {
            GraphViewerNotes dialog = new GraphViewerNotes(this, false);
            dialog.Notes = _notes;
            bool? result = dialog.ShowDialog();
            if (result == true)
            {
                _notes = dialog.Notes;
            }
        }
        private void miExportImage_Click(object sender, RoutedEventArgs e)
        {
            
        }
        /// <summary>
        /// Each size item asks for a PNG path and renders at a fixed pixel size: 3840x2160 here,
        /// then 2560x1440, 1920x1080 and 1280x720.
        /// </summary>
        private void mi4x_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.SaveFileDialog sfd = new Microsoft.Win32.SaveFileDialog();
            sfd.Filter = "PNG Image (*.png)|*.png";
            bool? result = sfd.ShowDialog();
            if (result == true)
            {
                SaveImage(sfd.FileName, 3840, 2160);
            }
        }
        private void mi1440p_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.SaveFileDialog sfd = new Microsoft.Win32.SaveFileDialog();
            sfd.Filter = "PNG Image (*.png)|*.png";
            bool? result = sfd.ShowDialog();
            if (result == true)
            {
                SaveImage(sfd.FileName, 2560, 1440);
            }
        }

        private void mi1080p_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.SaveFileDialog sfd = new Microsoft.Win32.SaveFileDialog();
            sfd.Filter = "PNG Image (*.png)|*.png";
            bool? result = sfd.ShowDialog();
            if (result == true)
            {
                SaveImage(sfd.FileName, 1920, 1080);
            }
        }

        private void mi720p_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.SaveFileDialog sfd = new Microsoft.Win32.SaveFileDialog();
            sfd.Filter = "PNG Image (*.png)|*.png";
            bool? result = sfd.ShowDialog();
            if (result == true)
            {
                SaveImage(sfd.FileName, 1280, 720);
            }
        }
        /// <summary>
        /// Renders at x by y pixels on white backgrounds for export, then restores the on-screen
        /// grays set in Setup.
        /// </summary>
        private void SaveImage(string filePath, int x = 1920, int y = 1080)
        {
            //first, set the background to white
            plotGraph.Plot.Style(figureBackground: Color.White);
            plotGraph.Plot.Style(dataBackground: Color.White);

            //then, save the image.
            using Bitmap bmp = plotGraph.Plot.Render(x, y);
            bmp.Save(filePath, ImageFormat.Png);

            //lastly, revert the style;
            plotGraph.Plot.Style(figureBackground: Color.FromArgb(255, 200, 200, 200));
            plotGraph.Plot.Style(dataBackground: Color.FromArgb(255, 220, 220, 220));
        }
        /// <summary>
        /// Prints the graph on one landscape page at a fixed size, with white backgrounds during
        /// the render and the grays restored afterwards.
        /// </summary>
        private void miPrint_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.PrintDialog printDialog = new System.Windows.Controls.PrintDialog();
            bool? result = printDialog.ShowDialog();
            if(result == true)
            {
                printDialog.PrintTicket.PageOrientation = System.Printing.PageOrientation.Landscape;

                Console.WriteLine("PD Resolution: (" + printDialog.PrintTicket.PageResolution.X + ", " + printDialog.PrintTicket.PageResolution.Y + ")");
                //first, set the background to white
                plotGraph.Plot.Style(figureBackground: Color.White);
                plotGraph.Plot.Style(dataBackground: Color.White);
                using Bitmap rendered = plotGraph.Plot.Render(2016, 1536);
                BitmapImage bmp = ToBitmapImage(rendered);

                DrawingVisual dv = new DrawingVisual();

                using (DrawingContext dc = dv.RenderOpen())
                {
                    dc.DrawImage(bmp, new Rect
                    {
                        Width = 1008,
                        Height = 768,
                        X = 24,
                        Y = 24
                    });
                }

                printDialog.PrintVisual(dv, "Datalog Graph");

                //lastly, revert the style;
                plotGraph.Plot.Style(figureBackground: Color.FromArgb(255, 200, 200, 200));
                plotGraph.Plot.Style(dataBackground: Color.FromArgb(255, 220, 220, 220));
            }
        }

        /// <summary>
        /// Converts a System.Drawing bitmap to a WPF image by encoding it as BMP into a memory
        /// stream and giving that stream to the BitmapImage between BeginInit and EndInit. Used by
        /// printing and clipboard copy.
        /// </summary>
        public BitmapImage ToBitmapImage(Bitmap bitmap, System.Windows.Media.Imaging.Rotation rotation = System.Windows.Media.Imaging.Rotation.Rotate0)
        {
            var bitmapImage = new BitmapImage();

            bitmapImage.BeginInit();

            MemoryStream memoryStream = new MemoryStream();

            bitmap.Save(memoryStream, ImageFormat.Bmp);

            // Save leaves the position at the end of the stream; the rewind lets decoding start at
            // the first byte.
            memoryStream.Seek(0, System.IO.SeekOrigin.Begin);

            bitmapImage.StreamSource = memoryStream;

            bitmapImage.Rotation = rotation;

            bitmapImage.EndInit();

            return bitmapImage;
        }
        /// <summary>
        /// System.Drawing print handler: copies the plot so the visible one is not resized or
        /// restyled, sizes the copy to the margin width and half that height, for example 800 by
        /// 400, and draws it at the top-left margin.
        /// </summary>
        private void PrintPage(object sender, System.Drawing.Printing.PrintPageEventArgs e)
        {
            var width = e.MarginBounds.Width;
            var height = (int)(e.MarginBounds.Width * 0.5);
            var plt = plotGraph.Plot.Copy();
            plt.Resize(width, height);
            plt.Style(figureBackground: Color.White);

            using (var bmp = plt.Render())
            {
                e.Graphics.DrawImage(bmp, e.MarginBounds.Left, e.MarginBounds.Top);
            }
        }

        /// <summary>
        /// Opens the motor and gearing form seeded with the current values; on OK all five values
        /// are replaced and the session is redrawn keeping which data sets are shown. Any other
        /// result changes nothing.
        /// </summary>
        private void miEditPoleCount_Click(object sender, RoutedEventArgs e)
        {
            SettingComponents.MotorAndGearingForm mgf = new SettingComponents.MotorAndGearingForm(_gearRatio, _pinonSize, _mainGearSize, false, _kv, _numPoles, 9999999, 9999.0, "gvmagf");
            mgf.ShowDialog();
            if (mgf.Result == LanreTra.DialogResult.OK)
            {
                _gearRatio = mgf.GearRatio;
                _kv = mgf.MotorKV;
                _numPoles = mgf.PoleCount;
                _pinonSize = mgf.Pinion;
                _mainGearSize = mgf.MainGear;
                ShowSession(_currentSessionNumber, true);
            }
        }

        /// <summary>
        /// Copies a 2550x1440 render with the on-screen gray backgrounds; unlike the exports, no
        /// white swap happens.
        /// </summary>
        private void miCopyImage_Click(object sender, RoutedEventArgs e)
        {
            using var bitmap = plotGraph.Plot.Render(2550, 1440);

            Clipboard.SetImage(ToBitmapImage(bitmap));
        }
        #endregion

        #region Settings Menu
        /// <summary>
        /// The colour dialog's choices reach the settings only on OK; they are then saved and the
        /// graph is redrawn with current visibility.
        /// </summary>
        private void miChangeColors_Click(object sender, RoutedEventArgs e)
        {
            GraphViewerColorPicker dialog = new GraphViewerColorPicker();
            bool? result = dialog.ShowDialog();
            if (result == true)
            {

                dialog.SaveValues();
                AppData.Instance.SaveGraphSettings();
                ShowSession(_currentSessionNumber, true);
            }
        }

        #region Temperature
        /// <summary>
        /// Each unit handler keeps the same order: set the value, save settings, refresh the ticks
        /// in its menu, then redraw keeping visibility so the data sets are rebuilt in the new
        /// unit.
        /// </summary>
        private void miCelsius_Click(object sender, RoutedEventArgs e)
        {
            AppData.Instance.GraphSettings.Temperature = GraphTemperature.celsius;
            AppData.Instance.SaveGraphSettings();
            CheckTemperature();
            ShowSession(_currentSessionNumber, true);
        }
        private void miFahrenheit_Click(object sender, RoutedEventArgs e)
        {
            AppData.Instance.GraphSettings.Temperature = GraphTemperature.fahrenheit;
            AppData.Instance.SaveGraphSettings();
            CheckTemperature();
            ShowSession(_currentSessionNumber, true);
        }
        private void miKelvin_Click(object sender, RoutedEventArgs e)
        {
            AppData.Instance.GraphSettings.Temperature = GraphTemperature.kelvin;
            AppData.Instance.SaveGraphSettings();
            CheckTemperature();
            ShowSession(_currentSessionNumber, true);
        }
        private void miRankine_Click(object sender, RoutedEventArgs e)
        {
            AppData.Instance.GraphSettings.Temperature = GraphTemperature.rankine;
            AppData.Instance.SaveGraphSettings();
            CheckTemperature();
            ShowSession(_currentSessionNumber, true);
        }
        /// <summary>
        /// Ticks the one item matching the stored value; a value outside these four leaves all
        /// unticked.
        /// </summary>
        private void CheckTemperature()
        {
            miCelsius.IsChecked = AppData.Instance.GraphSettings.Temperature == GraphTemperature.celsius;
            miFahrenheit.IsChecked = AppData.Instance.GraphSettings.Temperature == GraphTemperature.fahrenheit;
            miKelvin.IsChecked = AppData.Instance.GraphSettings.Temperature == GraphTemperature.kelvin;
            miRankine.IsChecked = AppData.Instance.GraphSettings.Temperature == GraphTemperature.rankine;
        }
        #endregion

        #region TimeScale
        /// <summary>
        /// The time scale affects only tick labels, which customTickFormatter reads at render time,
        /// so a refresh replaces the full redraw.
        /// </summary>
        private void miSeconds_Click(object sender, RoutedEventArgs e)
        {
            AppData.Instance.GraphSettings.TimeScale = GraphTimeScale.seconds;
            AppData.Instance.SaveGraphSettings();
            CheckTimeScale();
            plotGraph.Refresh();
        }
        private void miMinutes_Click(object sender, RoutedEventArgs e)
        {
            AppData.Instance.GraphSettings.TimeScale = GraphTimeScale.minutes;
            AppData.Instance.SaveGraphSettings();
            CheckTimeScale();
            plotGraph.Refresh();
        }
        private void miHours_Click(object sender, RoutedEventArgs e)
        {
            AppData.Instance.GraphSettings.TimeScale = GraphTimeScale.hours;
            AppData.Instance.SaveGraphSettings();
            CheckTimeScale();
            plotGraph.Refresh();
        }
        private void CheckTimeScale()
        {
            miSeconds.IsChecked = AppData.Instance.GraphSettings.TimeScale == GraphTimeScale.seconds;
            miMinutes.IsChecked = AppData.Instance.GraphSettings.TimeScale == GraphTimeScale.minutes;
            miHours.IsChecked = AppData.Instance.GraphSettings.TimeScale == GraphTimeScale.hours;
        }
        #endregion

        #region Capacity
        private void miAmpHours_Click(object sender, RoutedEventArgs e)
        {
            AppData.Instance.GraphSettings.Capacity = GraphCapacity.ampHours;
            AppData.Instance.SaveGraphSettings();
            CheckCapactiy();
            ShowSession(_currentSessionNumber, true);
        }
        private void miMilliampHours_Click(object sender, RoutedEventArgs e)
        {
            AppData.Instance.GraphSettings.Capacity = GraphCapacity.milliampHours;
            AppData.Instance.SaveGraphSettings();
            CheckCapactiy();
            ShowSession(_currentSessionNumber, true);
        }
        private void miWattHours_Click(object sender, RoutedEventArgs e)
        {
            AppData.Instance.GraphSettings.Capacity = GraphCapacity.wattHours;
            AppData.Instance.SaveGraphSettings();
            CheckCapactiy();
            ShowSession(_currentSessionNumber, true);
        }
        private void CheckCapactiy()
        {
            miAmpHours.IsChecked = AppData.Instance.GraphSettings.Capacity == GraphCapacity.ampHours;
            miMilliampHours.IsChecked = AppData.Instance.GraphSettings.Capacity == GraphCapacity.milliampHours;
            miWattHours.IsChecked = AppData.Instance.GraphSettings.Capacity == GraphCapacity.wattHours;
        }
        #endregion

        #region Thickness
        /// <summary>
        /// Thickness also sets the width of the cutoff lines in ShowSession, which the redraw
        /// rebuilds.
        /// </summary>
        private void miGtNormal_Click(object sender, RoutedEventArgs e)
        {
            AppData.Instance.GraphSettings.LineThickness = GraphLineThickness.Normal;
            AppData.Instance.SaveGraphSettings();
            CheckThickness();
            ShowSession(_currentSessionNumber, true);
        }
        private void mGtThick_Click(object sender, RoutedEventArgs e)
        {
            AppData.Instance.GraphSettings.LineThickness = GraphLineThickness.Thick;
            AppData.Instance.SaveGraphSettings();
            CheckThickness();
            ShowSession(_currentSessionNumber, true);
        }
        private void miGtThicc_Click(object sender, RoutedEventArgs e)
        {
            AppData.Instance.GraphSettings.LineThickness = GraphLineThickness.Thicc;
            AppData.Instance.SaveGraphSettings();
            CheckThickness();
            ShowSession(_currentSessionNumber, true);
        }
        private void CheckThickness()
        {
            miGtNormal.IsChecked = AppData.Instance.GraphSettings.LineThickness == GraphLineThickness.Normal;
            miGtThick.IsChecked = AppData.Instance.GraphSettings.LineThickness == GraphLineThickness.Thick;
            miGtThicc.IsChecked = AppData.Instance.GraphSettings.LineThickness == GraphLineThickness.Thicc;
        }
        #endregion

        #region Power
        private void miPowerWatts_Click(object sender, RoutedEventArgs e)
        {
            AppData.Instance.GraphSettings.Power = GraphPower.watts;
            AppData.Instance.SaveGraphSettings();
            CheckPower();
            ShowSession(_currentSessionNumber, true);
        }
        private void miPowerKiloWatts_Click(object sender, RoutedEventArgs e)
        {
            AppData.Instance.GraphSettings.Power = GraphPower.kilowatts;
            AppData.Instance.SaveGraphSettings();
            CheckPower();
            ShowSession(_currentSessionNumber, true);
        }
        private void mihorsepower_Click(object sender, RoutedEventArgs e)
        {
            AppData.Instance.GraphSettings.Power = GraphPower.horsepower;
            AppData.Instance.SaveGraphSettings();
            CheckPower();
            ShowSession(_currentSessionNumber, true);
        }
        private void CheckPower()
        {
            miPowerWatts.IsChecked = AppData.Instance.GraphSettings.Power == GraphPower.watts;
            miPowerKiloWatts.IsChecked = AppData.Instance.GraphSettings.Power == GraphPower.kilowatts;
            mihorsepower.IsChecked = AppData.Instance.GraphSettings.Power == GraphPower.horsepower;
        }
        #endregion

        #region Smoothing
        private void miGsDisabled_Click(object sender, RoutedEventArgs e)
        {
            AppData.Instance.GraphSettings.Smoothing = GraphSmoothing.disabled;
            AppData.Instance.SaveGraphSettings();
            CheckSmoothing();
            ShowSession(_currentSessionNumber, true);
        }
        private void miGsLow_Click(object sender, RoutedEventArgs e)
        {
            AppData.Instance.GraphSettings.Smoothing = GraphSmoothing.low;
            AppData.Instance.SaveGraphSettings();
            CheckSmoothing();
            ShowSession(_currentSessionNumber, true);
        }
        private void miGsHigh_Click(object sender, RoutedEventArgs e)
        {
            AppData.Instance.GraphSettings.Smoothing = GraphSmoothing.high;
            AppData.Instance.SaveGraphSettings();
            CheckSmoothing();
            ShowSession(_currentSessionNumber, true);
        }
        private void CheckSmoothing()
        {
            miGsDisabled.IsChecked = AppData.Instance.GraphSettings.Smoothing == GraphSmoothing.disabled;
            miGsLow.IsChecked = AppData.Instance.GraphSettings.Smoothing == GraphSmoothing.low;
            miGsHigh.IsChecked = AppData.Instance.GraphSettings.Smoothing == GraphSmoothing.high;
        }
        #endregion

        /// <summary>
        /// Resets and saves all graph settings, then redraws without keepShown, so visibility, the
        /// crosshair and the click lock reset too.
        /// </summary>
        private void miResetSettings_Click(object sender, RoutedEventArgs e)
        {
            if(RichMessageBox.Show(this, "Are you sure you want to reset all settings to the defaults?", "Are you sure?", RichMessageBoxButtons.YesNo) == RichDialogResult.Yes)
            {
                AppData.Instance.GraphSettings.SetDefaults();
                AppData.Instance.SaveGraphSettings();
                ShowSession(_currentSessionNumber, false);
            }
        }
        #endregion

        #region Help Menu
        /// <summary>
        /// ScottPlot's own help window, shown modally.
        /// </summary>
        private void miViewHelp_Click(object sender, RoutedEventArgs e)
        {
            ScottPlot.WPF.HelpWindow hw = new ScottPlot.WPF.HelpWindow();
            hw.ShowDialog();
        }

        private void miAbout_Click(object sender, RoutedEventArgs e)
        {
            GraphViewer_About about = new GraphViewer_About();
            about.ShowDialog();
        }

        #endregion

        /// <summary>
        /// Completes the deferred drag from TitleBarBorder_MouseDown. Once the pointer is more than
        /// 60 units below the press point and within 120 units sideways, the window is restored,
        /// placed so the pointer keeps its relative spot and dragged. Any exception, such as from
        /// DragMove when the button is already up, is swallowed.
        /// </summary>
        private void Window_MouseMove(object sender, MouseEventArgs e)
        {
            try { 
                if (WindowState == WindowState.Maximized)
                {
                    if (_mouseDown.X > 0 && _mouseDown.Y > 0)
                    {

                        double xOffset = WindowHelpers.CurrentScreen(this).Bounds.Location.X;
                        Point temp = e.GetPosition(this);
                        if (temp.Y > _mouseDown.Y + 60 && (Math.Abs(_mouseDown.X - temp.X) <= 120))
                        {
                            double mW = this.MaxWidth;
                            WindowState = WindowState.Normal;
                            // With MaxWidth 1920, a press at X 960 and a normal Width of 1000, the
                            // left edge lands 500 units left of the pointer, keeping it at the
                            // same half of the title. Top keeps the pointer as far below the top
                            // edge as at the press.
                            Left = xOffset + (temp.X - (_mouseDown.X / mW) * Width);
                            Top = temp.Y - _mouseDown.Y;
                            Window.GetWindow(this)?.DragMove();
                            // Resetting the press point makes this run once per press.
                            _mouseDown = new Point(0, 0);
                        }
                    }
                }
            }
            catch (Exception)
            {
                
            }
        }
        /// <summary>
        /// Releasing anywhere cancels a pending deferred drag.
        /// </summary>
        private void Window_MouseUp(object sender, MouseButtonEventArgs e)
        {
            _mouseDown = new Point(0, 0);
        }

        /// <summary>
        /// Every session switch, from the combo box, the Sessions menu or ShowFirstSession, draws
        /// with keepShown false.
        /// </summary>
        private void cbSessions_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ShowSession(cbSessions.SelectedIndex, false);
        }

        private void miRemoveBefore_Click(object sender, RoutedEventArgs e)
        {
            // Takes the X of the locked crosshair as the number of leading points to drop from the
            // current session, after a confirmation.
            Console.WriteLine("Crosshair.x = " + _crosshair.X.ToString());
            RichDialogResult result = RichMessageBox.Show(this, "Are you sure you want to remove the first " + ((int)_crosshair.X).ToString() + " points?", "Are you Sure?", RichMessageBoxButtons.YesNo);
            if (result.Equals(RichDialogResult.Yes))
            {
                // _crosshair.X is a whole number from the click, so this removes exactly that many
                // points and the sample under the crosshair becomes index 0. With X = 120, points
                // 0 to 119 are removed. A crosshair past the end removes every point.
                for (int i = 0; i < _crosshair.X && _sessions[_currentSessionNumber].Points.Count > 0; i++)
                {
                    _sessions[_currentSessionNumber].Points.RemoveAt(0);
                }
                // Marks the file unsaved and redraws without keepShown, which also drops the
                // crosshair.
                _saved = false;
                ShowSession(_currentSessionNumber, false);
            }
        }

        /// <summary>
        /// Removes from the crosshair's sample to the end, that sample included. With 500 points
        /// and X at 120, numPoints is 380, indexes 120 to 499 go and 120 points remain. A crosshair
        /// at or past the end gives 0 or less and nothing is removed.
        /// </summary>
        private void miRemoveAfter_Click(object sender, RoutedEventArgs e)
        {
            int size = _sessions[_currentSessionNumber].Points.Count;
            int startPoint = (int)_crosshair.X;
            int numPoints = size - startPoint;
            RichDialogResult result = RichMessageBox.Show(this, "Are you sure you want to remove the last " + numPoints.ToString() + " points?", "Are you Sure?", RichMessageBoxButtons.YesNo);
            if (result.Equals(RichDialogResult.Yes))
            {
                for(int i = 0; i < numPoints; i++)
                {
                    // Removing at startPoint each time works because every removal shifts the next
                    // point into that slot.
                    _sessions[_currentSessionNumber].Points.RemoveAt(startPoint);
                }
                _saved = false;
                ShowSession(_currentSessionNumber, false);
            }
        }
        #region Session Notes Buttons
        /// <summary>
        /// Edits the shown session's own notes, trimmed on OK; _saved is left as it was.
        /// </summary>
        private void btnSessionNotes_Click(object sender, RoutedEventArgs e)
        {
            GraphViewerNotes dialog = new GraphViewerNotes(this, false);
            dialog.Notes = _currentSession.Notes;
            bool? result = dialog.ShowDialog();
            if (result == true)
            {
                _currentSession.Notes = dialog.Notes.Trim();
            }
        }
        #endregion
    }
}
