// Stand-in for GPUInstancer.CrowdAnimations (GPU Instancer Crowd Animations asset). The crowd manager advances
// the animator of each registered instance every frame by Time.deltaTime; the animator plays the clips the game
// starts (up to four, blended by weights), loops them, and fires the animation events that the prototype
// defines for a playing clip when that clip passes the event's frame. Not the asset's code; written from the
// game's calls.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

namespace GPUInstancer.CrowdAnimations
{
    [Serializable]
    public struct GPUIAnimationClipData
    {
        public AnimationClip animationClip;
        // Frames the clip was baked with, over its length; animation event frames count in these.
        public int clipFrameCount;
    }

    public class GPUICrowdAnimationData : ScriptableObject
    {
        public List<GPUIAnimationClipData> clipDataList = new List<GPUIAnimationClipData>();
    }

    // An animation event as prefab data: when animationClip passes eventFrame, the method methodName of the
    // components of target (the crowd instance's own GameObject when target is null) is called; its parameters
    // get, by type, the crowd instance, floatParam, intParam and stringParam.
    [Serializable]
    public class GPUIAnimationEvent
    {
        public AnimationClip animationClip;
        public int eventFrame;
        public GameObject target;
        public string methodName;
        public float floatParam;
        public int intParam;
        public string stringParam;

        internal void Fire(GPUICrowdPrefab crowdInstance)
        {
            GameObject receiver = target != null ? target : crowdInstance.gameObject;
            foreach (MonoBehaviour behaviour in receiver.transform.GetComponents<MonoBehaviour>())
            {
                MethodInfo method = behaviour.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (method == null)
                    continue;
                ParameterInfo[] parameters = method.GetParameters();
                object[] args = new object[parameters.Length];
                for (int i = 0; i < parameters.Length; i++)
                {
                    Type type = parameters[i].ParameterType;
                    args[i] = type == typeof(float) ? floatParam : type == typeof(int) ? intParam : type == typeof(string) ? stringParam : (object)crowdInstance;
                }
                try
                {
                    method.Invoke(behaviour, args);
                }
                catch (TargetInvocationException e)
                {
                    ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
            }
        }
    }

    public class GPUICrowdPrototype : GPUInstancerPrefabPrototype
    {
        public GPUICrowdAnimationData animationData;
        public List<GPUIAnimationEvent> animationEvents = new List<GPUIAnimationEvent>();
    }

    public class GPUICrowdAnimator
    {
        public GPUIAnimationClipData[] currentAnimationClipData = new GPUIAnimationClipData[4];
        public Vector4 currentAnimationClipDataWeights;
        readonly float[] m_times = new float[4];
        readonly float[] m_speeds = new float[4];
        float m_transitionLeft;
        int m_starts;

        public bool isInTransition
        {
            get { return m_transitionLeft > 0f; }
        }

        internal void Start(GPUICrowdPrefab owner, Vector4 weights, AnimationClip[] clips, float[] times, float[] speeds, float transitionTime)
        {
            List<GPUIAnimationClipData> clipDataList = ((GPUICrowdPrototype)owner.prefabPrototype).animationData.clipDataList;
            for (int i = 0; i < 4; i++)
            {
                AnimationClip clip = clips[i];
                currentAnimationClipData[i] = clip == null ? default(GPUIAnimationClipData)
                    : clipDataList.Find(data => data.animationClip == clip);
                if (clip != null && currentAnimationClipData[i].animationClip == null)
                    currentAnimationClipData[i].animationClip = clip;
                m_times[i] = times != null && times[i] > 0f ? times[i] : 0f;
                m_speeds[i] = speeds != null ? speeds[i] : 1f;
            }
            currentAnimationClipDataWeights = weights;
            m_transitionLeft = transitionTime;
            m_starts++;
        }

        internal float GetTime(AnimationClip clip)
        {
            for (int i = 0; i < 4; i++)
                if (currentAnimationClipData[i].animationClip == clip)
                    return m_times[i];
            return 0f;
        }

        internal void Advance(GPUICrowdPrefab owner, float deltaTime)
        {
            m_transitionLeft -= deltaTime;
            List<GPUIAnimationEvent> events = ((GPUICrowdPrototype)owner.prefabPrototype).animationEvents;
            int starts = m_starts;
            for (int i = 0; i < 4; i++)
            {
                GPUIAnimationClipData data = currentAnimationClipData[i];
                if (data.animationClip == null)
                    continue;
                float length = data.animationClip.length;
                float from = m_times[i];
                float to = from + deltaTime * m_speeds[i];
                m_times[i] = length > 0f ? to % length : to;
                if (Weight(i) <= 0f || length <= 0f || data.clipFrameCount <= 0)
                    continue;
                foreach (GPUIAnimationEvent animationEvent in events.ToArray())
                {
                    if (animationEvent.animationClip != data.animationClip)
                        continue;
                    // Each pass of the event's time through (from, to] fires it once.
                    float eventTime = animationEvent.eventFrame * length / data.clipFrameCount;
                    for (float t = eventTime + length * ((float)Math.Floor((from - eventTime) / length) + 1f); t <= to; t += length)
                    {
                        animationEvent.Fire(owner);
                        if (m_starts != starts)
                            return;
                    }
                }
            }
        }

        float Weight(int index)
        {
            switch (index)
            {
                case 0: return currentAnimationClipDataWeights.x;
                case 1: return currentAnimationClipDataWeights.y;
                case 2: return currentAnimationClipDataWeights.z;
                default: return currentAnimationClipDataWeights.w;
            }
        }
    }

    public class GPUICrowdPrefab : GPUInstancerPrefab
    {
        [NonSerialized] public GPUICrowdAnimator crowdAnimator;

        public Transform GetInstanceTransform(bool forceNew = false)
        {
            return transform;
        }

        public void SetAnimationWeights(Vector4 animationWeights)
        {
            crowdAnimator.currentAnimationClipDataWeights = animationWeights;
        }
    }

    public class GPUICrowdManager : GPUInstancerPrefabManager
    {
        internal override void AddInstance(GPUInstancerPrefab prefabInstance)
        {
            GPUICrowdPrefab crowdInstance = prefabInstance as GPUICrowdPrefab;
            if (crowdInstance != null && prefabInstance.m_manager != this)
                crowdInstance.crowdAnimator = new GPUICrowdAnimator();
            base.AddInstance(prefabInstance);
        }

        void Update()
        {
            foreach (GPUInstancerPrefab prefabInstance in m_instances.ToArray())
            {
                GPUICrowdPrefab crowdInstance = prefabInstance as GPUICrowdPrefab;
                if (crowdInstance != null && crowdInstance.m_manager == this)
                    crowdInstance.crowdAnimator.Advance(crowdInstance, Time.deltaTime);
            }
        }
    }

    public static class GPUICrowdAPI
    {
        public static void StartAnimation(GPUICrowdPrefab crowdInstance, AnimationClip animationClip, float startTime = -1, float speed = 1, float transitionTime = 0)
        {
            crowdInstance.crowdAnimator.Start(crowdInstance, new Vector4(1f, 0f, 0f, 0f), new AnimationClip[] { animationClip, null, null, null },
                new float[] { startTime, 0f, 0f, 0f }, new float[] { speed, 1f, 1f, 1f }, transitionTime);
        }

        public static void StartBlend(GPUICrowdPrefab crowdInstance, Vector4 animationWeights, AnimationClip animationClip1, AnimationClip animationClip2, AnimationClip animationClip3 = null, AnimationClip animationClip4 = null, float[] animationTimes = null, float[] animationSpeeds = null, float transitionTime = 0)
        {
            crowdInstance.crowdAnimator.Start(crowdInstance, animationWeights, new AnimationClip[] { animationClip1, animationClip2, animationClip3, animationClip4 },
                animationTimes, animationSpeeds, transitionTime);
        }

        public static float GetAnimationTime(GPUICrowdPrefab crowdInstance, AnimationClip animationClip)
        {
            return crowdInstance.crowdAnimator.GetTime(animationClip);
        }
    }
}
