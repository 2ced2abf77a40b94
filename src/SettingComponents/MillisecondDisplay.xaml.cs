/*
 * Shows one setting as a millisecond value in two labels and keeps its raw count in _val. The
 * count can come from the default option, a saved Props entry or the device memory block, and it
 * goes back out through StoreSetting or GetData. Every change to _val is followed by LocalizeForm
 * so the labels stay in step.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using LanreTra.ProductData;

namespace LanreTra.SettingComponents
{
    public partial class MillisecondDisplay : UserControl
    {
        MillisecondDisplayComponent _component;
        MultiLangEntry _name;
        long _val, _default;

        public MillisecondDisplay(MillisecondDisplayComponent component)
        {
            _component = component;
            InitializeComponent();
            Setup();
            LocalizeForm();
            SetDefault();
        }

        void Setup()
        {
            _name = _component.Setting.Base.Title;
            // Options are walked in ascending Value order. The default option's Value becomes
            // _default, and each other option overwrites _name, so the highest-valued non-default
            // title wins.
            foreach (var option in _component.Setting.Base.Options.OrderBy(o => o.Value))
            {
                if (option.DefaultValue) _default = option.Value;
                else _name = option.Title;
            }

            _val = _default;
        }

        public void Disable(bool disable) { }
        public byte[] GetData() { return SettingComponent.ToCygnalShort(_val, true); }

        public void LoadSetting(Props settings, bool remove)
        {
            try
            {
                // If the read throws, the exception is swallowed, _val keeps its old value, and
                // the property is not removed.
                _val = settings.GetInt(_name.GetEnText());
                LocalizeForm();
                if (remove) settings.RemoveProperty(_name.GetEnText());
            }
            catch (Exception) { }
        }

        public void LocalizeForm()
        {
            lblTitle.Content = _name.GetText() + ": ";
            lblValue.Content = ValToNameString((int)_val);
        }

        public void RealTimeSettingsUpdate() { }

        public void SetDefault()
        {
            _val = _default;
            LocalizeForm();
        }

        public void SetDisabledValue() { }

        public void SetFromMemoryArea(byte[] memoryArea)
        {
            _component.Setting.ProgrammedValue = SettingComponent.FromCygnalShort(memoryArea, _component.Setting.Base.Address, true);
            _val = _component.Setting.ProgrammedValue;
            LocalizeForm();
        }

        public void StoreSetting(Props settings)
        {
            settings.SetProperty(_name.GetEnText(), _val);
        }

        string ValToNameString(int val)
        {
            // For example, a raw count of 2042 gives 1.000 and 1021 gives 0.500.
            double time = val / 2042.0;
            return time.ToString("0.000") + " ms";
        }
    }
}
