/*
 * Program value layouts: original 0, longFormat 1, longPlusExtGov 2.
 */
namespace LanreTra
{
    public enum ProgramValuesFormat
    {
        original,
        longFormat,
        longPlusExtGov
    }
}
