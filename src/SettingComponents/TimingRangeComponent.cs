/*
 * Adapts one controller setting value to the SettingComponent contract by pairing it with a
 * TimingRange user control. The constructor links the setting back to this component and builds
 * the control around it. Every later call, from loading and storing props to memory-area updates,
 * data export and printing, is forwarded to that control. The component holds no state beyond the
 * setting and the control, so the behavior lives in TimingRange.
 */
using LanreTra.ProductData;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Controls;

namespace LanreTra.SettingComponents
{
    public class TimingRangeComponent : SettingComponent
    {
        private readonly ControllerSettingValue _setting;
        private readonly UserControl _control;

        /// <summary>
        /// Sets the setting's back-reference before building the control, so the link is already in
        /// place when TimingRange receives this component.
        /// </summary>
        public TimingRangeComponent(ControllerSettingValue setting)
        {
            _setting = setting;
            _setting.Component = this;
            _control = new TimingRange(this);
        }

        public ControllerSettingValue Setting => _setting;
        public UserControl Display => _control;

        public override UserControl GetDisplay()
        {
            return _control;
        }

        public override ControllerSettingValue GetSetting()
        {
            return _setting;
        }

        /// <summary>
        /// Each forwarding method checks the control's type first. The constructor always stores a
        /// TimingRange in this readonly field, so the check matches and the call goes through.
        /// </summary>
        public override void Disable(bool disable)
        {
            if (_control is TimingRange control)
            {
                control.Disable(disable);
            }
        }

        public override void LoadSetting(Props settings, bool remove)
        {
            if (_control is TimingRange control)
            {
                control.LoadSetting(settings, remove);
            }
        }

        public override void LocalizeForm()
        {
            if (_control is TimingRange control)
            {
                control.LocalizeForm();
            }
        }

        public override void RealTimeSettingsUpdate()
        {
            if (_control is TimingRange control)
            {
                control.RealTimeSettingsUpdate();
            }
        }

        public override void SetDefault()
        {
            if (_control is TimingRange control)
            {
                control.SetDefault();
            }
        }

        public override void SetDisabledValue()
        {
            if (_control is TimingRange control)
            {
                control.SetDisabledValue();
            }
        }

        public override void SetFromMemoryArea(byte[] memoryArea)
        {
            if (_control is TimingRange control)
            {
                control.SetFromMemoryArea(memoryArea);
            }
        }

        public override void StoreSetting(Props settings)
        {
            if (_control is TimingRange control)
            {
                control.StoreSetting(settings);
            }
        }

        /// <summary>
        /// Contributes no keys to the list of disabled settings.
        /// </summary>
        public override string GetDisabledSettingKeyList()
        {
            return "";
        }

        public override bool RealTimeUpdate()
        {
            // Short-circuits to false if the control is not a TimingRange; otherwise returns the
            // control's own answer.
            return _control is TimingRange control && control.RealTimeUpdate();
        }

        public override bool MemoryUpdate()
        {
            return _control is TimingRange control && control.MemoryUpdate();
        }

        /// <summary>
        /// Returns the control's data bytes; null is only the fallback for a control of another
        /// type.
        /// </summary>
        public override byte[] GetData()
        {
            if (_control is TimingRange control)
            {
                return control.GetData();
            }
            return null;
        }

        /// <summary>
        /// Returns the y position the caller continues printing from once the control has printed
        /// its lines. The fallback hands back y unchanged, so the position does not advance.
        /// </summary>
        public override float PrintSetting(PrintPageEventArgs e, Font printFont, float x, float y, float spacing)
        {
            if (_control is TimingRange control)
            {
                return control.PrintSetting(e, printFont, x, y, spacing);
            }
            return y;
        }

        /// <summary>
        /// The list holds only this component, with no children.
        /// </summary>
        public override List<SettingComponent> GetSettingComponents()
        {
            return new List<SettingComponent> { this };
        }
    }
}
