// Namespaces that the files name in their usings and that hold nothing of their own yet.
namespace zaltanix.core.model.player
{
    /// <summary>
    /// Internal, static and empty: it adds no members, only a type in its namespace.
    /// </summary>
    internal static class NamespaceMarker
    {
    }
}

namespace zaltanix.user
{
    /// <summary>
    /// Each namespace below holds its own empty NamespaceMarker. The classes share a name without
    /// clashing because each sits in a different namespace.
    /// </summary>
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

namespace Zaltanix.Serialization
{
    internal static class NamespaceMarker
    {
    }
}

namespace zaltanix.core.model.party
{
    internal static class NamespaceMarker
    {
    }
}

namespace zaltanix.source
{
    internal static class NamespaceMarker
    {
    }
}

namespace zaltanix.components.model
{
    internal static class NamespaceMarker
    {
    }
}

namespace zaltanix.corebase.utils
{
    internal static class NamespaceMarker
    {
    }
}

namespace zaltanix.warehouses
{
    internal static class NamespaceMarker
    {
    }
}

namespace zaltanix.coreserver.enums
{
    internal static class NamespaceMarker
    {
    }
}
