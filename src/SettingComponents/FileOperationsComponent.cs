/*
 * Wraps the FileOperations control as a SettingComponent that carries no setting data. It stores
 * the setting and session, links itself to the setting, and creates its display. Of the data
 * overrides, none writes anything: GetData returns null and both update checks return false.
 * PrintSetting returns y unchanged, and GetSettingComponents returns a list holding just this
 * component.
 */
using LanreTra.ProductData;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Controls;

namespace LanreTra.SettingComponents {

	public class FileOperationsComponent : SettingComponent {
		private readonly ControllerSettingValue _setting;
		private readonly UserData.Session _session;
		private readonly UserControl _display;

		public FileOperationsComponent(ControllerSettingValue setting, UserData.Session session) {
			_setting = setting;
			// _session must be assigned before the display is built, because the FileOperations
			// constructor reads Session to register itself.
			_session = session;
			_setting.Component = this;
			_display = new FileOperations(this);
		}

		public ControllerSettingValue Setting {
			get { return _setting; }
		}

		public UserControl Display {
			get { return _display; }
		}

		public UserData.Session Session {
			get { return _session; }
		}

		public override UserControl GetDisplay() {
			return _display;
		}

		public override ControllerSettingValue GetSetting() {
			return _setting;
		}

		public override void Disable(bool disable) {
		}

		public override void LoadSetting(Props settings, bool remove) {
		}

		public override void LocalizeForm() {
			// _display is always a FileOperations, so this cast only adds a null check.
			var dis = _display as FileOperations;
			if (dis != null) {
				dis.LocalizeForm();
			}
		}

		public override void RealTimeSettingsUpdate() {
		}

		public override void SetDefault() {
		}

		public override void SetDisabledValue() {
		}

		public override void SetFromMemoryArea(byte[] memoryArea) {
		}

		public override void StoreSetting(Props settings) {
		}

		public override string GetDisabledSettingKeyList() {
			return "";
		}

		public override bool RealTimeUpdate() {
			return false;
		}

		public override bool MemoryUpdate() {
			return false;
		}

		public override byte[] GetData() {
			return null;
		}

		public override float PrintSetting(PrintPageEventArgs e, Font printFont, float x, float y, float spacing) {
			// Returning y unchanged means printing this component moves the print position by
			// zero.
			return y;
		}

		public override List<SettingComponent> GetSettingComponents() {
			return new List<SettingComponent>() { this };
		}
	}
}
