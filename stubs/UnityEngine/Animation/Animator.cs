// Stand-in for UnityEngine (Unity animation module): Animator keeping its parameters and current state, entering
// the controller's states as their parameters are set and firing the current clip's events (no poses are evaluated),
// AnimationClip, AnimationEvent, Motion, RuntimeAnimatorController, AnimatorClipInfo and AnimationCurve.
// Not Unity's code; written from the game's calls.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Motion : Object
    {
    }

    public sealed class AnimationClip : Motion
    {
        // Settable so the host can give its clips a length, looping and events.
        public float length { get; set; }
        public bool isLooping { get; set; }
        public AnimationEvent[] events { get; set; } = new AnimationEvent[0];
    }

    // A call the clip makes on its animator's object when its time passes; a method of one parameter gets intParameter
    // (as a bool: not 0).
    public sealed class AnimationEvent
    {
        public float time { get; set; }
        public string functionName { get; set; }
        public int intParameter { get; set; }
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];

        // The controller's states as the host lays them out: the first is the default state, and a state is entered
        // (from any state) when its integer parameter is set to its value.
        public State[] states { get; set; } = new State[0];

        public sealed class State
        {
            public string name { get; set; }
            public AnimationClip clip { get; set; }
            public string parameter { get; set; }
            public int value { get; set; }
        }
    }

    public struct AnimatorClipInfo
    {
        internal AnimatorClipInfo(AnimationClip clip)
        {
            this.clip = clip;
        }

        public AnimationClip clip { get; }
    }

    [Serializable]
    public class AnimationCurve
    {
    }

    public class Animator : Behaviour
    {
        [NonSerialized] readonly Dictionary<string, object> m_parameters = new Dictionary<string, object>();
        RuntimeAnimatorController m_controller;
        [NonSerialized] string m_state;
        [NonSerialized] float m_normalizedTime;

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return m_controller; }
            set { m_controller = value; }
        }

        public void SetBool(string name, bool value)
        {
            m_parameters[name] = value;
        }

        public void SetFloat(string name, float value)
        {
            m_parameters[name] = value;
        }

        public void SetInteger(string name, int value)
        {
            m_parameters[name] = value;
            RuntimeAnimatorController.State state = m_controller != null ? Array.Find(m_controller.states, s => s.parameter == name && s.value == value) : null;
            if (state != null && state.name != m_state) Play(state.name, -1, 0f);
        }

        // Without a state machine, a trigger starts the controller clip of the same name, if there is one.
        public void SetTrigger(string name)
        {
            m_parameters[name] = true;
            if (m_controller != null && Array.Exists(m_controller.animationClips, c => c != null && c.name == name)) Play(name, -1, 0f);
        }

        // Enabled, the animator starts over in the controller's default state.
        void OnEnable()
        {
            if (m_controller != null && m_controller.states.Length > 0) Play(m_controller.states[0].name, -1, 0f);
        }

        // Each frame the current clip plays on and fires the events whose time it passes (those at 0 as it starts): a
        // clip that does not loop once, a looping one on each round.
        void Update()
        {
            AnimationClip clip = m_state != null ? CurrentClip() : null;
            if (clip == null || clip.length <= 0f || clip.events.Length == 0 || m_normalizedTime >= 1f && !clip.isLooping) return;
            float from = m_normalizedTime * clip.length;
            m_normalizedTime = clip.isLooping ? m_normalizedTime + Time.deltaTime / clip.length : Math.Min(1f, m_normalizedTime + Time.deltaTime / clip.length);
            float to = m_normalizedTime * clip.length;
            for (float round = (float)Math.Floor(from / clip.length) * clip.length; round <= to; round += clip.length)
            {
                foreach (AnimationEvent e in clip.events)
                {
                    float t = round + e.time;
                    if ((t > from || t == 0f && from == 0f) && t <= to) Fire(e);
                }
            }
        }

        void Fire(AnimationEvent e)
        {
            foreach (MonoBehaviour mb in GetComponents<MonoBehaviour>())
            {
                MethodInfo m = mb.enabled ? mb.GetType().GetMethod(e.functionName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) : null;
                if (m == null) continue;
                ParameterInfo[] p = m.GetParameters();
                StandIn.Messages.Call(mb, m, p.Length == 0 ? null : new[] { p[0].ParameterType == typeof(bool) ? e.intParameter != 0 : (object)e.intParameter });
            }
        }

        public void Play(string stateName)
        {
            Play(stateName, -1, 0f);
        }

        public void Play(string stateName, int layer, float normalizedTime)
        {
            m_state = stateName;
            m_normalizedTime = float.IsInfinity(normalizedTime) ? 0f : normalizedTime;
        }

        // The game passes hash 0, the current state, so only the time moves.
        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
            Play(m_state, layer, normalizedTime);
        }

        public void Update(float deltaTime)
        {
            AnimationClip clip = CurrentClip();
            if (clip != null && clip.length > 0f)
                m_normalizedTime += deltaTime / clip.length;
        }

        // The clip of the current state: the state's own clip, the controller clip named like it, else the controller's first clip.
        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            AnimationClip clip = CurrentClip();
            return clip != null ? new[] { new AnimatorClipInfo(clip) } : new AnimatorClipInfo[0];
        }

        AnimationClip CurrentClip()
        {
            RuntimeAnimatorController.State state = m_controller != null ? Array.Find(m_controller.states, s => s.name == m_state) : null;
            if (state != null) return state.clip;
            AnimationClip[] clips = m_controller != null ? m_controller.animationClips : new AnimationClip[0];
            AnimationClip clip = Array.Find(clips, c => c != null && c.name == m_state);
            return clip != null || m_state != null || clips.Length == 0 ? clip : clips[0];
        }
    }
}
