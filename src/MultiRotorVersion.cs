/*
 * Multi-rotor versions: none 0, mr_v1 1, mr_v2 2, by declaration order.
 */
namespace LanreTra
{
    public enum MultiRotorVersion
    {
        none,
        mr_v1,
        mr_v2
    }
}
