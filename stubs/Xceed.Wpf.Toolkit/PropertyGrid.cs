// Stand-in for the Extended WPF Toolkit (Xceed.Wpf.Toolkit): one project file imports this
// namespace and uses no type of it, so the namespace only has to exist.
namespace Xceed.Wpf.Toolkit.PropertyGrid
{
    internal static class NamespaceMarker
    {
    }
}
