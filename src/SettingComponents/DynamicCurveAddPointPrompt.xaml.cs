using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace LanreTra.SettingComponents
{
    /// <summary>
    /// Interaction logic for DynamicCurveAddPointPrompt.xaml
    /// </summary>
    public partial class DynamicCurveAddPointPrompt : Window
    {
        /// <summary>
        /// this is the lowest input value you can add for the x Axis
        /// </summary>
        public double MinX = 0;
        /// <summary>
        /// Only swaps the header and unit labels; MinX and MaxX stay as set.
        /// </summary>
        public bool PercentX { set
            { 
                if (value)
                {
                    lblInputHeader.Content = "Input From Radio:";
                    lblUnitX.Content = "%";
                }
                else 
                {
                    lblInputHeader.Content = "Time From Start:";
                    lblUnitX.Content = "S";
                }
            } 
        }
        /// <summary>
        /// e.g. your input value. e.g. user sets throttle to 10%, at 10% input is the throttle value of 10 in %
        /// </summary>
        public double Input = -1;
        /// <summary>
        /// this is the lowest input value you can add for the y Axis
        /// </summary>
        public double MinY = 0;
        /// <summary>
        /// e.g. your output value. e.g. user sets wants at an imput of 10% the controller will output a pwm of 1.5ms, then 1.5 is your output.
        /// </summary>
        public double Output = -1;
        /// <summary>
        /// this is the highes input value this prompt will accept.
        /// </summary>
        public double MaxX = 100;
        /// <summary>
        /// this is the highes output value this prompt will accept.
        /// </summary>
        public double MaxY = 100;

        public DynamicCurveAddPointPrompt()
        {
            InitializeComponent();
        }

        /// <summary>
        /// DialogResult false tells the caller no point was added; setting it is allowed only when
        /// the window was opened with ShowDialog.
        /// </summary>
        private void closeWindow_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        /// <summary>
        /// WindowStyle None removes the system title bar, so dragging this label is the only way to
        /// move the window.
        /// </summary>
        private void lblTitleBar_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
                DragMove();
        }

        /// <summary>
        /// this validates if the input is within the accepted limits
        /// </summary>
        private bool Validate()
        {
            // Bounds are exclusive: with MinX 0 and MaxX 100, both 0 and 100 fail. Input and
            // Output start at -1, so both boxes must be filled first.
            if ((Input > MinX && Input < MaxX) && (Output > MinY && Output < MaxY))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Out-of-range values leave the dialog open with no message.
            if (Validate())
            {
                this.DialogResult = true;
                this.Close();
            }
        }

        private void tbxInput_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // If parsing throws, Input goes back to -1, so OK refuses the box until it holds
                // a number again.
                Input = Convert.ToDouble(tbxInput.Text, CultureInfo.InvariantCulture);
                if (Input > MinX && Input < MaxX)
                {
                    // Same blue as the title bar (#32A5D9).
                    tbxInput.Foreground = new SolidColorBrush(Color.FromRgb(50, 165, 217));
                }
                else 
                {
                    tbxInput.Foreground = Brushes.Red;
                }
            }
            catch (Exception)
            {
                Input = -1;
                tbxInput.Foreground = Brushes.Red;
            }
        }

        private void tbxOutput_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                Output = Convert.ToDouble(tbxOutput.Text, CultureInfo.InvariantCulture);
                if (Output > MinY && Output < MaxY)
                {
                    tbxOutput.Foreground = new SolidColorBrush(Color.FromRgb(50, 165, 217));
                }
                else 
                {
                    tbxOutput.Foreground = Brushes.Red;
                }
            }
            catch (Exception)
            {
                Output = -1;
                tbxOutput.Foreground = Brushes.Red;
            }
        }
    }
}
