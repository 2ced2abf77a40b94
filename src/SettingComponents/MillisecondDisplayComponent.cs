/*
 * Binds one ControllerSettingValue to a MillisecondDisplay. The setting is registered here before
 * the control is built, because the control's constructor reads Setting at once.
 */
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Drawing;
using LanreTra.ProductData;
using System.Windows.Controls;

namespace LanreTra.SettingComponents
{
    public class MillisecondDisplayComponent : SettingComponent
    {
        readonly ControllerSettingValue _setting;
        readonly UserControl _control;

        public MillisecondDisplayComponent(ControllerSettingValue setting)
        {
            _setting = setting;
            _setting.Component = this;

            _control = new MillisecondDisplay(this);
        }

        public ControllerSettingValue Setting => _setting;

        public UserControl Display => _control;

        public override UserControl GetDisplay() { return _control; }
        public override ControllerSettingValue GetSetting() { return _setting; }
        /// <summary>
        /// _control is always a MillisecondDisplay here, so each cast succeeds and the call is
        /// forwarded.
        /// </summary>
        public override void Disable(bool disable) { (_control as MillisecondDisplay)?.Disable(disable); }
        public override void LoadSetting(Props settings, bool remove) { (_control as MillisecondDisplay)?.LoadSetting(settings, remove); }
        public override void LocalizeForm() { (_control as MillisecondDisplay)?.LocalizeForm(); }
        public override void RealTimeSettingsUpdate() { (_control as MillisecondDisplay)?.RealTimeSettingsUpdate(); }
        public override void SetDefault() { (_control as MillisecondDisplay)?.SetDefault(); }
        public override void SetDisabledValue() { (_control as MillisecondDisplay)?.SetDisabledValue(); }
        public override void SetFromMemoryArea(byte[] memoryArea) { (_control as MillisecondDisplay)?.SetFromMemoryArea(memoryArea); }
        public override void StoreSetting(Props settings) { (_control as MillisecondDisplay)?.StoreSetting(settings); }
        /// <summary>
        /// The value travels only in the memory block, never as a real-time update.
        /// </summary>
        public override bool RealTimeUpdate() { return false; }
        public override bool MemoryUpdate() { return true; }
        public override byte[] GetData() { return (_control as MillisecondDisplay)?.GetData(); }
        public override string GetDisabledSettingKeyList() { return ""; }
        /// <summary>
        /// Returning y unchanged means nothing is printed and no vertical space is taken.
        /// </summary>
        public override float PrintSetting(PrintPageEventArgs e, Font printFont, float x, float y, float spacing) { return y; }
        /// <summary>
        /// Holds no child components, so the list contains only this one.
        /// </summary>
        public override List<SettingComponent> GetSettingComponents() { return new List<SettingComponent> { this }; }
    }
}
