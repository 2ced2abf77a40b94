/*
 * Graph time scales: seconds 0, minutes 1, hours 2, by declaration order.
 */
namespace LanreTra
{
    public enum GraphTimeScale
    {
        seconds,
        minutes,
        hours
    }
}
