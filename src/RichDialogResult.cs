/*
 * Rich dialog outcomes, coded 0–7 with the same numbers as DialogResult.
 */
namespace LanreTra
{
    public enum RichDialogResult
    {
        None = 0,
        OK = 1,
        Cancel = 2,
        Abort = 3,
        Retry = 4,
        Ignore = 5,
        Yes = 6,
        No = 7
    }
}
