/*
 * Builds the about window's text in code, then handles its input. The constructor replaces the
 * rich text box's content with fixed paragraphs, one of them a hyperlink. The handlers close the
 * window, let it be dragged by mouse, and pass a clicked link's address to Process.Start.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace LanreTra
{
    public partial class GraphViewer_About : Window
    {
        public GraphViewer_About()
        {
            InitializeComponent();

            // Clearing first leaves only the paragraphs below; otherwise they would be added after
            // any blocks already in the document.
            rtbAboutText.Document.Blocks.Clear();
            rtbAboutText.Document.Blocks.Add(new System.Windows.Documents.Paragraph(new System.Windows.Documents.Run("Contoso Devices' Graph Viewer uses the ScottPlot library for its graphing features. ScottPlot is an open-source library, released under the MIT license.")));
            // The Run supplies only the visible text, so NavigateUri must be set for
            // rtbAboutText_Click to find an address.
            rtbAboutText.Document.Blocks.Add(new System.Windows.Documents.Paragraph(new System.Windows.Documents.Hyperlink(new System.Windows.Documents.Run("https://scottplot.net/")) { IsEnabled = true, NavigateUri = new System.Uri("https://scottplot.net/") }));
            rtbAboutText.Document.Blocks.Add(new System.Windows.Documents.Paragraph(new System.Windows.Documents.Run("Copyright © 2017 - 2023")));
            rtbAboutText.Document.Blocks.Add(new System.Windows.Documents.Paragraph(new System.Windows.Documents.Run("Written and Maintained by Jordan Q Sample")));
        }

        private void closeWindow_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }

        private void lblTitleBar_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws unless the left button is down, so other buttons are ignored.
            if (e.LeftButton == MouseButtonState.Pressed)
                this.DragMove();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void rtbAboutText_Click(object sender, RoutedEventArgs e)
        {
            // Clicks on anything else, or on a link without an address, do nothing.
            if (e.OriginalSource is System.Windows.Documents.Hyperlink hyperlink && hyperlink.NavigateUri != null)
            {
                Process.Start(hyperlink.NavigateUri.AbsoluteUri);
            }
        }
    }
}
