/*
 * Connects one controller setting value to a CheckBitfield user control and exposes it through the
 * SettingComponent interface. The constructor stores the setting, registers this object as the
 * setting's Component and creates the control, passing itself in. Every other override forwards to
 * that control through an "as CheckBitfield" cast. The fallbacks for a missing control are an
 * empty key list, false for the update checks, null data, and the unchanged y position when
 * printing.
 */
namespace LanreTra.SettingComponents
{
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Printing;
    using System.Windows.Controls;

    public class CheckBitfieldComponent : SettingComponent
    {
        private readonly ProductData.ControllerSettingValue _setting;
        private readonly UserControl _control;

        /// <summary>
        /// The setting must be non-null, because its Component is assigned before the control is
        /// built.
        /// </summary>
        public CheckBitfieldComponent(ProductData.ControllerSettingValue setting)
        {
            _setting = setting;

            _setting.Component = this;
            _control = new CheckBitfield(this);
        }

        public ProductData.ControllerSettingValue Setting
        {
            get => _setting;
        }

        public UserControl Display
        {
            get => _control;
        }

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
            (_control as CheckBitfield)?.Disable(disable);
        }

        public override void LoadSetting(Props settings, bool remove)
        {
            (_control as CheckBitfield)?.LoadSetting(settings, remove);
        }

        public override void LocalizeForm()
        {
            (_control as CheckBitfield)?.LocalizeForm();
        }

        public override void RealTimeSettingsUpdate()
        {
            (_control as CheckBitfield)?.RealTimeSettingsUpdate();
        }

        public override void SetDefault()
        {
            (_control as CheckBitfield)?.SetDefault();
        }

        public override void SetDisabledValue()
        {
            (_control as CheckBitfield)?.SetDisabledValue();
        }

        public override void SetFromMemoryArea(byte[] memoryArea)
        {
            (_control as CheckBitfield)?.SetFromMemoryArea(memoryArea);
        }

        public override void StoreSetting(Props settings)
        {
            (_control as CheckBitfield)?.StoreSetting(settings);
        }

        public override string GetDisabledSettingKeyList()
        {
            // Unlike the range component, this asks the control which setting keys it disables,
            // and uses empty as the fallback.
            return (_control as CheckBitfield)?.GetDisabledSettingKeyList() ?? "";
        }

        public override bool RealTimeUpdate()
        {
            return (_control as CheckBitfield)?.RealTimeUpdate() ?? false;
        }

        public override bool MemoryUpdate()
        {
            return (_control as CheckBitfield)?.MemoryUpdate() ?? false;
        }

        public override byte[] GetData()
        {
            return (_control as CheckBitfield)?.GetData();
        }

        public override float PrintSetting(PrintPageEventArgs e, Font printFont, float x, float y, float spacing)
        {
            // The y passed back lets the caller place the next printed line below this one.
            return (_control as CheckBitfield)?.PrintSetting(e, printFont, x, y, spacing) ?? y;
        }

        public override List<SettingComponent> GetSettingComponents()
        {
            // Reports itself as the only component, with no child components.
            return new List<SettingComponent> { this };
        }
    }
}
