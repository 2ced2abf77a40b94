/*
 * Icons for rich message boxes, numbered 0 (None) to 7 (Warning).
 */
namespace LanreTra
{
    public enum RichMessageBoxIcon
    {
        None,
        Alert,
        Error,
        Excluded,
        No,
        Running,
        Stopped,
        Warning
    }
}
