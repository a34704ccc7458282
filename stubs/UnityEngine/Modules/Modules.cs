// Stand-in for Unity's smaller modules the game touches: UnityEngine.AI (NavMeshAgent holding its
// destination, NavMeshSurface), UnityEngine.Profiling (Profiler samples are no-ops),
// UnityEngine.Analytics (com.unity.analytics; events are dropped) and the namespaces the game imports
// without using (LowLevel, Assertions, Scripting, Serialization; each holds an internal marker type,
// since a namespace without types does not exist for another assembly). Not Unity's code; written from the game's calls.
using System.Collections.Generic;

namespace UnityEngine.AI
{
    public sealed class NavMeshAgent : Behaviour
    {
        float m_speed = 3.5f;

        public Vector3 destination { get; set; }

        public float speed
        {
            get { return m_speed; }
            set { m_speed = value; }
        }

        public bool SetDestination(Vector3 target)
        {
            destination = target;
            return true;
        }
    }

    public class NavMeshSurface : MonoBehaviour
    {
    }
}

namespace UnityEngine.Profiling
{
    public sealed class Profiler
    {
        public static void BeginSample(string name)
        {
        }

        public static void EndSample()
        {
        }
    }
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok = 0
    }

    public static class AnalyticsEvent
    {
        public static AnalyticsResult Custom(string eventName, IDictionary<string, object> eventData)
        {
            return AnalyticsResult.Ok;
        }
    }
}

namespace UnityEngine.LowLevel
{
    internal static class NamespaceMarker
    {
    }
}

namespace UnityEngine.Assertions
{
    internal static class NamespaceMarker
    {
    }
}

namespace UnityEngine.Scripting
{
    internal static class NamespaceMarker
    {
    }
}

namespace UnityEngine.Serialization
{
    internal static class NamespaceMarker
    {
    }
}
