/*
 * Memory areas: program settings, software and throttle curves, numbered 0–2.
 */
namespace LanreTra
{
    public enum MemoryArea
    {
        ProgramSettings,
        Software,
        ThrottleCurves
    }
}
