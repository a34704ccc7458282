// Stand-in for UnityEngine.EventSystems (Unity UI): UIBehaviour, EventSystem, BaseEventData. The host decides
// whether its pointer is over a UI control (Engine.pointerOverUI) and sends it pointer enter and exit (Engine.SendPointer). Not Unity's code; written from the game's calls.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
    }

    public class BaseEventData
    {
    }

    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> s_systems = new List<EventSystem>();

        public static EventSystem current
        {
            get { return s_systems.Count > 0 ? s_systems[0] : null; }
        }

        public bool IsPointerOverGameObject()
        {
            return StandIn.Engine.pointerOverUI;
        }

        void OnEnable()
        {
            s_systems.Add(this);
        }

        void OnDisable()
        {
            s_systems.Remove(this);
        }
    }
}

namespace UnityEngine.StandIn
{
    public static partial class Engine
    {
        public static bool pointerOverUI;

        // The pointer entering or leaving a control: the game's handlers for these (wired by the control's event
        // trigger) are its methods MouseOver and MouseOut.
        public static void SendPointer(GameObject control, bool enter)
        {
            control.SendUnityMessage(enter ? "MouseOver" : "MouseOut", null);
        }
    }
}
