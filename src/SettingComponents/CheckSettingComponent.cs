/*
 * Pairs one ControllerSettingValue with a CheckSetting control and forwards every SettingComponent
 * operation (loading, storing, defaults, memory-area transfer, localization, printing) to that
 * control. The constructor links the setting back to this component and then builds the control
 * around it. Each override first casts the stored UserControl back to CheckSetting, and falls back
 * to a neutral result if the cast fails.
 */
using System.Collections.Generic;
using LanreTra.ProductData;

namespace LanreTra.SettingComponents
{
    public class CheckSettingComponent : SettingComponent
    {
        private readonly ControllerSettingValue _setting;
        private readonly System.Windows.Controls.UserControl _control;

        public CheckSettingComponent(ControllerSettingValue setting)
        {
            _setting = setting;
            // The back-reference is set before the control is built, so the setting already points
            // at this component when CheckSetting receives it.
            _setting.Component = this;
            _control = new CheckSetting(this);
        }

        public ControllerSettingValue Setting => _setting;

        public System.Windows.Controls.UserControl Display => _control;

        // SettingComponent members
        public override System.Windows.Controls.UserControl GetDisplay() => _control;

        public override ControllerSettingValue GetSetting() => _setting;

        public override void Disable(bool disable)
        {
            // The field is typed as UserControl, so a type test is needed to reach the
            // CheckSetting members; if it fails, nothing happens.
            if (_control is CheckSetting checkSetting)
                checkSetting.Disable(disable);
        }

        public override void LoadSetting(Props settings, bool remove)
        {
            if (_control is CheckSetting checkSetting)
                checkSetting.LoadSetting(settings, remove);
        }

        public override void LocalizeForm()
        {
            if (_control is CheckSetting checkSetting)
                checkSetting.LocalizeForm();
        }

        public override void RealTimeSettingsUpdate()
        {
            if (_control is CheckSetting checkSetting)
                checkSetting.RealTimeSettingsUpdate();
        }

        public override void SetDefault()
        {
            if (_control is CheckSetting checkSetting)
                checkSetting.SetDefault();
        }

        public override void SetDisabledValue()
        {
            if (_control is CheckSetting checkSetting)
                checkSetting.SetDisabledValue();
        }

        public override void SetFromMemoryArea(byte[] memoryArea)
        {
            if (_control is CheckSetting checkSetting)
                checkSetting.SetFromMemoryArea(memoryArea);
        }

        public override void StoreSetting(Props settings)
        {
            if (_control is CheckSetting checkSetting)
                checkSetting.StoreSetting(settings);
        }

        public override string GetDisabledSettingKeyList()
        {
            // An empty string is the fallback when the control is not a CheckSetting.
            return _control is CheckSetting checkSetting ? checkSetting.GetDisabledSettingKeyList() : "";
        }

        public override bool RealTimeUpdate()
        {
            // The short-circuit yields false when the cast fails, without calling the control.
            return _control is CheckSetting checkSetting && checkSetting.RealTimeUpdate();
        }

        public override bool MemoryUpdate()
        {
            return _control is CheckSetting checkSetting && checkSetting.MemoryUpdate();
        }

        public override byte[] GetData()
        {
            // A null result means no data when the control is not a CheckSetting.
            return _control is CheckSetting checkSetting ? checkSetting.GetData() : null;
        }

        public override float PrintSetting(System.Drawing.Printing.PrintPageEventArgs e, System.Drawing.Font printFont, float x, float y, float spacing)
        {
            if (_control is CheckSetting checkSetting)
                return checkSetting.PrintSetting(e, printFont, x, y, spacing);
            // Returning y unchanged leaves the print position where it was, so nothing is printed
            // for this setting.
            return y;
        }

        public override List<SettingComponent> GetSettingComponents()
        {
            // Reports itself as a single-element list, so callers that collect components across
            // settings get exactly this one entry.
            return new List<SettingComponent> { this };
        }

    }
}
