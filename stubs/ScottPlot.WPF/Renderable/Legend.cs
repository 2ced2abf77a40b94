// Stands in for ScottPlot 4's WPF control (ScottPlot.WPF); this is not the real library.
// Written from the project's calls: Plot.Legend returns it and the caller only switches it off.
namespace ScottPlot.Renderable
{
    /// <summary>
    /// The legend settings of a plot. The stand-in draws no legend (the project keeps it off);
    /// it only holds the choice made through Plot.Legend.
    /// </summary>
    public class Legend
    {
        /// <summary>
        /// Makes a legend that is switched off and sits at the lower centre.
        /// </summary>
        internal Legend()
        {
            IsVisible = false;
            Location = Alignment.LowerCenter;
        }

        /// <summary>
        /// Whether the legend is switched on.
        /// </summary>
        internal bool IsVisible { get; set; }

        /// <summary>
        /// Where the legend would sit.
        /// </summary>
        internal Alignment Location { get; set; }
    }
}
