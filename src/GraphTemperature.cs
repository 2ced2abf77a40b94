/*
 * Four temperature scales for graphs, numbered 0 (celsius) to 3 (rankine).
 */
namespace LanreTra
{
    public enum GraphTemperature
    {
        celsius,
        fahrenheit,
        kelvin,
        rankine
    }
}
