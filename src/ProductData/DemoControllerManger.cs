/*
 * Builds two lookup tables from one JSON node: demo controllers from the "ch" children, keyed by
 * each child's name, and connect-help images from the "chi" children, keyed by each image's
 * numeric name. Either section may be missing, which leaves its table empty.
 */
using System.Collections.Generic;

namespace LanreTra.ProductData
{
    public class DemoControllerManger
    {
        private readonly Dictionary<string, DemoController> _demoControllers;
        private readonly Dictionary<int, ConnectHelpImage> _demoControllersImages;

        public DemoControllerManger(JsonValue json)
        {
            _demoControllers = new Dictionary<string, DemoController>();
            _demoControllersImages = new Dictionary<int, ConnectHelpImage>();

            JsonValue demoControllerPair = json.GetSubValue("ch");
            if (demoControllerPair != null)
            {
                foreach (JsonValue d in demoControllerPair.SubValues)
                {
                    DemoController controller = new DemoController(d);
                    // Dictionary.Add throws ArgumentException on a repeated key, so two children
                    // with the same name stop the whole construction.
                    _demoControllers.Add(controller.Key, controller);
                }
            }

            JsonValue demoControllerImagePair = json.GetSubValue("chi");
            if (demoControllerImagePair != null)
            {
                foreach (JsonValue d in demoControllerImagePair.SubValues)
                {
                    ConnectHelpImage image = new ConnectHelpImage(d);
                    _demoControllersImages.Add(image.Key, image);
                }
            }
        }

        public Dictionary<string, DemoController> DemoControllers
        {
            get { return _demoControllers; }
        }

        public Dictionary<int, ConnectHelpImage> DemoControllersImages
        {
            get { return _demoControllersImages; }
        }

        public string GetHexForImageKey(int key)
        {
            if (_demoControllersImages.ContainsKey(key))
            {
                return _demoControllersImages[key].Hex;
            }
            // An unknown key returns an empty string instead of throwing.
            return "";
        }
    }
}
