/*
 * Shows where a point or the mouse sits on the curve graph, labelling the input as a radio
 * percentage or as seconds from start according to the mode fixed at construction.
 */
using System.Windows.Controls;

namespace LanreTra.SettingComponents;

public partial class DynamicCurveOverlay : UserControl
{
    private bool _percentX;

    public DynamicCurveOverlay(bool percentX)
    {
        _percentX = percentX;
        InitializeComponent();
    }

    public void SetValues(double input, double output, bool point)
    {
        if (point)
        {
            lblHeader.Content = "Point Location";
        }
        else
        {
            lblHeader.Content = "Mouse Location";
        }

        if (_percentX)
        {
            lblInputHeader.Content = "Input From Radio:";
            // The % format multiplies by 100, so 0.5 shows as "50%".
            lblInput.Content = input.ToString("0.##%");
        }
        else
        {
            lblInputHeader.Content = "Time From Start:";
            // The S is copied literally, so 1.25 shows as "1.25S".
            lblInput.Content = input.ToString("0.###S");
        }

        lblOutput.Content = output.ToString("0.##%");
    }
}
