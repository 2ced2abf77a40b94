using LanreTra.ProductData;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Controls;

namespace LanreTra.SettingComponents {

	/// <summary>
	/// Hosts the data-log download and erase panel (DataLogOps) and forwards every call to it. The
	/// panel works on the session's device and holds no setting bytes of its own.
	/// </summary>
	public class DataLogOpsComponent : SettingComponent {
		private readonly ControllerSettingValue _setting;
		private readonly UserData.Session _session;
		private readonly UserControl _display;

		public DataLogOpsComponent(ControllerSettingValue setting, UserData.Session session) {
			_setting = setting;
			// The session must be assigned before the display is built, because the DataLogOps
			// constructor registers itself on it.
			_session = session;
			_setting.Component = this;
			_display = new DataLogOps(this);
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
			if (_display is DataLogOps ops) {
				ops.Disable(disable);
			}
		}

		public override void LoadSetting(Props settings, bool remove) {
			if (_display is DataLogOps ops) {
				ops.LoadSetting(settings, remove);
			}
		}

		public override void LocalizeForm() {
			if (_display is DataLogOps ops) {
				ops.LocalizeForm();
			}
		}

		public override void RealTimeSettingsUpdate() {
			if (_display is DataLogOps ops) {
				ops.RealTimeSettingsUpdate();
			}
		}

		public override void SetDefault() {
			if (_display is DataLogOps ops) {
				ops.SetDefault();
			}
		}

		public override void SetDisabledValue() {
			if (_display is DataLogOps ops) {
				ops.SetDisabledValue();
			}
		}

		public override void SetFromMemoryArea(byte[] memoryArea) {
			if (_display is DataLogOps ops) {
				ops.SetFromMemoryArea(memoryArea);
			}
		}

		public override void StoreSetting(Props settings) {
			if (_display is DataLogOps ops) {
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
		/// The panel always takes part in real-time updates, which refresh its fill level.
		/// </summary>
		public override bool RealTimeUpdate() {
			return _display is DataLogOps ops && ops.RealTimeUpdate();
		}

		public override bool MemoryUpdate() {
			return _display is DataLogOps ops && ops.MemoryUpdate();
		}

		public override byte[] GetData() {
			if (_display is DataLogOps ops) {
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
