/*
 * Reads one demo controller entry from JSON, keyed by the node's own name. Every sub-value is
 * optional: the display name, ghost device and firmware version keys are kept as strings, while
 * two steps each carry a caption, a text and an image key as integers. A missing pair leaves a
 * string null or an integer 0, and a present but non-numeric integer pair makes Convert.ToInt32
 * throw FormatException.
 */
namespace LanreTra.ProductData
{
    public class DemoController
    {
        private readonly string _key;
        private readonly string _name;
        private readonly string _ghostDevice;
        private readonly string _firmwareVersionsKeys;
        private readonly int _step1Caption;
        private readonly int _step1Text;
        private readonly int _step1ImageKey;
        private readonly int _step2Caption;
        private readonly int _step2Text;
        private readonly int _step2ImageKey;

        public DemoController(JsonValue json)
        {
            // Unlike the other parsed types, the whole name is used as the key, with no prefix
            // check or stripping.
            _key = json.Name;
            JsonValue namePair = json.GetSubValue("dn");
            if (namePair != null)
            {
                _name = namePair.Value;
            }
            JsonValue ghostDevicePair = json.GetSubValue("gd");
            if (ghostDevicePair != null)
            {
                _ghostDevice = ghostDevicePair.Value;
            }
            JsonValue versionsPair = json.GetSubValue("vl");
            if (versionsPair != null)
            {
                // Kept as one raw string; nothing here splits it into separate keys.
                _firmwareVersionsKeys = versionsPair.Value;
            }
            JsonValue step1CaptionPair = json.GetSubValue("s1c");
            if (step1CaptionPair != null)
            {
                _step1Caption = System.Convert.ToInt32(step1CaptionPair.Value);
            }
            JsonValue step1TextPair = json.GetSubValue("s1t");
            if (step1TextPair != null)
            {
                _step1Text = System.Convert.ToInt32(step1TextPair.Value);
            }
            JsonValue step1ImagePair = json.GetSubValue("s1i");
            if (step1ImagePair != null)
            {
                // Stored as an integer, the same type as the keys DemoControllerManger indexes its
                // ConnectHelpImage entries by.
                _step1ImageKey = System.Convert.ToInt32(step1ImagePair.Value);
            }
            JsonValue step2CaptionPair = json.GetSubValue("s2c");
            if (step2CaptionPair != null)
            {
                _step2Caption = System.Convert.ToInt32(step2CaptionPair.Value);
            }
            JsonValue step2TextPair = json.GetSubValue("s2t");
            if (step2TextPair != null)
            {
                _step2Text = System.Convert.ToInt32(step2TextPair.Value);
            }
            JsonValue step2ImagePair = json.GetSubValue("s2i");
            if (step2ImagePair != null)
            {
                _step2ImageKey = System.Convert.ToInt32(step2ImagePair.Value);
            }
        }

        #region Getters

        public string Key
        {
            get { return _key; }
        }

        public string Name
        {
            get { return _name; }
        }

        public string GhostDevice
        {
            get { return _ghostDevice; }    
        }

        public string FirmwareVersionsKeys
        {
            get { return _firmwareVersionsKeys; }
        }

        public int Step1Caption
        {
            get { return _step1Caption; }
        }

        public int Step1Text
        {
            get { return _step1Text; }
        }

        public int Step1ImageKey
        {
            get { return _step1ImageKey; }
        }

        public int Step2Caption
        {
            get { return _step2Caption; }
        }

        public int Step2Text
        {
            get { return _step2Text; }
        }

        public int Step2ImageKey
        {
            get { return _step2ImageKey; }
        }

        #endregion
    }
}
