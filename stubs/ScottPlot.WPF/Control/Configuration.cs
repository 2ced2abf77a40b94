// Stands in for ScottPlot 4's WPF control (ScottPlot.WPF); this is not the real library.
// Written from the project's calls: the two interaction switches the graph window sets.
namespace ScottPlot.Control
{
    /// <summary>
    /// Interaction switches of a WpfPlot. The stand-in control has no render benchmark and no
    /// mouse zoom of its own, so these only hold what the window chose.
    /// </summary>
    public class Configuration
    {
        /// <summary>
        /// Whether a double click shows a render benchmark.
        /// </summary>
        public bool DoubleClickBenchmark { get; set; }

        /// <summary>
        /// Whether dragging with the right button zooms.
        /// </summary>
        public bool RightClickDragZoom { get; set; }
    }
}
