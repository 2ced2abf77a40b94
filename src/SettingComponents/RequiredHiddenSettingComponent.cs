/*
 * Adapts a RequiredHiddenSetting control to the SettingComponent interface, forwarding the load,
 * store, memory, default and data calls to it. GetDisabledSettingKeyList and PrintSetting never
 * reach the control. The first always returns an empty string, and the second returns the print
 * position unchanged, so nothing is printed.
 */
using System.Collections.Generic;
using LanreTra.ProductData;
using System.Windows.Controls;

namespace LanreTra.SettingComponents
{
    public class RequiredHiddenSettingComponent : SettingComponent
    {
        readonly ControllerSettingValue _setting;
        readonly UserControl _control;

        public RequiredHiddenSettingComponent(ControllerSettingValue setting)
        {
            _setting = setting;
            // The setting gets this component, and _setting is assigned before the control is
            // built, because RequiredHiddenSetting reads Setting in its constructor to size and
            // fill its data.
            _setting.Component = this;
            _control = new RequiredHiddenSetting(this);
        }

        public ControllerSettingValue Setting { get { return _setting; } }
        public UserControl Display { get { return _control; } }

        public override UserControl GetDisplay()
        {
            return _control;
        }
        public override ControllerSettingValue GetSetting()
        {
            return _setting;
        }

        public override void Disable(bool disable)
        {
            var control = _control as RequiredHiddenSetting;
            if(control != null) control.Disable(disable);
        }
        public override void LoadSetting(Props settings, bool remove)
        {
            var control = _control as RequiredHiddenSetting;
            if (control != null) control.LoadSetting(settings, remove);
        }
        public override void LocalizeForm()
        {
            var control = _control as RequiredHiddenSetting;
            if (control != null) control.LocalizeForm();
        }
        public override void RealTimeSettingsUpdate()
        {
            var control = _control as RequiredHiddenSetting;
            if (control != null) control.RealTimeSettingsUpdate();
        }
        public override void SetDefault()
        {
            var control = _control as RequiredHiddenSetting;
            if (control != null) control.SetDefault();
        }
        public override void SetDisabledValue()
        {
            var control = _control as RequiredHiddenSetting;
            if (control != null) control.SetDisabledValue();
        }
        public override void SetFromMemoryArea(byte[] memoryArea)
        {
            var control = _control as RequiredHiddenSetting;
            if (control != null) control.SetFromMemoryArea(memoryArea);
        }
        public override void StoreSetting(Props settings)
        {
            var control = _control as RequiredHiddenSetting;
            if (control != null) control.StoreSetting(settings);
        }
        public override string GetDisabledSettingKeyList()
        {
            return "";
        }

        public override bool RealTimeUpdate()
        {
            var control = _control as RequiredHiddenSetting;
            // True only when the control exists and reports true; RequiredHiddenSetting always
            // returns false, so this is false.
            return (control != null && control.RealTimeUpdate());
        }
        public override bool MemoryUpdate()
        {
            var control = _control as RequiredHiddenSetting;
            // True here because the control always returns true.
            return (control != null && control.MemoryUpdate());
        }
        public override byte[] GetData()
        {
            var control = _control as RequiredHiddenSetting;
            // Returns the control's default bytes rather than what was loaded; null only if the
            // cast fails.
            if (control != null) return control.GetData();
            return null;
        }
        public override float PrintSetting(System.Drawing.Printing.PrintPageEventArgs e, System.Drawing.Font printFont, float x, float y, float spacing)
        {
            return y;
        }
        public override List<SettingComponent> GetSettingComponents()
        {
            // A one-entry list holding only this component.
            return new List<SettingComponent>() { this };
        }
    }
}
