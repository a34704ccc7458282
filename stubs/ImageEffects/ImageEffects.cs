// Stand-in for UnityStandardAssets.ImageEffects (Unity Standard Assets): effect components the game only
// switches on and off; nothing is rendered. UnityStandardAssets.Water is imported but unused.
// Not the assets' code; written from the game's calls.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class ScreenSpaceAmbientOcclusion : MonoBehaviour
    {
    }

    public class Bloom : MonoBehaviour
    {
    }

    public class Antialiasing : MonoBehaviour
    {
    }
}

namespace UnityStandardAssets.Water
{
    // A namespace is only seen from another assembly when it holds a type.
    internal static class NamespaceMarker
    {
    }
}
