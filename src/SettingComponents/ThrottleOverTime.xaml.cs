using LanreTra.ProductData;
using LanreTra.SettingComponents.DynamicCurveClasses;
using LanreTra.Structures;
using Microsoft.Win32;
using System;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace LanreTra.SettingComponents
{
    /// <summary>
    /// Interaction logic for ThrottleOverTime.xaml
    /// </summary>
    public partial class ThrottleOverTime : UserControl
    {
        private ThrottleOverTimeComponent _component;

        string _name;

        private int _maxValue;

        private DynamicCurveClasses.ControlPointList _controlPoints;

        private bool _lButtonDown;

        private bool _fillBackground;

        private Brush _backgroundColor;
        private Brush _dividerColor;
        private Brush _lineColor;
        private Brush _dotColor;

        private ThrottleOverTimeGraph _graph;

        private DynamicCurveOverlay _overlay;

        bool _init;

        /// <summary>
        /// Seconds spanned by the graph. It stays 0 until a time scale with a tag is chosen, so
        /// hover readouts show 0 s until then.
        /// </summary>
        double _timeOfGraph;

        public ThrottleOverTime(ThrottleOverTimeComponent component)
        {
            _component = component;
            _fillBackground = true;
            InitializeComponent();
            // UpdateLabels ignores calls until this is set, so it must come after
            // InitializeComponent has created the named elements.
            _init = true;
            _timeOfGraph = 0;

            Setup();

            LocalizeForm();
            // SetDefault clears the curve and redraws, so it needs both _controlPoints and _graph
            // from Setup.
            SetDefault();
        }

        private void Setup()
        {
            //Sets the max value of the curve.
            _maxValue = 65534;
            //Setting up the curve data and the interpolation.
            _controlPoints = new ControlPointList(cbInterType, _component.Setting.Base.DataSize - 2, _maxValue, _component.Setting.Base.DataType);
            //Setting up options that are used by this component
            _backgroundColor = Brushes.Black;
            _dividerColor = Brushes.White;
            _lineColor = Brushes.Red;
            _dotColor = Brushes.Red;
            //This goes through the options and set the respective items.
            foreach (ControllerSettingOption option in _component.Setting.Base.Options.OrderBy(o => o.Value))
            {
                //The Title get this in english.  The get en text is shorthand for getting a value of a particular object based on the currecnt language that you are working in.
                switch (option.Title.GetEnText())
                {
                    //This is where you can add in your options
                    case "GridColor":
                        // Options carry a packed 24-bit RGB value: bits 16-23 red, 8-15 green, 0-7
                        // blue. For example 0xFF8000 gives red 255, green 128, blue 0.
                        _dividerColor = new SolidColorBrush(System.Windows.Media.Color.FromRgb((byte)(option.Value >> 16), (byte)((option.Value>>8) & 255), (byte)(option.Value & 255)));
                        break;
                    case "LineColor":
                        _lineColor = new SolidColorBrush(System.Windows.Media.Color.FromRgb((byte)(option.Value >> 16 & 255), (byte)((option.Value >> 8) & 255), (byte)(option.Value & 255)));
                        // An explicit DotColor wins whatever the option order. If it came first,
                        // _dotColor is no longer the shared Brushes.Red instance, so this test
                        // fails; if it comes later, it overwrites.
                        if(_dotColor.Equals(Brushes.Red))
                            _dotColor = _lineColor;
                        break;
                    case "DotColor":
                        _dotColor = new SolidColorBrush(System.Windows.Media.Color.FromRgb((byte)(option.Value >> 16), (byte)((option.Value >> 8) & 255), (byte)(option.Value & 255)));
                        break;
                }
            }

            //This fills the interpolation combo box
            cbInterType.Items.Clear();
            foreach(NameVal n in ControlPointList.InterpolationTypeList)
            {
                ComboBoxItem cb = new ComboBoxItem();
                cb.Tag = n.Value;
                cb.Content = n.Name;
                cbInterType.Items.Add(cb);
            }
            // Setting the index raises InterType_SelectionChanged, which needs _controlPoints
            // already built. _graph is still null here, which is why that handler checks it.
            cbInterType.SelectedIndex = 1;

            //Add the graph
            _graph = new ThrottleOverTimeGraph(this);
            grdGraph.Children.Add(_graph);

            // Taken from the English title, so the key stays the same whatever language the UI is
            // in.
            _name = _component.Setting.Base.Title.GetEnText();
            // _maxValue is always 65534 here, so the suffix is always added. This name is the key
            // used by StoreSetting and LoadSetting, and changing it stops earlier stored settings
            // from being found.
            if (_maxValue != 255)
            {
                _name = _name + " " + _maxValue.ToString();
            }

            UpdateLabels();

            //Add the overlay that shows you the x,y points of where your mouse is at.
            _overlay = new DynamicCurveOverlay(false);
            grdOverlay.Children.Add(_overlay);

        }

        private void SaveCurve_Click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Filter = AppData.Instance.MultiLang.GetStringByID("SetttingFiles") + " (*.crv)|*.crv|" + AppData.Instance.MultiLang.GetStringByID("Allfiles") + " (*.*)|*.*";
            saveFileDialog.FilterIndex = 1;
            saveFileDialog.RestoreDirectory = true;
            saveFileDialog.OverwritePrompt = false;

            if (saveFileDialog.ShowDialog() == true)
            {
                string filename = saveFileDialog.FileName;
                try
                {
                    StreamWriter sw = new StreamWriter(filename);

                    sw.WriteLine(_controlPoints.DataStr);

                    ComboBoxItem timeScale = cbTimeScale.SelectedItem as ComboBoxItem;
                    if (timeScale != null && timeScale.Tag != null)
                    {
                        sw.WriteLine("ts: " + timeScale.Tag?.ToString());
                    }
                    ComboBoxItem enablePercent = cbEnablePercent.SelectedItem as ComboBoxItem;
                    if (enablePercent != null && enablePercent.Tag != null)
                    {
                        sw.WriteLine("ep: " + enablePercent.Tag?.ToString());
                    }

                    sw.Close();
                }
                catch (Exception ex)
                {
                    RichMessageBox.Show(AppData.Instance.Main, "Error: " + ex.Message);
                }
            }

        }
        private void LoadCurve_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = AppData.Instance.MultiLang.GetStringByID("SetttingFiles") + " (*.crv)|*.crv|" + AppData.Instance.MultiLang.GetStringByID("Allfiles") + " (*.*)|*.*";
            openFileDialog.FilterIndex = 1;
            openFileDialog.RestoreDirectory = true;

            if (openFileDialog.ShowDialog() == true)
            {
                string filename = openFileDialog.FileName;
                try
                {
                    using StreamReader sr = new StreamReader(filename);

                    // The first line is always taken as curve data, whatever it contains.
                    _controlPoints.DataStr =  sr.ReadLine();

                    while (!sr.EndOfStream)
                    {
                        string s = sr.ReadLine();
                        if (s.StartsWith("ts"))
                        {
                            // Substring(4) skips the "ts: " prefix, so "ts: 150" yields 150. A
                            // line shorter than 4 characters throws and ends the load.
                            int n = Convert.ToInt32(s.Substring(4));
                            foreach(ComboBoxItem o in cbTimeScale.Items)
                            {
                                if(o.Tag !=null)
                                {
                                    // Only items with a string Tag can match, and the comparison
                                    // is numeric, so "050" matches 50.
                                    string str = o.Tag as string;
                                    if(str != null)
                                    {
                                        int m = Convert.ToInt32(str);
                                        if (n == m)
                                        {
                                            cbTimeScale.SelectedItem = o;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        else if (s.StartsWith("ep"))
                        {
                            int n = Convert.ToInt32(s.Substring(4));
                            foreach (ComboBoxItem o in cbEnablePercent.Items)
                            {
                                if (o.Tag != null)
                                {
                                    string str = o.Tag as string;
                                    if (str != null)
                                    {
                                        int m = Convert.ToInt32(str);
                                        if (n == m)
                                        {
                                            // There is no break here, so if several items match,
                                            // the last one stays selected.
                                            cbEnablePercent.SelectedItem = o;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    _graph.InvalidateVisual();
                    sr.Close();
                }
                catch (Exception ex)
                {
                    RichMessageBox.Show(AppData.Instance.Main, AppData.Instance.MultiLang.GetStringByID("Error")+": " + ex.Message);
                }
            }
        }

        /// <summary>
        /// This is used to localize this component according to what language is being used.
        /// </summary>
        public void LocalizeForm()
        {
            MultiLang ml = AppData.Instance.MultiLang;
            //Localize you wpf
            lblInterpolation.Content = ml.GetStringByID("Interpolation");
            btnSaveCurve.Content = ml.GetStringByID("SaveCurve");
            btnLoadCurve.Content = ml.GetStringByID("LoadCurve");

            lblInstructionsHeading.Content = ml.GetStringByID("Instructions");
            lblInstructions1.Content = ml.GetStringByID("addPoint");
            lblInstructions2.Content = ml.GetStringByID("movePoint");
            lblInstructions3.Content = ml.GetStringByID("deletePoint");
        }


        /// <summary>
        /// Called when onscreen controls would change because a different setting changed.  This component has nothing to update.
        /// </summary>
        public void RealTimeSettingsUpdate()
        {
            
        }

        /// <summary>
        /// This is called after a different function calls set default.  This component has nothing to update.
        /// </summary>
        public void SetDisabledValue()
        {
            
        }
        /// <summary>
        /// This is used to write to the Esc's Ram when sending data.
        /// </summary>
        /// <returns></returns>
        public bool RealTimeUpdate()
        {
            return false;
        }
        /// <summary>
        /// This is used to write to the Esc's Flash memory when sending data.  We will only have one or the other if this one
        /// returns false then the other option will never be called because this one does the standard writing you are looking
        /// for.
        /// </summary>
        /// <returns></returns>
        public bool MemoryUpdate()
        {
            return true;
        }

        /// <summary>
        /// This function is used to grab the data from the componenet into a byte stream when selecting Save.  This array 
        /// is what will be save to the setting file that is open.
        /// </summary>
        /// <returns>A byte array holding the value of the componenet</returns>
        public byte[] GetData()
        {
            // Layout is the curve bytes first, then byte 400 for the time scale and byte 401 for
            // the enable percent. The curve is sized DataSize - 2 in Setup, so these fixed offsets
            // are the last two bytes only when DataSize is 402.
            byte[] data = new byte[_component.Setting.Base.DataSize];
            // Time scale index 0 means the feature is off, and then an all-zero block is written.
            // SetFromMemoryArea maps a zero time-scale byte back to index 0.
            if (cbTimeScale.SelectedIndex > 0)
            {
                byte[] controlData = _controlPoints.GetData(true);

                for (int i = 0; i < controlData.Length; i++)
                {
                    data[i] = controlData[i];
                }
                if (cbTimeScale.SelectedItem != null)
                {
                    ComboBoxItem cb = cbTimeScale.SelectedItem as ComboBoxItem;
                    if (cb != null && cb.Tag != null)
                    {
                        // The tag must convert to 0-255, or Convert.ToByte throws
                        // OverflowException.
                        data[400] = Convert.ToByte(cb.Tag);
                    }
                }
                if (cbEnablePercent.SelectedItem != null)
                {
                    ComboBoxItem cb = cbEnablePercent.SelectedItem as ComboBoxItem;
                    if (cb != null && cb.Tag != null)
                    {
                        data[401] = Convert.ToByte(cb.Tag);
                    }
                }
            }
            return data;
        }

        /// <summary>
        /// This is used to detect if there is valid data in the controller. this is done by checking for empty memory bytes like 0's and 255's.
        /// </summary>
        /// <param name="memoryArea">This is the byte stream that is just comining from the Esc</param>
        /// <returns></returns>
        private bool ValidData(byte[] memoryArea)
        {
            // Bytes of 0 or 255 count as empty memory; any byte strictly between them counts as
            // data. The whole array passed in is scanned, so a non-blank byte anywhere in it
            // counts.
            foreach(byte b in memoryArea)
            {
                if (b > 0 && b < 255)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// This will get the memory area for your component and set the wpf componenets to match the value of the data in the Esc memory.
        /// </summary>
        /// <param name="memoryArea">The Esc memory coming into the component</param>
        public void SetFromMemoryArea(byte[] memoryArea)
        {
            // Offsets are absolute in the full memory image, so the setting's Address is added to
            // the same 400/401 used by GetData.
            byte timeScaleValue = memoryArea[_component.Setting.Base.Address + 400];
            // A zero time-scale byte or a blank setting area leaves the curve untouched and only
            // switches the display off. Only this setting's DataSize bytes are checked.
            if (timeScaleValue > 0 && ValidData(memoryArea.Skip(_component.Setting.Base.Address).Take(_component.Setting.Base.DataSize).ToArray()))
            {
                byte enablePerecntValue = memoryArea[_component.Setting.Base.Address + 401];

                foreach (ComboBoxItem cb in cbTimeScale.Items)
                {
                    if (cb.Tag != null)
                    {
                        if (timeScaleValue == Convert.ToByte(cb.Tag))
                        {
                            cbTimeScale.SelectedItem = cb;
                            break;
                        }
                    }
                }

                foreach (ComboBoxItem cb in cbEnablePercent.Items)
                {
                    if (cb.Tag != null)
                    {
                        if (enablePerecntValue == Convert.ToByte(cb.Tag))
                        {
                            cbEnablePercent.SelectedItem = cb;
                            break;
                        }
                    }
                }
                // Reads the DataSize - 2 curve bytes starting at Address, matching the size given
                // to ControlPointList in Setup.
                _controlPoints.SetFromMemoryArea(memoryArea, _component.Setting.Base.Address, _component.Setting.Base.DataSize - 2, true);
            }
            else
            {
                // Selecting index 0 raises cbTimeScale_SelectionChanged, which collapses the main
                // display.
                cbTimeScale.SelectedIndex = 0;
            }
            _graph.InvalidateVisual();
        }

        /// <summary>
        /// This is used to set the component value to a default value.
        /// </summary>
        public void SetDefault()
        {
            _controlPoints.Clear();
            _graph.InvalidateVisual();
        }
        /// <summary>
        /// This is used to store your settings by name in the app memory be sure to use the name of the 
        /// component to stay consistant with getting the settings back.
        /// </summary>
        /// <param name="settings">The Prop memory that you are going to store your setting in.</param>
        public void StoreSetting(Props settings)
        {
            // Only the curve string is stored; time scale and enable percent are not part of this
            // entry.
            settings.SetProperty(_name, _controlPoints.DataStr);

        }
        /// <summary>
        /// This will load your settings from the Prop memory area using the name that you stored it with previously.  You can 
        /// use these names in any way you want to you just need to be consistent so the removal works correctly.  A Boolean
        /// "remove" is there to let something if you actually want to remove the data should not be happening unless you remove the
        /// setting from the list being displayed.  if it happens it will go back down to a different item.This will never happen if
        /// your name is unique.
        /// </summary>
        /// <param name="settings">This is the Props memory where your setting was originally stored.</param>
        /// <param name="remove">This is to decide to remove the setting from memory.</param>
        public void LoadSetting(Props settings, bool remove)
        {
            string f = settings.GetProperty(_name);
            if (f == null)
            {
                // A missing key throws before anything is removed.
                throw new Exception("Could not set " + _name);
            }
            if (remove)
            {
                // Removal happens before parsing, so the entry is gone even if the data below
                // turns out to be invalid.
                settings.RemoveProperty(_name);
            }

            try
            {
                _controlPoints.DataStr = f;
                _graph.InvalidateVisual();
            }
            catch (Exception)
            {
                // The parse error is replaced by a message naming the setting; the original
                // exception is not kept.
                throw new Exception("Invalid data for " + _name);
            }
        }

        /// <summary>
        /// This is used to disable the component from being edited.
        /// </summary>
        /// <param name="disable"></param>
        public void Disable(bool disable)
        {

        }

        /// <summary>
        /// Leaves a 2-pixel margin; all mouse-to-curve conversions divide by these values.
        /// </summary>
        public double UsableWidth { get {return grdGraph.ActualWidth-2; } }
        public double UsableHeight { get { return grdGraph.ActualHeight-2; } }

        public DynamicCurveClasses.ControlPointList ControlPoints { get { return _controlPoints; } }

        public bool FillBackground { get { return _fillBackground; } }
        public Brush BackgroundColor { get { return _backgroundColor; } }
        public Brush LineColor { get { return _lineColor; } }
        public Brush DotColor { get { return _dotColor; } }
        public Brush DividerColor { get { return _dividerColor; } }

        public void MouseHover(System.Windows.Point point)
        {
            // Pixel to curve coordinates. With UsableWidth 398 and Data.Length 200, x pixel 100
            // gives index round(100 * 199 / 398) = 50. With UsableHeight 198, y pixel 99 gives
            // round(99 * 65534 / 198) = 32767.
            int x = (int)Math.Round(point.X * (_controlPoints.Data.Length - 1) / UsableWidth);
            int y = (int)Math.Round((UsableHeight - point.Y) * _controlPoints.MaxValue / UsableHeight);

            int point1 = _controlPoints.FindClosestPoint(x, y);

            // Snaps the readout to a control point only when it lies within 500 curve units of the
            // cursor.
            if (point1 > 0 && _controlPoints.FindDistanceToPoint(x, y, point1) < 500)
            {
                ControlPoint p = _controlPoints[point1];
                // Shown as seconds along the time span and as a 0-1 fraction of full scale.
                _overlay.SetValues((double)p.X / _controlPoints.Data.Length * _timeOfGraph, (double)p.Y / _controlPoints.MaxValue, true);
            }
            else
            {
                _overlay.SetValues((double)x / _controlPoints.Data.Length * _timeOfGraph, (double)y / _controlPoints.MaxValue, false); 
            }

        }

        private void Graph_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            OnLButtonDown(e.GetPosition(grdGraph));
        }

        public void OnLButtonDown(System.Windows.Point point)
        {

            int x = (int)Math.Round(point.X * (_controlPoints.Data.Length - 1) / UsableWidth);
            int y = (int)Math.Round((UsableHeight - point.Y) * _controlPoints.MaxValue / UsableHeight);

            // Presses on the first or last index, or within 5 units of 0 or full scale, are
            // ignored.
            if (x < 1 || x > _controlPoints.Data.Length - 2 || y < 5 || y > _controlPoints.MaxValue - 5)
            {
                return;
            }

            // The first press of a drag goes through AddMovePoint; later calls in the same drag,
            // from MouseMove, go through MovePoint until button up clears the flag.
            if (_lButtonDown)
            {
                _controlPoints.MovePoint(x, y); 
            }
            else
            {
                _controlPoints.AddMovePoint(x, y); 
            }

            _lButtonDown = true;
            _graph.InvalidateVisual();
        }

        private void Graph_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            int x = (int)Math.Round(e.GetPosition(grdGraph).X * (_controlPoints.Data.Length - 1) / UsableWidth);
            int y = (int)Math.Round((UsableHeight - e.GetPosition(grdGraph).Y) * _controlPoints.MaxValue / UsableHeight);

            // Uses the same edge bounds as the left button, so points there cannot be removed
            // either.
            if (x < 1 || x > _controlPoints.Data.Length - 2 || y < 5 || y > _controlPoints.MaxValue - 5)
            {
                return;
            }
            _controlPoints.RemovePoint(x, y);
            _graph.InvalidateVisual();
        }

        private void Graph_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            _lButtonDown = false;
        }

        private void Graph_MouseMove(object sender, MouseEventArgs e)
        {
            // A release outside the graph sends no button-up here, so a drag also ends when the
            // button is found up.
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                _lButtonDown = false;
            }
            if(_lButtonDown)
            {
                OnLButtonDown(e.GetPosition(grdGraph));
            }
            MouseHover(e.GetPosition(grdGraph));
        }

        private void InterType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBoxItem item = cbInterType.SelectedItem as ComboBoxItem;
            if(item != null)
            {
                int interType;
                // Only items whose Tag is a boxed int change the interpolation; any other tag is
                // ignored.
                if (item.Tag is int)
                {
                    interType = (int)item.Tag;
                    _controlPoints.SetInterpolation((InterpolationTypes)interType);
                    // Null during Setup, when the interpolation default is selected before the
                    // graph is created.
                    if (_graph != null)
                    {
                        _graph.InvalidateVisual();
                    }
                }
            }
        }

        /// <summary>
        /// This is called when printing the configguration file.  Printing part of the component is standardized by all log type componenets
        /// that extend from the Component class by creating a PrintWin function your grpahic can be diplayed where ever you like
        /// You can use this example code or use something completely different if you like.
        /// </summary>
        /// <param name="e">The print event arguments</param>
        /// <param name="printFont">The print Font used to print words.</param>
        /// <param name="x">The x position on the print page that you are going to start printing at.</param>
        /// <param name="y">The y position on the print page that you are going to start printing at.</param>
        /// <param name="spacing">A standard spacing between prints</param>
        /// <returns>The new position of Y that you should use for printing.</returns>
        public float PrintSetting(PrintPageEventArgs e, System.Drawing.Font printFont, float x, float y, float spacing)
        {
            y += spacing;
            // Prints a fixed 225 x 150 graph indented 50 to the right. The returned y moves past
            // it with no extra spacing after.
            DrawGraph(e.Graphics, new System.Drawing.Size(225, 150), new System.Drawing.Point((int)x + 50, (int)y), false);

            return y + 150;
        }

        public void DrawGraph(System.Drawing.Graphics g, System.Drawing.Size size, System.Drawing.Point loc, bool fillBackground)
        {
            using System.Drawing.Pen backgroundPen = new System.Drawing.Pen(System.Drawing.Color.DarkGreen, 1);
            using System.Drawing.SolidBrush backgroundFillBrush = new System.Drawing.SolidBrush(System.Drawing.Color.Black);
            using System.Drawing.Pen linePen = new System.Drawing.Pen(System.Drawing.Color.White);
            using System.Drawing.SolidBrush dotFillBrush = new System.Drawing.SolidBrush(System.Drawing.Color.Blue);

            if (fillBackground)
            {
                g.FillRectangle(backgroundFillBrush, loc.X, loc.Y, size.Width, size.Height);
            }
            else
            {
                g.DrawRectangle(backgroundPen, loc.X, loc.Y, size.Width, size.Height);
            }

            //Draw the Background Grid
            System.Drawing.Point p1;
            System.Drawing.Point p2;
            for (int i = 1; i < 10; i++)
            {
                p1 = new System.Drawing.Point(loc.X + (size.Width * i / 10), loc.Y);
                p2 = new System.Drawing.Point(loc.X + (size.Width * i / 10), loc.Y + size.Height);
                g.DrawLine(backgroundPen, p1, p2);

                p1 = new System.Drawing.Point(loc.X, loc.Y + (size.Height * i / 10));
                p2 = new System.Drawing.Point(loc.X + size.Width, loc.Y + (size.Height * i / 10));
                g.DrawLine(backgroundPen, p1, p2);
            }

            int[] data = _controlPoints.Data;
            // The line starts at the bottom-left corner, so the first segment runs from value 0 up
            // to data[0].
            p2 = new System.Drawing.Point(loc.X, loc.Y + size.Height);
            //Draw the line thru the data
            for (int i = 0; i < data.Length; i++)
            {
                p1 = p2;
                // Integer scaling from 0-MaxValue to pixels, inverted because page y grows
                // downward. With height 150, a value of 32767 gives 150 * 32767 / 65534 = 75
                // pixels up.
                p2 = new System.Drawing.Point(loc.X + (int)((double)size.Width * i / (data.Length - 1)), loc.Y + size.Height - (size.Height * data[i] / _controlPoints.MaxValue));

                g.DrawLine(linePen, p1, p2);
            }

            //Draw the Dots
            for (int i = 0; i < _controlPoints.Count; i++)
            {
                Console.WriteLine("HERE 123456");
                ControlPoint p = _controlPoints[i];
                int pX = loc.X + (size.Width * p.X / (data.Length - 1));
                int pY = loc.Y + size.Height - (size.Height * p.Y / _controlPoints.MaxValue);
                g.FillRectangle(dotFillBrush, pX - 2, pY - 2, 4, 4);
            }
        }

        private void cbTimeScale_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateLabels();
        }

        private void cbEnablePercent_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        private void UpdateLabels()
        {
            if (_init)
            {
                // Index 0 is the off state; collapsing grdMainDisplay hides the enable row, graph,
                // labels and instructions together.
                if (cbTimeScale.SelectedIndex == 0)
                {
                    grdMainDisplay.Visibility = Visibility.Collapsed;
                    grdEnableAtThrottle.Visibility = Visibility.Collapsed;
                }
                else
                {
                    grdMainDisplay.Visibility = Visibility.Visible;
                    grdEnableAtThrottle.Visibility = Visibility.Visible;
                    double labelSpan = 200;
                    if (cbTimeScale.SelectedItem != null)
                    {
                        ComboBoxItem cb = cbTimeScale.SelectedItem as ComboBoxItem;
                        if (cb != null && cb.Tag != null)
                        {
                            int timeScale = Convert.ToInt32(cb.Tag);
                            // The tag is in hundredths of a second, so 150 gives a 1.5 s span.
                            // labelSpan cancels out, and the labels fall at tenths of the span:
                            // 0.15 s, 0.3 s and so on.
                            _timeOfGraph = timeScale / 100d;
                            double step = _timeOfGraph / labelSpan;

                            lbl0.Content = "0s";
                            lbl10.Content = (step * labelSpan * .1).ToString() + "s";
                            lbl20.Content = (step * labelSpan * .2).ToString() + "s";
                            lbl30.Content = (step * labelSpan * .3).ToString() + "s";
                            lbl40.Content = (step * labelSpan * .4).ToString() + "s";
                            lbl50.Content = (step * labelSpan * .5).ToString() + "s";
                            lbl60.Content = (step * labelSpan * .6).ToString() + "s";
                            lbl70.Content = (step * labelSpan * .7).ToString() + "s";
                            lbl80.Content = (step * labelSpan * .8).ToString() + "s";
                            lbl90.Content = (step * labelSpan * .9).ToString() + "s";
                            lbl100.Content = (step * labelSpan).ToString() + "s";
                        }
                    }
                }
            }
        }

        private void btnAddPoint_Click(object sender, RoutedEventArgs e)
        {
            DynamicCurveAddPointPrompt prompt = new DynamicCurveAddPointPrompt();
            prompt.Owner = AppData.Instance.Main;
            prompt.PercentX = false;
            prompt.MaxX = _timeOfGraph;
            Nullable<bool> result = prompt.ShowDialog();
            if (result == true)
            {
                double input = prompt.Input;
                double output = prompt.Output;
                // Seconds and percent are converted to curve units. With a 1.5 s span and
                // Data.Length 200, 0.75 s gives index 100; 50 % gives 32767. No edge bounds check
                // is applied on this path.
                _controlPoints.AddMovePoint((int)(input / _timeOfGraph * _controlPoints.Data.Length), (int)(output / 100 * _controlPoints.MaxValue));
                _graph.InvalidateVisual();
            }
        }
    }


    /// <summary>
    /// Draws the on-screen graph from the owner's colours and control points; it holds no curve
    /// state of its own.
    /// </summary>
    public class ThrottleOverTimeGraph : System.Windows.Controls.Grid
    {
        ThrottleOverTime _comp;

        public ThrottleOverTimeGraph(ThrottleOverTime comp)
        {
            _comp = comp;
        }


        protected override void OnRender(System.Windows.Media.DrawingContext dc)
        {
            base.OnRender(dc);
            System.Windows.Point p1;
            System.Windows.Point p2;

            float width = (float)this.ActualWidth;
            float height = (float)this.ActualHeight;


            System.Windows.Media.Pen backgroundPen = new Pen(_comp.BackgroundColor, 1d);
            System.Windows.Media.Pen divPen = new Pen(_comp.DividerColor, 1d);
            System.Windows.Media.Pen linePen = new Pen(_comp.LineColor, 1d);
            System.Windows.Media.Pen dotPen = new Pen(_comp.DotColor, 1d);

            if (_comp.FillBackground)
            {
                // Filled with the background brush and outlined with the divider colour. Without
                // fill, only a background-coloured outline is drawn.
                dc.DrawRectangle(backgroundPen.Brush, divPen, new System.Windows.Rect(0d, 0d, width, height));
            }
            else
            {
                dc.DrawRectangle(System.Windows.Media.Brushes.Transparent, backgroundPen, new System.Windows.Rect(0d, 0d, width, height));
            }

            for (int i = 1; i < 10; i++)
            {
                p1 = new System.Windows.Point((int)(width * i / 10), 0);
                p2 = new System.Windows.Point((int)(width * i / 10), (int)height);
                dc.DrawLine(divPen, p1, p2);

                p1 = new System.Windows.Point(0, (int)(height * i / 10));
                p2 = new System.Windows.Point((int)width, (int)(height * i / 10));
                dc.DrawLine(divPen, p1, p2);
            }

            int[] data = _comp.ControlPoints.Data;
            p2 = new System.Windows.Point(0, (int)height);
            //Draw the line thru the data
            for (int i = 0; i < data.Length; i++)
            {
                p1 = p2;
                // Same mapping as DrawGraph: index across the full width, value inverted from
                // MaxValue down to 0 pixels.
                p2 = new System.Windows.Point((int)((double)width * i / (data.Length - 1)), (int)(height - (height * data[i] / _comp.ControlPoints.MaxValue)));

                dc.DrawLine(linePen, p1, p2);
            }

            //Draw the Dots
            for (int i = 0; i < _comp.ControlPoints.Count; i++)
            {
                System.Console.WriteLine("HERE 987656");
                ControlPoint p = _comp.ControlPoints[i];
                int pX = (int)(width * p.X / (data.Length - 1));
                int pY = (int)(height - (height * p.Y / _comp.ControlPoints.MaxValue));
                dc.DrawRectangle(dotPen.Brush, dotPen, new System.Windows.Rect(pX-3, pY - 3, 6, 6));
            }

        }

    }
}
