// Stand-in for the Extended WPF Toolkit's ColorPicker (Xceed.Wpf.Toolkit), which no package
// registry here serves. A swatch button that opens a list of colours to choose from; only
// SelectedColor is used by the project.
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Xceed.Wpf.Toolkit
{
    /// <summary>
    /// Shows the selected colour; a click opens the named WPF colours, and picking one sets
    /// SelectedColor.
    /// </summary>
    public class ColorPicker : ContentControl
    {
        public static readonly DependencyProperty SelectedColorProperty = DependencyProperty.Register(
            "SelectedColor", typeof(Color?), typeof(ColorPicker),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((ColorPicker)d).ShowColor()));

        private readonly ToggleButton _swatch;
        private readonly Popup _popup;

        public ColorPicker()
        {
            _swatch = new ToggleButton { MinHeight = 20 };
            ListBox list = new ListBox { MaxHeight = 300 };
            foreach (PropertyInfo p in typeof(Colors).GetProperties(BindingFlags.Public | BindingFlags.Static).OrderBy(p => p.Name))
            {
                Color c = (Color)p.GetValue(null);
                StackPanel item = new StackPanel { Orientation = Orientation.Horizontal, Tag = c };
                item.Children.Add(new Border { Width = 16, Height = 12, Margin = new Thickness(2), Background = new SolidColorBrush(c), BorderBrush = Brushes.Gray, BorderThickness = new Thickness(1) });
                item.Children.Add(new TextBlock { Text = p.Name });
                list.Items.Add(item);
            }
            list.SelectionChanged += (s, e) =>
            {
                if (list.SelectedItem is StackPanel chosen)
                {
                    SelectedColor = (Color)chosen.Tag;
                    _popup.IsOpen = false;
                }
            };
            _popup = new Popup { Child = list, PlacementTarget = _swatch, StaysOpen = false };
            _swatch.Click += (s, e) => _popup.IsOpen = _swatch.IsChecked == true;
            _popup.Closed += (s, e) => _swatch.IsChecked = false;

            Grid grid = new Grid();
            grid.Children.Add(_swatch);
            grid.Children.Add(_popup);
            Content = grid;
        }

        public Color? SelectedColor
        {
            get { return (Color?)GetValue(SelectedColorProperty); }
            set { SetValue(SelectedColorProperty, value); }
        }

        private void ShowColor()
        {
            _swatch.Background = SelectedColor.HasValue ? new SolidColorBrush(SelectedColor.Value) : null;
        }
    }
}
