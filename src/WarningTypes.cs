/*
 * Six comparison kinds for warnings, numbered 0 (greaterThan) to 5 (notEqualTo).
 */
namespace LanreTra
{
    internal enum WarningTypes
    {
        greaterThan,
        greaterThanOrEqualTo,
        lessThan,
        lessThanOrEqualTo,
        equalTo,
        notEqualTo
    }
}
