/*
 * Wraps one ControllerSettingValue and a DataLogEnabledV2 user control as a SettingComponent. It
 * hands each lifecycle call to that control: load, store, defaults, disabling, memory-area
 * parsing, real-time updates, data export and printing. The constructor links the setting back to
 * this component before creating the control, which receives this component. Every forwarding
 * member first checks that the control is a DataLogEnabledV2. If it is not, it does nothing or
 * returns a neutral value: an empty key list, false, null, or the unchanged y.
 */
using System.Collections.Generic;
using System.Drawing.Printing;

using LanreTra.ProductData;
using System.Drawing;

namespace LanreTra.SettingComponents
{
    public class DataLogEnabledV2Component : SettingComponent
    {
        private readonly ControllerSettingValue _setting;
        private readonly System.Windows.Controls.UserControl _control;
        /// <summary>
        /// Only read and written through DatalogSize; nothing in this class uses the value itself.
        /// </summary>
        private int _datalogSize;

        public DataLogEnabledV2Component(ControllerSettingValue setting)
        {
            _setting = setting;
            // Runs before the control is created, so the setting already points at this component
            // when the DataLogEnabledV2 constructor receives it.
            _setting.Component = this;
            // The field is typed as UserControl but is only ever assigned here, as a
            // DataLogEnabledV2, so the type checks below hold for any instance built through this
            // constructor.
            _control = new DataLogEnabledV2(this);
        }

        public ControllerSettingValue Setting
        {
            get => _setting;
        }

        public System.Windows.Controls.UserControl Display
        {
            get => _control;
        }

        public int DatalogSize
        {
            get => _datalogSize;
            set { _datalogSize = value; }
        }

        public override System.Windows.Controls.UserControl GetDisplay()
        {
            return _control;
        }

        public override ControllerSettingValue GetSetting()
        {
            return _setting;
        }

        public override void Disable(bool disable)
        {
            if (_control is DataLogEnabledV2 dataLogEnabledV2)
            {
                dataLogEnabledV2.Disable(disable);
            }
        }

        public override void LoadSetting(Props settings, bool remove)
        {
            if (_control is DataLogEnabledV2 dataLogEnabledV2)
            {
                dataLogEnabledV2.LoadSetting(settings, remove);
            }
        }

        public override void LocalizeForm()
        {
            if (_control is DataLogEnabledV2 dataLogEnabledV2)
            {
                dataLogEnabledV2.LocalizeForm();
            }
        }

        public override void RealTimeSettingsUpdate()
        {
            if (_control is DataLogEnabledV2 dataLogEnabledV2)
            {
                dataLogEnabledV2.RealTimeSettingsUpdate();
            }
        }

        public override void SetDefault()
        {
            if (_control is DataLogEnabledV2 dataLogEnabledV2)
            {
                dataLogEnabledV2.SetDefault();
            }
        }

        public override void SetDisabledValue()
        {
            if (_control is DataLogEnabledV2 dataLogEnabledV2)
            {
                dataLogEnabledV2.SetDisabledValue();
            }
        }

        public override void SetFromMemoryArea(byte[] memoryArea)
        {
            if (_control is DataLogEnabledV2 dataLogEnabledV2)
            {
                dataLogEnabledV2.SetFromMemoryArea(memoryArea);
            }
        }

        public override void StoreSetting(Props settings)
        {
            if (_control is DataLogEnabledV2 dataLogEnabledV2)
            {
                dataLogEnabledV2.StoreSetting(settings);
            }
        }

        public override string GetDisabledSettingKeyList()
        {
            if (_control is DataLogEnabledV2 dataLogEnabledV2)
            {
                return dataLogEnabledV2.GetDisabledSettingKeyList();
            }
            // Empty string stands for no disabled keys when the control is not a DataLogEnabledV2.
            return "";
        }

        public override bool RealTimeUpdate()
        {
            // The && short-circuits, so the result is false without a DataLogEnabledV2 and is
            // otherwise the control's own answer.
            return _control is DataLogEnabledV2 dataLogEnabledV2 && dataLogEnabledV2.RealTimeUpdate();
        }

        public override bool MemoryUpdate()
        {
            return _control is DataLogEnabledV2 dataLogEnabledV2 && dataLogEnabledV2.MemoryUpdate();
        }

        public override byte[] GetData()
        {
            if (_control is DataLogEnabledV2 dataLogEnabledV2)
            {
                return dataLogEnabledV2.GetData();
            }
            // Returns null rather than an empty array, so callers must handle null.
            return null;
        }

        /// <summary>
        /// Write-only; with no getter, the frequency lives only in the control.
        /// </summary>
        public double SetDataLogFrequency
        {
            set {
                if (_control is DataLogEnabledV2 dataLogEnabledV2)
                {
                    dataLogEnabledV2.SetDataLogFrequency = value;
                }
            }
        }

        public override float PrintSetting(PrintPageEventArgs e, Font printFont, float x, float y, float spacing)
        {
            if (_control is DataLogEnabledV2 dataLogEnabledV2)
            {
                return dataLogEnabledV2.PrintSetting(e, printFont, x, y, spacing);
            }
            // Returns the y passed in, so nothing is printed and, for example, y = 120 comes back
            // as 120.
            return y;
        }

        public override List<SettingComponent> GetSettingComponents()
        {
            // A one-element list holding this component itself.
            return new List<SettingComponent>() { this };
        }
    }
}
