/*
 * Wraps one ControllerSettingValue together with a DynamicCurve control so the curve can act as a
 * SettingComponent. The constructor links the setting back to this wrapper and then builds the
 * control around it. Every other override forwards to that control when it is a DynamicCurve, and
 * otherwise falls back to a neutral result.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Controls;
using LanreTra;
using LanreTra.ProductData;

namespace LanreTra.SettingComponents
{
    public class DynamicCurveSettingComponent : SettingComponent
    {
        private readonly ControllerSettingValue _setting;
        private readonly UserControl _control;

        public DynamicCurveSettingComponent(ControllerSettingValue setting)
        {
            this._setting = setting;
            // The back-link is set before the control is built, so the setting already points to
            // this wrapper when DynamicCurve receives it.
            this._setting.Component = this;
            _control = new DynamicCurve(this);
        }

        public ControllerSettingValue Setting => _setting;

        public UserControl Display => _control;

        public override UserControl GetDisplay() => _control;

        public override ControllerSettingValue GetSetting() => _setting;

        public override void Disable(bool disable)
        {
            // When the type test fails, these void forwards do nothing and raise no error.
            if (_control is DynamicCurve dynamicCurve)
                dynamicCurve.Disable(disable);
        }

        public override void LoadSetting(Props settings, bool remove)
        {
            if (_control is DynamicCurve dynamicCurve)
                dynamicCurve.LoadSetting(settings, remove);
        }

        public override void LocalizeForm()
        {
            if (_control is DynamicCurve dynamicCurve)
                dynamicCurve.LocalizeForm();
        }

        public override void RealTimeSettingsUpdate()
        {
            if (_control is DynamicCurve dynamicCurve)
                dynamicCurve.RealTimeSettingsUpdate();
        }

        public override void SetDefault()
        {
            if (_control is DynamicCurve dynamicCurve)
                dynamicCurve.SetDefault();
        }

        public override void SetDisabledValue()
        {
            if (_control is DynamicCurve dynamicCurve)
                dynamicCurve.SetDisabledValue();
        }

        public override void SetFromMemoryArea(byte[] memoryArea)
        {
            if (_control is DynamicCurve dynamicCurve)
                dynamicCurve.SetFromMemoryArea(memoryArea);
        }

        public override void StoreSetting(Props settings)
        {
            if (_control is DynamicCurve dynamicCurve)
                dynamicCurve.StoreSetting(settings);
        }

        /// <summary>
        /// The empty string reports no disabled setting keys.
        /// </summary>
        public override string GetDisabledSettingKeyList() => "";

        public override bool RealTimeUpdate()
        {
            // Yields false without calling the control when it is not a DynamicCurve.
            return (_control is DynamicCurve dynamicCurve) && dynamicCurve.RealTimeUpdate();
        }

        public override bool MemoryUpdate()
        {
            return (_control is DynamicCurve dynamicCurve) && dynamicCurve.MemoryUpdate();
        }

        public override byte[] GetData()
        {
            if (_control is DynamicCurve dynamicCurve)
                return dynamicCurve.GetData();
            // Callers get null here, not an empty array, when there is no curve control.
            return null;
        }

        public override float PrintSetting(PrintPageEventArgs e, Font printFont, float x, float y, float spacing)
        {
            // Returning y unchanged means nothing was printed, so the caller's next row starts
            // where it would have.
            return (_control is DynamicCurve dynamicCurve) 
                ? dynamicCurve.PrintSetting(e, printFont, x, y, spacing) 
                : y;
        }

        public override List<SettingComponent> GetSettingComponents()
        {
            // A one-item list holding this wrapper, so callers that walk components treat the
            // curve as one setting.
            return new List<SettingComponent> { this };
        }
    }
}
