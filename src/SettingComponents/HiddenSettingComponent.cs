/*
 * Adapts HiddenSetting to the SettingComponent interface: each data and lifecycle override
 * forwards to the hidden control. The constructor links the setting to this component and then
 * creates the HiddenSetting, which reads Setting while it is built. The casts always succeed
 * because _control is always a HiddenSetting. The null checks therefore change no result, and when
 * they fail the update checks fall back to false and GetData to null. Printing leaves y unchanged,
 * and GetSettingComponents returns a list holding just this component.
 */
using LanreTra.ProductData;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Controls;

namespace LanreTra.SettingComponents {
	public class HiddenSettingComponent : SettingComponent {
		private readonly ControllerSettingValue _setting;
		private readonly UserControl _control;

		public HiddenSettingComponent(ControllerSettingValue setting) {
			_setting = setting;
			// _setting is assigned before HiddenSetting is created, because its constructor reads
			// Setting to size and fill its data.
			_setting.Component = this;
			_control = new HiddenSetting(this);
		}

		public ControllerSettingValue Setting {
			get { return _setting; }
		}

		public UserControl Display {
			get { return _control; }
		}

		public override UserControl GetDisplay() {
			return _control;
		}

		public override ControllerSettingValue GetSetting() {
			return _setting;
		}

		public override void Disable(bool disable) {
			var dis = _control as HiddenSetting;
			dis?.Disable(disable);
		}

		public override void LoadSetting(Props settings, bool remove) {
			var dis = _control as HiddenSetting;
			dis?.LoadSetting(settings, remove);
		}

		public override void LocalizeForm() {
			var dis = _control as HiddenSetting;
			dis?.LocalizeForm();
		}

		public override void RealTimeSettingsUpdate() {
			var dis = _control as HiddenSetting;
			dis?.RealTimeSettingsUpdate();
		}

		public override void SetDefault() {
			var dis = _control as HiddenSetting;
			dis?.SetDefault();
		}

		public override void SetDisabledValue() {
			var dis = _control as HiddenSetting;
			dis?.SetDisabledValue();
		}

		public override void SetFromMemoryArea(byte[] memoryArea) {
			var dis = _control as HiddenSetting;
			dis?.SetFromMemoryArea(memoryArea);
		}

		public override void StoreSetting(Props settings) {
			var dis = _control as HiddenSetting;
			dis?.StoreSetting(settings);
		}

		public override string GetDisabledSettingKeyList() {
			// No setting keys are reported as disabled by this component.
			return "";
		}

		public override bool RealTimeUpdate() {
			var dis = _control as HiddenSetting;
			return dis != null && dis.RealTimeUpdate();
		}

		public override bool MemoryUpdate() {
			var dis = _control as HiddenSetting;
			// The hidden control answers true, so this component's data takes part in memory
			// updates.
			return dis != null && dis.MemoryUpdate();
		}

		public override byte[] GetData() {
			var dis = _control as HiddenSetting;
			return dis?.GetData();
		}

		public override float PrintSetting(PrintPageEventArgs e, Font printFont, float x, float y, float spacing) {
			// Nothing is printed for a hidden setting, so the print position moves by zero.
			return y;
		}

		public override List<SettingComponent> GetSettingComponents() {
			return new List<SettingComponent>() { this };
		}
	}
}
