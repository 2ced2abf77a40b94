using LanreTra.ProductData;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Controls;

namespace LanreTra.SettingComponents {

	/// <summary>
	/// Hosts the multi-session data-log panel (DataLogOpsV2) and forwards every call to it. The
	/// panel works on the session's device and holds no setting bytes of its own.
	/// </summary>
	public class DataLogOpsV2Component : SettingComponent {
		private readonly ControllerSettingValue _setting;
		private readonly UserData.Session _session;
		private readonly UserControl _display;

		public DataLogOpsV2Component(ControllerSettingValue setting, UserData.Session session) {
			_setting = setting;
			// The session must be assigned before the display is built, because the DataLogOpsV2
			// constructor registers itself on it.
			_session = session;
			_setting.Component = this;
			_display = new DataLogOpsV2(this);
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
			if (_display is DataLogOpsV2 ops) {
				ops.Disable(disable);
			}
		}

		public override void LoadSetting(Props settings, bool remove) {
			if (_display is DataLogOpsV2 ops) {
				ops.LoadSetting(settings, remove);
			}
		}

		public override void LocalizeForm() {
			if (_display is DataLogOpsV2 ops) {
				ops.LocalizeForm();
			}
		}

		public override void RealTimeSettingsUpdate() {
			if (_display is DataLogOpsV2 ops) {
				ops.RealTimeSettingsUpdate();
			}
		}

		public override void SetDefault() {
			if (_display is DataLogOpsV2 ops) {
				ops.SetDefault();
			}
		}

		public override void SetDisabledValue() {
			if (_display is DataLogOpsV2 ops) {
				ops.SetDisabledValue();
			}
		}

		public override void SetFromMemoryArea(byte[] memoryArea) {
			if (_display is DataLogOpsV2 ops) {
				ops.SetFromMemoryArea(memoryArea);
			}
		}

		public override void StoreSetting(Props settings) {
			if (_display is DataLogOpsV2 ops) {
				ops.StoreSetting(settings);
			}
		}

		/// <summary>
		/// The panel disables no other setting.
		/// </summary>
		public override string GetDisabledSettingKeyList() {
			return "";
		}

		/// <summary>
		/// True until the panel has read the device's session list once.
		/// </summary>
		public override bool RealTimeUpdate() {
			return _display is DataLogOpsV2 ops && ops.RealTimeUpdate();
		}

		public override bool MemoryUpdate() {
			return _display is DataLogOpsV2 ops && ops.MemoryUpdate();
		}

		public override byte[] GetData() {
			if (_display is DataLogOpsV2 ops) {
				return ops.GetData();
			}
			return null;
		}

		/// <summary>
		/// Returns y unchanged so this component takes no space in a printout.
		/// </summary>
		public override float PrintSetting(PrintPageEventArgs e, Font printFont, float x, float y, float spacing) {
			return y;
		}

		public override List<SettingComponent> GetSettingComponents() {
			return new List<SettingComponent>() { this };
		}
	}
}
