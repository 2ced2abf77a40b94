// Stands in for ScottPlot 4's WPF control (ScottPlot.WPF); this is not the real library.
// Written from the project's calls: the one legend position the graph window names.
namespace ScottPlot
{
    /// <summary>
    /// Where a legend sits in the data area.
    /// </summary>
    public enum Alignment
    {
        /// <summary>Centred at the bottom edge of the data area.</summary>
        LowerCenter
    }
}
