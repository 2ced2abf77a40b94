/*
 * Describes one selectable value of a setting, read from a JSON node whose name starts with "O" or
 * created in code as a user-defined custom option. Each property has its own sub-value name and
 * every one is optional: a missing pair leaves its field at the default, and a head without the
 * "O" prefix leaves all fields at their defaults, including a null key. Title and help text are
 * looked up in AppData's multi-language table while parsing. Value, Disabled and NumericTitle can
 * be changed after construction; the rest are fixed.
 */
using System;
using System.Globalization;

namespace LanreTra.ProductData
{
    public class ControllerSettingOption
    {
        private string _key;
        private long _value;
        private int _index;
        private bool _hidden;
        private bool _disabled;
        private bool _defaultValue;
        private MultiLangEntry _title;
        private double _numericTitle;
        private MultiLangEntry _helpText;
        private string _disablesSettings;
        private string _enablesSettings;
        /// <summary>
        /// Readonly and assigned only in the parameterless constructor, so it is true exactly for
        /// custom options.
        /// </summary>
        private readonly bool _customOption;

        /// <summary>
        /// Create from Json.
        /// </summary>
        /// <param name="head"></param>
        public ControllerSettingOption(JsonValue head)
        {
            if (head.Name.StartsWith("O"))
            {
                // The key drops the "O" prefix, so "O3" gives "3".
                this._key = head.Name.Substring(1);
                JsonValue valuePair = head.GetSubValue("V");
                if (valuePair != null)
                {
                    // Parsed with ToInt32 although the field is a long, so a value outside the int
                    // range throws OverflowException.
                    this._value = Convert.ToInt32(valuePair.Value);
                }
                JsonValue indexPair = head.GetSubValue("I");
                if (indexPair != null)
                {
                    this._index = Convert.ToInt32(indexPair.Value);
                }
                this._hidden = false;
                JsonValue hiddenPair = head.GetSubValue("Hd");
                if (hiddenPair != null)
                {
                    // Only the exact string "1" sets a flag; values such as "true" or "01" leave
                    // it false.
                    this._hidden = hiddenPair.Value.Equals("1");
                }
                this._disabled = false;
                JsonValue disabledPair = head.GetSubValue("Ds");
                if (disabledPair != null)
                {
                    this._disabled = disabledPair.Value.Equals("1");
                }
                this._defaultValue = false;
                JsonValue defaultPair = head.GetSubValue("Df");
                if (defaultPair != null)
                {
                    this._defaultValue = defaultPair.Value.Equals("1");
                }
                JsonValue titlePair = head.GetSubValue("Nm");
                if (titlePair != null)
                {
                    this._title = AppData.Instance.MultiLang.GetEntryForKey(Convert.ToInt32(titlePair.Value));
                }
                JsonValue helpPair = head.GetSubValue("H");
                if (helpPair != null)
                {
                    this._helpText = AppData.Instance.MultiLang.GetEntryForKey(Convert.ToInt32(helpPair.Value));
                }
                JsonValue numericPair = head.GetSubValue("NT");
                if (numericPair != null)
                {
                    // Invariant culture so a numeric title such as "2.5" parses the same on every
                    // locale.
                    this._numericTitle = Convert.ToDouble(numericPair.Value, CultureInfo.InvariantCulture);
                }
                JsonValue disablesPair = head.GetSubValue("Dsk");
                if (disablesPair != null)
                {
                    // Kept as the raw string, with no parsing.
                    this._disablesSettings = disablesPair.Value;
                }
                JsonValue enablesPair = head.GetSubValue("Esk");
                if (enablesPair != null)
                {
                    this._enablesSettings = enablesPair.Value;
                }
            }
        }

        /// <summary>
        /// Create a custom user defined option.
        /// </summary>
        public ControllerSettingOption()
        {
            // Custom options get the fixed key "Custom" and a title looked up by the ID "Custom"
            // rather than by a number; Value and NumericTitle stay 0 until set through their
            // setters.
            _key = "Custom";
            _title = AppData.Instance.MultiLang.GetEntryByID("Custom");
            _numericTitle = 0;
            _defaultValue = false;
            _disabled = false;
            _hidden = false;
            _customOption = true;
        }

        #region Getters
        public string Key
        {
            get
            {
                return this._key;
            }
        }

        /// <summary>
        /// Settable, which lets a custom option carry a value chosen after construction.
        /// </summary>
        public long Value
        {
            get
            {
                return this._value;
            }
            set
            {
                this._value = value;
            }
        }

        public int Index
        {
            get
            {
                return this._index;
            }
        }

        public bool Hidden
        {
            get
            {
                return this._hidden;
            }
        }

        public bool Disabled
        {
            get
            {
                return this._disabled;
            }
            set
            {
                this._disabled = value;
            }
        }

        public MultiLangEntry Title
        {
            get
            {
                return this._title;
            }
        }

        public double NumericTitle
        {
            get
            {
                return this._numericTitle;
            }
            set
            {
                _numericTitle = value;
            }
        }

        public MultiLangEntry HelpText
        {
            get
            {
                return this._helpText;
            }
        }

        public bool CustomOption
        {
            get
            {
                return this._customOption;
            }
        }

        public bool DefaultValue
        {
            get
            {
                return this._defaultValue;
            }
        }

        public string DisablesSettings
        {
            get
            {
                return this._disablesSettings;
            }
        }

        public string EnablesSettings
        {
            get
            {
                return this._enablesSettings;
            }
        }
        #endregion
    }
}
