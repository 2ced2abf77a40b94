/*
 * Names the two advanced throttle versions, v1 (0) and v2 (1).
 */
namespace LanreTra
{
    public enum AdvancedThrottleVersion
    {
        v1,
        v2
    }
}
