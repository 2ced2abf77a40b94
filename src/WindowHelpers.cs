using System.Windows;
using System.Windows.Forms;
using System.Windows.Interop;
using System.Windows.Media;

namespace LanreTra
{
    /// <summary>
    /// Screen-aware sizes for borderless windows: a maximized window without a system frame
    /// would cover the taskbar, so its maximum size is set to the work area of its monitor.
    /// </summary>
    public static class WindowHelpers
    {
        /// <summary>
        /// The monitor showing most of the window (the primary one before the window has a
        /// handle).
        /// </summary>
        public static Screen CurrentScreen(Window w)
        {
            return Screen.FromHandle(new WindowInteropHelper(w).Handle);
        }

        /// <summary>
        /// The height of the window's monitor work area, in WPF units (device pixels divided by
        /// the window's DPI scale).
        /// </summary>
        public static double MaxHeight(Window w)
        {
            return CurrentScreen(w).WorkingArea.Height / VisualTreeHelper.GetDpi(w).DpiScaleY;
        }

        /// <summary>
        /// The width of the window's monitor work area, in WPF units.
        /// </summary>
        public static double MaxWidth(Window w)
        {
            return CurrentScreen(w).WorkingArea.Width / VisualTreeHelper.GetDpi(w).DpiScaleX;
        }
    }
}
