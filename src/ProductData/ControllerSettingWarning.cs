/*
 * Parses a warning from a JSON node whose name starts with "W": a comparison type, a threshold and
 * a multi-language text. CheckValue tests a value against the threshold and remembers the last
 * outcome, so it reports a warning only when the condition becomes true after being false.
 */
using System;

namespace LanreTra.ProductData
{
    public class ControllerSettingWarning
    {
        private string _key;
        private WarningTypes _type;
        private int _value;
        private MultiLangEntry _text;
        private bool _shown;

        public ControllerSettingWarning(JsonValue head)
        {
            if (head.Name.StartsWith("W"))
            {
                this._key = head.Name.Substring(1);
                JsonValue typePair = head.GetSubValue("T");
                if (typePair != null)
                {
                    // The integer is cast to WarningTypes without a range check; a number with no
                    // matching member makes CheckValue always return false.
                    this._type = (WarningTypes)Convert.ToInt32(typePair.Value);
                }
                JsonValue valuePair = head.GetSubValue("V");
                if (valuePair != null)
                {
                    this._value = Convert.ToInt32(valuePair.Value);
                }
                JsonValue textPair = head.GetSubValue("Tx");
                if (textPair != null)
                {
                    this._text = AppData.Instance.MultiLang.GetEntryForKey(Convert.ToInt32(textPair.Value));
                }
            }
        }

        public MultiLangEntry Text
        {
            get
            {
                return this._text;
            }
        }

        public bool CheckValue(int value)
        {
            bool shouldShow = false;
            switch(this._type)
            {
                case WarningTypes.greaterThan:
                    shouldShow = value > this._value;
                    break;
                case WarningTypes.greaterThanOrEqualTo:
                    shouldShow = value >= this._value;
                    break;
                case WarningTypes.lessThan:
                    shouldShow = value < this._value;
                    break;
                case WarningTypes.lessThanOrEqualTo:
                    shouldShow = value <= this._value;
                    break;
                case WarningTypes.equalTo:
                    shouldShow = value == this._value;
                    break;
                case WarningTypes.notEqualTo:
                    shouldShow = value != this._value;
                    break;
            }

            // Returns true only on a change from not shown to shown. With greaterThan and a
            // threshold of 10, checking 12 returns true, 15 then returns false, 5 returns false
            // and clears the state, and 12 again returns true.
            if (!_shown)
            {
                _shown = shouldShow;
                return shouldShow;
            }

            _shown = shouldShow;
            return false;
        }
    }
}
