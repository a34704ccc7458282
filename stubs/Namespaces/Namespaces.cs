// Stand-in for namespaces the game imports but never uses (DOTween, Galaxy, HexasphereGrid, NavMeshPlus,
// A* serialization, Unity.Profiling) and for ALINE's Drawing.Draw, imported with `using static`. A namespace
// is only seen from another assembly when it holds a type, so each holds an empty internal one.
namespace DG.Tweening
{
    internal static class NamespaceMarker
    {
    }
}

namespace Galaxy
{
    internal static class NamespaceMarker
    {
    }
}

namespace Galaxy.Api
{
    internal static class NamespaceMarker
    {
    }
}

namespace GalaxyEngine
{
    internal static class NamespaceMarker
    {
    }
}

namespace HexasphereGrid
{
    internal static class NamespaceMarker
    {
    }
}

namespace NavMeshPlus.Components
{
    internal static class NamespaceMarker
    {
    }
}

namespace Pathfinding.Serialization
{
    internal static class NamespaceMarker
    {
    }
}

namespace Unity.Profiling
{
    internal static class NamespaceMarker
    {
    }
}

namespace Drawing
{
    public static class Draw
    {
    }
}
