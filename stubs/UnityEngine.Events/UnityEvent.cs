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
        [SerializeField] List<WiredCall> m_wiredCalls = new List<WiredCall>();

        internal void AddWiredCall(WiredCall call)
        {
            m_wiredCalls.Add(call);
        }

        internal void InvokeWiredCalls(object[] eventArgs)
        {
            foreach (WiredCall call in m_wiredCalls.ToArray())
                call.Invoke(eventArgs);
        }
    }

    // An inspector-wired call: a method of the target (a component or a GameObject), called with no argument,
    // with the static argument when one is set, or else with the event's own arguments.
    [Serializable]
    internal class WiredCall
    {
        [SerializeField] internal Object target;
        [SerializeField] internal string methodName;
        [SerializeField] internal Object objectArgument;
        [SerializeField] internal string textArgument;

        internal void Invoke(object[] eventArgs)
        {
            if (target == null)
                return;
            bool hasStatic = objectArgument != null || textArgument != null;
            foreach (MethodInfo method in target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                ParameterInfo[] parameters = method.GetParameters();
                if (method.Name != methodName || parameters.Length != (hasStatic ? 1 : eventArgs.Length) && parameters.Length != 0)
                    continue;
                object[] args = parameters.Length == 0 ? new object[0]
                    : hasStatic ? new object[] { StaticArgument(parameters[0].ParameterType) } : eventArgs;
                try
                {
                    method.Invoke(target, args);
                }
                catch (TargetInvocationException e)
                {
                    ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
                return;
            }
            Debug.LogError("UnityEvent: no method " + methodName + " on " + target);
        }

        object StaticArgument(Type type)
        {
            if (objectArgument != null)
                return objectArgument;
            if (type.IsEnum)
                return Enum.Parse(type, textArgument);
            return Convert.ChangeType(textArgument, type, CultureInfo.InvariantCulture);
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        List<UnityAction> m_listeners;

        public void AddListener(UnityAction call)
        {
            (m_listeners ?? (m_listeners = new List<UnityAction>())).Add(call);
        }

        public void RemoveListener(UnityAction call)
        {
            m_listeners?.Remove(call);
        }

        public void RemoveAllListeners()
        {
            m_listeners?.Clear();
        }

        public void Invoke()
        {
            InvokeWiredCalls(new object[0]);
            if (m_listeners != null)
                foreach (UnityAction call in m_listeners.ToArray())
                    call();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        List<UnityAction<T0>> m_listeners;

        public void AddListener(UnityAction<T0> call)
        {
            (m_listeners ?? (m_listeners = new List<UnityAction<T0>>())).Add(call);
        }

        public void RemoveListener(UnityAction<T0> call)
        {
            m_listeners?.Remove(call);
        }

        public void RemoveAllListeners()
        {
            m_listeners?.Clear();
        }

        public void Invoke(T0 arg0)
        {
            InvokeWiredCalls(new object[] { arg0 });
            if (m_listeners != null)
                foreach (UnityAction<T0> call in m_listeners.ToArray())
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
            unityEvent.AddWiredCall(new Events.WiredCall
            {
                target = target,
                methodName = methodName,
                objectArgument = argument as Object,
                textArgument = argument == null || argument is Object ? null : Convert.ToString(argument, CultureInfo.InvariantCulture)
            });
        }
    }
}
