// Stands in for ScottPlot 4's WPF control (ScottPlot.WPF); this is not the real library.
// Written from the project's calls: the vertical line of a crosshair.
using System.Drawing;

namespace ScottPlot.Plottable
{
    /// <summary>
    /// A vertical line at an X value; its label sits at the bottom edge of the data area.
    /// </summary>
    public class VLine : AxisLine
    {
        /// <summary>
        /// Makes a line at x with the given pen.
        /// </summary>
        internal VLine(double x, Color color, float width, LineStyle style)
            : base(x, color, width, style)
        {
        }

        /// <summary>
        /// Draws the line from the top to the bottom of the data area.
        /// </summary>
        private protected override void DrawLine(Graphics g, PlotLayout layout)
        {
            RectangleF data = layout.DataRect;
            float x = layout.XToPixel(Position);
            using (Pen pen = MakePen())
            {
                g.DrawLine(pen, x, data.Top, x, data.Bottom);
            }
            if (PositionLabel)
            {
                DrawPositionLabel(g, layout.XAxis, x, data.Bottom, 0.5f, 1);
            }
        }
    }
}
