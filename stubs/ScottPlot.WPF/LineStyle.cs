// Stands in for ScottPlot 4's WPF control (ScottPlot.WPF); this is not the real library.
// Written from the project's calls: the dash pattern of the horizontal cutoff lines.
namespace ScottPlot
{
    /// <summary>
    /// The pen pattern an axis line is drawn with.
    /// </summary>
    public enum LineStyle
    {
        /// <summary>An unbroken line.</summary>
        Solid,

        /// <summary>A dashed line.</summary>
        Dash
    }
}
