// Stand-in for UnityEngine.EventSystems (Unity UI): UIBehaviour, EventSystem, BaseEventData, EventTrigger. The host decides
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

namespace UnityEngine.EventSystems
{
    public enum EventTriggerType
    {
        PointerEnter,
        PointerExit
    }

    // A control's pointer calls as the scene wires them: the host's pointer entering or leaving the control
    // (Engine.SendPointer's MouseOver and MouseOut) invokes the entries of that event.
    public class EventTrigger : MonoBehaviour
    {
        [System.Serializable]
        public class TriggerEvent : Events.UnityEvent<BaseEventData>
        {
        }

        [System.Serializable]
        public class Entry
        {
            public EventTriggerType eventID;
            public TriggerEvent callback = new TriggerEvent();
        }

        [SerializeField] List<Entry> m_triggers = new List<Entry>();

        public List<Entry> triggers
        {
            get { return m_triggers; }
        }

        void MouseOver()
        {
            Run(EventTriggerType.PointerEnter);
        }

        void MouseOut()
        {
            Run(EventTriggerType.PointerExit);
        }

        void Run(EventTriggerType type)
        {
            foreach (Entry entry in m_triggers.ToArray())
                if (entry.eventID == type)
                    entry.callback.Invoke(new BaseEventData());
        }
    }
}
