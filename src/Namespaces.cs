// Namespaces that only `using` lines name. None of the project's types belongs in them (the curve
// classes stay in SettingComponents.DynamicCurveClasses, where their callers name them), so each
// is declared empty, which is all the using directives need.

// UserData/UserController.cs:1
namespace LanreTra.Common
{
}

// SettingComponents/ThrottleOverTime.xaml.cs:3
namespace LanreTra.Structures
{
}

// SettingComponents/DataLogEnabled.xaml.cs:1
namespace LanreTra.Menu_Components.Tool_Tip_Panel
{
}

// SettingComponents/DataLogEnabled.xaml.cs:3
namespace LanreTra.SettingComponents.setting_importers
{
}
