// Stands in for ScottPlot 4's WPF control (ScottPlot.WPF); this is not the real library.
// Written from the project's calls: what horizontal and vertical lines share.
using System.Drawing;
using System.Drawing.Drawing2D;
using ScottPlot.Renderable;

namespace ScottPlot.Plottable
{
    /// <summary>
    /// A straight line across the whole data area at one position on an axis, optionally with
    /// that position written in a box at the data area's edge. The stand-in has no line
    /// dragging, so a line stays where it was put.
    /// </summary>
    public abstract class AxisLine : IPlottable
    {
        private const float LabelFontSize = 11;

        /// <summary>
        /// Whether the line's position is written beside it.
        /// </summary>
        public bool PositionLabel;

        /// <summary>
        /// Makes a visible line at position on axis 0 with the given pen.
        /// </summary>
        private protected AxisLine(double position, Color color, float width, LineStyle style)
        {
            Position = position;
            Color = color;
            Width = width;
            Style = style;
            IsVisible = true;
            YAxisIndex = 0;
            PositionLabel = false;
        }

        /// <summary>
        /// Whether the line is drawn (and, for a horizontal line, counts toward its axis's limits).
        /// </summary>
        public bool IsVisible { get; set; }

        /// <summary>
        /// Whether the user may drag the line; the stand-in never drags lines.
        /// </summary>
        public bool DragEnabled { get; set; }

        /// <summary>
        /// The AxisIndex of the vertical axis a horizontal line is placed on.
        /// </summary>
        public int YAxisIndex { get; set; }

        /// <summary>
        /// Where the line crosses its axis.
        /// </summary>
        internal double Position { get; set; }

        /// <summary>
        /// The line's colour.
        /// </summary>
        internal Color Color { get; }

        /// <summary>
        /// The line's width in pixels.
        /// </summary>
        internal float Width { get; }

        /// <summary>
        /// The line's pen pattern.
        /// </summary>
        internal LineStyle Style { get; }

        /// <summary>
        /// Draws the line through the layout's scale.
        /// </summary>
        void IPlottable.Draw(Graphics g, PlotLayout layout)
        {
            DrawLine(g, layout);
        }

        /// <summary>
        /// Draws the line, and its position label when PositionLabel is set.
        /// </summary>
        private protected abstract void DrawLine(Graphics g, PlotLayout layout);

        /// <summary>
        /// A pen with the line's colour, width and pattern.
        /// </summary>
        private protected Pen MakePen()
        {
            Pen pen = new Pen(Color, Width);
            if (Style == LineStyle.Dash)
            {
                pen.DashStyle = DashStyle.Dash;
            }
            return pen;
        }

        /// <summary>
        /// Writes the position text, formatted by the axis, in a box of the line's colour. The
        /// box is placed so that the fraction alignX of its width lies left of x and alignY of
        /// its height above y.
        /// </summary>
        private protected void DrawPositionLabel(Graphics g, Axis axis, float x, float y, float alignX, float alignY)
        {
            string text = axis.FormatTick(Position);
            using (Font font = new Font(FontFamily.GenericSansSerif, LabelFontSize, GraphicsUnit.Pixel))
            using (Brush back = new SolidBrush(Color))
            {
                SizeF size = g.MeasureString(text, font);
                RectangleF box = new RectangleF(x - size.Width * alignX, y - size.Height * alignY, size.Width, size.Height);
                g.FillRectangle(back, box);
                g.DrawString(text, font, Brushes.White, box.Location);
            }
        }
    }
}
