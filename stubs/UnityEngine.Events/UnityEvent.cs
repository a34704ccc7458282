// Stand-in for UnityEngine.Events (Unity engine core): UnityAction, UnityEvent, UnityEvent<T0> with runtime
// listeners and the serialized (inspector) calls that the host sets through Engine.AddPersistentListener.
// Not Unity's code; written from the game's calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        internal void AddPersistentCall(PersistentCall call)
        {
            m_PersistentCalls.Add(call);
        }

        internal void InvokePersistentCalls(object[] eventArgs)
        {
            foreach (PersistentCall call in m_PersistentCalls.ToArray())
                call.Invoke(eventArgs);
        }
    }

    // An inspector-wired call: a method of the target (a component or a GameObject), called with no argument,
    // with the static argument when one is set, or else with the event's own arguments.
    [Serializable]
    internal class PersistentCall
    {
        [SerializeField] internal Object m_Target;
        [SerializeField] internal string m_MethodName;
        [SerializeField] internal Object m_ObjectArgument;
        [SerializeField] internal string m_StringArgument;

        internal void Invoke(object[] eventArgs)
        {
            if (m_Target == null)
                return;
            bool hasStatic = m_ObjectArgument != null || m_StringArgument != null;
            foreach (MethodInfo method in m_Target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                ParameterInfo[] parameters = method.GetParameters();
                if (method.Name != m_MethodName || parameters.Length != (hasStatic ? 1 : eventArgs.Length) && parameters.Length != 0)
                    continue;
                object[] args = parameters.Length == 0 ? new object[0]
                    : hasStatic ? new object[] { StaticArgument(parameters[0].ParameterType) } : eventArgs;
                try
                {
                    method.Invoke(m_Target, args);
                }
                catch (TargetInvocationException e)
                {
                    ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
                return;
            }
            Debug.LogError("UnityEvent: no method " + m_MethodName + " on " + m_Target);
        }

        object StaticArgument(Type type)
        {
            if (m_ObjectArgument != null)
                return m_ObjectArgument;
            if (type.IsEnum)
                return Enum.Parse(type, m_StringArgument);
            return Convert.ChangeType(m_StringArgument, type, CultureInfo.InvariantCulture);
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        List<UnityAction> m_Calls;

        public void AddListener(UnityAction call)
        {
            (m_Calls ?? (m_Calls = new List<UnityAction>())).Add(call);
        }

        public void RemoveListener(UnityAction call)
        {
            m_Calls?.Remove(call);
        }

        public void RemoveAllListeners()
        {
            m_Calls?.Clear();
        }

        public void Invoke()
        {
            InvokePersistentCalls(new object[0]);
            if (m_Calls != null)
                foreach (UnityAction call in m_Calls.ToArray())
                    call();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        List<UnityAction<T0>> m_Calls;

        public void AddListener(UnityAction<T0> call)
        {
            (m_Calls ?? (m_Calls = new List<UnityAction<T0>>())).Add(call);
        }

        public void RemoveListener(UnityAction<T0> call)
        {
            m_Calls?.Remove(call);
        }

        public void RemoveAllListeners()
        {
            m_Calls?.Clear();
        }

        public void Invoke(T0 arg0)
        {
            InvokePersistentCalls(new object[] { arg0 });
            if (m_Calls != null)
                foreach (UnityAction<T0> call in m_Calls.ToArray())
                    call(arg0);
        }
    }
}

namespace UnityEngine.StandIn
{
    public static partial class Engine
    {
        // Wires an event as the inspector does: target's method methodName, with a fixed argument
        // (a UnityEngine.Object, or a value given as int/float/bool/string/enum) or, when argument is
        // null, the event's own argument. Such calls are copied by Instantiate, as Unity copies them.
        public static void AddPersistentListener(Events.UnityEventBase unityEvent, Object target, string methodName, object argument = null)
        {
            unityEvent.AddPersistentCall(new Events.PersistentCall
            {
                m_Target = target,
                m_MethodName = methodName,
                m_ObjectArgument = argument as Object,
                m_StringArgument = argument == null || argument is Object ? null : Convert.ToString(argument, CultureInfo.InvariantCulture)
            });
        }
    }
}
