/*
 * Power units for graphs: watts, kilowatts, horsepower, numbered 0 to 2.
 */
namespace LanreTra
{
    public enum GraphPower
    {
        watts,
        kilowatts,
        horsepower
    }
}
