// Stands in for ScottPlot 4's WPF control (ScottPlot.WPF); this is not the real library.
// Internal to the stand-in: what Plot.Render asks of each thing added to a plot.
using System.Drawing;

namespace ScottPlot.Plottable
{
    /// <summary>
    /// Something a Plot keeps and draws into its data area.
    /// </summary>
    internal interface IPlottable
    {
        /// <summary>
        /// Whether Render draws it.
        /// </summary>
        bool IsVisible { get; }

        /// <summary>
        /// Draws it through the layout's scale; the graphics are clipped to the data area.
        /// </summary>
        void Draw(Graphics g, PlotLayout layout);
    }
}
