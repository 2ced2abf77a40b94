// Stands in for ScottPlot 4's WPF control (ScottPlot.WPF); this is not the real library.
// Written from the project's calls: one axis of a plot, its limits rules and its plain drawing.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using DrawingColor = System.Drawing.Color;

namespace ScottPlot.Renderable
{
    /// <summary>
    /// One axis of a Plot. Its view limits are worked out at each render from the data plotted
    /// against it, widened to the inner boundary and the zoom-in limit and cut to the boundary.
    /// It is drawn as a line with evenly spaced ticks, tick labels and an optional title.
    /// </summary>
    public class Axis
    {
        /// <summary>Width in pixels of the band a left or right axis takes beside the data area.</summary>
        internal const float VerticalBandWidth = 64;

        /// <summary>Height in pixels of the band the bottom axis takes below the data area.</summary>
        internal const float HorizontalBandHeight = 36;

        private const float TickLength = 4;
        private const float TickFontSize = 11;
        private const float LabelFontSize = 12;

        private DrawingColor _color;
        private string _label;
        private Func<double, string> _tickFormatter;
        private double _boundMin;
        private double _boundMax;
        private double _innerMin;
        private double _innerMax;
        private double _minimumSpan;

        /// <summary>
        /// Makes a visible black axis on the given edge with no boundaries.
        /// </summary>
        internal Axis(Edge edge, int axisIndex)
        {
            Edge = edge;
            AxisIndex = axisIndex;
            IsVisible = true;
            _color = DrawingColor.Black;
            _label = null;
            _tickFormatter = null;
            _boundMin = double.NegativeInfinity;
            _boundMax = double.PositiveInfinity;
            _innerMin = double.PositiveInfinity;
            _innerMax = double.NegativeInfinity;
            _minimumSpan = 0;
        }

        /// <summary>
        /// Whether the axis is drawn and takes room beside the data area. Plottables on a hidden
        /// axis are still scaled by it.
        /// </summary>
        public bool IsVisible { get; set; }

        /// <summary>
        /// The number plottables name in their YAxisIndex to be drawn against this axis.
        /// </summary>
        public int AxisIndex { get; set; }

        /// <summary>
        /// The side of the data area the axis stands on.
        /// </summary>
        internal Edge Edge { get; }

        /// <summary>
        /// Hides the axis, or shows it again when hidden is false.
        /// </summary>
        public void Hide(bool hidden)
        {
            IsVisible = !hidden;
        }

        /// <summary>
        /// Sets the colour of the axis line, its ticks, tick labels and title.
        /// </summary>
        public void Color(DrawingColor color)
        {
            _color = color;
        }

        /// <summary>
        /// Sets the title drawn beside the axis.
        /// </summary>
        public void Label(string label)
        {
            _label = label;
        }

        /// <summary>
        /// Sets the function that turns a tick position into its label.
        /// </summary>
        public void TickLabelFormat(Func<double, string> tickFormatter)
        {
            _tickFormatter = tickFormatter;
        }

        /// <summary>
        /// Sets the outer limits: the view never reaches below min or above max.
        /// </summary>
        public void SetBoundary(double min, double max)
        {
            _boundMin = min;
            _boundMax = max;
        }

        /// <summary>
        /// Sets the inner limits: the view always shows at least min to max.
        /// </summary>
        public void SetInnerBoundary(double min, double max)
        {
            _innerMin = min;
            _innerMax = max;
        }

        /// <summary>
        /// Sets the smallest span the view may have; a narrower range is widened about its middle.
        /// </summary>
        public void SetZoomInLimit(double minimumSpan)
        {
            _minimumSpan = minimumSpan;
        }

        /// <summary>
        /// Returns a separate axis with the same settings, for Plot.Copy.
        /// </summary>
        internal Axis Clone()
        {
            return (Axis)MemberwiseClone();
        }

        /// <summary>
        /// Works out the view limits from the range of the data drawn against the axis
        /// (dataMin above dataMax when there is none). The range is widened to the inner
        /// boundary, then to the zoom-in limit; with nothing to show it is 0 to 1, and a flat
        /// range is opened by one unit. Last it is cut to the boundary, unless that leaves no span.
        /// </summary>
        internal (double Min, double Max) GetLimits(double dataMin, double dataMax)
        {
            double min = Math.Min(dataMin, _innerMin);
            double max = Math.Max(dataMax, _innerMax);
            if (double.IsInfinity(min) || double.IsInfinity(max) || double.IsNaN(min) || double.IsNaN(max))
            {
                min = 0;
                max = 1;
            }
            if (max - min < _minimumSpan)
            {
                double middle = (min + max) / 2;
                min = middle - _minimumSpan / 2;
                max = middle + _minimumSpan / 2;
            }
            if (max <= min)
            {
                min -= 0.5;
                max += 0.5;
            }
            double cutMin = Math.Max(min, _boundMin);
            double cutMax = Math.Min(max, _boundMax);
            if (cutMax > cutMin)
            {
                min = cutMin;
                max = cutMax;
            }
            return (min, max);
        }

        /// <summary>
        /// The label of a position: the tick formatter's text, or the number with up to two
        /// decimals when none is set.
        /// </summary>
        internal string FormatTick(double position)
        {
            if (_tickFormatter != null)
            {
                return _tickFormatter(position);
            }
            return position.ToString("0.##", CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Draws the axis line at the place the layout gave it, with ticks spread evenly over
        /// its limits (about one per 100 pixels across, one per 60 pixels upright), their labels
        /// and the title.
        /// </summary>
        internal void Draw(Graphics g, PlotLayout layout)
        {
            PlotLayout.AxisPlacement place = layout.GetPlacement(this);
            using (Pen pen = new Pen(_color))
            using (Brush brush = new SolidBrush(_color))
            using (Font tickFont = new Font(FontFamily.GenericSansSerif, TickFontSize, GraphicsUnit.Pixel))
            using (Font labelFont = new Font(FontFamily.GenericSansSerif, LabelFontSize, FontStyle.Bold, GraphicsUnit.Pixel))
            {
                if (Edge == Edge.Bottom)
                {
                    DrawHorizontal(g, layout, place, pen, brush, tickFont, labelFont);
                }
                else
                {
                    DrawVertical(g, layout, place, pen, brush, tickFont, labelFont);
                }
            }
        }

        /// <summary>
        /// Draws the bottom axis: line along the data area's lower edge, ticks and labels below.
        /// </summary>
        private void DrawHorizontal(Graphics g, PlotLayout layout, PlotLayout.AxisPlacement place, Pen pen, Brush brush, Font tickFont, Font labelFont)
        {
            RectangleF data = layout.DataRect;
            float y = place.Line;
            g.DrawLine(pen, data.Left, y, data.Right, y);
            int count = Math.Max(2, (int)(data.Width / 100));
            using (StringFormat format = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Near })
            {
                for (int i = 0; i <= count; i++)
                {
                    double position = place.Min + (place.Max - place.Min) * i / count;
                    float x = layout.XToPixel(position);
                    g.DrawLine(pen, x, y, x, y + TickLength);
                    g.DrawString(FormatTick(position), tickFont, brush, x, y + TickLength + 1, format);
                }
                if (!string.IsNullOrEmpty(_label))
                {
                    g.DrawString(_label, labelFont, brush, data.Left + data.Width / 2, y + TickLength + TickFontSize + 6, format);
                }
            }
        }

        /// <summary>
        /// Draws a left or right axis: upright line at its place, ticks and labels pointing away
        /// from the data area, the title turned on its side at the outer side of its band.
        /// </summary>
        private void DrawVertical(Graphics g, PlotLayout layout, PlotLayout.AxisPlacement place, Pen pen, Brush brush, Font tickFont, Font labelFont)
        {
            RectangleF data = layout.DataRect;
            bool left = Edge == Edge.Left;
            float outward = left ? -1 : 1;
            float x = place.Line;
            g.DrawLine(pen, x, data.Top, x, data.Bottom);
            int count = Math.Max(2, (int)(data.Height / 60));
            using (StringFormat format = new StringFormat { Alignment = left ? StringAlignment.Far : StringAlignment.Near, LineAlignment = StringAlignment.Center })
            {
                for (int i = 0; i <= count; i++)
                {
                    double position = place.Min + (place.Max - place.Min) * i / count;
                    float y = layout.YToPixel(position, this);
                    g.DrawLine(pen, x, y, x + outward * TickLength, y);
                    g.DrawString(FormatTick(position), tickFont, brush, x + outward * (TickLength + 1), y, format);
                }
            }
            if (!string.IsNullOrEmpty(_label))
            {
                using (StringFormat format = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
                {
                    GraphicsState state = g.Save();
                    g.TranslateTransform(x + outward * (VerticalBandWidth - LabelFontSize / 2 - 2), data.Top + data.Height / 2);
                    g.RotateTransform(left ? -90 : 90);
                    g.DrawString(_label, labelFont, brush, 0, 0, format);
                    g.Restore(state);
                }
            }
        }
    }
}
