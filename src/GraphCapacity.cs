/*
 * Capacity units for graphs: amp-hours, milliamp-hours and watt-hours, numbered 0–2.
 */
namespace LanreTra
{
    public enum GraphCapacity
    {
        ampHours,
        milliampHours,
        wattHours
    }
}
