/*
 * Renders the graph for a DynamicCurve. It fills or outlines the background, overlays a ten-by-ten
 * grid, draws a line through the control-point data scaled to the control's size, and then has
 * each control point draw itself. Colours and data are read from the DynamicCurve on every render,
 * so changes there show on the next redraw.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace LanreTra.SettingComponents;

public class DynamicCurveGraph : Grid
{
    private DynamicCurve _comp;

    public DynamicCurveGraph(DynamicCurve comp)
    {
        _comp = comp;
    }

    protected override void OnRender(DrawingContext dc)
    {
        base.OnRender(dc);

        Point p1, p2;
        float width = (float)ActualWidth, height = (float)ActualHeight;

        Pen backgroundPen = new Pen(_comp.BackgroundColor, 1);
        Pen dividerPen = new Pen(_comp.DividerColor, 1);
        Pen linePen = new Pen(_comp.LineColor, 1);
        Pen dotPen = new Pen(_comp.DotColor, 1);

        // When filling, the background colour fills the area and the divider colour outlines it;
        // otherwise the background colour is used only as the outline.
        if (_comp.FillBackground)
        {
            dc.DrawRectangle(backgroundPen.Brush, dividerPen, new Rect(0, 0, width, height));
        }
        else
        {
            dc.DrawRectangle(Brushes.Transparent, backgroundPen, new Rect(0, 0, width, height));
        }

        // i runs 1 to 9, which gives nine interior lines each way at every tenth; a width of 200
        // puts vertical lines at x = 20, 40 … 180.
        for (int i = 1; i < 10; i++)
        {
            p1 = new Point((int)(width * i / 10F), 0);
            p2 = new Point((int)(width * i / 10F), (int)height);
            dc.DrawLine(dividerPen, p1, p2);

            p1 = new Point(0, (int)(height * i / 10F));
            p2 = new Point((int)width, (int)(height * i / 10F));
            dc.DrawLine(dividerPen, p1, p2);
        }

        int[] posArray = _comp.ControlPoints.Data;
        // The line starts at the bottom-left corner, so the first segment rises from zero to the
        // first data value.
        p2 = new Point(0, (int)height);

        for (int i = 0; i < posArray.Length; i++)
        {
            p1 = p2;
            // Indices spread evenly across the width, and y is inverted so MaxValue sits at the
            // top. With 5 values, width 400 and height 100, index 2 at half of MaxValue lands at
            // (200, 50).
            p2 = new Point((int)((double)width * i / (posArray.Length - 1)), (int)(height - height * posArray[i] / _comp.ControlPoints.MaxValue));
            dc.DrawLine(linePen, p1, p2);
        }

        for (int i = 0; i < _comp.ControlPoints.Count; i++)
        {
            _comp.ControlPoints[i].Draw(dc, dotPen, new System.Drawing.Point(0, 0), new System.Drawing.Size((int)width, (int)height), posArray.Length - 1, _comp.ControlPoints.MaxValue);
        }
    }
}
