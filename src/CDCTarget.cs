/*
 * Two CDC targets with fixed numbers: Link is 1, Device 2.
 */
namespace LanreTra
{
    public enum CDCTarget
    {
        Link = 1,
        Device = 2
    }
}
