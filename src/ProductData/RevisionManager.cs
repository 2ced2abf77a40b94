/*
 * Loads revision entries from the "RV" node of a JSON tree into a map indexed by the number in
 * each entry's name, and returns them by that number. Each Revision parses its number from a name
 * such as "rv12" and fetches its text from the shared multi-language table, which must already be
 * loaded when revisions are built.
 */
using System.Collections.Generic;

namespace LanreTra.ProductData
{
    public class RevisionManager
    {
        Dictionary<int, Revision> _revisions;
        public RevisionManager(JsonValue head)
        {
            _revisions = new Dictionary<int, Revision>();

            JsonValue revisions = head.GetSubValue("RV");

            if (revisions != null)
            {
                foreach (JsonValue revValue in revisions.SubValues)
                {
                    Revision rev = new Revision(revValue);
                    // Dictionary.Add throws on a repeated key, including when several entries lack
                    // the "rv" name prefix and so all keep key 0.
                    _revisions.Add(rev.Key, rev);
                }
            }
        }
        public Revision GetForKey(int key)
        {
            if (_revisions.ContainsKey(key))
            {
                return _revisions[key];
            }
            return null;
        }
    }
    public class Revision
    {
        int _key;
        MultiLangEntry _text;
        string _date;

        public Revision(JsonValue head)
        {
            if (head.Name.StartsWith("rv"))
            {
                // The rest of the name must be a whole number: "rv12" gives 12, while "rv" or
                // "rvx" throws FormatException.
                _key = System.Convert.ToInt32(head.Name.Substring(2));

                JsonValue item = head.GetSubValue("t");
                if (item != null)
                {
                    _text = AppData.Instance.MultiLang.GetEntryForKey(System.Convert.ToInt32(item.Value));
                }
                item = head.GetSubValue("d");
                if (item != null)
                {
                    _date = item.Value;
                }
            }
        }
        public int Key
        {
            get { return _key; }
        }
        public MultiLangEntry Text
        {
            get { return _text; }
        }
        public string Date
        {
            get { return _date; }
        }
    }
}
