using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Controls;

namespace LanreTra.SettingComponents.DynamicCurveClasses
{
    /// <summary>
    /// The control points of an editable curve and the curve they make: <see cref="Data"/> holds
    /// one value (0..MaxValue) per curve point, interpolated between the control points with the
    /// chosen <see cref="InterpolationTypes"/>.
    /// <para>
    /// The user places points at x = 1..last-1 (last = Data.Length - 1). Two more are added
    /// automatically: (0, y of the first placed point) and (last, y of the last placed point), so
    /// the curve is flat before the first and after the last placed point. The indexer and Count
    /// include these two (index 0 and Count - 1); with no placed point the list is empty and every
    /// Data value is 0.
    /// </para>
    /// <para>
    /// In memory each Data value takes 1 byte for a Byte data type, 2 bytes for CygnalShort, and
    /// for other data types 1 byte when MaxValue fits a byte, else 2.
    /// </para>
    /// <para>
    /// DataStr is one line: the interpolation name, then every point of the list (the automatic
    /// ones too) as <c>x,y</c>, all separated by ';', e.g. <c>LINEAR;0,40;10,40;100,200;255,200</c>;
    /// a list with no points is just <c>LINEAR</c>. Numbers are plain decimal digits.
    /// </para>
    /// </summary>
    public class ControlPointList
    {
        /// <summary>
        /// Most points a list holds, the two automatic ones included
        /// </summary>
        private const int MaxControlPoints = 20;

        /// <summary>
        /// Rate of the exponential ease: (e^(k*t) - 1) / (e^k - 1) for t = 0..1 between two points
        /// </summary>
        private const double ExponentialRate = 3.0;

        /// <summary>
        /// A curve read from memory is matched by points until no value is off by more than this
        /// </summary>
        private const int FitTolerance = 1;

        /// <summary>
        /// Entries of the interpolation combo box: Value is (int)InterpolationTypes
        /// </summary>
        private static readonly List<NameVal> _interpolationTypeList = new List<NameVal>
        {
            new NameVal("None", (int)InterpolationTypes.NONE),
            new NameVal("Linear", (int)InterpolationTypes.LINEAR),
            new NameVal("Spline", (int)InterpolationTypes.SPLINE),
            new NameVal("Exponential", (int)InterpolationTypes.EXPONENTIAL)
        };

        /// <summary>
        /// The interpolation ComboBox whose item SetInterpolation selects, or null (a list made
        /// without one). Kept as object; only SelectInterpolationItem casts it.
        /// </summary>
        private readonly object _interpolationCombo;

        /// <summary>
        /// Largest curve value
        /// </summary>
        private readonly int _maxValue;

        /// <summary>
        /// Bytes of one Data value in memory (1 or 2)
        /// </summary>
        private readonly int _bytesPerElement;

        /// <summary>
        /// The points the user placed, ordered by X, all X in 1..last-1
        /// </summary>
        private readonly List<ControlPoint> _userPoints;

        /// <summary>
        /// The user points with the two automatic end points, or empty
        /// </summary>
        private List<ControlPoint> _points;

        /// <summary>
        /// The curve, one value per point
        /// </summary>
        private int[] _data;

        /// <summary>
        /// How Data is made from the points
        /// </summary>
        private InterpolationTypes _interpolation;

        /// <summary>
        /// Index in _userPoints of the point MovePoint moves, or -1
        /// </summary>
        private int _selected;

        /// <summary>
        /// An empty curve whose interpolation combo box follows SetInterpolation and DataStr.
        /// </summary>
        /// <param name="cbInterType">the interpolation combo box (items with an int Tag), or null</param>
        /// <param name="sizeBytes">size of the curve in memory</param>
        /// <param name="maxValue">largest curve value</param>
        /// <param name="dataType">data type of the setting; gives the bytes per value</param>
        public ControlPointList(ComboBox cbInterType, int sizeBytes, int maxValue, SettingDataType dataType)
            : this(sizeBytes, maxValue, dataType)
        {
            _interpolationCombo = cbInterType;
        }

        /// <summary>
        /// An empty curve with no combo box to follow.
        /// </summary>
        /// <param name="sizeBytes">size of the curve in memory</param>
        /// <param name="maxValue">largest curve value</param>
        /// <param name="dataType">data type of the setting; gives the bytes per value</param>
        public ControlPointList(int sizeBytes, int maxValue, SettingDataType dataType)
        {
            _maxValue = maxValue;
            if (dataType == SettingDataType.Byte)
                _bytesPerElement = 1;
            else if (dataType == SettingDataType.CygnalShort)
                _bytesPerElement = 2;
            else
                _bytesPerElement = maxValue > 255 ? 2 : 1;

            _data = new int[sizeBytes / _bytesPerElement];
            _userPoints = new List<ControlPoint>();
            _points = new List<ControlPoint>();
            _interpolation = InterpolationTypes.LINEAR;
            _selected = -1;
        }

        //********************************************
        // properties
        //********************************************

        /// <summary>
        /// The interpolation types for the combo box: Name to show, Value = (int)InterpolationTypes
        /// </summary>
        public static List<NameVal> InterpolationTypeList
        {
            get { return _interpolationTypeList; }
        }

        /// <summary>
        /// The curve: one value (0..MaxValue) per curve point
        /// </summary>
        public int[] Data
        {
            get { return _data; }
        }

        /// <summary>
        /// Largest curve value
        /// </summary>
        public int MaxValue
        {
            get { return _maxValue; }
        }

        /// <summary>
        /// Number of points, the two automatic end points included (0 when none is placed)
        /// </summary>
        public int Count
        {
            get { return _points.Count; }
        }

        /// <summary>
        /// Most points the list holds, the two automatic end points included
        /// </summary>
        public int maxPoints
        {
            get { return MaxControlPoints; }
        }

        /// <summary>
        /// Curve value units per x step (MaxValue / last index). Distances are measured in value
        /// units with x scaled by this, so 2.0 * ScaleFactor is two x steps.
        /// </summary>
        public double ScaleFactor
        {
            get { return (double)_maxValue / Math.Max(1, _data.Length - 1); }
        }

        /// <summary>
        /// A point by index; 0 and Count - 1 are the automatic end points
        /// </summary>
        /// <param name="i">index, 0..Count-1</param>
        public ControlPoint this[int i]
        {
            get { return _points[i]; }
        }

        /// <summary>
        /// The curve as one line of text (see the class comment). The setter replaces the points and
        /// the interpolation (and selects it in the combo box); it throws FormatException on bad
        /// text and then leaves the curve as it was.
        /// </summary>
        public string DataStr
        {
            get
            {
                StringBuilder sb = new StringBuilder(_interpolation.ToString());
                foreach (ControlPoint p in _points)
                {
                    sb.Append(';').Append(p.X.ToString(CultureInfo.InvariantCulture))
                      .Append(',').Append(p.Y.ToString(CultureInfo.InvariantCulture));
                }
                return sb.ToString();
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                    throw new FormatException("No curve data");

                string[] parts = value.Split(';');
                if (!Enum.IsDefined(typeof(InterpolationTypes), parts[0]))
                    throw new FormatException("Unknown interpolation '" + parts[0] + "'");
                InterpolationTypes type = (InterpolationTypes)Enum.Parse(typeof(InterpolationTypes), parts[0]);

                int last = _data.Length - 1;
                List<ControlPoint> points = new List<ControlPoint>();
                int previousX = -1;
                for (int i = 1; i < parts.Length; i++)
                {
                    string[] xy = parts[i].Split(',');
                    int x, y;
                    if (xy.Length != 2
                        || !int.TryParse(xy[0], NumberStyles.None, CultureInfo.InvariantCulture, out x)
                        || !int.TryParse(xy[1], NumberStyles.None, CultureInfo.InvariantCulture, out y))
                        throw new FormatException("Bad point '" + parts[i] + "'");
                    if (x <= previousX || x > last || y > _maxValue)
                        throw new FormatException("Point '" + parts[i] + "' is out of order or range");
                    previousX = x;

                    // (0,y) and (last,y) are the automatic end points, made again from the others.
                    if (x != 0 && x != last)
                        points.Add(new ControlPoint(x, y));
                }
                if (points.Count > MaxControlPoints - 2)
                    throw new FormatException("Too many points");

                _userPoints.Clear();
                _userPoints.AddRange(points);
                _selected = -1;
                SetInterpolation(type);
            }
        }

        //********************************************
        // editing
        //********************************************

        /// <summary>
        /// Remove every point; Data becomes all 0. The interpolation stays.
        /// </summary>
        public void Clear()
        {
            _userPoints.Clear();
            _selected = -1;
            Update();
        }

        /// <summary>
        /// Set how Data is made from the points, recompute Data and select the matching item of the
        /// interpolation combo box (if there is one).
        /// </summary>
        /// <param name="t">the interpolation</param>
        public void SetInterpolation(InterpolationTypes t)
        {
            _interpolation = t;
            Update();
            if (_interpolationCombo != null)
                SelectInterpolationItem();
        }

        /// <summary>
        /// Pick the point to drag at (x, y): a placed point with the same x gets y; else the placed
        /// point within 2.0 * ScaleFactor is picked as it is; else a new point is placed (x kept in
        /// 1..last-1, y in 0..MaxValue) unless the list is full. MovePoint then moves the picked point.
        /// </summary>
        /// <param name="x">data index</param>
        /// <param name="y">curve value</param>
        /// <returns>true when a point is picked for dragging; false when the list is full (or the
        /// curve too short to hold a point)</returns>
        public bool AddMovePoint(int x, int y)
        {
            int last = _data.Length - 1;
            if (last < 2)
                return false;
            x = Clamp(x, 1, last - 1);
            y = Clamp(y, 0, _maxValue);

            int index = _userPoints.FindIndex(p => p.X == x);
            if (index >= 0)
            {
                _userPoints[index] = new ControlPoint(x, y);
                _selected = index;
                Update();
                return true;
            }

            index = FindNearUserPoint(x, y);
            if (index >= 0)
            {
                _selected = index;
                return true;
            }

            if (_userPoints.Count >= MaxControlPoints - 2)
                return false;

            index = _userPoints.FindIndex(p => p.X > x);
            if (index < 0)
                index = _userPoints.Count;
            _userPoints.Insert(index, new ControlPoint(x, y));
            _selected = index;
            Update();
            return true;
        }

        /// <summary>
        /// Move the point picked by AddMovePoint to (x, y). x stays between the neighbouring placed
        /// points (so the order holds) and in 1..last-1; y in 0..MaxValue. Nothing happens when no
        /// point is picked.
        /// </summary>
        /// <param name="x">data index</param>
        /// <param name="y">curve value</param>
        public void MovePoint(int x, int y)
        {
            if (_selected < 0)
                return;

            int low = _selected > 0 ? _userPoints[_selected - 1].X + 1 : 1;
            int high = _selected < _userPoints.Count - 1 ? _userPoints[_selected + 1].X - 1 : _data.Length - 2;
            _userPoints[_selected] = new ControlPoint(Clamp(x, low, high), Clamp(y, 0, _maxValue));
            Update();
        }

        /// <summary>
        /// Remove the placed point within 2.0 * ScaleFactor of (x, y), if any.
        /// </summary>
        /// <param name="x">data index</param>
        /// <param name="y">curve value</param>
        public void RemovePoint(int x, int y)
        {
            int index = FindNearUserPoint(x, y);
            if (index < 0)
                return;
            _userPoints.RemoveAt(index);
            _selected = -1;
            Update();
        }

        /// <summary>
        /// The index of the point of the list (automatic ones included) nearest to (x, y)
        /// </summary>
        /// <param name="x">data index</param>
        /// <param name="y">curve value</param>
        /// <returns>the index, or -1 when the list is empty</returns>
        public int FindClosestPoint(int x, int y)
        {
            int closest = -1;
            double closestDistance = double.MaxValue;
            for (int i = 0; i < _points.Count; i++)
            {
                double d = FindDistanceToPoint(x, y, i);
                if (d < closestDistance)
                {
                    closest = i;
                    closestDistance = d;
                }
            }
            return closest;
        }

        /// <summary>
        /// Distance from (x, y) to a point of the list, in curve value units (x scaled by ScaleFactor)
        /// </summary>
        /// <param name="x">data index</param>
        /// <param name="y">curve value</param>
        /// <param name="index">index of the point</param>
        /// <returns>the distance</returns>
        public double FindDistanceToPoint(int x, int y, int index)
        {
            return Distance(x, y, _points[index]);
        }

        //********************************************
        // memory
        //********************************************

        /// <summary>
        /// Data as bytes: 1 byte per value, or 2 in the byte order asked.
        /// </summary>
        /// <param name="bigEndian">high byte first (2-byte values only)</param>
        /// <returns>Data.Length values</returns>
        public byte[] GetData(bool bigEndian)
        {
            byte[] bytes = new byte[_data.Length * _bytesPerElement];
            for (int i = 0; i < _data.Length; i++)
            {
                int v = _data[i];
                if (_bytesPerElement == 1)
                {
                    bytes[i] = (byte)v;
                }
                else if (bigEndian)
                {
                    bytes[2 * i] = (byte)(v >> 8);
                    bytes[2 * i + 1] = (byte)v;
                }
                else
                {
                    bytes[2 * i] = (byte)v;
                    bytes[2 * i + 1] = (byte)(v >> 8);
                }
            }
            return bytes;
        }

        /// <summary>
        /// Read the curve from memory (as GetData writes it; values above MaxValue are cut to it).
        /// Data becomes exactly the values read. Points are then placed to match it with the
        /// current interpolation: at x = 1 and last-1, then where the curve they make is furthest
        /// off, until no value is off by more than 1 or the list is full.
        /// </summary>
        /// <param name="memoryArea">the memory image</param>
        /// <param name="address">offset of the curve in it</param>
        /// <param name="sizeBytes">size of the curve in bytes</param>
        /// <param name="bigEndian">high byte first (2-byte values only)</param>
        public void SetFromMemoryArea(byte[] memoryArea, int address, int sizeBytes, bool bigEndian)
        {
            int[] data = new int[sizeBytes / _bytesPerElement];
            for (int i = 0; i < data.Length; i++)
            {
                int a = address + i * _bytesPerElement;
                int v;
                if (_bytesPerElement == 1)
                    v = memoryArea[a];
                else if (bigEndian)
                    v = (memoryArea[a] << 8) | memoryArea[a + 1];
                else
                    v = memoryArea[a] | (memoryArea[a + 1] << 8);
                data[i] = Math.Min(v, _maxValue);
            }

            _data = data;
            _selected = -1;
            _userPoints.Clear();
            int last = data.Length - 1;
            if (last >= 2)
            {
                _userPoints.Add(new ControlPoint(1, data[1]));
                if (last - 1 > 1)
                    _userPoints.Add(new ControlPoint(last - 1, data[last - 1]));

                while (_userPoints.Count < MaxControlPoints - 2)
                {
                    int[] fit = Interpolate(BuildPoints(_userPoints), data.Length);
                    int worst = -1;
                    int worstError = FitTolerance;
                    for (int x = 2; x < last - 1; x++)
                    {
                        int error = Math.Abs(fit[x] - data[x]);
                        if (error > worstError)
                        {
                            worst = x;
                            worstError = error;
                        }
                    }
                    if (worst < 0)
                        break;

                    int index = _userPoints.FindIndex(p => p.X > worst);
                    _userPoints.Insert(index, new ControlPoint(worst, data[worst]));
                }
            }
            // Data keeps the values read; it is interpolated again at the next edit.
            _points = BuildPoints(_userPoints);
        }

        //********************************************
        // helpers
        //********************************************

        /// <summary>
        /// Rebuild the point list and Data from the placed points
        /// </summary>
        private void Update()
        {
            _points = BuildPoints(_userPoints);
            _data = Interpolate(_points, _data.Length);
        }

        /// <summary>
        /// The placed points with the automatic end points (0, first y) and (last, last y)
        /// </summary>
        private List<ControlPoint> BuildPoints(List<ControlPoint> userPoints)
        {
            List<ControlPoint> points = new List<ControlPoint>();
            if (userPoints.Count == 0)
                return points;
            points.Add(new ControlPoint(0, userPoints[0].Y));
            points.AddRange(userPoints);
            points.Add(new ControlPoint(_data.Length - 1, userPoints[userPoints.Count - 1].Y));
            return points;
        }

        /// <summary>
        /// The curve through the points (X strictly rising, from 0 to length-1) with the current
        /// interpolation; all 0 when there are no points.
        /// </summary>
        private int[] Interpolate(List<ControlPoint> points, int length)
        {
            int[] data = new int[length];
            if (points.Count < 2)
                return data;

            double[] m = _interpolation == InterpolationTypes.SPLINE ? SplineSecondDerivatives(points) : null;
            int seg = 0;
            for (int x = 0; x < length; x++)
            {
                while (seg < points.Count - 2 && x >= points[seg + 1].X)
                    seg++;

                ControlPoint p0 = points[seg];
                ControlPoint p1 = points[seg + 1];
                double h = p1.X - p0.X;
                double t = (x - p0.X) / h;
                double v;
                switch (_interpolation)
                {
                    case InterpolationTypes.NONE:
                        v = t < 1 ? p0.Y : p1.Y;
                        break;
                    case InterpolationTypes.SPLINE:
                        double a = p1.X - x, b = x - p0.X;
                        v = m[seg] * a * a * a / (6 * h) + m[seg + 1] * b * b * b / (6 * h)
                            + (p0.Y / h - m[seg] * h / 6) * a + (p1.Y / h - m[seg + 1] * h / 6) * b;
                        break;
                    case InterpolationTypes.EXPONENTIAL:
                        v = p0.Y + (p1.Y - p0.Y) * (Math.Exp(ExponentialRate * t) - 1) / (Math.Exp(ExponentialRate) - 1);
                        break;
                    default:
                        v = p0.Y + (p1.Y - p0.Y) * t;
                        break;
                }
                data[x] = Clamp((int)Math.Round(v), 0, _maxValue);
            }
            return data;
        }

        /// <summary>
        /// Second derivatives at the points of the natural cubic spline through them (0 at both ends)
        /// </summary>
        private static double[] SplineSecondDerivatives(List<ControlPoint> points)
        {
            int n = points.Count;
            double[] m = new double[n];
            double[] c = new double[n];
            double[] d = new double[n];

            // Tridiagonal system for m[1..n-2], solved by forward elimination and back substitution.
            for (int i = 1; i < n - 1; i++)
            {
                double h0 = points[i].X - points[i - 1].X;
                double h1 = points[i + 1].X - points[i].X;
                double rhs = 6 * ((points[i + 1].Y - points[i].Y) / h1 - (points[i].Y - points[i - 1].Y) / h0);
                double diag = 2 * (h0 + h1) - h0 * c[i - 1];
                c[i] = h1 / diag;
                d[i] = (rhs - h0 * d[i - 1]) / diag;
            }
            for (int i = n - 2; i > 0; i--)
                m[i] = d[i] - c[i] * m[i + 1];
            return m;
        }

        /// <summary>
        /// Index in _userPoints of the placed point nearest (x, y) within 2.0 * ScaleFactor, or -1
        /// </summary>
        private int FindNearUserPoint(int x, int y)
        {
            int near = -1;
            double nearDistance = 2.0 * ScaleFactor;
            for (int i = 0; i < _userPoints.Count; i++)
            {
                double d = Distance(x, y, _userPoints[i]);
                if (d < nearDistance)
                {
                    near = i;
                    nearDistance = d;
                }
            }
            return near;
        }

        /// <summary>
        /// Distance in curve value units, x scaled by ScaleFactor
        /// </summary>
        private double Distance(int x, int y, ControlPoint p)
        {
            double dx = (x - p.X) * ScaleFactor;
            double dy = y - p.Y;
            return Math.Sqrt(dx * dx + dy * dy);
        }

        /// <summary>
        /// v kept in low..high
        /// </summary>
        private static int Clamp(int v, int low, int high)
        {
            return v < low ? low : (v > high ? high : v);
        }

        /// <summary>
        /// Select the combo box item whose Tag is the current interpolation. Kept out of line so
        /// that WPF is loaded only when there is a combo box. Selecting an item raises the box's
        /// SelectionChanged, whose handler calls SetInterpolation with the same type; the item is
        /// then already selected and nothing more happens.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SelectInterpolationItem()
        {
            ComboBox cb = (ComboBox)_interpolationCombo;
            foreach (object item in cb.Items)
            {
                ComboBoxItem cbi = item as ComboBoxItem;
                if (cbi != null && cbi.Tag is int && (int)cbi.Tag == (int)_interpolation)
                {
                    if (!ReferenceEquals(cb.SelectedItem, cbi))
                        cb.SelectedItem = cbi;
                    return;
                }
            }
        }
    }
}
