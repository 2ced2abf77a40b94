/*
 * Taskbar edges: Unknown is -1, then Left 0 through Bottom 3.
 */
namespace LanreTra
{
    public enum TaskbarPosition
    {
        Unknown = -1,
        Left,
        Top,
        Right,
        Bottom
    }
}
