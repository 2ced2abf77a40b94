/*
 * Holds a list of named icons, each a name paired with a string value, and reads them from and
 * writes them back to the JsonValue tree. The constructor expects the icons one level down, under
 * the first child of the given node. GetJson writes them in that same shape under a child named
 * "Icons", so its output can be fed back to the constructor. AddIcons instead reads the direct
 * children of the node it is given.
 */
using System;
using System.Collections.Generic;

namespace LanreTra
{
    public class CL_IconManager
    {
        private List<CL_Icon> _icons;

        public CL_IconManager(JsonValue head)
        {
            _icons = new List<CL_Icon>();
            // With no children the manager starts empty; only the first child is read and any
            // others are ignored.
            if (head.SubValues.Count > 0)
            {
                foreach (JsonValue jv in head.SubValues[0].SubValues)
                {
                    _icons.Add(new CL_Icon(jv));
                }
            }
        }

        public CL_Icon GetIcon(string name)
        {
            // Linear scan by exact, case-sensitive name; when names repeat the first match wins,
            // and null comes back when none matches.
            foreach (CL_Icon icon in _icons)
            {
                if (icon.Name.Equals(name))
                {
                    return icon;
                }
            }

            return null;
        }

        public void AddIcons(JsonValue head)
        {
            foreach (JsonValue jv in head.SubValues)
            {
                _icons.Add(new CL_Icon(jv));
            }
        }

        public JsonValue GetJson()
        {
            JsonValue parent = new JsonValue();
            JsonValue iconsParent = new JsonValue();
            iconsParent.Name = "Icons";
            foreach (CL_Icon icon in _icons)
            {
                iconsParent.AddSubValue(icon.GetJson());
            }
            parent.AddSubValue(iconsParent);

            return parent;
        }
    }

    public class CL_Icon
    {
        private string _name;
        private string _hex;

        public CL_Icon(JsonValue value)
        {
            _name = value.Name;
            _hex = value.Value;
        }

        public string Name
        {
            get { return _name; }
        }

        public string Hex
        {
            get { return _hex; }
        }

        public JsonValue GetJson()
        {
            JsonValue jv = new JsonValue();
            jv.Name = _name;
            jv.Value = _hex;

            return jv;
        }
    }
}
