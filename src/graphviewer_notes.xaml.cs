/*
 * A small owned dialog for reading or editing a note: the caller sets Notes, shows the window and
 * reads Notes back. The OK button sets DialogResult to true, so ShowDialog returns true; the close
 * control leaves DialogResult unset.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace LanreTra
{
    /// <summary>
    /// Interaction logic for graphviewer_notes.xaml
    /// </summary>
    public partial class GraphViewerNotes : Window
    {
        public GraphViewerNotes(Window parent, bool readOnly = false)
        {
            InitializeComponent();
            // The OK label always uses the English text for the "Ok" id, whatever the current
            // language is.
            this.btnOk.Content = AppData.Instance.MultiLang.GetEnStringByID("Ok");
            tbxNote.IsReadOnly = readOnly;
            if (parent != null)
            {
                this.Owner = parent;
            }
        }

        private void closeWindow_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }

        private void lblTitleBar_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                Window.GetWindow(this).DragMove();
            }
        }

        public string Notes
        {
            get { return tbxNote.Text; }
            set { tbxNote.Text = value; }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }
    }
}
