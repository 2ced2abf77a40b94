/*
 * A help icon that opens a SettingHelp window when clicked. It takes its content either from a
 * setting or from a key, name, help text and option list passed directly. The mouse handlers
 * switch the icon between a pressed fill and a normal fill. Releasing the mouse restores the
 * normal fill and adds the help window to the main window under a key that starts with "help".
 */
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using LanreTra.ProductData;

namespace LanreTra.SettingComponents {

	/// <summary>
	/// Interaction logic for HelpControl.xaml
	/// </summary>
	public partial class HelpControl : UserControl {
		private ControllerSettingValue _setting;
		private string _key;
		private MultiLangEntry _name;
		private MultiLangEntry _helpText;
		private List<OptionHelp> _options;

		public HelpControl(ControllerSettingValue setting) {
			_setting = setting;
			Setup();
		}

		public HelpControl(string key, MultiLangEntry name, MultiLangEntry helpText, List<OptionHelp> options) {
			_key = key;
			_name = name;
			_helpText = helpText;
			_options = options;
			Setup();
		}

		private void Setup() {
			InitializeComponent();
		}

		/// <summary>
		/// The circle and the cover rectangle always get the same colour, so they look like one
		/// shape.
		/// </summary>
		private void PressButton(bool pressed) {
			if (pressed) {
				mainCircle.Fill = new SolidColorBrush(Color.FromArgb(255, 0, 44, 118));
				rectCover.Fill = new SolidColorBrush(Color.FromArgb(255, 0, 44, 118));
			}
			else {
				mainCircle.Fill = new SolidColorBrush(Color.FromArgb(255, 80, 165, 217));
				rectCover.Fill = new SolidColorBrush(Color.FromArgb(255, 80, 165, 217));
			}
		}

		private void imgIcon_MouseUp(object sender, MouseButtonEventArgs e) {
			PressButton(false);
			// A control built from a setting takes its help content and window key from the
			// setting. A control built from explicit pieces uses those pieces and the given key.
			if (_setting != null) {
				SettingHelp help = new SettingHelp(_setting, "help" + _setting.Base.Key);
				AppData.Instance.Main.AddWindow(help.WindowKey, help, false);
			}
			else {
				SettingHelp help = new SettingHelp(_name, _helpText, _options, "help" + _key);
				AppData.Instance.Main.AddWindow(help.WindowKey, help, false);
			}
		}

		private void Grid_MouseDown(object sender, MouseButtonEventArgs e) {
			PressButton(true);
		}

		private void Grid_MouseLeave(object sender, MouseEventArgs e) {
			PressButton(false);
		}

		private void Grid_MouseEnter(object sender, MouseEventArgs e) {
			// Re-entering with the left button still held keeps the pressed look; entering with it
			// released shows the normal look.
			PressButton(e.LeftButton == MouseButtonState.Pressed);
		}
	}
}
