/*
 * A borderless dialog for editing 14 graph series colors held in the shared
 * AppData.Instance.GraphSettings. The constructor converts each stored color with
 * AppData.ToMediaColor and loads it into its own color picker, and SaveValues converts the picker
 * values back with AppData.ToDrawingColor and writes them to the same properties. Save sets
 * DialogResult to true, while Cancel and the close glyph only close the window. Nothing in this
 * class calls SaveValues, so the settings change only when code holding the window calls it.
 */
using System.Windows;
using System.Windows.Input;

namespace LanreTra
{
    public partial class GraphViewerColorPicker : Window
    {
        public GraphViewerColorPicker()
        {
            // InitializeComponent creates the picker fields from the XAML, so it must run before
            // the pickers are seeded below; otherwise those fields would still be null.
            InitializeComponent();

            cpVoltage.SelectedColor = AppData.ToMediaColor(AppData.Instance.GraphSettings.VoltageColor);
            cpRipple.SelectedColor = AppData.ToMediaColor(AppData.Instance.GraphSettings.RippleColor);
            cpCurrent.SelectedColor = AppData.ToMediaColor(AppData.Instance.GraphSettings.CurrentColor);
            cpPower.SelectedColor = AppData.ToMediaColor(AppData.Instance.GraphSettings.PowerColor);
            cpTemperature.SelectedColor = AppData.ToMediaColor(AppData.Instance.GraphSettings.TempColor);
            cpSpeed.SelectedColor = AppData.ToMediaColor(AppData.Instance.GraphSettings.SpeedColor);
            cpThrottle.SelectedColor = AppData.ToMediaColor(AppData.Instance.GraphSettings.ThrottleColor);
            // The picker and property names differ here: cpMotorPower shows PowerOutColor, and
            // below, cpThrottle2 shows AuxColor.
            cpMotorPower.SelectedColor = AppData.ToMediaColor(AppData.Instance.GraphSettings.PowerOutColor);
            cpCapacity.SelectedColor = AppData.ToMediaColor(AppData.Instance.GraphSettings.CapacityColor);
            cpThrottle2.SelectedColor = AppData.ToMediaColor(AppData.Instance.GraphSettings.AuxColor);
            cpBecVoltage.SelectedColor = AppData.ToMediaColor(AppData.Instance.GraphSettings.BecVoltageColor);
            cpMotorTemp.SelectedColor = AppData.ToMediaColor(AppData.Instance.GraphSettings.MotorTempColor);
            cpTiming.SelectedColor = AppData.ToMediaColor(AppData.Instance.GraphSettings.TimingColor);
            cpAcceleration.SelectedColor = AppData.ToMediaColor(AppData.Instance.GraphSettings.AccelerationColor);
        }

        /// <summary>
        /// With WindowStyle None there is no system title bar, so dragging this label is the only
        /// way to move the window. DragMove throws unless the left button is down.
        /// </summary>
        private void lblTitleBar_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
                DragMove();
        }

        /// <summary>
        /// Closing this way leaves DialogResult unset, so ShowDialog returns false, just as it does
        /// for Cancel.
        /// </summary>
        private void closeWindow_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Close();
        }
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // WPF throws InvalidOperationException when DialogResult is set on a window that was
            // not opened with ShowDialog, so Save only works on a modal dialog. Setting it already
            // closes a modal window, so the Close call after it has no further effect.
            DialogResult = true;
            Close();
        }

        // Save the selected graph colors
        public void SaveValues()
        {
            // SelectedColor is a nullable Color, and both tests pass only when a color is
            // selected. A picker left empty skips its write, so that series keeps its previous
            // color rather than being cleared.
            if(cpVoltage.SelectedColor != null) if(cpVoltage.SelectedColor.HasValue) AppData.Instance.GraphSettings.VoltageColor = AppData.ToDrawingColor(cpVoltage.SelectedColor.Value);
            if(cpRipple.SelectedColor != null) if(cpRipple.SelectedColor.HasValue) AppData.Instance.GraphSettings.RippleColor = AppData.ToDrawingColor(cpRipple.SelectedColor.Value);
            if(cpCurrent.SelectedColor != null) if(cpCurrent.SelectedColor.HasValue) AppData.Instance.GraphSettings.CurrentColor = AppData.ToDrawingColor(cpCurrent.SelectedColor.Value);
            if(cpPower.SelectedColor != null) if(cpPower.SelectedColor.HasValue) AppData.Instance.GraphSettings.PowerColor = AppData.ToDrawingColor(cpPower.SelectedColor.Value);
            if(cpTemperature.SelectedColor != null) if(cpTemperature.SelectedColor.HasValue) AppData.Instance.GraphSettings.TempColor = AppData.ToDrawingColor(cpTemperature.SelectedColor.Value);
            if(cpSpeed.SelectedColor != null) if(cpSpeed.SelectedColor.HasValue) AppData.Instance.GraphSettings.SpeedColor = AppData.ToDrawingColor(cpSpeed.SelectedColor.Value);
            if(cpThrottle.SelectedColor != null) if(cpThrottle.SelectedColor.HasValue) AppData.Instance.GraphSettings.ThrottleColor = AppData.ToDrawingColor(cpThrottle.SelectedColor.Value);
            if(cpMotorPower.SelectedColor != null) if(cpMotorPower.SelectedColor.HasValue) AppData.Instance.GraphSettings.PowerOutColor = AppData.ToDrawingColor(cpMotorPower.SelectedColor.Value);
            if(cpCapacity.SelectedColor != null) if(cpCapacity.SelectedColor.HasValue) AppData.Instance.GraphSettings.CapacityColor = AppData.ToDrawingColor(cpCapacity.SelectedColor.Value);
            // cpThrottle2 writes AuxColor, matching how it was loaded in the constructor, so the
            // round trip stays consistent.
            if(cpThrottle2.SelectedColor != null) if(cpThrottle2.SelectedColor.HasValue) AppData.Instance.GraphSettings.AuxColor = AppData.ToDrawingColor(cpThrottle2.SelectedColor.Value);
            if(cpBecVoltage.SelectedColor != null) if(cpBecVoltage.SelectedColor.HasValue) AppData.Instance.GraphSettings.BecVoltageColor = AppData.ToDrawingColor(cpBecVoltage.SelectedColor.Value);
            if(cpMotorTemp.SelectedColor != null) if(cpMotorTemp.SelectedColor.HasValue) AppData.Instance.GraphSettings.MotorTempColor = AppData.ToDrawingColor(cpMotorTemp.SelectedColor.Value);
            if(cpTiming.SelectedColor != null) if(cpTiming.SelectedColor.HasValue) AppData.Instance.GraphSettings.TimingColor = AppData.ToDrawingColor(cpTiming.SelectedColor.Value);
            if(cpAcceleration.SelectedColor != null) if(cpAcceleration.SelectedColor.HasValue) AppData.Instance.GraphSettings.AccelerationColor = AppData.ToDrawingColor(cpAcceleration.SelectedColor.Value);
        }
    }
}
