/*
 * The two CDC baud-rate settings, numbered explicitly: Low 1, High 2.
 */
namespace LanreTra
{
    public enum CDCBaudRate
    {
        Low = 1,
        High = 2
    }
}
