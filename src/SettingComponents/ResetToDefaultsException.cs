using System;

namespace LanreTra.SettingComponents
{
    /// <summary>
    /// Thrown by RequiredHiddenSetting.SetFromMemoryArea when the controller holds a value other
    /// than the setting's default, so that the settings are reset to their defaults.
    /// </summary>
    public class ResetToDefaultsException : Exception
    {
        /// <summary>
        /// The controller's data differs from the required default
        /// </summary>
        public ResetToDefaultsException()
            : base("The controller's settings differ from the required defaults")
        {
        }
    }
}
