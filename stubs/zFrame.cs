// Stand-in for the namespaces zFrame.UI and yFrame: the scripts only name them in `using` lines.
// A namespace reaches another assembly only through a type in it, hence one empty class each.
namespace zFrame.UI
{
    internal static class NamespaceMarker { }
}

namespace yFrame
{
    internal static class NamespaceMarker { }
}
