/*
 * Shows one data set's name, colour swatches, min, max and average, plus a hide/show button, and
 * reports the value at a given sample index. The DataSet constructor creates it, and the set's
 * Visible setter calls UpdateButton so the button text and swatches follow the set's state.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace LanreTra
{
    /// <summary>
    /// Interaction logic for DataSetPanel.xaml
    /// </summary>
    public partial class DataSetPanel : UserControl
    {
        public DataSetPanel(GraphViewerWindow viewer, DataSet set)
        {
            this._viewer = viewer;
            this._set = set;
            InitializeComponent();

            this._buttonBackground = btnHideShow.Background;

            // When the English name is empty, the one-based index is appended to the label's
            // designer text; the min, max and average labels likewise append to their existing
            // content.
            if (set.RawName != null && set.RawName.Length > 0)
            {
                this.lblDataSet.Content = set.RawName;
            }
            else
            {
                this.lblDataSet.Content += (set.Index + 1).ToString();
            }

            this.lblMin.Content += set.MinLabel;
            this.lblMax.Content += set.MaxLabel;
            this.lblAvg.Content += set.AverageLabel;
            this.lblMouse.Content = "Mouse: N/A";

            this.brdColor1.Background = new SolidColorBrush(AppData.ToMediaColor(this._set.GraphColor));
            this.brdColor2.Background = new SolidColorBrush(AppData.ToMediaColor(this._set.GraphColor));
        }

        private void btnHideShow_Click(object sender, RoutedEventArgs e)
        {
            // Toggling Visible updates the plot, axis and this panel, and the explicit Refresh
            // redraws the graph.
            this._set.Visible = !this._set.Visible;
            this._viewer.plotGraph.Refresh();
        }

        public void UpdateButton()
        {
            this.lblButton.Content = this._set.Visible ? "Hide" : "Show";
            this.brdColor1.Visibility = this._set.Visible ? Visibility.Visible : Visibility.Collapsed;
            this.brdColor2.Visibility = this._set.Visible ? Visibility.Visible : Visibility.Collapsed;
        }

        public void SetLinePostion(int position)
        {
            // position is a sample index passed to LabelForPosition, so it must fall within the
            // data's length.
            this.lblMouse.Content = "Indicator: " + this._set.LabelForPosition(position);
        }

        public void SetMousePosition(int position)
        {
            this.lblMouse.Content = "Mouse: " + this._set.LabelForPosition(position);
        }
        
        public DataSet Set
        {
            get { return this._set; }
        }

        private GraphViewerWindow _viewer;
        private DataSet _set;
        private Brush _buttonBackground;
    }
}
