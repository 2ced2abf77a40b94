// Stands in for ScottPlot 4's WPF control (ScottPlot.WPF); this is not the real library.
// Written from the project's calls: the sides an axis can stand on.
namespace ScottPlot.Renderable
{
    /// <summary>
    /// The side of the data area an axis is drawn on.
    /// </summary>
    public enum Edge
    {
        /// <summary>Left of the data area; several left axes stack outwards.</summary>
        Left,

        /// <summary>Right of the data area; several right axes stack outwards.</summary>
        Right,

        /// <summary>Below the data area; only the plot's own X axis stands here.</summary>
        Bottom
    }
}
