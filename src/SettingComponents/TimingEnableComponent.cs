/*
 * Wraps a timing setting value in the SettingComponent interface and creates the TimingEnable
 * control that edits it. The constructor links the setting back to this component. Every operation
 * except GetDisplay, GetSetting and GetSettingComponents is forwarded to that control. Because
 * _control is only ever assigned a TimingEnable, the as-casts always succeed and the fallback
 * values after ?? are never reached.
 */
using LanreTra.ProductData;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Drawing;
using LanreTra.SettingComponents;
using System.Windows.Controls;

namespace LanreTra.SettingComponents
{
    public class TimingEnableComponent : SettingComponent
    {
        readonly ControllerSettingValue _setting;
        readonly UserControl _control;

        /// <summary>
        /// _setting is assigned before the control is built because the TimingEnable constructor
        /// reads Setting.Base for the title and options it uses to fill its lists.
        /// </summary>
        public TimingEnableComponent(ControllerSettingValue setting)
        {
            _setting = setting;
            _setting.Component = this;
            _control = new TimingEnable(this);
        }

        // Properties
        public ControllerSettingValue Setting => _setting;
        /// <summary>
        /// This is the same object that GetDisplay returns.
        /// </summary>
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
            (_control as TimingEnable)?.Disable(disable);
        }

        public override void LoadSetting(Props settings, bool remove)
        {
            (_control as TimingEnable)?.LoadSetting(settings, remove);
        }

        public override void LocalizeForm()
        {
            (_control as TimingEnable)?.LocalizeForm();
        }

        public override void RealTimeSettingsUpdate()
        {
            (_control as TimingEnable)?.RealTimeSettingsUpdate();
        }

        public override void SetDefault()
        {
            (_control as TimingEnable)?.SetDefault();
        }

        public override void SetDisabledValue()
        {
            (_control as TimingEnable)?.SetDisabledValue();
        }

        public override void SetFromMemoryArea(byte[] memoryArea)
        {
            (_control as TimingEnable)?.SetFromMemoryArea(memoryArea);
        }

        public override void StoreSetting(Props settings)
        {
            (_control as TimingEnable)?.StoreSetting(settings);
        }

        public override string GetDisabledSettingKeyList()
        {
            return (_control as TimingEnable)?.GetDisabledSettingKeyList() ?? "";
        }

        public override bool RealTimeUpdate()
        {
            return (_control as TimingEnable)?.RealTimeUpdate() ?? false;
        }

        public override bool MemoryUpdate()
        {
            return (_control as TimingEnable)?.MemoryUpdate() ?? false;
        }

        /// <summary>
        /// The bytes are passed through exactly as TimingEnable builds them, with bit 7 already
        /// applied for cbEnable index 2.
        /// </summary>
        public override byte[] GetData()
        {
            return (_control as TimingEnable)?.GetData();
        }

        public override float PrintSetting(PrintPageEventArgs e, Font printFont, float x, float y, float spacing)
        {
            return (_control as TimingEnable)?.PrintSetting(e, printFont, x, y, spacing) ?? y;
        }

        /// <summary>
        /// Builds a fresh list on each call that holds only this component.
        /// </summary>
        public override List<SettingComponent> GetSettingComponents()
        {
            return new List<SettingComponent> { this };
        }

        #endregion
    }
}
