// Stands in for ScottPlot 4's WPF control (ScottPlot.WPF); this is not the real library.
// Written from the project's calls: a marker of one point made of a vertical and a horizontal line.
using System.Drawing;

namespace ScottPlot.Plottable
{
    /// <summary>
    /// A red vertical and horizontal line crossing at (X, Y). Each line can be hidden on its
    /// own; hiding the crosshair hides both.
    /// </summary>
    public class Crosshair : IPlottable
    {
        /// <summary>
        /// Makes a visible crosshair at (x, y), its horizontal line on axis 0.
        /// </summary>
        internal Crosshair(double x, double y)
        {
            VerticalLine = new VLine(x, Color.Red, 1, LineStyle.Solid);
            HorizontalLine = new HLine(y, Color.Red, 1, LineStyle.Solid);
            IsVisible = true;
        }

        /// <summary>
        /// The horizontal line, at the crosshair's Y.
        /// </summary>
        public HLine HorizontalLine { get; }

        /// <summary>
        /// The vertical line, at the crosshair's X.
        /// </summary>
        public VLine VerticalLine { get; }

        /// <summary>
        /// Whether the crosshair is drawn.
        /// </summary>
        public bool IsVisible { get; set; }

        /// <summary>
        /// The X position, where the vertical line stands.
        /// </summary>
        public double X
        {
            get
            {
                return VerticalLine.Position;
            }
            set
            {
                VerticalLine.Position = value;
            }
        }

        /// <summary>
        /// Draws whichever of the two lines is visible.
        /// </summary>
        void IPlottable.Draw(Graphics g, PlotLayout layout)
        {
            IPlottable vertical = VerticalLine;
            IPlottable horizontal = HorizontalLine;
            if (vertical.IsVisible)
            {
                vertical.Draw(g, layout);
            }
            if (horizontal.IsVisible)
            {
                horizontal.Draw(g, layout);
            }
        }
    }
}
