/*
 * Wraps one controller setting in a SequentialMemoryComboSetting control and lets the rest of the
 * program drive that control through the common SettingComponent members. The constructor links
 * the setting back to this component and then builds the control. Every override except
 * GetSettingComponents checks the control's type and passes the call on to it. If that check
 * fails, each override returns a neutral value instead.
 */
using System.Windows.Controls;
using System.Collections.Generic;
using LanreTra.ProductData;


namespace LanreTra.SettingComponents
{
    public class SequentialMemoryComboComponent : SettingComponent
    {
        private readonly ControllerSettingValue _setting;
        private readonly UserControl _control;

        public SequentialMemoryComboComponent(ControllerSettingValue setting)
        {
            // _setting must be assigned before the control is built, because the control's
            // constructor runs Setup, which reads Setting.Base and DisplayedOptions through this
            // component.
            _setting = setting;
            _setting.Component = this;
            _control = new SequentialMemoryComboSetting(this);
        }

        /// <summary>
        /// The control reads the setting through this property, not through GetSetting.
        /// </summary>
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

        public override void Disable(bool disable)
        {

            // _control is held as a plain UserControl, so each forwarding method pattern-matches
            // it back to the concrete control before calling it.
            if (_control is SequentialMemoryComboSetting control)
            {
                control.Disable(disable);
            }
        }

        public override void LoadSetting(Props settings, bool remove)
        {
            if (_control is SequentialMemoryComboSetting control)
            {
                control.LoadSetting(settings, remove);
            }
        }

        public override void LocalizeForm()
        {
            if (_control is SequentialMemoryComboSetting control)
            {
                control.LocalizeForm();
            }
        }

        public override void RealTimeSettingsUpdate()
        {
            if (_control is SequentialMemoryComboSetting control)
            {
                control.RealTimeSettingsUpdate();
            }
        }

        public override void SetDefault()
        {
            if (_control is SequentialMemoryComboSetting control)
            {
                control.SetDefault();
            }
        }

        public override void SetDisabledValue()
        {
            if (_control is SequentialMemoryComboSetting control)
            {
                control.SetDisabledValue();
            }
        }

        public override void SetFromMemoryArea(byte[] memoryArea)
        {
            if (_control is SequentialMemoryComboSetting control)
            {
                control.SetFromMemoryArea(memoryArea);
            }
        }

        public override void StoreSetting(Props settings)
        {
            if (_control is SequentialMemoryComboSetting control)
            {
                control.StoreSetting(settings);
            }
        }
        public override string GetDisabledSettingKeyList()
        {
            if (_control is SequentialMemoryComboSetting control)
            {
                return control.GetDisabledSettingKeyList();
            }
            // An empty key list means no other settings are disabled by this one.
            return "";
        }

        public override bool RealTimeUpdate()
        {
            // Short-circuiting means a control of another type reports false without being called.
            return (_control is SequentialMemoryComboSetting control) && control.RealTimeUpdate();
        }

        public override bool MemoryUpdate()
        {
            // The control always answers true here, so this yields true whenever the type check
            // passes.
            return (_control is SequentialMemoryComboSetting control) && control.MemoryUpdate();
        }

        public override byte[] GetData()
        {
            if (_control is SequentialMemoryComboSetting control)
            {
                return control.GetData();
            }
            // Null tells the caller there are no bytes to write for this setting.
            return null;
        }

        public override float PrintSetting(System.Drawing.Printing.PrintPageEventArgs e, System.Drawing.Font printFont, float x, float y, float spacing)
        {
            if (_control is SequentialMemoryComboSetting control)
            {
                return control.PrintSetting(e, printFont, x, y, spacing);
            }
            // Returning y unchanged leaves the caller's print cursor where it was.
            return y;
        }

        /// <summary>
        /// The component is a leaf, so the list holds only itself.
        /// </summary>
        public override List<SettingComponent> GetSettingComponents()
        {
            return new List<SettingComponent>() { this };
        }
    }
}
