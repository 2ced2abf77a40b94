// Namespaces that only `using` lines name. None of the project's types belongs in them, so each
// is declared empty, which is all the using directives need.

namespace LanreTra.Common
{
}

namespace LanreTra.Structures
{
}

namespace LanreTra.Menu_Components.Tool_Tip_Panel
{
}

namespace LanreTra.SettingComponents.setting_importers
{
}
