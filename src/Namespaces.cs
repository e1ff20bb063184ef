// Namespaces that the files name in their usings and that hold nothing of their own yet.
namespace zaltanix.core.model.player
{
    internal static class NamespaceMarker
    {
    }
}

namespace zaltanix.user
{
    internal static class NamespaceMarker
    {
    }
}

namespace Zaltanix.Core.Other
{
    internal static class NamespaceMarker
    {
    }
}
