/*
 * WPF settings panel: Update fills its buttons and labels with text from the shared multi-language
 * lookup. The Update click shows a localized message, and the Defaults click shows the controller
 * and firmware counts.
 */
using System.Windows.Controls;
using System.Windows;

namespace LanreTra
{
    public partial class SettingsControls : UserControl
    {
        public SettingsControls()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The named controls are assigned by InitializeComponent, so this must run after
        /// construction; calling it again re-reads the strings.
        /// </summary>
        public void Update()
        {
            btnUpdate.Content = AppData.Instance.MultiLang.GetStringByID("Update");
            lblUpdate.Text = AppData.Instance.MultiLang.GetStringByID("SendSettingstoDevice");


            btnDefaults.Content = AppData.Instance.MultiLang.GetStringByID("Defaults");
            lblDefaults.Text = AppData.Instance.MultiLang.GetStringByID("SetALLsettingstoFactoryDefaults");
        }

        private void BtnUpdate_Click(object sender, RoutedEventArgs e)
        {
            // The text is looked up by numeric key rather than by string ID as in Update.
            MessageBox.Show(AppData.Instance.MultiLang.GetStringForKey(787));
        }

        private void BtnDefaults_Click(object sender, RoutedEventArgs e)
        {
            // The counts are read at click time and shown on two lines separated by CRLF.
            MessageBox.Show("Controllers: " + AppData.Instance.ControllerManager.GetCount() + 
                "\r\nFirmwareVerions: " + AppData.Instance.FirmwareManager.GetCount());
        }
    }
}
