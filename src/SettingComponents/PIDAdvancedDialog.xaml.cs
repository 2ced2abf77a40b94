using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace LanreTra.SettingComponents
{
    public partial class PIDAdvancedDialog : Window
    {
        long _value;
        DialogResult _result;

        public DialogResult Result { get { return _result; } }

        public PIDAdvancedDialog()
        {
            // Result stays Cancel unless the OK button is pressed; closing from the title bar
            // keeps Cancel.
            _result = LanreTra.DialogResult.Cancel;
            InitializeComponent();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            _result = LanreTra.DialogResult.OK;
            Close();
        }

        public void SetDefault(long val)
        {
            SetPID(val);
        }

        public void SetPID(long val)
        {
            _value = val;
            // Example: 0x0A1405 shows P 10, I 20 and D 5. Bits above 23 are not shown but stay in
            // _value until CalcPID rebuilds it.
            tbxPGain.Text = ((val & 0xff0000) >> 16).ToString();
            tbxIGain.Text = ((val & 0xff00) >> 8).ToString();
            tbxDGain.Text = ((val & 0xff)).ToString(); ;
        }

        public void SetPID(string val)
        {
            SetPID(TextToLong(val));
        }

        public long GetPID()
        {
            return _value;
        }

        private void CalcPID()
        {
            // Each gain is capped at 255 so it fits its 8-bit field, and text too long for an int
            // reads as int.MaxValue and so becomes 255. Writing the result back rewrites the
            // boxes, turning "300" into "255".
            long PGain = TextToLong(tbxPGain.Text);
            if (PGain > 255) PGain = 255;
            long IGain = TextToLong(tbxIGain.Text);
            if (IGain > 255) IGain = 255;
            long DGain = TextToLong(tbxDGain.Text);
            if (DGain > 255) DGain = 255;
            _value = (PGain << 16) + (IGain << 8) + (DGain);
            SetPID(_value);
        }

        /// <summary>
        /// Keeps only digits after a leading "0", so empty text gives 0 and "1a2" gives 12. More
        /// digits than an int holds give int.MaxValue.
        /// </summary>
        private long TextToLong(string t)
        {
            string nums = "0";
            for (int i = 0; i < t.Length; i++)
            {
                if (t[i] >= '0' && t[i] <= '9') nums += t[i];
            }
            return int.TryParse(nums, out int n) ? n : int.MaxValue;
        }

        private void tbxPGain_TextChanged(object sender, TextChangedEventArgs e)
        {
            CalcPID();
        }

        private void CloseWindow_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Close();
        }

        private void TitleBar_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed && Window.GetWindow(this) != null)
                Window.GetWindow(this).DragMove();
        }
    }
}
