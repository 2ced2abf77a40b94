// Stands in for ScottPlot 4's WPF control (ScottPlot.WPF); this is not the real library.
// Written from the project's calls: a WPF element that shows its Plot's drawing and maps the
// mouse back to plot coordinates.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ScottPlot.Control;
using Bitmap = System.Drawing.Bitmap;
using BitmapData = System.Drawing.Imaging.BitmapData;
using DrawingPixelFormat = System.Drawing.Imaging.PixelFormat;
using DrawingRectangle = System.Drawing.Rectangle;
using ImageLockMode = System.Drawing.Imaging.ImageLockMode;

namespace ScottPlot
{
    /// <summary>
    /// Shows a Plot: Refresh draws the plot at the element's size and shows the bitmap in an
    /// Image; a change of size or a mouse button released over it draws it again. Mouse events
    /// are the element's own routed events, and GetMouseCoordinates reads the mouse through the
    /// scale of the shown drawing. The stand-in has no panning or zooming of its own.
    /// </summary>
    public class WpfPlot : UserControl
    {
        private readonly Plot _plot;
        private readonly Configuration _configuration;
        private readonly Image _image;
        private PlotLayout _layout;

        /// <summary>
        /// Makes the element with an empty plot. The background is transparent rather than
        /// empty so the mouse is seen over the whole element.
        /// </summary>
        public WpfPlot()
        {
            _plot = new Plot();
            _configuration = new Configuration();
            _image = new Image { Stretch = Stretch.Fill };
            _layout = null;
            Content = _image;
            Background = Brushes.Transparent;
            SizeChanged += (sender, e) => Refresh();
            MouseUp += (sender, e) => Refresh();
        }

        /// <summary>
        /// The plot this element shows.
        /// </summary>
        public Plot Plot
        {
            get
            {
                return _plot;
            }
        }

        /// <summary>
        /// The element's interaction switches.
        /// </summary>
        public Configuration Configuration
        {
            get
            {
                return _configuration;
            }
        }

        /// <summary>
        /// Draws the plot at the element's current size (one pixel per device-independent unit)
        /// and shows it. Before the element has a size there is nothing to draw; the first
        /// layout pass draws it.
        /// </summary>
        public void Refresh()
        {
            int width = (int)Math.Round(ActualWidth);
            int height = (int)Math.Round(ActualHeight);
            if (width < 1 || height < 1)
            {
                return;
            }
            _plot.Resize(width, height);
            using (Bitmap bitmap = _plot.Render(width, height, out PlotLayout layout))
            {
                _image.Source = ToBitmapSource(bitmap);
                _layout = layout;
            }
        }

        /// <summary>
        /// The plot coordinates (X axis, default Y axis) under the mouse, through the scale of
        /// the drawing on show, or of the plot at the element's size if none is shown yet.
        /// </summary>
        public (double x, double y) GetMouseCoordinates()
        {
            PlotLayout layout = _layout ?? _plot.BuildLayout(Math.Max(1, (int)Math.Round(ActualWidth)), Math.Max(1, (int)Math.Round(ActualHeight)));
            Point position = Mouse.GetPosition(this);
            return (layout.PixelToX(position.X), layout.PixelToY(position.Y, layout.FindYAxis(0)));
        }

        /// <summary>
        /// Copies a 32-bit ARGB bitmap into a frozen WPF bitmap (same bytes, BGRA order in memory).
        /// </summary>
        private static BitmapSource ToBitmapSource(Bitmap bitmap)
        {
            BitmapData data = bitmap.LockBits(new DrawingRectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadOnly, DrawingPixelFormat.Format32bppArgb);
            try
            {
                BitmapSource source = BitmapSource.Create(bitmap.Width, bitmap.Height, 96, 96, PixelFormats.Bgra32, null, data.Scan0, data.Stride * bitmap.Height, data.Stride);
                source.Freeze();
                return source;
            }
            finally
            {
                bitmap.UnlockBits(data);
            }
        }
    }
}
