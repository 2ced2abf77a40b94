using System.Collections.Generic;

namespace LanreTra.ProductData
{
    /// <summary>
    /// The catalogue's controllers, read from "C", with the settings of each firmware version
    /// taken from the setting group ("SG") its SettingGroupKey names.
    /// </summary>
    public class ControllerManager
    {
        private readonly List<Controller> _controllers;

        /// <summary>
        /// Builds every controller under "C", then gives each of their versions one
        /// ControllerSetting per node of its setting group, keyed by the setting's Key, and
        /// sizes the version's memory areas. A version whose group is absent keeps no settings.
        /// The language table, RevisionManager and FirmwareManager must be loaded first.
        /// </summary>
        public ControllerManager(JsonValue root)
        {
            _controllers = new List<Controller>();
            JsonValue controllers = root.GetSubValue("C");
            JsonValue settingGroups = root.GetSubValue("SG");
            if (controllers == null)
            {
                return;
            }
            foreach (JsonValue node in controllers.SubValues)
            {
                Controller controller = new Controller(node);
                _controllers.Add(controller);
                foreach (FirmwareVersion version in controller.GetFirmwareVersions())
                {
                    JsonValue group = settingGroups?.GetSubValue(version.SettingGroupKey);
                    if (group == null)
                    {
                        continue;
                    }
                    // Every version gets its own ControllerSetting objects, so versions sharing a
                    // group share no state.
                    foreach (JsonValue settingNode in group.SubValues)
                    {
                        ControllerSetting setting = new ControllerSetting(settingNode);
                        version.Settings.Add(setting.Key, setting);
                    }
                    version.CalculateMemoryAreaSizes();
                }
            }
        }

        /// <summary>
        /// The number of controllers in the catalogue.
        /// </summary>
        public int GetCount()
        {
            return _controllers.Count;
        }
    }
}
