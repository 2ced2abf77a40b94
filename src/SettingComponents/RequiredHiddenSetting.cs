/*
 * Holds a fixed setting value as bytes. Setup builds the required default from the option flagged
 * as default, encoded according to the setting's data type. GetData always sends that default,
 * while _data tracks what was loaded from a settings file or read from device memory. Memory reads
 * are compared byte by byte with the default, and any difference raises ResetToDefaultsException.
 * Settings files store the bytes as comma-separated numbers under the setting's English title.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Controls;
using LanreTra.ProductData;

namespace LanreTra.SettingComponents
{
    public class RequiredHiddenSetting : UserControl
    {
        RequiredHiddenSettingComponent _component;

        /// <summary>
        /// _data is what was loaded or read, and _default is the required value; both start as
        /// zeroed arrays of DataSize bytes.
        /// </summary>
        protected byte[] _data;
        protected byte[] _default;
        protected string _name;

        public RequiredHiddenSetting(RequiredHiddenSettingComponent component)
        {
            _component = component;
            Setup();
        }

        /// <summary>
        /// Called from the constructor to set up the data
        /// and the default value.
        /// </summary>
        private void Setup()
        {
            _data = new byte[_component.Setting.Base.DataSize];
            _default = new byte[_component.Setting.Base.DataSize];
            // The English title is the settings-file key, so the key does not depend on the
            // display language.
            _name = _component.Setting.Base.Title.GetEnText();

            foreach (ControllerSettingOption option in _component.Setting.Base.Options.OrderBy(o => o.Value))
            {
                NameVal item = new NameVal(option.Title.GetText(), (int)option.Value);
                // If several options are flagged default, the last in ascending value order wins;
                // if none is, _default stays zeroed. The data type is checked only for a flagged
                // option, so an unsupported type throws only then.
                if (option.DefaultValue)
                {
                    switch (_component.Setting.Base.DataType)
                    {
                        case SettingDataType.Byte:
                            _default = SettingComponent.ToCygnalByte(item.Value);
                            break;
                        case SettingDataType.CygnalShort:
                            _default = SettingComponent.ToCygnalShort(item.Value, true);
                            break;
                        case SettingDataType.CygnalInt:
                            _default = SettingComponent.ToCygnalInt(item.Value, true);
                            break;
                        case SettingDataType.CygnalFloat:
                            _default = SettingComponent.ToCygnalFloat(item.Value);
                            break;
                        default:
                            throw new Exception("Bad Data Type");
                    }
                }
            }
        }

        public void Disable(bool disable)
        {
        }
        public byte[] GetData()
        {
            return _default;
        }
        public void LoadSetting(Props settings, bool remove)
        {
            // A missing key leaves _data unchanged.
            string val = settings.GetProperty(_name);
            if (val != null)
            {
                try
                {
                    string[] setting = val.Split(',');

                    // Each comma-separated entry becomes one byte, so "1,2,3" gives 1, 2, 3
                    // followed by zeros up to DataSize, and the cast keeps the low 8 bits of each
                    // number. A non-number, an empty entry or more entries than DataSize throws,
                    // which is reported as "Could not set" with the name.
                    _data = new byte[_component.Setting.Base.DataSize];
                    for (int i = 0; i < setting.Length; i++)
                        _data[i] = (byte)int.Parse(setting[i]);

                    // The key is removed only after every entry has parsed.
                    if (remove) settings.RemoveProperty(_name);
                }
                catch (Exception)
                {
                    throw new Exception("Could not set '" + _name + "'");
                }
            }
        }
        public void LocalizeForm()
        {
        }
        public bool MemoryUpdate()
        {
            return true;
        }
        public void RealTimeSettingsUpdate()
        {
        }
        public bool RealTimeUpdate()
        {
            return false;
        }
        public void SetDefault()
        {
            // Copies exactly DataSize bytes of the default into _data.
            Array.Copy(_default, 0, _data, 0, _component.Setting.Base.DataSize);
        }
        public void SetDisabledValue()
        {
        }
        public void SetFromMemoryArea(byte[] memoryArea)
        {
            _data = new byte[_component.Setting.Base.DataSize];
            // Reads DataSize bytes starting at the setting's address, then requires them to equal
            // the default.
            Array.Copy(memoryArea, _component.Setting.Base.Address, _data, 0, _component.Setting.Base.DataSize);
            EnsureValidData();
        }
        public void StoreSetting(Props settings)
        {
            StringBuilder val = new StringBuilder();
            // Writes "1,2,3" for bytes 1, 2, 3; it starts from _data[0], so an empty array throws.
            val.Append(_data[0]);
            for (int i = 1; i < _data.Length; i++)
                val.Append(',').Append(_data[i]);

            settings.SetProperty(_name, val.ToString());
        }

        private void EnsureValidData()
        {
            for (int i = 0; i < _component.Setting.Base.DataSize; i++)
            {
                if (_data[i] != _default[i]) throw new ResetToDefaultsException();
            }
        }
    }
}
