/*
 * Provides the load, save and print buttons for settings files and hands load and save to the
 * session. The constructor stores itself as the session's FileOps, so the session can call
 * SetButtonEnabled later. The enabled flag passed in is combined with two internal flags. Because
 * the print flag starts false, the print buttons stay disabled whatever is passed.
 */
using System.Windows.Controls;

namespace LanreTra.SettingComponents {

	/// <summary>
	/// Interaction logic for FileOperations.xaml
	/// </summary>
	public partial class FileOperations : UserControl {
		private FileOperationsComponent _component;
		private bool _printOperationsEnabled;
		private bool _fileOperationsEnabled = true;

		public FileOperations(FileOperationsComponent component) {
			_component = component;

			// This runs before InitializeComponent, so the session can already hold this control
			// while its buttons do not exist yet.
			_component.Session.FileOps = this;

			InitializeComponent();
			LocalizeForm();
		}

		public void SetButtonEnabled(bool enabled) {
			// A button is enabled only when the caller allows it and its own group flag is set;
			// for example, enabled=true with _printOperationsEnabled=false still disables both
			// print buttons.
			btnSaveSettings.IsEnabled = enabled && _fileOperationsEnabled;
			btnLoadSettings.IsEnabled = enabled && _fileOperationsEnabled;

			btnPrintSettings.IsEnabled = enabled && _printOperationsEnabled;
			btnPrintPreview.IsEnabled = enabled && _printOperationsEnabled;
		}

		public void LocalizeForm() {
			gbLoadSaveSettings.Header = AppData.Instance.MultiLang.GetStringByID("loadSaveSettings");
			lblSaveSettings.Content = AppData.Instance.MultiLang.GetStringByID("SaveCurrentSettingsToFile");
			lblLoadSettings.Content = AppData.Instance.MultiLang.GetStringByID("LoadSettingsFromFile");

			// The print group's header gets the fixed, untranslated suffix "(Coming Soon)".
			gbPrintSettings.Header = AppData.Instance.MultiLang.GetStringByID("SettingListPrintout") + "(Coming Soon)";
			lblPrintPreview.Content = AppData.Instance.MultiLang.GetStringByID("PreviewSettingListPrintout");
			lblPrintSettings.Content = AppData.Instance.MultiLang.GetStringByID("PrintSettingsList");
		}

		private void btnSaveSettings_Click(object sender, System.Windows.RoutedEventArgs e) {
			_component.Session.SaveToFile();
		}

		private void btnLoadSettings_Click(object sender, System.Windows.RoutedEventArgs e) {
			_component.Session.LoadFromFile();
		}

		private void btnPrintPreview_Click(object sender, System.Windows.RoutedEventArgs e) {

		}

		private void btnPrintSettings_Click(object sender, System.Windows.RoutedEventArgs e) {

		}
	}
}
