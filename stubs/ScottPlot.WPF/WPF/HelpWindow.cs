// Stands in for ScottPlot 4's WPF control (ScottPlot.WPF); this is not the real library.
// Written from the project's calls: the help dialog the graph window opens.
using System.Windows;
using System.Windows.Controls;

namespace ScottPlot.WPF
{
    /// <summary>
    /// A small dialog that says what the plot control shows and how it reacts to the mouse.
    /// </summary>
    public class HelpWindow : Window
    {
        /// <summary>
        /// Builds the dialog: the help text and a Close button.
        /// </summary>
        public HelpWindow()
        {
            Title = "Plot Help";
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;

            StackPanel panel = new StackPanel { Margin = new Thickness(12) };
            panel.Children.Add(new TextBlock
            {
                Text = "Each signal is drawn as a line against its own vertical axis; the bottom axis shows the sample position.\n"
                    + "Horizontal lines mark fixed values and the crosshair marks a chosen position.\n"
                    + "The plot has no panning, zooming or line dragging: the program reads the mouse position over the plot and shows the values under it.",
                TextWrapping = TextWrapping.Wrap,
                MaxWidth = 420
            });
            Button close = new Button { Content = "Close", IsCancel = true, IsDefault = true, Padding = new Thickness(12, 2, 12, 2), Margin = new Thickness(0, 12, 0, 0), HorizontalAlignment = HorizontalAlignment.Right };
            close.Click += (sender, e) => Close();
            panel.Children.Add(close);
            Content = panel;
        }
    }
}
