namespace LanreTra.SettingComponents.DynamicCurveClasses
{
    /// <summary>
    /// One control point of a curve: X is the index into the curve data, Y the value there
    /// (0..MaxValue of the list it belongs to).
    /// </summary>
    public class ControlPoint
    {
        /// <summary>
        /// Index into the curve data
        /// </summary>
        public int X { get; }

        /// <summary>
        /// Curve value at X
        /// </summary>
        public int Y { get; }

        /// <summary>
        /// A point at (x, y)
        /// </summary>
        /// <param name="x">index into the curve data</param>
        /// <param name="y">curve value</param>
        public ControlPoint(int x, int y)
        {
            X = x;
            Y = y;
        }

        /// <summary>
        /// Draw the point as a filled 4x4 square on a graph at loc of the given size, where x runs
        /// 0..xMax left to right and y 0..yMax bottom to top (the print and report graph).
        /// </summary>
        /// <param name="g">GDI+ surface</param>
        /// <param name="brush">fill of the square</param>
        /// <param name="loc">top left corner of the graph</param>
        /// <param name="size">size of the graph</param>
        /// <param name="xMax">x at the right edge (last data index)</param>
        /// <param name="yMax">y at the top edge (MaxValue)</param>
        public void Draw(System.Drawing.Graphics g, System.Drawing.Brush brush, System.Drawing.Point loc, System.Drawing.Size size, int xMax, int yMax)
        {
            int px = loc.X + size.Width * X / xMax;
            int py = loc.Y + size.Height - size.Height * Y / yMax;
            g.FillRectangle(brush, px - 2, py - 2, 4, 4);
        }

        /// <summary>
        /// Draw the point as a 6x6 square, filled with the pen's brush and outlined by the pen, on a
        /// graph at loc of the given size (the on-screen graph); scaling as the GDI+ overload.
        /// </summary>
        /// <param name="dc">WPF drawing context</param>
        /// <param name="pen">outline; its brush fills the square</param>
        /// <param name="loc">top left corner of the graph</param>
        /// <param name="size">size of the graph</param>
        /// <param name="xMax">x at the right edge (last data index)</param>
        /// <param name="yMax">y at the top edge (MaxValue)</param>
        public void Draw(System.Windows.Media.DrawingContext dc, System.Windows.Media.Pen pen, System.Drawing.Point loc, System.Drawing.Size size, int xMax, int yMax)
        {
            int px = loc.X + size.Width * X / xMax;
            int py = loc.Y + size.Height - size.Height * Y / yMax;
            dc.DrawRectangle(pen.Brush, pen, new System.Windows.Rect(px - 3, py - 3, 6, 6));
        }
    }
}
