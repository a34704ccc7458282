// Stand-in for UnityEngine (UI module): Canvas. Not Unity's code; written from the game's calls.
namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
    }
}
