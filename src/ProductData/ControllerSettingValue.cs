/*
 * Holds the editable state of one setting alongside its fixed ControllerSetting definition: the
 * chosen option, the current and programmed numbers, the component showing it and the options
 * currently displayed. A new value starts enabled, with no option chosen and an empty displayed
 * list.
 */
using System.Collections.Generic;
using LanreTra.SettingComponents;

namespace LanreTra.ProductData
{
    public class ControllerSettingValue
    {
        private SettingComponent _component;
        private readonly ControllerSetting _setting;
        private bool _disabled;
        private ControllerSettingOption _currentOption;
        private double _currentValue;
        private long _programmedValue;
        private List<ControllerSettingOption> _displayedOptions;

        public ControllerSettingValue(ControllerSetting setting)
        {
            _setting = setting;
            _disabled = false;
            _displayedOptions = new List<ControllerSettingOption>();
        }

        public ControllerSetting Base
        {
            get { return _setting; }
        }

        public bool Disabled
        {
            get { return _disabled; }
            set { _disabled = value; }
        }

        public ControllerSettingOption CurrentOption
        {
            get { return _currentOption; }
            set
            {
                // Choosing an option also copies its Value into CurrentValue, so the option must
                // not be null; CurrentValue can afterwards be changed on its own without touching
                // the option.
                _currentOption = value;
                _currentValue = _currentOption.Value;
            }
        }

        public double CurrentValue
        {
            get { return _currentValue; }
            set { _currentValue = value; }
        }

        public SettingComponent Component
        {
            get { return _component; }
            set { _component = value; }
        }

        public long ProgrammedValue
        {
            get { return _programmedValue; }
            set { _programmedValue = value; }
        }

        public List<ControllerSettingOption> DisplayedOptions
        {
            get { return _displayedOptions; }
        }
    }
}
