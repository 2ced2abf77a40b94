/*
 * Where a rich message box is centred: screen, parent or form.
 */
namespace LanreTra
{
    public enum RichMessageBoxLocation
    {
        CenterScreen,
        CenterParent,
        CenterForm
    }
}
