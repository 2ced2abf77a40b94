/*
 * Graph smoothing levels with explicit values: disabled 1, low 5, high 9.
 */
namespace LanreTra
{
    public enum GraphSmoothing
    {
        disabled = 1,
        low = 5,
        high = 9
    }
}
