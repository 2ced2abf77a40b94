/*
 * Adapts an RX2Mode control to the SettingComponent interface. It owns the setting and the
 * control, and forwards the load, store, memory, default, localization, print and data calls to
 * the control. If the cast to RX2Mode fails, each call does nothing or returns a neutral result:
 * an empty key list, false, null data or the unchanged print position.
 */
using LanreTra.ProductData;
using System.Collections.Generic;
using System.Windows.Controls;

namespace LanreTra.SettingComponents
{
    public class RX2ModeComponent : SettingComponent
    {
        readonly ControllerSettingValue _setting;
        readonly UserControl _control;

        public RX2ModeComponent(ControllerSettingValue setting)
        {
            _setting = setting;
            // The component registers itself on the setting, and _setting is assigned before the
            // control is created, so Setting is already available when RX2Mode receives this.
            _setting.Component = this;
            _control = new RX2Mode(this);
        }

        /// <summary>
        /// Setting and Display return the same objects as GetSetting and GetDisplay.
        /// </summary>
        public ControllerSettingValue Setting { get { return _setting; } }
        public UserControl Display { get { return _control; } }

        public override UserControl GetDisplay() { return _control; }
        public override ControllerSettingValue GetSetting() { return _setting; }

        public override void Disable(bool disable)
        {
            var control = _control as RX2Mode;
            if (control != null) control.Disable(disable);
        }
        public override void LoadSetting(Props settings, bool remove)
        {
            var control = _control as RX2Mode;
            if (control != null) control.LoadSetting(settings, remove);
        }
        public override void LocalizeForm()
        {
            var control = _control as RX2Mode;
            if (control != null) control.LocalizeForm();
        }
        public override void RealTimeSettingsUpdate()
        {
            var control = _control as RX2Mode;
            if (control != null) control.RealTimeSettingsUpdate();
        }
        public override void SetDefault()
        {
            var control = _control as RX2Mode;
            if (control != null) control.SetDefault();
        }
        public override void SetDisabledValue()
        {
            var control = _control as RX2Mode;
            if (control != null) control.SetDisabledValue();
        }
        public override void SetFromMemoryArea(byte[] memoryArea)
        {
            var control = _control as RX2Mode;
            if (control != null) control.SetFromMemoryArea(memoryArea);
        }
        public override void StoreSetting(Props settings)
        {
            var control = _control as RX2Mode;
            if (control != null) control.StoreSetting(settings);
        }
        public override string GetDisabledSettingKeyList()
        {
            var control = _control as RX2Mode;
            if (control != null) return control.GetDisabledSettingKeyList();
            return "";
        }

        /// <summary>
        /// True only when the control exists and itself reports true; MemoryUpdate below follows
        /// the same rule.
        /// </summary>
        public override bool RealTimeUpdate()
        {
            var control = _control as RX2Mode;
            return (control != null && control.RealTimeUpdate());
        }
        public override bool MemoryUpdate()
        {
            var control = _control as RX2Mode;
            return (control != null && control.MemoryUpdate());
        }
        /// <summary>
        /// Null when the control is not an RX2Mode.
        /// </summary>
        public override byte[] GetData()
        {
            var control = _control as RX2Mode;
            if (control != null) return control.GetData();
            return null;
        }
        public override float PrintSetting(System.Drawing.Printing.PrintPageEventArgs e, System.Drawing.Font printFont, float x, float y, float spacing)
        {
            var control = _control as RX2Mode;
            if (control != null) return control.PrintSetting(e, printFont, x, y, spacing);
            return y;
        }
        /// <summary>
        /// A one-entry list holding only this component.
        /// </summary>
        public override List<SettingComponent> GetSettingComponents()
        {
            return new List<SettingComponent>() { this };
        }
    }
}
