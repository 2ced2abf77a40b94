/*
 * Two display themes: Light 0 and Dark 1.
 */
namespace LanreTra
{
    public enum Theme
    {
        Light,
        Dark
    }
}
