/*
 * A draggable window that registers for a test by posting the entered email and code, together
 * with the app's local hash, through AppData.Instance.SendPostReq. A response of exactly "1"
 * closes this window and resets the main window; any other response is shown as the error.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace LanreTra
{
    /// <summary>
    /// Interaction logic for JoinTest.xaml
    /// </summary>
    public partial class JoinTest : Window
    {
        public JoinTest()
        {
            InitializeComponent();
        }

        private void CloseWindow_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }

        private void TitleBarBorder_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                var window = Window.GetWindow(this);
                window.DragMove();
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Tells the main window, under the name "joinTest", that this one is gone, whichever
            // way it was closed.
            AppData.Instance.Main.CloseWindow("joinTest");
        }

        private void JoinTest_Click(object sender, RoutedEventArgs e)
        {
            SendEmailAndCode();
        }

        private async void SendEmailAndCode()
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            values.Add("action", "regTest");
            values.Add("lh", AppData.Instance.LocalHash);
            values.Add("eml", tboxEmail.Text);
            values.Add("cd", tboxCode.Text);

            string response = await AppData.Instance.SendPostReq(values);
            if (response.Equals("1"))
            {
                // Closing first also raises Window_Closed before the main window is reset.
                this.Close();
                AppData.Instance.Main.ResetWindow();
            }
            else
            {
                MessageBox.Show("Failed To Register For A Test. Error: " + response);
            }
        }
    }
}
