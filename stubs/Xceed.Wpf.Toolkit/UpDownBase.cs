// Stand-in for the Extended WPF Toolkit's numeric up/down base (Xceed.Wpf.Toolkit), which no
// package registry here serves. A small working control: a text box and two step buttons, with
// only the members the project's XAML and code use.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]

namespace Xceed.Wpf.Toolkit
{
    /// <summary>
    /// A numeric box whose Value stays inside Minimum..Maximum, stepped by Increment with the
    /// buttons or the arrow keys, and shown with FormatString.
    /// </summary>
    public abstract class UpDownBase<T> : ContentControl where T : struct, IComparable<T>, IFormattable
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(T?), typeof(UpDownBase<T>),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged, CoerceValue));

        /// <summary>
        /// Minimum and Maximum start as null in this stub, so Value has no bounds until they are
        /// set. The toolkit's IntegerUpDown and DecimalUpDown instead start with their type's
        /// MinValue and MaxValue.
        /// </summary>
        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register(
            "Minimum", typeof(T?), typeof(UpDownBase<T>), new PropertyMetadata(null, OnLimitChanged));

        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register(
            "Maximum", typeof(T?), typeof(UpDownBase<T>), new PropertyMetadata(null, OnLimitChanged));

        public static readonly DependencyProperty IncrementProperty = DependencyProperty.Register(
            "Increment", typeof(T?), typeof(UpDownBase<T>), new PropertyMetadata(null));

        public static readonly DependencyProperty FormatStringProperty = DependencyProperty.Register(
            "FormatString", typeof(string), typeof(UpDownBase<T>), new PropertyMetadata("", (d, e) => ((UpDownBase<T>)d).ShowValue()));

        public static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent(
            "ValueChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<object>), typeof(UpDownBase<T>));

        private readonly TextBox _text;

        protected UpDownBase()
        {
            _text = new TextBox { VerticalContentAlignment = VerticalAlignment.Center };
            _text.LostFocus += (s, e) => ParseText();
            _text.KeyDown += Text_KeyDown;

            // This stub steps only with these buttons and the arrow keys and ignores the mouse
            // wheel, whereas the toolkit's boxes also step on the wheel by default.
            RepeatButton up = new RepeatButton { Content = "\u25B2", FontSize = 7, Padding = new Thickness(2, 0, 2, 0) };
            RepeatButton down = new RepeatButton { Content = "\u25BC", FontSize = 7, Padding = new Thickness(2, 0, 2, 0) };
            up.Click += (s, e) => Step(true);
            down.Click += (s, e) => Step(false);

            Grid buttons = new Grid();
            buttons.RowDefinitions.Add(new RowDefinition());
            buttons.RowDefinitions.Add(new RowDefinition());
            Grid.SetRow(down, 1);
            buttons.Children.Add(up);
            buttons.Children.Add(down);

            DockPanel panel = new DockPanel();
            DockPanel.SetDock(buttons, Dock.Right);
            panel.Children.Add(buttons);
            panel.Children.Add(_text);
            Content = panel;
        }

        public T? Value
        {
            get { return (T?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public T? Minimum
        {
            get { return (T?)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        public T? Maximum
        {
            get { return (T?)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        public T? Increment
        {
            get { return (T?)GetValue(IncrementProperty); }
            set { SetValue(IncrementProperty, value); }
        }

        public string FormatString
        {
            get { return (string)GetValue(FormatStringProperty); }
            set { SetValue(FormatStringProperty, value); }
        }

        public event RoutedPropertyChangedEventHandler<object> ValueChanged
        {
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }

        /// <summary>
        /// The value one Increment up or down; an unset value steps from Minimum, or from zero.
        /// </summary>
        protected abstract T Add(T value, T increment, bool up);

        /// <summary>
        /// Parses the typed text in the current culture.
        /// </summary>
        protected abstract bool TryParse(string text, out T value);

        private void Step(bool up)
        {
            T start = Value ?? Minimum ?? default(T);
            T increment = Increment ?? default(T);
            Value = Add(start, increment, up);
        }

        private void ParseText()
        {
            if (string.IsNullOrWhiteSpace(_text.Text))
            {
                Value = null;
            }
            else if (TryParse(_text.Text, out T parsed))
            {
                Value = parsed;
            }
            ShowValue();
        }

        private void Text_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Enter:
                    ParseText();
                    break;
                case Key.Up:
                    Step(true);
                    break;
                case Key.Down:
                    Step(false);
                    break;
            }
        }

        private void ShowValue()
        {
            _text.Text = Value.HasValue ? Value.Value.ToString(FormatString, CultureInfo.CurrentCulture) : "";
        }

        private static object CoerceValue(DependencyObject d, object baseValue)
        {
            UpDownBase<T> box = (UpDownBase<T>)d;
            if (!(baseValue is T v))
            {
                return baseValue;
            }
            if (box.Minimum.HasValue && v.CompareTo(box.Minimum.Value) < 0)
            {
                v = box.Minimum.Value;
            }
            if (box.Maximum.HasValue && v.CompareTo(box.Maximum.Value) > 0)
            {
                v = box.Maximum.Value;
            }
            return v;
        }

        private static void OnLimitChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            d.CoerceValue(ValueProperty);
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UpDownBase<T> box = (UpDownBase<T>)d;
            box.ShowValue();
            box.RaiseEvent(new RoutedPropertyChangedEventArgs<object>(e.OldValue, e.NewValue, ValueChangedEvent));
        }
    }

    /// <summary>
    /// Whole-number up/down box.
    /// </summary>
    public class IntegerUpDown : UpDownBase<int>
    {
        public IntegerUpDown()
        {
            Increment = 1;
        }

        protected override int Add(int value, int increment, bool up)
        {
            return up ? value + increment : value - increment;
        }

        protected override bool TryParse(string text, out int value)
        {
            return int.TryParse(text, NumberStyles.Integer, CultureInfo.CurrentCulture, out value);
        }
    }

    /// <summary>
    /// Decimal up/down box.
    /// </summary>
    public class DecimalUpDown : UpDownBase<decimal>
    {
        public DecimalUpDown()
        {
            Increment = 1m;
        }

        protected override decimal Add(decimal value, decimal increment, bool up)
        {
            return up ? value + increment : value - increment;
        }

        protected override bool TryParse(string text, out decimal value)
        {
            return decimal.TryParse(text, NumberStyles.Number, CultureInfo.CurrentCulture, out value);
        }
    }
}
