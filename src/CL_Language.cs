/*
 * Describes one selectable language read from a JsonValue node and turns it into a WPF menu item
 * that, when clicked, makes it the app's current language. LoadAll builds the list from a "Langs"
 * node. Each language keeps the name of an icon, which GetMenuItem resolves through the shared
 * icon manager. Two helpers convert a hex string to bytes and bytes to an image.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace LanreTra
{
    public class CL_Language
    {
        private string _key;
        private string _name;
        private string _code;
        private int _index;
        private string _icon;

        public CL_Language(JsonValue head)
        {
            // Only nodes whose name starts with "L" are read, and the rest of the name is the key,
            // so "L3" gives key "3". Other nodes leave every field null or zero, and each
            // sub-value is optional.
            if (head.Name.StartsWith("L"))
            {
                _key = head.Name.Substring(1);
                JsonValue name = head.GetSubValue("n");
                if (name != null)
                {
                    _name = name.Value;
                }
                JsonValue code = head.GetSubValue("c");
                if (code != null)
                {
                    _code = code.Value;
                }
                JsonValue index = head.GetSubValue("x");
                if (index != null)
                {
                    // Convert.ToInt32 throws on text that is not a whole number.
                    _index = Convert.ToInt32(index.Value);
                }
                JsonValue ico = head.GetSubValue("i");
                if (ico != null)
                {
                    _icon = ico.Value;
                }
            }
        }

        public MenuItem GetMenuItem(Style style)
        {
            // The icon named by this language must exist in AppData.Instance.Icons, because Hex is
            // read straight from the lookup result. Tag carries this language back to handlers.
            MenuItem mi = new MenuItem
            {
                Icon = new System.Windows.Controls.Image
                {
                    Source = AppData.GetImage(AppData.Instance.Icons.GetIcon(_icon).Hex),
                    Width = 20,
                    Margin = new Thickness(5, 0, 0, 0)
                },
                Header = _name,
                Tag = this,
                Style = style
            };
            mi.Click += MenuItemClick;
            return mi;
        }

        public void MenuItemClick(object sender, RoutedEventArgs e)
        {
            // Sets the shared current language first, so that CheckLanguage sees the new choice.
            AppData.Instance.CurrentLanguage = this;
            AppData.Instance.Main.CheckLanguage();
        }

        public string Key
        {
            get { return _key; }
        }

        public string Name
        {
            get { return _name; }
        }

        public string Code
        {
            get { return _code; }
        }

        public int Index
        {
            get { return _index; }
        }

        public string Icon
        {
            get { return _icon; }
        }

        public ImageSource ByteToImage(byte[] imageData)
        {
            BitmapImage biImg = new BitmapImage();
            MemoryStream ms = new MemoryStream(imageData);
            biImg.BeginInit();
            biImg.StreamSource = ms;
            biImg.EndInit();

            return biImg;
        }

        public byte[] StringToByteArray(string hex)
        {
            // Two hex digits make one byte, so odd lengths are refused; for example "0AFF" gives
            // the two bytes 0x0A and 0xFF.
            if (hex.Length % 2 != 0)
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "The binary key cannot have an odd number of digits: {0}", hex));
            }

            byte[] arr = new byte[hex.Length >> 1];

            for (int i = 0; i < hex.Length >> 1; ++i)
            {
                string byteValue = hex.Substring(i * 2, 2);
                arr[i] = byte.Parse(byteValue, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            }

            return arr;
        }

        public static List<CL_Language> LoadAll(JsonValue langValues)
        {
            List<CL_Language> langs = new List<CL_Language>();
            JsonValue actual = langValues;
            // Text parsed by ReadStringToJsonValue yields an unnamed root object, so the "Langs"
            // node is looked for as its first child. Any other shape gives an empty list.
            if (actual.Name.Equals(""))
            {
                actual = langValues.SubValues[0];
            }
            if (actual.Name.Equals("Langs"))
            {
                foreach (JsonValue jv in actual.SubValues)
                {
                    langs.Add(new CL_Language(jv));
                }
            }
            return langs;
        }
    }
}
