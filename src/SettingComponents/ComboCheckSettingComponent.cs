/*
 * Wraps one ControllerSettingValue in a ComboCheckSetting control and passes every
 * SettingComponent call through to it. At construction the setting receives a back-reference to
 * this component, and only then is the control created with the component as its owner. Each
 * override recovers the ComboCheckSetting from the UserControl field with a type test and
 * delegates to it. If the test fails, the override does nothing or returns a neutral value.
 */
using System.Collections.Generic;
using LanreTra.ProductData;

namespace LanreTra.SettingComponents
{
    public class ComboCheckSettingComponent : SettingComponent
    {
        private readonly ControllerSettingValue _setting;
        private readonly System.Windows.Controls.UserControl _control;

        public ComboCheckSettingComponent(ControllerSettingValue setting)
        {
            _setting = setting;
            // Assigning the back-reference first means the setting already refers to this
            // component when ComboCheckSetting is constructed with it.
            _setting.Component = this;
            _control = new ComboCheckSetting(this);
        }

        public ControllerSettingValue Setting => _setting;

        public System.Windows.Controls.UserControl Display => _control;

        // SettingComponent members
        public override System.Windows.Controls.UserControl GetDisplay() => _control;

        public override ControllerSettingValue GetSetting() => _setting;

        public override void Disable(bool disable)
        {
            // The pattern match casts the UserControl field back to ComboCheckSetting; a failed
            // match makes the call a no-op.
            if (_control is ComboCheckSetting comboCheckSetting)
                comboCheckSetting.Disable(disable);
        }

        public override void LoadSetting(Props settings, bool remove)
        {
            if (_control is ComboCheckSetting comboCheckSetting)
                comboCheckSetting.LoadSetting(settings, remove);
        }

        public override void LocalizeForm()
        {
            if (_control is ComboCheckSetting comboCheckSetting)
                comboCheckSetting.LocalizeForm();
        }

        public override void RealTimeSettingsUpdate()
        {
            if (_control is ComboCheckSetting comboCheckSetting)
                comboCheckSetting.RealTimeSettingsUpdate();
        }

        public override void SetDefault()
        {
            if (_control is ComboCheckSetting comboCheckSetting)
                comboCheckSetting.SetDefault();
        }

        public override void SetDisabledValue()
        {
            if (_control is ComboCheckSetting comboCheckSetting)
                comboCheckSetting.SetDisabledValue();
        }

        public override void SetFromMemoryArea(byte[] memoryArea)
        {
            if (_control is ComboCheckSetting comboCheckSetting)
                comboCheckSetting.SetFromMemoryArea(memoryArea);
        }

        public override void StoreSetting(Props settings)
        {
            if (_control is ComboCheckSetting comboCheckSetting)
                comboCheckSetting.StoreSetting(settings);
        }

        public override string GetDisabledSettingKeyList()
        {
            // The fallback of "" reports no disabled keys when the control is not a
            // ComboCheckSetting.
            return _control is ComboCheckSetting comboCheckSetting ? comboCheckSetting.GetDisabledSettingKeyList() : "";
        }

        public override bool RealTimeUpdate()
        {
            // Because of the && the result is false when the cast fails, and the control is never
            // asked.
            return _control is ComboCheckSetting comboCheckSetting && comboCheckSetting.RealTimeUpdate();
        }

        public override bool MemoryUpdate()
        {
            return _control is ComboCheckSetting comboCheckSetting && comboCheckSetting.MemoryUpdate();
        }

        public override byte[] GetData()
        {
            // A null return stands for no data when the control cannot be cast.
            return _control is ComboCheckSetting comboCheckSetting ? comboCheckSetting.GetData() : null;
        }

        public override float PrintSetting(System.Drawing.Printing.PrintPageEventArgs e, System.Drawing.Font printFont, float x, float y, float spacing)
        {
            if (_control is ComboCheckSetting comboCheckSetting)
                return comboCheckSetting.PrintSetting(e, printFont, x, y, spacing);
            // The incoming y is returned as the next print position, so a failed cast leaves the
            // page layout unchanged.
            return y;
        }

        public override List<SettingComponent> GetSettingComponents()
        {
            // Builds a new list on each call that holds only this component; combined settings can
            // then gather leaves like this one into one flat list.
            return new List<SettingComponent> { this };
        }

    }
}
