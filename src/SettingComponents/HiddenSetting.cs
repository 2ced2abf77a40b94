/*
 * Holds the raw bytes of a setting that has no visible editor, and moves them between a settings
 * file, a device memory area and default values. Setup sizes the byte arrays from the setting's
 * DataSize and converts the default option's value by data type. The constructor applies that
 * default only for SetValue settings; otherwise the data starts as zeros. In a settings file the
 * bytes are stored as comma-separated decimals under the setting's English title.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using System.Text;

namespace LanreTra.SettingComponents {

	public class HiddenSetting : UserControl {
		private HiddenSettingComponent _component;
		protected byte[] _data;
		protected byte[] _default;
		protected string _name;

		public HiddenSetting(HiddenSettingComponent component) {
			_component = component;
			Setup();
			if (_component.Setting.Base.ComponentType == SettingComponentType.SetValue) {
				SetDefault();
			}
		}

		private void Setup() {
			_data = new byte[_component.Setting.Base.DataSize];
			_default = new byte[_component.Setting.Base.DataSize];

			_name = _component.Setting.Base.Title.GetEnText();

			// Options are visited in ascending value, and each default option overwrites _default,
			// so with several defaults the one with the highest value wins.
			foreach (ProductData.ControllerSettingOption o in _component.Setting.Base.Options.OrderBy(o => o.Value)) {
				NameVal op = new NameVal(o.Title.GetText(), (int)o.Value);
				if (o.DefaultValue) {
					switch (_component.Setting.Base.DataType) {
						case SettingDataType.Byte:
							_default = SettingComponent.ToCygnalByte(op.Value);
							break;
						case SettingDataType.CygnalShort:
							_default = SettingComponent.ToCygnalShort(op.Value, true);
							break;
						case SettingDataType.CygnalInt:
							_default = SettingComponent.ToCygnalInt(op.Value, true);
							break;
						case SettingDataType.CygnalFloat:
							_default = SettingComponent.ToCygnalFloat(op.Value);
							break;
						default:
							// An option marked as default under any data type other than the four
							// handled here makes construction throw.
							throw new Exception("Bad Data Type");
					}
				}
			}
		}

		public void Disable(bool disable) {

		}

		public byte[] GetData() {
			return _data;
		}

		public void LoadSetting(Props settings, bool remove) {
			var setting = settings.GetProperty(_name);
			if (setting != null) {
				try {
					var ints = setting.Split(',');
					// Values are written from index 0; bytes past the last value stay zero. For
					// example, "7" with DataSize 2 gives [7,0].
					_data = new byte[_component.Setting.Base.DataSize];
					for (var i = 0; i < ints.Length; i++) {
						// A value that is not an integer, or more values than DataSize, throws
						// here and is reported as "Could not set" with the setting's name.
						// Integers above 255 are cut to their low byte by the cast.
						_data[i] = (byte)int.Parse(ints[i]);
					}
					// The property is removed only after every value has parsed, so a failed load
					// leaves it in the settings.
					if (remove) {
						settings.RemoveProperty(_name);
					}
				}
				catch (Exception) {
					throw new Exception("Could not set '" + _name + "'");
				}
			}
		}

		public void LocalizeForm() {

		}

		public bool MemoryUpdate() {
			return true;
		}

		public void RealTimeSettingsUpdate() {

		}

		public bool RealTimeUpdate() {
			return false;
		}

		public void SetDefault() {
			// Exactly DataSize bytes are copied from the default into the data array.
			Array.Copy(_default, 0, _data, 0, _component.Setting.Base.DataSize);
		}

		public void SetDisabledValue() {
		}

		public void SetFromMemoryArea(byte[] memoryArea) {
			_data = new byte[_component.Setting.Base.DataSize];
			// The setting's bytes are read from memoryArea starting at the setting's Address; an
			// area too short for Address plus DataSize makes Array.Copy throw.
			Array.Copy(memoryArea, _component.Setting.Base.Address, _data, 0, _component.Setting.Base.DataSize);
		}

		public void StoreSetting(Props settings) {
			StringBuilder sb = new StringBuilder();
			// Bytes are joined as decimals with commas, so [1,200] is stored as "1,200", the
			// format LoadSetting reads back.
			sb.Append(_data[0]);
			for (int i = 1; i < _data.Length; i++) {
				sb.Append(',');
				sb.Append(_data[i]);
			}
			settings.SetProperty(_name, sb.ToString());
		}
	}
}
