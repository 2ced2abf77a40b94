/*
 * Defines option lists for vehicle and throttle types, whose entries depend on feature flags, and
 * a setting component that stands between a controller setting and its throttle control. The
 * component registers itself on the setting and then forwards nearly every load, store, default,
 * memory and real-time call to the control, but only when the display is an AdvancedThrottle. With
 * any other display those calls do nothing, return false or return null. For printing, the
 * control's current values are stored into a temporary property set, and each key and value is
 * drawn as one row.
 */
using LanreTra.ProductData;
using LanreTra.UserData;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace LanreTra.SettingComponents
{
    /// <summary>
    /// One selectable vehicle option: an index plus the IDs used for its label text and its help
    /// text.
    /// </summary>
    internal class VehicleType
    {
        public int IDX = 0;
        public string MLID;
        public string Help_MLID;
        /// <summary>
        /// The first three entries are always present, and indexes 3 and 4 are added only when
        /// their flags are set. For example, multiRotorAvailable false and externalGovAvailable
        /// true gives indexes 0, 1, 2 and 4, so a position in the list is not always the same as
        /// IDX.
        /// </summary>
        public static List<VehicleType> GetAll(bool multiRotorAvailable, bool externalGovAvailable)
        {
            List<VehicleType> retVal = new List<VehicleType>();
            retVal.Add(new VehicleType() { IDX = 0, MLID = "Airplane", Help_MLID = "AirplaneTxt" });
            retVal.Add(new VehicleType() { IDX = 1, MLID = "Helicopter", Help_MLID = "HelicopterTxt" });
            retVal.Add(new VehicleType() { IDX = 2, MLID = "ControlLine", Help_MLID = "ControlLineTxt" });
            if (multiRotorAvailable) retVal.Add(new VehicleType() { IDX = 3, MLID = "MultiRotor", Help_MLID = "MultiRotorTxt" });
            if (externalGovAvailable) retVal.Add(new VehicleType() { IDX = 4, MLID = "ExternalGovernor", Help_MLID = "ExternalGovernorTxt" });
            return retVal;
        }
    }
    internal class ThrottleType
    {
        public int IDX = 0;
        public string MLID;
        public string Help_MLID;
        /// <summary>
        /// Indexes start at 1 and no entry uses 0. With multiRotor2Available false the list holds
        /// only indexes 1 to 3.
        /// </summary>
        public static List<ThrottleType> GetAll(bool multiRotor2Available)
        {
            List<ThrottleType> retVal = new List<ThrottleType>();
            retVal.Add(new ThrottleType() { IDX = 1, MLID = "AutoCalEndpoints", Help_MLID = "AutoCalTxt" });
            retVal.Add(new ThrottleType() { IDX = 2, MLID = "FixedEndpoints", Help_MLID = "FixedEndpointsTxt" });
            retVal.Add(new ThrottleType() { IDX = 3, MLID = "GovernorMode", Help_MLID = "GovernorModeTxt" });
            if (multiRotor2Available) retVal.Add(new ThrottleType() { IDX = 4, MLID = "ReducedLatency", Help_MLID = "ReducedLatencyTxt" });
            return retVal;
        }
    }
    /// <summary>
    /// Advanced Throttle Setting Component
    /// </summary>
    public class AdvancedThrottleComponent : SettingComponent
    {
        /// <summary>
        /// The setting this component edits, the display that shows it, and the session. The
        /// session is set only by the first constructor.
        /// </summary>
        private readonly ControllerSettingValue _setting;
        private readonly UserControl _control;
        private readonly Session _session;

        /// <summary>
        /// Create Advanced Throttle Setting Area
        /// </summary>
        /// <param name="session">Session</param>
        /// <param name="setting">Setting</param>
        /// <param name="display">Display</param>

        public AdvancedThrottleComponent(Session session, ControllerSettingValue setting, UserControl display)
        {
            this._session = session;
            this._setting = setting;
			// Stores a reference back to this component on the setting, so code holding only the
			// setting can reach its component. Both constructors do this.
			this._setting.Component = this;
            this._control = display;
        }

        /// <summary>
        /// Builds its own AdvancedThrottle from the format and availability flags. The session is
        /// never assigned here, so the Session property returns null for components made this way.
        /// </summary>
        public AdvancedThrottleComponent(ControllerSettingValue setting, int programValsFormat, bool govSimpleAvailable, bool multiRotorAvailable, bool externalGovAvailable, bool multiRotor2Available)
        {
            this._setting = setting;
            this._setting.Component = this;
            // The control gets this component, so it can reach the setting through the Setting
            // property.
            this._control = new AdvancedThrottle(this, programValsFormat, govSimpleAvailable, multiRotorAvailable, externalGovAvailable, multiRotor2Available);
        }

        public ControllerSettingValue Setting { get => _setting; }
        public UserControl Display { get => _control; }
        public Session Session { get => _session; }

        public override UserControl GetDisplay()
        {
            return this._control;
        }

        public override ControllerSettingValue GetSetting()
        {
            return this._setting;
        }

        /// <summary>
        /// Like the other overrides below, this acts only when the display is an AdvancedThrottle.
        /// A display of another type, passed to the first constructor, turns these calls into
        /// no-ops.
        /// </summary>
        public override void Disable(bool disable)
        {
            if (this._control is AdvancedThrottle)
            {
                ((AdvancedThrottle)this._control).Disable(disable);
            }
        }

        public override void LoadSetting(Props settings, bool remove)
        {
            if (this._control is AdvancedThrottle)
            {
                ((AdvancedThrottle)this._control).LoadSetting(settings, remove);
            }
        }

        public override void LocalizeForm()
        {
            if (this._control is AdvancedThrottle)
            {
                ((AdvancedThrottle)this._control).LocalizeForm();
            }

        }

        public override void RealTimeSettingsUpdate()
        {
            if (this._control is AdvancedThrottle)
            {
                ((AdvancedThrottle)this._control).RealTimeSettingsUpdate();
            }
        }

        /// <summary>
        /// Set To Default
        /// </summary>
        public override void SetDefault()
        {
            if (this._control is AdvancedThrottle)
            {
                ((AdvancedThrottle)this._control).SetDefault();
            }
        }

        public override void SetDisabledValue()
        {
            if (this._control is AdvancedThrottle)
            {
                ((AdvancedThrottle)this._control).SetDisabledValue();
            }
        }

        public override void SetFromMemoryArea(byte[] memoryArea)
        {
            if (this._control is AdvancedThrottle)
            {
                ((AdvancedThrottle)this._control).SetFromMemoryArea(memoryArea);
            }
        }

        public override void StoreSetting(Props settings)
        {
            if (this._control is AdvancedThrottle)
            {
                ((AdvancedThrottle)this._control).StoreSetting(settings);
            }
        }

        /// <summary>
        /// Always returns an empty list, so this component reports no disabled setting keys.
        /// </summary>
        public override string GetDisabledSettingKeyList()
        {
            return "";
        }

        public override bool RealTimeUpdate()
        {

            if (this._control is AdvancedThrottle)
            {
                return ((AdvancedThrottle)this._control).RealTimeUpdate();
            }
            // False when the display is not an AdvancedThrottle.
            return false;
        }

        public override bool MemoryUpdate()
        {
            if (this._control is AdvancedThrottle)
            {
                return ((AdvancedThrottle)this._control).MemoryUpdate();
            }

            return false;
        }

        public override byte[] GetData()
        {
            if (this._control is AdvancedThrottle)
            {
                return ((AdvancedThrottle)this._control).GetData();
            }
            // Null when the display is not an AdvancedThrottle, so callers must handle a missing
            // data block.
            return null;
        }

        /// <summary>
        /// Print Setting
        /// </summary>
        /// <param name="e">PrintPageEvent Args</param>
        /// <param name="printFont">Print Font</param>
        /// <param name="x">X position on the page</param>
        /// <param name="y">Y position on the page</param>
        /// <param name="spacing">Spacing</param>
        /// <returns>Y position to text after drawing the text</returns>
        public override float PrintSetting(PrintPageEventArgs e, Font printFont, float x, float y, float spacing)
        {
            // A fresh property set, so printing reads the control's current values without
            // changing any stored settings.
            Props propAT = new Props();
            if (this._control is AdvancedThrottle)
            {
                ((AdvancedThrottle)this._control).StoreSetting(propAT);
            }

            using Font boldFont = new Font(printFont, System.Drawing.FontStyle.Bold);
            foreach (string key in propAT.GetPropertyNames())
            {
                e.Graphics.DrawString(key, boldFont, System.Drawing.Brushes.Black, x, y);
                // Any "(*)" marker in a value is replaced by the localized word for Default in
                // brackets. The value is drawn at a fixed offset to the right of its bold key.
                e.Graphics.DrawString(propAT.GetProperty(key).Replace("(*)", "(" + AppData.Instance.MultiLang.GetStringByID("Default") + ")"), printFont, System.Drawing.Brushes.Black, x + SettingComponent.PRINT_VALUE_OFFSET, y);
                // Each key moves y down by the font size plus the spacing. For example, with size
                // 10, spacing 2 and three keys starting at y = 100, the method returns 136.
                y += printFont.Size + spacing;
            }

            return y;
        }
        /// <summary>
        /// This component has no sub-components, so the list holds only the component itself.
        /// </summary>
        public override List<SettingComponent> GetSettingComponents()
        {
            List<SettingComponent> retVal = new List<SettingComponent>();
            retVal.Add(this);
            return retVal;
        }
    }
}
