using System.Collections.Generic;
using System.Drawing.Printing;
using System.Drawing;
using LanreTra.ProductData;
using System.Windows.Controls;

namespace LanreTra.SettingComponents
{
    /// <summary>
    /// Wraps a MultiRotorEndpoint panel and forwards every SettingComponent call to it. The panel
    /// decides for itself about real-time updates, memory updates, data and printing.
    /// </summary>
    public class MultiRotorEndpointComponent : SettingComponent
    {
        readonly ControllerSettingValue _setting;
        readonly UserControl _control;

        /// <summary>
        /// _setting is assigned before the control is built because the control's constructor reads
        /// Setting to find its options. That constructor throws if a required option is missing.
        /// </summary>
        public MultiRotorEndpointComponent(ControllerSettingValue setting)
        {
            // Assigned before the panel is built, so Setting is already available when the panel's
            // constructor runs.
            _setting = setting;
            _setting.Component = this;

            _control = new MultiRotorEndpoint(this);
        }

        public ControllerSettingValue Setting => _setting;

        public UserControl Display => _control;

        public override UserControl GetDisplay() { return _control; }
        public override ControllerSettingValue GetSetting() { return _setting; }
        public override void Disable(bool disable) { (_control as MultiRotorEndpoint)?.Disable(disable); }
        public override void LoadSetting(Props settings, bool remove) { (_control as MultiRotorEndpoint)?.LoadSetting(settings, remove); }
        public override void LocalizeForm() { (_control as MultiRotorEndpoint)?.LocalizeForm(); }
        public override void RealTimeSettingsUpdate() { (_control as MultiRotorEndpoint)?.RealTimeSettingsUpdate(); }
        public override void SetDefault() { (_control as MultiRotorEndpoint)?.SetDefault(); }
        public override void SetDisabledValue() { (_control as MultiRotorEndpoint)?.SetDisabledValue(); }
        public override void SetFromMemoryArea(byte[] memoryArea) { (_control as MultiRotorEndpoint)?.SetFromMemoryArea(memoryArea); }
        public override void StoreSetting(Props settings) { (_control as MultiRotorEndpoint)?.StoreSetting(settings); }
        public override string GetDisabledSettingKeyList() { return ""; }
        /// <summary>
        /// Always false: the panel never asks for real-time updates, as its endpoints travel in the
        /// memory block that GetData returns (and a control that is not a MultiRotorEndpoint
        /// reports no update, real-time or memory).
        /// </summary>
        public override bool RealTimeUpdate() { return (_control as MultiRotorEndpoint)?.RealTimeUpdate() ?? false; }
        public override bool MemoryUpdate() { return (_control as MultiRotorEndpoint)?.MemoryUpdate() ?? false; }
        /// <summary>
        /// The control's 8-byte endpoint block.
        /// </summary>
        public override byte[] GetData() { return (_control as MultiRotorEndpoint)?.GetData(); }
        /// <summary>
        /// Falling back to y leaves the print position unchanged when the panel gives no result.
        /// </summary>
        public override float PrintSetting(PrintPageEventArgs e, Font printFont, float x, float y, float spacing) { return (_control as MultiRotorEndpoint)?.PrintSetting(e, printFont, x, y, spacing) ?? y; }
        /// <summary>
        /// Contributes only itself, with no child components.
        /// </summary>
        public override List<SettingComponent> GetSettingComponents() { return new List<SettingComponent> { this }; }
    }
}
