using System;
using System.Reflection;
using GPUInstancer.CrowdAnimations;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class AnimationEventTests
{
    static void Set(object target, string field, object value)
    {
        for (Type t = target.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            if (f != null)
            {
                f.SetValue(target, value);
                return;
            }
        }
        throw new ArgumentException(field);
    }

    [Fact]
    public void MeleeClipEventDealsTheAgentsMeleeDamageToItsEnemyAtTheEventFrame()
    {
        TestWorld.Fresh();
        new GameObject("Conditions").AddComponent<Conditions>().baseConditions = new BaseConditions { m_ALIVE = ScriptableObject.CreateInstance<Condition>() };
        new GameObject("AudioEventsManager").AddComponent<AudioEventsManager>();
        GameObject events = new GameObject("AnimationEvents");
        events.AddComponent<AnimationEvents>();

        // A 1 s melee clip baked at 30 frames, with DoMeleeDamage on frame 15 (0.5 s).
        GPUICrowdPrototype prototype = ScriptableObject.CreateInstance<GPUICrowdPrototype>();
        prototype.animationData = ScriptableObject.CreateInstance<GPUICrowdAnimationData>();
        foreach (string clipName in new[] { "melee_attack_1", "melee_attack_2" })
        {
            AnimationClip clip = new AnimationClip { name = clipName, length = 1f };
            prototype.animationData.clipDataList.Add(new GPUIAnimationClipData { animationClip = clip, clipFrameCount = 30 });
            prototype.animationEvents.Add(new GPUIAnimationEvent { animationClip = clip, eventFrame = 15, target = events, methodName = "DoMeleeDamage" });
        }
        GameObject model = Engine.MakePrefab(new GameObject(PrototypeType.enemy_axeman.ToString()));
        model.AddComponent<GPUICrowdPrefab>().prefabPrototype = prototype;
        prototype.prefabObject = model;
        new GameObject("GPUI Crowd Manager").AddComponent<GPUICrowdManager>().prototypeList.Add(prototype);

        GameObject targetObject = new GameObject("target");
        targetObject.SetActive(false);
        AliveObject target = targetObject.AddComponent<AliveObject>();
        Set(target, "m_baseHealth", 100f);
        Set(target, "m_needHealthbar", false);
        targetObject.SetActive(true);

        DamageDataSO meleeDamage = ScriptableObject.CreateInstance<DamageDataSO>();
        meleeDamage.damageType = DamageType.PURE;
        meleeDamage.baseDamage = 12f;

        // The Agent script stays disabled: its OnEnable/Update need the whole game scene.
        GameObject agentObject = new GameObject("orc");
        agentObject.SetActive(false);
        agentObject.AddComponent<AgentAnimator>();
        Agent agent = agentObject.AddComponent<Agent>();
        agent.enabled = false;
        Set(agent, "m_prototypeType", PrototypeType.enemy_axeman);
        Set(agent, "m_enemyObject", target);
        Set(agent, "m_myDamageDataSO", meleeDamage);
        agentObject.SetActive(true);
        agent.CreateModel();

        agent.MeleeAttackAnim();
        Engine.Step(20);
        Assert.Equal(100f, target.health);
        Engine.Step(10);
        Assert.Equal(88f, target.health);
    }
}
