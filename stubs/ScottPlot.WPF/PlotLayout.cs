// Stands in for ScottPlot 4's WPF control (ScottPlot.WPF); this is not the real library.
// Internal to the stand-in: the scale one render used, kept so mouse positions map back.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using ScottPlot.Renderable;

namespace ScottPlot
{
    /// <summary>
    /// The data rectangle and each axis's limits and place for one image size. Render draws
    /// through it and WpfPlot maps the mouse back through the one of the image it shows.
    /// </summary>
    internal class PlotLayout
    {
        private const double PixelLimit = 1e6;

        private readonly Dictionary<Axis, AxisPlacement> _placements;
        private readonly List<Axis> _yAxes;

        /// <summary>
        /// Starts a layout with its data rectangle and the X axis every plottable uses.
        /// </summary>
        internal PlotLayout(RectangleF dataRect, Axis xAxis)
        {
            DataRect = dataRect;
            XAxis = xAxis;
            _placements = new Dictionary<Axis, AxisPlacement>();
            _yAxes = new List<Axis>();
        }

        /// <summary>
        /// The area, in image pixels, that the plottables are drawn in.
        /// </summary>
        internal RectangleF DataRect { get; }

        /// <summary>
        /// The horizontal axis.
        /// </summary>
        internal Axis XAxis { get; }

        /// <summary>
        /// Records an axis's view limits and where its line is drawn (a y pixel for the X axis,
        /// an x pixel for the others).
        /// </summary>
        internal void Place(Axis axis, (double Min, double Max) limits, float line)
        {
            _placements[axis] = new AxisPlacement(limits.Min, limits.Max, line);
            if (axis != XAxis)
            {
                _yAxes.Add(axis);
            }
        }

        /// <summary>
        /// The limits and line of an axis placed in this layout.
        /// </summary>
        internal AxisPlacement GetPlacement(Axis axis)
        {
            return _placements[axis];
        }

        /// <summary>
        /// The first vertical axis whose AxisIndex is index, or null when there is none.
        /// </summary>
        internal Axis FindYAxis(int index)
        {
            return _yAxes.FirstOrDefault(a => a.AxisIndex == index);
        }

        /// <summary>
        /// The pixel column of an X value.
        /// </summary>
        internal float XToPixel(double x)
        {
            AxisPlacement p = _placements[XAxis];
            return ClampPixel(DataRect.Left + (x - p.Min) / (p.Max - p.Min) * DataRect.Width);
        }

        /// <summary>
        /// The pixel row of a Y value on the given axis (larger values higher up).
        /// </summary>
        internal float YToPixel(double y, Axis yAxis)
        {
            AxisPlacement p = _placements[yAxis];
            return ClampPixel(DataRect.Bottom - (y - p.Min) / (p.Max - p.Min) * DataRect.Height);
        }

        /// <summary>
        /// The X value at a pixel column.
        /// </summary>
        internal double PixelToX(double pixel)
        {
            AxisPlacement p = _placements[XAxis];
            return p.Min + (pixel - DataRect.Left) / DataRect.Width * (p.Max - p.Min);
        }

        /// <summary>
        /// The Y value on the given axis at a pixel row.
        /// </summary>
        internal double PixelToY(double pixel, Axis yAxis)
        {
            AxisPlacement p = _placements[yAxis];
            return p.Min + (DataRect.Bottom - pixel) / DataRect.Height * (p.Max - p.Min);
        }

        /// <summary>
        /// Keeps far off-image coordinates within a range GDI+ can draw.
        /// </summary>
        private static float ClampPixel(double pixel)
        {
            return (float)Math.Max(-PixelLimit, Math.Min(PixelLimit, pixel));
        }

        /// <summary>
        /// An axis's view limits and the pixel its line is drawn at.
        /// </summary>
        internal class AxisPlacement
        {
            /// <summary>
            /// Holds the limits and line position.
            /// </summary>
            internal AxisPlacement(double min, double max, float line)
            {
                Min = min;
                Max = max;
                Line = line;
            }

            /// <summary>The value at the low end of the view.</summary>
            internal double Min { get; }

            /// <summary>The value at the high end of the view.</summary>
            internal double Max { get; }

            /// <summary>The pixel the axis line is drawn at.</summary>
            internal float Line { get; }
        }
    }
}
