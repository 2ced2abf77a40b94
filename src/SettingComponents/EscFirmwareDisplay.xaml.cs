/*
 * Shows the connected ESC's device name, its current firmware version, and the firmware versions
 * that can be installed, all read from the component's session. The constructor calls Setup before
 * LocalizeForm, and both run after InitializeComponent because they write to the XAML elements.
 * Setup lists only versions whose code the local firmware code manager holds, newest first. It
 * builds a FirmwareLine for each one and also registers it in the session's FirmwareLines. In demo
 * mode the version area gets no height and the demo message takes its place.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

namespace LanreTra.SettingComponents {

	/// <summary>
	/// Interaction logic for EscFirmwareDisplay.xaml
	/// </summary>
	public partial class EscFirmwareDisplay : UserControl {
		private ESCFirmwareSettingComponent _component;

		public EscFirmwareDisplay(ESCFirmwareSettingComponent component) {
			_component = component;
			InitializeComponent();
			Setup();
			LocalizeForm();
		}

		private void Setup() {
			if (_component.Session.CurrentFirmwareVersion != null) {
				tbCurrentFirmware.Text = _component.Session.CurrentFirmwareVersion.CustomerVersionNumber;
			}

			if (_component.Session.Controller != null) {
				tbDevice.Text = _component.Session.Controller.Name;
			}
			else if (_component.Session.DemoController != null) {
				// With a demo controller and no real one, the demo row takes all the star space
				// and the versions row gets zero height.
				rdDemoMode.Height = new System.Windows.GridLength(1, System.Windows.GridUnitType.Star);
				rdVersions.Height = new System.Windows.GridLength(0);
			}

			if (_component.Session != null && _component.Session.Controller != null) {
				// Sorted on the version's number, by which the newest demo version is picked too,
				// then reversed, so the list runs from the newest version down.
				List<ProductData.FirmwareVersion> versions = _component.Session.Controller.GetFirmwareVersions().OrderBy(x => x.CustomerVersionNumberDouble).ToList();
				versions.Reverse();
				bool cleared = false;

				var localCodeManager = AppData.Instance.FirmwareCodeManager;

				foreach (var version in versions) {
					bool hasLocalVersion = localCodeManager.ContainsVerion(version.VersionNumber);

					if (hasLocalVersion) {
						// The stack panel is cleared once, just before the first locally held
						// version is added; if none is held, the panel keeps its XAML content.
						if (!cleared) {
							spVersions.Children.Clear();
							cleared = true;
						}
						FirmwareLine line = new FirmwareLine(version, _component.Session);
						spVersions.Children.Add(line);
						// The session's FirmwareLines gets the same line object as the panel, so
						// the session can reach every line on screen.
						_component.Session.FirmwareLines.Add(line);
					}
				}
			}
		}

		public void LoadSetting(Props settings, bool remove) {

		}

		public void LocalizeForm() {
			tbCurrentFirmwareHeader.Text = $"{AppData.Instance.MultiLang.GetStringByID("CurrentFirmware")}:";
			tbDeviceHeader.Text = $"{AppData.Instance.MultiLang.GetStringByID("Device")}:";
			lblDemo1.Content = AppData.Instance.MultiLang.GetEntryForKey(545).GetText();
			lblDemo2.Content = AppData.Instance.MultiLang.GetEntryForKey(546).GetText();
		}

		public void StoreSetting(Props settings) {
			// Both values are copied from the text blocks; a field Setup left unset is stored with
			// whatever text it already held.
			settings.SetProperty("Device Name", tbDevice.Text);
			settings.SetProperty("Current Firmware", tbCurrentFirmware.Text);
		}
	}
}
