// Stand-in for the Unity engine: the host's view of the loaded scene (UnityEngine.StandIn). Not Unity's code; game code never uses it.
using System.Collections.Generic;

namespace UnityEngine.StandIn
{
    public static partial class Engine
    {
        // Every live scene GameObject, active or not, in creation order.
        public static GameObject[] SceneObjects() { return GameObject.s_all.ToArray(); }
    }
}
