/*
 * Button sets for rich message boxes, numbered 0 (OK) to 6.
 */
namespace LanreTra
{
    public enum RichMessageBoxButtons
    {
        OK,
        OKCancel,
        AbortRetryIgnore,
        YesNoCancel,
        YesNo,
        RetryCancel,
        OpenWebsiteCancel
    }
}
