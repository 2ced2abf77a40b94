/*
 * Adapts a single controller setting to the SettingComponent interface by pairing a
 * ControllerSettingValue with a ComboSetting user control. The constructor links the setting back
 * to this component, then builds the control around it. Every other override forwards to that
 * control through a type check. Loading, storing, defaults, memory-area reads, data export and
 * printing are therefore all done by ComboSetting, and the component holds no other state.
 */
using System.Drawing;
using LanreTra.ProductData;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Windows.Controls;

namespace LanreTra.SettingComponents
{
    public class ComboSettingComponent : SettingComponent
    {
        /// <summary>
        /// The setting this component represents; the setting also points back here through its
        /// Component property.
        /// </summary>
        private readonly ControllerSettingValue _setting;
        private readonly UserControl _control;

        public ComboSettingComponent(ControllerSettingValue setting)
        {
            _setting = setting;
            // Set before the control is created, so the back-reference already exists if
            // ComboSetting's constructor reaches the setting through this component.
            _setting.Component = this;
            _control = new ComboSetting(this);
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

        public override void Disable(bool disable)
        {
            if (_control is ComboSetting comboSetting)
            {
                comboSetting.Disable(disable);
            }
        }

        public override void LoadSetting(Props settings, bool remove)
        {
            if (_control is ComboSetting comboSetting)
            {
                comboSetting.LoadSetting(settings, remove);
            }
        }

        public override void LocalizeForm()
        {
            if (_control is ComboSetting comboSetting)
            {
                comboSetting.LocalizeForm();
            }
        }

        public override void RealTimeSettingsUpdate()
        {
            if (_control is ComboSetting comboSetting)
            {
                comboSetting.RealTimeSettingsUpdate();
            }
        }
        public override void SetDefault()
        {
            if (_control is ComboSetting comboSetting)
            {
                comboSetting.SetDefault();
            }
        }

        public override void SetDisabledValue()
        {
            if (_control is ComboSetting comboSetting)
            {
                comboSetting.SetDisabledValue();
            }
        }

        public override void SetFromMemoryArea(byte[] memoryArea)
        {
            if (_control is ComboSetting comboSetting)
            {
                comboSetting.SetFromMemoryArea(memoryArea);
            }
        }


        public override void StoreSetting(Props settings)
        {
            if (_control is ComboSetting comboSetting)
            {
                comboSetting.StoreSetting(settings);
            }
        }

        /// <summary>
        /// Falls back to an empty key list when the control is not a ComboSetting.
        /// </summary>
        public override string GetDisabledSettingKeyList()
        {
            if (_control is ComboSetting comboSetting)
            {
                return comboSetting.GetDisabledSettingKeyList();
            }
            return "";
        }

        public override bool RealTimeUpdate()
        {
            // The check short-circuits: false when the control is not a ComboSetting, otherwise
            // whatever the control reports.
            return _control is ComboSetting comboSetting && comboSetting.RealTimeUpdate();
        }

        public override bool MemoryUpdate()
        {
            return _control is ComboSetting comboSetting && comboSetting.MemoryUpdate();
        }

        public override byte[] GetData()
        {
            if (_control is ComboSetting comboSetting)
            {
                return comboSetting.GetData();
            }
            // With no ComboSetting there is no data to return, so callers get null.
            return null;
        }

        /// <summary>
        /// Returns the vertical position the control reports after printing; without a
        /// ComboSetting, y comes back unchanged, so the caller's print position does not advance.
        /// </summary>
        public override float PrintSetting(PrintPageEventArgs e, Font printFont, float x, float y, float spacing)
        {
            if (_control is ComboSetting comboSetting)
            {
                return comboSetting.PrintSetting(e, printFont, x, y, spacing);
            }
            return y;
        }

        /// <summary>
        /// Acts as a leaf in the component tree: the list holds only this component, so callers
        /// that gather components get one entry per combo setting.
        /// </summary>
        public override List<SettingComponent> GetSettingComponents()
        {
            return new List<SettingComponent>
            {
                this
            };
        }
    }
}
