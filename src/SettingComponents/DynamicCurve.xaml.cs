using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Drawing.Printing;
using System.IO;

using LanreTra.SettingComponents.DynamicCurveClasses;
using System.Windows.Input;
using System.Drawing;
using LanreTra.ProductData;
using System.Linq;
using Font = System.Drawing.Font;
using Color = System.Windows.Media.Color;
using Brush = System.Windows.Media.Brush;
using Brushes = System.Windows.Media.Brushes;
using SolidColorBrush = System.Windows.Media.SolidColorBrush;
using Point = System.Windows.Point;
using MessageBox = System.Windows.Forms.MessageBox;
using Pen = System.Drawing.Pen;

namespace LanreTra.SettingComponents
{
    /// <summary>
    /// Interaction logic for DynamicCurve.xaml
    /// </summary>
    public partial class DynamicCurve : UserControl
    {
        /// <summary>
        /// Parent Component
        /// </summary>
        private DynamicCurveSettingComponent _component;

        /// <summary>
        /// Name of this component
        /// </summary>
        private string _name;

        /// <summary>
        /// Max Value of input/output parameter for control points (255 | 1023 | 65,535)
        /// </summary>
        private int _maxValue;

        /// <summary>
        /// List of control points that make up the curve
        /// </summary>
        private ControlPointList _controlPoints;

        /// <summary>
        /// flag to indicate if the left button on the graph is curently down
        /// </summary>
        private bool _lButtonDown;

        //These settings could be added to the input, but the global data has nowhere to put them currently...
        //so make them global too

        /// <summary>
        /// Flag to indicate if the background of the graph should be filled in
        /// </summary>
        private bool _fillBackground;

        /// <summary>
        /// Color of the background of the graph
        /// </summary>
        private Brush _backgroundColor;

        /// <summary>
        /// Color of the divider lines in the graph
        /// </summary>
        private Brush _dividerColor;

        /// <summary>
        /// Color of the curve being drawn
        /// </summary>
        private Brush _lineColor;

        /// <summary>
        /// Color of the dots indicating the control point coordinates
        /// </summary>
        private Brush _dotColor;

        /// <summary>
        /// Class that does all the actual drawing of the graph
        /// </summary>
        private DynamicCurveGraph _graph;

        /// <summary>
        /// Class that does the drawing of the temporary coordinates when hovering 
        /// the mouse over the graph.
        /// </summary>
        private DynamicCurveOverlay _overlay;

        public DynamicCurve(DynamicCurveSettingComponent component)
        {
            _component = component;
            _fillBackground = true;  //default... not yet user settable

            InitializeComponent();

            Setup();
            LocalizeForm();
            SetDefault();
        }

        /// <summary>
        /// configure the component.  
        /// </summary>
        private void Setup()
        {

            // Any other component type leaves _maxValue at 0.
            if (_component.Setting.Base.ComponentType.Equals(SettingComponentType.DynamicCurve))
            {
                _maxValue = 255;
            }
            else if (_component.Setting.Base.ComponentType.Equals(SettingComponentType.DynamicCurve1024))
            {
                _maxValue = 1023;
            }
            else if (_component.Setting.Base.ComponentType.Equals(SettingComponentType.DynamicCurve16b))
            {
                _maxValue = 65535;
            }

            _controlPoints = new ControlPointList(cbInterType, _component.Setting.Base.DataSize, _maxValue, _component.Setting.Base.DataType);

            _backgroundColor = Brushes.Black;
            _dividerColor = Brushes.White;
            _lineColor = Brushes.Red;
            _dotColor = Brushes.Red;

            // Options are handled in ascending Value order. Colors use the 0xRRGGBB layout; for
            // example, 0xFF8000 gives R=255, G=128, B=0.
            foreach (ControllerSettingOption o in _component.Setting.Base.Options.OrderBy(o => o.Value))
            {
                switch (o.Title.GetEnText())
                {
                    case "GridColor":
                        // The byte cast keeps only the low 8 bits, which has the same effect as
                        // the mask used for the other channels.
                        _dividerColor = new SolidColorBrush(Color.FromRgb((byte)(o.Value >> 16), (byte)((o.Value >> 8) & 0xff), (byte)(o.Value & 0xff)));
                        break;
                    case "LineColor":
                        _lineColor = new SolidColorBrush(Color.FromRgb((byte)((o.Value >> 16) & 0xff), (byte)((o.Value >> 8) & 0xff), (byte)(o.Value & 0xff)));
                        // Dots follow the line color only while _dotColor still holds the default
                        // Brushes.Red set above. A DotColor option handled later replaces it
                        // either way.
                        if (_dotColor.Equals(Brushes.Red))
                            _dotColor = _lineColor;
                        break;
                    case "DotColor":
                        _dotColor = new SolidColorBrush(Color.FromRgb((byte)(o.Value >> 16), (byte)((o.Value >> 8) & 0xff), (byte)(o.Value & 0xff)));
                        break;
                }
            }            

            cbInterType.Items.Clear();
            foreach (NameVal nv in ControlPointList.InterpolationTypeList)
            {
                ComboBoxItem li = new ComboBoxItem();
                li.Tag = nv.Value;
                li.Content = nv.Name;
                cbInterType.Items.Add(li);
            }
            // Setting the index raises SelectionChanged, which calls
            // _controlPoints.SetInterpolation. That is why _controlPoints must be built before the
            // combo box is filled, and why the handler checks _graph for null: the graph is only
            // created below.
            cbInterType.SelectedIndex = 0;

            _graph = new DynamicCurveGraph(this);
            grdGraph.Children.Add(_graph);

            _name = _component.Setting.Base.Title.GetEnText();
            // _name is the key used by StoreSetting and LoadSetting. The 1023 and 65535 variants
            // get a suffix so their keys differ from the 255 variant. Renaming it changes which
            // key settings files are looked up under.
            if (_maxValue != 255)
                _name += " " + _maxValue.ToString();

            _overlay = new DynamicCurveOverlay(true);
            grdOverlay.Children.Add(_overlay);
        }

        /// <summary>
        /// event handler for when the Save Curve button is clicked
        /// Save the configured curve to a .crv file
        /// The format is the type of interpolation, followed by the co-ordinates on the curve
        /// one control point per line, written as an x,y value.
        /// The first control point is always (0,X) where X is the y-coordinate of the first manually configured control point
        /// the last control point is always (MAX,X) where X is the y-coordinate of the last manually configured control point.
        /// These 2 points are configured automatically.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SaveCurve_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.SaveFileDialog sfd = new Microsoft.Win32.SaveFileDialog();

            sfd.Filter = AppData.Instance.MultiLang.GetStringByID("SetttingFiles") + " (*.crv)|*.crv|" + AppData.Instance.MultiLang.GetStringByID("Allfiles") + " (*.*)|*.*";

            sfd.FilterIndex = 1;
            sfd.RestoreDirectory = true;
            // With no prompt, and because the StreamWriter constructor truncates, an existing file
            // is replaced without asking.
            sfd.OverwritePrompt = false;

            if (sfd.ShowDialog() == true)
            {
                string fileName = sfd.FileName;
                try
                {
                    StreamWriter sw = new StreamWriter(fileName);
                    // DataStr is written as a single line, and loading reads back only the first
                    // line.
                    sw.WriteLine(_controlPoints.DataStr);
                    sw.Close();
                }
                catch (Exception ex)
                {
                    RichMessageBox.Show(AppData.Instance.Main, "Error: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// event handler for when the Load Curve button is clicked
        /// load a .crv file and put the data into the graph
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LoadCurve_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog ofd = new Microsoft.Win32.OpenFileDialog();

            ofd.Filter = AppData.Instance.MultiLang.GetStringByID("SetttingFiles") + " (*.crv)|*.crv|" + AppData.Instance.MultiLang.GetStringByID("Allfiles") + " (*.*)|*.*";
            ofd.FilterIndex = 1;
            ofd.RestoreDirectory = true;

            if (ofd.ShowDialog() == true)
            {
                string fileName = ofd.FileName;
                try
                {
                    using StreamReader sr = new StreamReader(fileName);
                    // Assigning DataStr replaces the whole curve. The graph is redrawn only if
                    // that assignment does not throw.
                    _controlPoints.DataStr = sr.ReadLine();
                    _graph.InvalidateVisual();
                    sr.Close();
                }
                catch (Exception ex)
                {
                    RichMessageBox.Show(AppData.Instance.Main, AppData.Instance.MultiLang.GetStringByID("Error") + ": " + ex.Message);
                }
            }

        }

        /// <summary>
        /// Localize all the text for this control into the currently configured language
        /// </summary>
        public void LocalizeForm()
        {
            MultiLang langDict = AppData.Instance.MultiLang;

            btnSaveCurve.Content = langDict.GetStringByID("SaveCurve");
            btnLoadCurve.Content = langDict.GetStringByID("LoadCurve");
            lblInstructionsHeading.Content = langDict.GetStringByID("Instructions");
            lblInstructions1.Content = langDict.GetStringByID("addPoint");
            lblInstructions2.Content = langDict.GetStringByID("movePoint");
            lblInstructions3.Content = langDict.GetStringByID("deletePoint");
        }

        /// <summary>
        /// Parent Interface
        /// </summary>
        public void RealTimeSettingsUpdate()
        {
        }

        /// <summary>
        /// Parent Interface
        /// </summary>
        public void SetDisabledValue()
        {
        }

        /// <summary>
        /// Parent Interface
        /// </summary>
        /// <returns></returns>
        public bool RealTimeUpdate()
        {
            return false;
        }

        /// <summary>
        /// Parent Interface
        /// </summary>
        /// <returns></returns>
        public bool MemoryUpdate()
        {
            // When the control is reloaded, reloading of the memory area is required since erase/reprogram reset
            // everything to default, and only effects the conmponent memory data after this is called.
            return true;
        }

        /// <summary>
        /// Parent Interface.
        /// </summary>
        /// <returns></returns>
        public byte[] GetData()
        {
            // Only the 16-bit variant uses big-endian byte order. SetFromMemoryArea must use the
            // same rule, or values will round-trip byte-swapped.
            bool bigEndian = _component.Setting.Base.ComponentType == SettingComponentType.DynamicCurve16b;

            return _controlPoints.GetData(bigEndian);
        }

        //*************************************************************
        // SubRoutine -> SetFromMemoryArea
        //*************************************************************
        // The code calls this routine after the HEX file has been read.
        // You are passed the MemArea buffer that contains the complete
        // FLASH and EEPROM data from the HEX file.  You should read the
        // specific data for this component out of the buffer and add
        // the data to your screen objects.
        //*************************************************************
        public void SetFromMemoryArea(byte[] memoryArea)
        {
            bool bigEndian = _component.Setting.Base.ComponentType == SettingComponentType.DynamicCurve16b;

            // Reads DataSize bytes starting at the setting's Address in the memory image.
            _controlPoints.SetFromMemoryArea(memoryArea, _component.Setting.Base.Address, _component.Setting.Base.DataSize, bigEndian);
            _graph.InvalidateVisual();

        }

        /// <summary>
        /// Parent Interface
        /// </summary>
        public void SetDefault()
        {
            // The default is an empty point list with linear interpolation.
            _controlPoints.Clear();
            btnAddPoint.IsEnabled = _controlPoints.Count < _controlPoints.maxPoints;
            _controlPoints.SetInterpolation(InterpolationTypes.LINEAR);
            _graph.InvalidateVisual();
        }


        /// <summary>
        /// Parent Interface... Save settings to a settings file
        /// </summary>
        /// <param name="settings"></param>
        public void StoreSetting(Props settings)
        {
            settings.SetProperty(_name, _controlPoints.DataStr);
        }

        /// <summary>
        /// Parent Interface... Load settings from a settings file
        /// </summary>
        public void LoadSetting(Props settings, bool remove)
        {
            string data;

            data = settings.GetProperty(_name);

            // A missing key is an error, not a reason to keep the current curve.
            if (data == null)
                throw new Exception("Could not set " + _name);

            // The key is removed before the data is parsed, so it is gone even if parsing fails.
            if (remove)
                settings.RemoveProperty(_name);

            try
            {
                _controlPoints.DataStr = data;
                _graph.InvalidateVisual();
            }
            catch (Exception)
            {
                // The parse exception is replaced by one that names the setting, and the original
                // message is dropped.
                throw new Exception("Invalid data for " + _name);
            }
        }

        /// <summary>
        /// Parent Interface
        /// </summary>
        /// <param name="disable"></param>
        public void Disable(bool disable)
        {
        }

        //********************************************
        // external properties
        //********************************************

        /// <summary>
        /// Return the width of the graph portion of the canvas (excluding borders)
        /// </summary>
        public double UsableWidth
        {
            // The mouse mapping divides by this width, so pixel positions are scaled against the
            // area inside the borders.
            get { return grdGraph.ActualWidth - 2; }
        }


        /// <summary>
        /// Return the height of the graph portion of the canvas (excluding borders)
        /// </summary>
        public double UsableHeight
        {
            get { return grdGraph.ActualHeight - 2; }
        }

        /// <summary>
        /// return the list of control points
        /// </summary>
        public ControlPointList ControlPoints
        {
            get { return _controlPoints; }
        }

        //********************************************
        // settings
        //********************************************
        /// <summary>
        /// return whether the background should be filled in, or transparent
        /// </summary>
        public bool FillBackground
        {
            get { return _fillBackground; }
        }

        /// <summary>
        /// return the current color of the background of the graph
        /// </summary>
        public Brush BackgroundColor
        {
            get { return _backgroundColor; }
        }

        /// <summary>
        /// return the current color of the line of the curve
        /// </summary>
        public Brush LineColor
        {
            get { return _lineColor; }
        }

        /// <summary>
        /// return the current color of the dots of the curve
        /// </summary>
        public Brush DotColor
        {
            get { return _dotColor; }
        }

        /// <summary>
        /// return the current color of the divider lines of the graph
        /// </summary>
        public Brush DividerColor
        {
            get { return _dividerColor; }
        }

        /// <summary>
        /// when left button pressed on the graph, move the highlighted cursor to that position
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Graph_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            OnLButtonDown(e.GetPosition(grdGraph));
        }

        /// <summary>
        /// when left button pressed on the graph, move the highlighted cursor to that position
        /// </summary>
        /// <param name="point"></param>
        public void OnLButtonDown(Point point)
        {
            int x, y;

            // Maps pixels to a data index and an output value. Y is flipped because WPF Y grows
            // downward. Example: usable area 300x200, 256 entries, MaxValue 255; a click at
            // (60,50) gives x = 60*255/300 = 51 and y = 150*255/200 = 191.25, rounded to 191.
            x = (int)Math.Round(point.X * (_controlPoints.Data.Length - 1) / UsableWidth);
            y = (int)Math.Round((UsableHeight - point.Y) * _controlPoints.MaxValue / UsableHeight);

            // Clicks on the first or last data column, or within 5 units of the bottom or top, are
            // ignored. So the mouse never adds, moves or deletes points there.
            if (x < 1 || x > _controlPoints.Data.Length - 2 || y < 5 || y > _controlPoints.MaxValue - 5)
                return;

            // While the button is held, each move drags the point that is already selected, and
            // the flag stays set until the button is released.
            if (_lButtonDown)
            {
                _controlPoints.MovePoint(x, y);
                _lButtonDown = true;
            }
            else
            {
                // The return value of AddMovePoint decides whether later mouse moves drag the
                // point.
                _lButtonDown = _controlPoints.AddMovePoint(x, y);
                // The Add Point button stays enabled only while the point count is below
                // maxPoints.
                btnAddPoint.IsEnabled = _controlPoints.Count < _controlPoints.maxPoints;
            }

            _graph.InvalidateVisual();
        }

        /// When hovering over the graph, update the text on the overlay and display a highlight if 
        /// the cursor is within 2 raw units of a control point.
        /// <param name="point"></param>
        public void MouseHover(Point point)
        {
            int x, y, ptind;
            ControlPoint p;

            x = (int)Math.Round(point.X * (_controlPoints.Data.Length - 1) / UsableWidth);
            y = (int)Math.Round((UsableHeight - point.Y) * _controlPoints.MaxValue / UsableHeight);

            ptind = _controlPoints.FindClosestPoint(x, y);
            // Index 0 is never highlighted. The hit radius is 2 raw units scaled by ScaleFactor.
            if (ptind > 0 && _controlPoints.FindDistanceToPoint(x, y, ptind) < (2.0 * _controlPoints.ScaleFactor))
            {
                p = _controlPoints[ptind];
                _overlay.SetValues((double)p.X / _controlPoints.Data.Length, (double)p.Y / _controlPoints.MaxValue, true);
                
            }
            else
            {
                 _overlay.SetValues((double)x / _controlPoints.Data.Length, (double)y / _controlPoints.MaxValue, false);
            }
        }

        /// <summary>
        /// right button - delete control point where the mouse is at (if any).
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Graph_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            int x, y;

            x = (int)Math.Round(e.GetPosition(grdGraph).X * (_controlPoints.Data.Length - 1) / UsableWidth);
            y = (int)Math.Round((UsableHeight - e.GetPosition(grdGraph).Y) * _controlPoints.MaxValue / UsableHeight);

            // These are the same bounds as for the left button, so a point in the end columns or
            // near the top or bottom edge cannot be deleted with the mouse.
            if (x < 1 || x > _controlPoints.Data.Length - 2 || y < 5 || y > _controlPoints.MaxValue - 5)
                return;

            _controlPoints.RemovePoint(x, y);
            btnAddPoint.IsEnabled = _controlPoints.Count < _controlPoints.maxPoints;

            _graph.InvalidateVisual();
        }

        /// <summary>
        /// lButton no longer down on the graph
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Graph_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            _lButtonDown = false;
        }

        /// <summary>
        /// hovering mouse over the graph <br /> 
        /// If lButton is down, move the point where the cursor is. <br />
        /// Otherwise test for an overlay value.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Graph_MouseMove(object sender, MouseEventArgs e)
        {
            // The drag update runs before the hover update, so the overlay shows the point at its
            // new position. A release outside the graph sends no button-up here, so a drag also
            // ends when the button is found up.
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                _lButtonDown = false;
            }
            if (_lButtonDown)
            {
                OnLButtonDown(e.GetPosition(grdGraph));
            }
            MouseHover(e.GetPosition(grdGraph));
        }

        /// <summary>
        /// handle a change event for the drop-down box that determines the type of interpolation used for
        /// generating the curve from the points.  It just changes the member variable, 
        /// and asks for the graph to be redrawn.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void InterType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBoxItem li;

            li = cbInterType.SelectedItem as ComboBoxItem;
            if (li != null)
            {
                int i;
                if (li.Tag is int)
                {
                    i = (int)li.Tag;
                    _controlPoints.SetInterpolation((InterpolationTypes)i);
                    // _graph is still null when Setup selects the first interpolation entry, so
                    // the redraw is skipped for that first event.
                    if (_graph != null)
                    {
                        _graph.InvalidateVisual();
                    }
                }
            }
        }

        /// <summary>
        /// Parent interface.
        /// Print the graph for the report
        /// </summary>
        /// <param name="e"></param>
        /// <param name="printFont"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="spacing"></param>
        /// <returns></returns>
        public float PrintSetting(PrintPageEventArgs e, Font printFont, float x, float y, float spacing)
        {
            // The report graph is 225x150, placed 50 units in from x and one spacing below y. The
            // returned y is the bottom of the graph, so the next setting prints below it.
            y += spacing;

            DrawGraph(e.Graphics, new System.Drawing.Size(225, 150), new System.Drawing.Point((int)x+50, (int)y), false);

            return y + 150;
        }

        /// <summary>
        /// Draw the graph.
        /// </summary>
        /// <param name="g"></param>
        /// <param name="size"></param>
        /// <param name="loc"></param>
        public void DrawGraph(Graphics g, System.Drawing.Size size, System.Drawing.Point loc, bool fillBackground)
        {
            using Pen greenPen = new Pen(System.Drawing.Color.DarkGreen, 1f);
            using System.Drawing.SolidBrush blackBrush = new System.Drawing.SolidBrush(System.Drawing.Color.Black);
            using Pen whitePen = new Pen(System.Drawing.Color.White);
            using System.Drawing.SolidBrush blueBrush = new System.Drawing.SolidBrush(System.Drawing.Color.Blue);
            System.Drawing.Point p1, p2;

            // In the report the background is outlined rather than filled, depending on the
            // caller's flag.
            if (fillBackground)
                g.FillRectangle(blackBrush, loc.X, loc.Y, size.Width, size.Height);
            else
                g.DrawRectangle(greenPen, loc.X, loc.Y, size.Width, size.Height);

            // Nine interior lines in each direction make a 10x10 grid. Integer division puts the
            // first vertical line of a 225-wide graph at 22.
            for (int i = 1; i < 10; i++)
            {
                p1 = new System.Drawing.Point(loc.X + (size.Width * i) / 10, loc.Y);
                p2 = new System.Drawing.Point(loc.X + (size.Width * i) / 10, loc.Y + size.Height);
                g.DrawLine(greenPen, p1, p2);
                p1 = new System.Drawing.Point(loc.X, loc.Y + (size.Height * i) / 10);
                p2 = new System.Drawing.Point(loc.X + size.Width, loc.Y + (size.Height * i) / 10);
                g.DrawLine(greenPen, p1, p2);

            }

            int[] outpInterp;
            outpInterp = _controlPoints.Data;
            // The curve starts at the bottom-left corner, so the first segment runs from there to
            // the first data value.
            p2 = new System.Drawing.Point(loc.X, loc.Y + size.Height);
            for (int i = 0; i < outpInterp.Length; i++)
            {
                p1 = p2;

                // Integer math scales the height. Example: height 150, value 128, MaxValue 255
                // gives 19200/255 = 75 units below the top edge.
                p2 = new System.Drawing.Point(
                    loc.X + (int)((double)size.Width * i / (outpInterp.Length - 1)),
                    loc.Y + size.Height - size.Height * outpInterp[i] / _controlPoints.MaxValue
                    );
                g.DrawLine(whitePen, p1, p2);
            }

            // Control points are drawn after the curve so their dots sit on top of it.
            for (int i = 0; i < _controlPoints.Count; i++)
            {
                _controlPoints[i].Draw(g, blueBrush, loc, size, outpInterp.Length - 1, _controlPoints.MaxValue);
            }
        }

        /// <summary>
        /// handler for the click event to bring up the dialog to manually add a control point
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AddPoint_Click(object sender, RoutedEventArgs e)
        {
            DynamicCurveAddPointPrompt aPrompt = new DynamicCurveAddPointPrompt();
            aPrompt.Owner = AppData.Instance.Main;

            if (aPrompt.ShowDialog() == true)
            {
                double x, y;

                x = aPrompt.Input;
                y = aPrompt.Output;

                // The prompt values are percentages. X is scaled by Data.Length, and the casts
                // truncate. Example: 50% of 256 entries gives index 128, and 50% of 255 gives 127.
                // These values do not go through the mouse bounds check.
                _controlPoints.AddMovePoint((int)((x / 100.0) * _controlPoints.Data.Length),
                                            (int)((y / 100.0) * _controlPoints.MaxValue));
                btnAddPoint.IsEnabled = _controlPoints.Count < _controlPoints.maxPoints;
                _graph.InvalidateVisual();
            }
        }

        /// <summary>
        /// handler for click event to clear the graph and start again
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ResetCurve_Click(object sender, RoutedEventArgs e)
        {
            _controlPoints.Clear();
            btnAddPoint.IsEnabled = _controlPoints.Count < _controlPoints.maxPoints;
            // This resets the interpolation through SelectionChanged. If the index was already 0,
            // no event is raised.
            cbInterType.SelectedIndex = 0;
            _graph.InvalidateVisual();
        }
    }
}
