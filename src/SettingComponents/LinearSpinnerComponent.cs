/*
 * Binds one controller setting value to a LinearSpinner control and passes every setting-component
 * operation on to that control. The constructor points the setting back at this component and then
 * builds the spinner from it. Each override first checks that the display is a LinearSpinner. If
 * it is not, the override does nothing or returns a fixed fallback value.
 */
namespace LanreTra.SettingComponents
{
    using System.CodeDom;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Printing;
    using System.Windows;
    using System.Windows.Controls;
    using LanreTra.ProductData;

    public class LinearSpinnerComponent : SettingComponent
    {
        /// <summary>
        /// The value this component edits; readonly, and set once in the constructor.
        /// </summary>
        private readonly ControllerSettingValue _setting;
        private readonly UserControl _control = null;

        /// <summary>
        /// The setting's Component is assigned before the spinner is created, so the setting
        /// already points back here when the spinner is built from this component.
        /// </summary>
        public LinearSpinnerComponent(ControllerSettingValue setting)
        {
            _setting = setting;
            _setting.Component = this;

            _control = new LinearSpinner(this);
        }

        public ControllerSettingValue Setting { get => _setting; }
        public UserControl Display { get => _control; }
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
            if (_control is LinearSpinner ctr)
            {
                ctr.Disable(disable);
            }
        }

        public override void LoadSetting(Props settings, bool remove)
        {
            if (_control is LinearSpinner ctr)
            {
                ctr.LoadSetting(settings, remove);
            }
        }

        public override void LocalizeForm()
        {
            if (_control is LinearSpinner ctr)
            {
                ctr.LocalizeForm();
            }
        }

        public override void RealTimeSettingsUpdate()
        {
            if (_control is LinearSpinner ctr)
            {
                ctr.RealTimeSettingsUpdate();
            }
        }

        public override void SetDefault()
        {
            if (_control is LinearSpinner ctr)
            {
                ctr.SetDefault();
            }
        }

        public override void SetDisabledValue()
        {
            if (_control is LinearSpinner ctr)
            {
                ctr.SetDisabledValue();
            }
        }
        public override void SetFromMemoryArea(byte[] memoryArea)
        {
            if (_control is LinearSpinner ctr)
            {
                ctr.SetFromMemoryArea(memoryArea);
            }
        }

        public override void StoreSetting(Props settings)
        {
            if (_control is LinearSpinner ctr)
            {
               ctr.StoreSetting(settings);
            }
        }
        /// <summary>
        /// With no spinner there are no disabled keys to report, so an empty string is returned.
        /// </summary>
        public override string GetDisabledSettingKeyList()
        {
            if (_control is LinearSpinner ctr)
            {
                return ctr.GetDisabledSettingKeyList();
            }
            return "";
        }

        /// <summary>
        /// The &amp;&amp; short-circuits: without a spinner the result is false and the spinner's
        /// RealTimeUpdate is not called.
        /// </summary>
        public override bool RealTimeUpdate()
        {
            return (_control is LinearSpinner ctr) && ctr.RealTimeUpdate();
        }
        public override bool MemoryUpdate()
        {
            return (_control is LinearSpinner ctr) && ctr.MemoryUpdate();
        }
        /// <summary>
        /// Callers get null rather than an empty array when there is no spinner.
        /// </summary>
        public override byte[] GetData()
        {
            if (_control is LinearSpinner ctr)
            {
                return ctr.GetData();
            }
            return null;
        }

        /// <summary>
        /// Without a spinner the incoming y comes back unchanged, so a caller that uses the result
        /// as its next position stays where it was.
        /// </summary>
        public override float PrintSetting(PrintPageEventArgs e, Font printFont, float x, float y, float spacing)
        {
            if (_control is LinearSpinner ctr)
            {
                return ctr.PrintSetting(e, printFont, x, y, spacing);
            }

            return y;
        }

        /// <summary>
        /// Returns a new list holding only this component.
        /// </summary>
        public override List<SettingComponent> GetSettingComponents()
        {
            return new List<SettingComponent>() { this };
        }

    }
}
