/*
 * Wraps one controller setting in a SettingComponent that owns a VoltageCutoff control and
 * forwards display, load, store, memory, print and localization requests to it. The constructor
 * links the setting back to this component and then builds the control, handing it this component.
 * Each forwarding override casts the control to VoltageCutoff and, if the cast fails, does nothing
 * or returns a neutral value: an empty key list, false, null, or the unchanged y position.
 */
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Drawing;
using System.Windows.Controls;

namespace LanreTra.SettingComponents
{
    public class VoltageCutoffComponent : SettingComponent
    {
        protected ProductData.ControllerSettingValue _setting;
        /// <summary>
        /// Held as a plain UserControl, so each override below recovers the VoltageCutoff type with
        /// an as-cast before calling into it.
        /// </summary>
        protected UserControl _control;
        public VoltageCutoffComponent(ProductData.ControllerSettingValue setting)
        {
            _setting = setting;
            // Set before the control is created, so the setting already points at this component
            // when VoltageCutoff receives it.
            _setting.Component = this;
            _control = new VoltageCutoff(this);

        }
        public ProductData.ControllerSettingValue Setting { get { return _setting; } }
        public UserControl Display { get { return _control; } }
        public override UserControl GetDisplay()
        {
            return _control;
        }

        public override ProductData.ControllerSettingValue GetSetting()
        {
            return _setting;
        }

        public override void Disable(bool disable)
        {
            var comp = _control as VoltageCutoff;
            if (comp != null)
            {
                comp.Disable(disable);
            }
        }

        public override void LoadSetting(Props settings, bool remove)
        {
            var comp = _control as VoltageCutoff;
            if (comp != null)
            {
                comp.LoadSetting(settings, remove);
            }
        }

        public override void LocalizeForm()
        {
            var comp = _control as VoltageCutoff;
            if (comp != null)
            {
                comp.LocalizeForm();
            }
        }

        public override void RealTimeSettingsUpdate()
        {
            var comp = _control as VoltageCutoff;
            if (comp != null)
            {
                comp.RealTimeSettingsUpdate();
            }
        }

        public override void SetDefault()
        {
            var comp = _control as VoltageCutoff;
            if (comp != null)
            {
                comp.SetDefault();
            }
        }

        public override void SetDisabledValue()
        {
            var comp = _control as VoltageCutoff;
            if (comp != null)
            {
                comp.SetDisabledValue();
            }
        }

        public override void SetFromMemoryArea(byte[] memoryArea)
        {
            var comp = _control as VoltageCutoff;
            if (comp != null)
            {
                comp.SetFromMemoryArea(memoryArea);
            }
        }

        public override void StoreSetting(Props settings)
        {
            var comp = _control as VoltageCutoff;
            if (comp != null)
            {
                comp.StoreSetting(settings);
            }
        }
        /// <summary>
        /// Returns the control's key list, or an empty string when there is no VoltageCutoff to
        /// ask.
        /// </summary>
        public override string GetDisabledSettingKeyList()
        {
            var comp = _control as VoltageCutoff;
            if (comp != null)
            {
                return comp.GetDisabledSettingKeyList();
            }
            return "";
        }
        /// <summary>
        /// Yields false when no VoltageCutoff is present; otherwise the control's own answer.
        /// </summary>
        public override bool RealTimeUpdate()
        {
            var comp = _control as VoltageCutoff;
            if (comp != null)
            {
                return comp.RealTimeUpdate();
            }
            return false;
        }
        public override bool MemoryUpdate()
        {
            var comp = _control as VoltageCutoff;
            if (comp != null)
            {
                return comp.MemoryUpdate();
            }
            return false;
        }
        /// <summary>
        /// Null here means no bytes were produced because the control is not a VoltageCutoff.
        /// </summary>
        public override byte[] GetData()
        {
            var comp = _control as VoltageCutoff;
            if (comp != null)
            {
                return comp.GetData();
            }
            return null;
        }
        /// <summary>
        /// Returns the y position after printing; when nothing is printed y comes back unchanged,
        /// so the next setting prints at the same height.
        /// </summary>
        public override float PrintSetting(PrintPageEventArgs e, Font printFont, float x, float y, float spacing)
        {
            var comp = _control as VoltageCutoff;
            if (comp != null)
            {
                return comp.PrintSetting(e, printFont, x, y, spacing);
            }
            return y;
        }
        /// <summary>
        /// Returns a list holding only this component, which has no child components of its own.
        /// </summary>
        public override List<SettingComponent> GetSettingComponents()
        {
            return new List<SettingComponent> { this };
        }
    }
}
