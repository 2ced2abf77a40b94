/*
 * Wraps a torque limit setting value in the SettingComponent interface and creates a TorqueLimit
 * control to edit it. The constructor links the setting back to this component, and most
 * operations are forwarded to that control through as-casts. GetDisabledSettingKeyList answers an
 * empty string itself, so this component never reports setting keys to enable or disable.
 */
using LanreTra.ProductData;
using LanreTra.SettingComponents;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Drawing;
using System.Windows.Controls;

namespace LanreTra.SettingComponents
{
    public class TorqueLimitComponent : SettingComponent
    {
        readonly ControllerSettingValue _setting;
        /// <summary>
        /// Only ever assigned the TorqueLimit built in the constructor, so the as-casts below
        /// succeed and the ?? fallbacks are not reached.
        /// </summary>
        readonly UserControl _control;

        /// <summary>
        /// _setting and its back link are set before the control is created, so both are in place
        /// if the TorqueLimit constructor reads Setting.
        /// </summary>
        public TorqueLimitComponent(ControllerSettingValue setting)
        {
            _setting = setting;
            _setting.Component = this;
            _control = new TorqueLimit(this);
        }

        // Properties
        public ControllerSettingValue Setting => _setting;
        public UserControl Display => _control;

        #region Methods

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
            (_control as TorqueLimit)?.Disable(disable);
        }

        public override void LoadSetting(Props settings, bool remove)
        {
            (_control as TorqueLimit)?.LoadSetting(settings, remove);
        }

        public override void LocalizeForm()
        {
            (_control as TorqueLimit)?.LocalizeForm();
        }

        public override void RealTimeSettingsUpdate()
        {
            (_control as TorqueLimit)?.RealTimeSettingsUpdate();
        }

        public override void SetDefault()
        {
            (_control as TorqueLimit)?.SetDefault();
        }

        public override void SetDisabledValue()
        {
            (_control as TorqueLimit)?.SetDisabledValue();
        }

        public override void SetFromMemoryArea(byte[] memoryArea)
        {
            (_control as TorqueLimit)?.SetFromMemoryArea(memoryArea);
        }

        public override void StoreSetting(Props settings)
        {
            (_control as TorqueLimit)?.StoreSetting(settings);
        }

        /// <summary>
        /// Answered here without consulting the control.
        /// </summary>
        public override string GetDisabledSettingKeyList()
        {
            return "";
        }

        public override bool RealTimeUpdate()
        {
            return (_control as TorqueLimit)?.RealTimeUpdate() ?? false;
        }

        public override bool MemoryUpdate()
        {
            return (_control as TorqueLimit)?.MemoryUpdate() ?? false;
        }

        /// <summary>
        /// The bytes come straight from the control, and nothing is added to them here.
        /// </summary>
        public override byte[] GetData()
        {
            return (_control as TorqueLimit)?.GetData();
        }

        public override float PrintSetting(PrintPageEventArgs e, Font printFont, float x, float y, float spacing)
        {
            return (_control as TorqueLimit)?.PrintSetting(e, printFont, x, y, spacing) ?? y;
        }

        /// <summary>
        /// Builds a fresh list on each call that holds only this component.
        /// </summary>
        public override List<SettingComponent> GetSettingComponents()
        {
            return new List<SettingComponent> { this };
        }

        #endregion // Methods
    }
}
