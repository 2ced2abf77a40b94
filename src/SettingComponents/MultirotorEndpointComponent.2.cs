using System.Windows.Controls;
using LanreTra.ProductData;
using System.Collections.Generic;

namespace LanreTra.SettingComponents
{
    /// <summary>
    /// Wraps a MultiRotorEndpoint control and forwards every SettingComponent call to it.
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
            _setting = setting;
            _setting.Component = this;
            _control = new MultiRotorEndpoint(this);
        }

        public ControllerSettingValue Setting { get { return _setting; } }
        public UserControl Display { get { return _control; } }

        public override UserControl GetDisplay() { return _control; }
        public override ControllerSettingValue GetSetting() { return _setting; }

        public override void Disable(bool disable)
        {
            var control = _control as MultiRotorEndpoint;
            if (control != null) control.Disable(disable);
        }
        public override void LoadSetting(Props settings, bool remove)
        {
            var control = _control as MultiRotorEndpoint;
            if (control != null) control.LoadSetting(settings, remove);
        }
        public override void LocalizeForm()
        {
            var control = _control as MultiRotorEndpoint;
            if (control != null) control.LocalizeForm();
        }
        public override void RealTimeSettingsUpdate()
        {
            var control = _control as MultiRotorEndpoint;
            if (control != null) control.RealTimeSettingsUpdate();
        }
        public override void SetDefault()
        {
            var control = _control as MultiRotorEndpoint;
            if (control != null) control.SetDefault();
        }
        public override void SetDisabledValue()
        {
            var control = _control as MultiRotorEndpoint;
            if (control != null) control.SetDisabledValue();
        }
        public override void SetFromMemoryArea(byte[] memoryArea)
        {
            var control = _control as MultiRotorEndpoint;
            if (control != null) control.SetFromMemoryArea(memoryArea);
        }
        public override void StoreSetting(Props settings)
        {
            var control = _control as MultiRotorEndpoint;
            if (control != null) control.StoreSetting(settings);
        }

        /// <summary>
        /// Always false here because the control never asks for real-time updates. Endpoints travel
        /// in the memory block returned by GetData.
        /// </summary>
        public override bool RealTimeUpdate()
        {
            var control = _control as MultiRotorEndpoint;
            return (control != null && control.RealTimeUpdate());
        }
        public override bool MemoryUpdate()
        {
            var control = _control as MultiRotorEndpoint;
            return (control != null && control.MemoryUpdate());
        }
        /// <summary>
        /// The control's 8-byte endpoint block.
        /// </summary>
        public override byte[] GetData()
        {
            var control = _control as MultiRotorEndpoint;
            if (control != null) return control.GetData();
            return null;
        }
        public override float PrintSetting(System.Drawing.Printing.PrintPageEventArgs e, System.Drawing.Font printFont, float x, float y, float spacing)
        {
            var control = _control as MultiRotorEndpoint;
            if (control != null) return control.PrintSetting(e, printFont, x, y, spacing);
            return y;
        }
        /// <summary>
        /// Contributes only itself, with no child components.
        /// </summary>
        public override List<SettingComponent> GetSettingComponents()
        {
            return new List<SettingComponent>() { this };
        }
    }
}
