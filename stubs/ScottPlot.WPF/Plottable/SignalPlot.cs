// Stands in for ScottPlot 4's WPF control (ScottPlot.WPF); this is not the real library.
// Written from the project's calls: one evenly sampled trace, drawn as a polyline.
using System;
using System.Drawing;
using System.Threading.Tasks;
using ScottPlot.Renderable;

namespace ScottPlot.Plottable
{
    /// <summary>
    /// A series of values taken at an even rate: value i sits at X = i / sample rate and is
    /// drawn against the Y axis named by YAxisIndex. Drawn as a polyline, with a marker on each
    /// sample once the samples lie further apart than two marker sizes.
    /// </summary>
    public class SignalPlot : IPlottable
    {
        /// <summary>
        /// The legend text of the trace.
        /// </summary>
        public string Label;

        /// <summary>
        /// Makes a visible trace of the values (kept, not copied) with a 1-pixel line and
        /// 5-pixel markers on axis 0.
        /// </summary>
        internal SignalPlot(double[] ys, double sampleRate, Color color)
        {
            Ys = ys;
            SampleRate = sampleRate;
            Color = color;
            IsVisible = true;
            LineWidth = 1;
            MarkerSize = 5;
            YAxisIndex = 0;
        }

        /// <summary>
        /// Whether the trace is drawn and counts toward its axes' limits.
        /// </summary>
        public bool IsVisible { get; set; }

        /// <summary>
        /// Whether the sample positions are worked out on several threads.
        /// </summary>
        public bool UseParallel { get; set; }

        /// <summary>
        /// The width of the line in pixels.
        /// </summary>
        public double LineWidth { get; set; }

        /// <summary>
        /// The diameter of the sample markers in pixels; 0 draws none.
        /// </summary>
        public float MarkerSize { get; set; }

        /// <summary>
        /// The AxisIndex of the vertical axis the values are scaled by.
        /// </summary>
        public int YAxisIndex { get; set; }

        /// <summary>
        /// The values, one per sample.
        /// </summary>
        internal double[] Ys { get; }

        /// <summary>
        /// Samples per X unit.
        /// </summary>
        internal double SampleRate { get; }

        /// <summary>
        /// The colour of the line and markers.
        /// </summary>
        internal Color Color { get; }

        /// <summary>
        /// Draws the samples in the X view (and one beyond each end, so the line runs to the
        /// edge) as a polyline, then their markers when they are spread wide enough.
        /// </summary>
        void IPlottable.Draw(Graphics g, PlotLayout layout)
        {
            Axis yAxis = layout.FindYAxis(YAxisIndex);
            if (yAxis == null || Ys.Length == 0)
            {
                return;
            }
            PlotLayout.AxisPlacement xView = layout.GetPlacement(layout.XAxis);
            int last = Ys.Length - 1;
            int first = (int)Math.Max(0, Math.Min(last, Math.Floor(xView.Min * SampleRate) - 1));
            int end = (int)Math.Max(0, Math.Min(last, Math.Ceiling(xView.Max * SampleRate) + 1));
            int count = end - first + 1;
            PointF[] points = new PointF[count];
            Action<int> place = i => points[i] = new PointF(layout.XToPixel((first + i) / SampleRate), layout.YToPixel(Ys[first + i], yAxis));
            if (UseParallel)
            {
                Parallel.For(0, count, place);
            }
            else
            {
                for (int i = 0; i < count; i++)
                {
                    place(i);
                }
            }

            if (count > 1)
            {
                using (Pen pen = new Pen(Color, (float)LineWidth))
                {
                    g.DrawLines(pen, points);
                }
            }
            float spacing = count > 1 ? Math.Abs(points[1].X - points[0].X) : float.MaxValue;
            if (MarkerSize > 0 && spacing > 2 * MarkerSize)
            {
                using (Brush brush = new SolidBrush(Color))
                {
                    foreach (PointF p in points)
                    {
                        g.FillEllipse(brush, p.X - MarkerSize / 2, p.Y - MarkerSize / 2, MarkerSize, MarkerSize);
                    }
                }
            }
        }
    }
}
