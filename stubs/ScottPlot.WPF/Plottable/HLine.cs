// Stands in for ScottPlot 4's WPF control (ScottPlot.WPF); this is not the real library.
// Written from the project's calls: a horizontal line at a Y value, such as a cutoff.
using System.Drawing;
using ScottPlot.Renderable;

namespace ScottPlot.Plottable
{
    /// <summary>
    /// A horizontal line at a Y value on the axis named by YAxisIndex; its label sits at the
    /// left edge of the data area.
    /// </summary>
    public class HLine : AxisLine
    {
        /// <summary>
        /// Makes a line at y with the given pen.
        /// </summary>
        internal HLine(double y, Color color, float width, LineStyle style)
            : base(y, color, width, style)
        {
        }

        /// <summary>
        /// Draws the line from the left to the right of the data area.
        /// </summary>
        private protected override void DrawLine(Graphics g, PlotLayout layout)
        {
            Axis axis = layout.FindYAxis(YAxisIndex);
            if (axis == null)
            {
                return;
            }
            RectangleF data = layout.DataRect;
            float y = layout.YToPixel(Position, axis);
            using (Pen pen = MakePen())
            {
                g.DrawLine(pen, data.Left, y, data.Right, y);
            }
            if (PositionLabel)
            {
                DrawPositionLabel(g, axis, data.Left, y, 0, 0.5f);
            }
        }
    }
}
