/*
 * Holds one image read from a JSON pair: the pair's name, converted with Convert.ToInt32, becomes
 * the integer key, and the pair's value is kept unchanged as the hex string.
 */
using System;

namespace LanreTra.ProductData
{
    public class ConnectHelpImage
    {
        private int _key;
        private string _hex;

        public ConnectHelpImage(JsonValue json)
        {
            _key = Convert.ToInt32(json.Name);
            _hex = json.Value;
        }

        public int Key
        {
            get { return _key; }
        }

        public string Hex
        {
            get { return _hex; }
        }
    }
}
