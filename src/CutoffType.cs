/*
 * Cutoff kinds starting at 1: Voltage 1, Current 2, Temperature 3.
 */
namespace LanreTra
{
    public enum CutoffType
    {
        Voltage = 1,
        Current,
        Temperature
    }
}
