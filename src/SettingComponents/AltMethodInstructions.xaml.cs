/*
 * Shows a window with localized instructions for a test, loaded from an embedded RTF document
 * chosen by the current language code, and a box where the user enters the test's result. Each
 * edit to the box is parsed at once into a non-negative integer, or -1 when it cannot be, and the
 * text colour and button label change to match. Confirming is refused while the value is -1 or the
 * box is blank. Every way of closing sets Result, so callers read Result and TestResult after the
 * window closes.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace LanreTra.SettingComponents
{
    /// <summary>
    /// Interaction logic for AltMethodInstructions.xaml
    /// </summary>
    public partial class AltMethodInstructions : Window
    {
        /// <summary>
        /// Keeps the Forms enum default (None) until a button or the close icon sets it.
        /// </summary>
        private System.Windows.Forms.DialogResult _result;
        /// <summary>
        /// Holds -1 while the entered text is invalid, and stays 0 until the text first changes.
        /// </summary>
        private int _testResult;

        public System.Windows.Forms.DialogResult Result
        {
            get { return _result; }
        }

        public AltMethodInstructions()
        {
            InitializeComponent();
            // Must follow InitializeComponent, because Localize writes to controls that it
            // creates.
            Localize();
        }

        private void Localize()
        {
            MultiLang lang = AppData.Instance.MultiLang;

            lblTitleBar.Content = lang.GetEntryByID("AltText").GetText();
            gbTestInstructions.Header = lang.GetEntryByID("TestInstructions").GetText();
            lblResultOfTest.Content = lang.GetEntryByID("TestResult").GetText() + ":";
            btnPerformTest.Content = lang.GetEntryByID("PerformTest").GetText();
            btnCancel.Content = lang.GetEntryByID("Cancel").GetText();
            TextRange range;
            // The full resource name is this file name prefixed with "LanreTra.MyResources.", so
            // each language needs its own embedded file.
            String resourceName = "TestHelp_" + AppData.Instance.CurrentLanguage.Code + ".rtf";
            range = new TextRange(rtbHelpText.Document.ContentStart, rtbHelpText.Document.ContentEnd);
            try
            {
                // Any failure here is only written to the console, so the window still opens, just
                // without help text.
                using (System.IO.Stream stream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("LanreTra.MyResources." + resourceName))
                try { range.Load(stream, DataFormats.Rtf); }
                catch (Exception e) { Console.WriteLine(e.ToString()); }
            }
            catch (Exception ex){ Console.WriteLine(ex.ToString()); }
        }

        private void TitleBarBorder_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove is only valid while the left button is down, so other buttons are ignored.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                if (Window.GetWindow(this) != null)
                {
                    Window parent = Window.GetWindow(this);
                    parent.DragMove();
                }
            }
        }

        private void CloseWindow_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The close icon counts as a cancel.
            _result = System.Windows.Forms.DialogResult.Cancel;
            Close();
        }

        private void BtnPerformTest_Click(object sender, RoutedEventArgs e)
        {
            // An empty box or a value that failed to parse keeps the window open behind an error
            // message.
            if(tbxResult.Text.Trim().Equals("")||_testResult==-1)
            {
                RichMessageBox.Show(this, AppData.Instance.MultiLang.GetStringByID("invalidTextVal"), AppData.Instance.MultiLang.GetStringByID("InvalidValue"), RichMessageBoxButtons.OK, RichMessageBoxIcon.Error);
                return;
            }
            
            _result = System.Windows.Forms.DialogResult.OK;
            Close();
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            _result = System.Windows.Forms.DialogResult.Cancel;
            Close();
        }

        public int TestResult
        {
            get { return _testResult; }
        }

        /// <summary>
        /// Examples: "12" sets 12 and the normal colour; "-3" is thrown out to the catch; "abc" or
        /// a number too large for int also lands there, giving -1, red text and the original button
        /// label.
        /// </summary>
        private void TbxResult_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                _testResult = int.Parse(tbxResult.Text);
                if (_testResult < 0)
                    throw new Exception();
                tbxResult.Foreground = new SolidColorBrush(Color.FromArgb(255, 80, 165, 217));
                btnPerformTest.Content = AppData.Instance.MultiLang.GetStringByID("UpdateVehicleInformation");
            }
            catch(Exception)
            {
                _testResult = -1;
                tbxResult.Foreground = Brushes.Red;
                btnPerformTest.Content = AppData.Instance.MultiLang.GetStringByID("PerformTest");
            }
        }
    }
}
