/*
 * Adapts the ThrottleOverTime editor to the SettingComponent calls. The constructor links the
 * setting to this component and then builds the editor, and after that each member checks the type
 * of _control before forwarding to it. The editor holds the value, so loading, storing, defaults,
 * memory reading and printing all happen inside it; this class keeps only the setting and the
 * control. GetSettingComponents lists only this component, so the editor's bytes are reached
 * through this component's GetData.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Controls;
using LanreTra;
using LanreTra.ProductData;

namespace LanreTra.SettingComponents
{
    /// <summary>
    /// Wraps the throttle-over-time curve editor and forwards every call to its ThrottleOverTime
    /// control.
    /// </summary>
    public class ThrottleOverTimeComponent : SettingComponent
    {
        private readonly ControllerSettingValue _setting;
        /// <summary>
        /// Typed as UserControl so Display and GetDisplay can return it directly; the forwarding
        /// methods cast it back to ThrottleOverTime.
        /// </summary>
        private readonly UserControl _control;

        /// <summary>
        /// The setting is linked back to this component before ThrottleOverTime is built with it,
        /// so the link already exists during that construction.
        /// </summary>
        public ThrottleOverTimeComponent(ControllerSettingValue setting)
        {
            this._setting = setting;
            this._setting.Component = this;
            _control = new ThrottleOverTime(this);
        }

        public ControllerSettingValue Setting => _setting;

        public UserControl Display => _control;

        public override UserControl GetDisplay() => _control;

        public override ControllerSettingValue GetSetting() => _setting;

        public override void Disable(bool disable)
        {
            // _control is only ever assigned a ThrottleOverTime in the constructor, so each type
            // check passes and the call is forwarded.
            if (_control is ThrottleOverTime throttleOverTime)
                throttleOverTime.Disable(disable);
        }

        public override void LoadSetting(Props settings, bool remove)
        {
            // The remove flag is passed through unchanged, so the editor decides whether the key
            // is taken out of the profile.
            if (_control is ThrottleOverTime throttleOverTime)
                throttleOverTime.LoadSetting(settings, remove);
        }

        public override void LocalizeForm()
        {
            if (_control is ThrottleOverTime throttleOverTime)
                throttleOverTime.LocalizeForm();
        }

        public override void RealTimeSettingsUpdate()
        {
            if (_control is ThrottleOverTime throttleOverTime)
                throttleOverTime.RealTimeSettingsUpdate();
        }

        public override void SetDefault()
        {
            if (_control is ThrottleOverTime throttleOverTime)
                throttleOverTime.SetDefault();
        }

        public override void SetDisabledValue()
        {
            if (_control is ThrottleOverTime throttleOverTime)
                throttleOverTime.SetDisabledValue();
        }

        public override void SetFromMemoryArea(byte[] memoryArea)
        {
            if (_control is ThrottleOverTime throttleOverTime)
                throttleOverTime.SetFromMemoryArea(memoryArea);
        }

        public override void StoreSetting(Props settings)
        {
            if (_control is ThrottleOverTime throttleOverTime)
                throttleOverTime.StoreSetting(settings);
        }

        /// <summary>
        /// Returns an empty list without asking the editor, so this setting never adds keys to a
        /// group's combined disable list.
        /// </summary>
        public override string GetDisabledSettingKeyList() => "";

        public override bool RealTimeUpdate()
        {
            // If the type check fails, the short-circuit && makes the result false without calling
            // the editor; MemoryUpdate below works the same way.
            return (_control is ThrottleOverTime throttleOverTime) && throttleOverTime.RealTimeUpdate();
        }

        public override bool MemoryUpdate()
        {
            return (_control is ThrottleOverTime throttleOverTime) && throttleOverTime.MemoryUpdate();
        }

        public override byte[] GetData()
        {
            if (_control is ThrottleOverTime throttleOverTime)
                return throttleOverTime.GetData();
            // Fallback when no ThrottleOverTime is present; callers must accept null.
            return null;
        }

        public override float PrintSetting(PrintPageEventArgs e, Font printFont, float x, float y, float spacing)
        {
            // If the type check fails, y comes back unchanged, so nothing is printed and the next
            // setting starts on the same line.
            return (_control is ThrottleOverTime throttleOverTime) 
                ? throttleOverTime.PrintSetting(e, printFont, x, y, spacing) 
                : y;
        }

        public override List<SettingComponent> GetSettingComponents()
        {
            return new List<SettingComponent> { this };
        }
    }
}
