/*
 * Builds the crowd-animation prototypes and the agent prefabs while the scene is being set up.
 * BuildAgentAssets fixes the order: first the shared animation data and one prototype per
 * PrototypeType, then the ragdoll that every agent prefab points to, then the worker and its cart,
 * then the military assets. SetCrowdEvents runs later, once per scene, over the prototypes kept in
 * s_crowdPrototypes, and attaches the clips' events to that scene's AnimationEvents object. Every
 * agent prefab gets the same physics, pathfinding and animator parts and differs only by the
 * values in its AgentDef.
 */
using System;
using System.Collections.Generic;
using GPUInstancer;
using GPUInstancer.CrowdAnimations;
using Pathfinding;
using Pathfinding.RVO;
using UnityEngine;

namespace Host
{
    // Agents: the crowd-animation prototypes (one model per PrototypeType, the clips the animator looks up by
    // name and the events that carry work and combat hits), and the agent prefabs.
    public static partial class GameScene
    {
        // Clip name, length in seconds, and the animation event fired half-way through it.
        static readonly string[][] s_clips =
        {
            new[] { "stand", "2" }, new[] { "run", "0.8" }, new[] { "walk", "1" }, new[] { "combat_stand", "1" }, new[] { "move_backwards", "1" },
            new[] { "melee_attack_1", "1", "DoMeleeDamage" }, new[] { "melee_attack_2", "1", "DoMeleeDamage" }, new[] { "melee_attack_3", "1", "DoMeleeDamage" },
            new[] { "ranged_attack_1", "1", "ShotArrow" }, new[] { "ranged_attack_2", "1", "ShotArrow" }, new[] { "ranged_attack_3", "1", "ShotArrow" }, new[] { "ranged_attack_4", "1", "ShotArrow" }, new[] { "ranged_attack_5", "1", "ShotArrow" },
            new[] { "ranged_aim_1", "1" }, new[] { "ranged_aim_2", "1" }, new[] { "ranged_aim_3", "1" }, new[] { "ranged_aim_4", "1" }, new[] { "ranged_aim_5", "1" },
            new[] { "hit_axe", "1.2", "ChopTree" }, new[] { "hit_pickaxe", "1.2", "WorkerPickaxeHit" }, new[] { "hit_hammer", "1", "WorkerHammerHit" },
            new[] { "eat", "2" }, new[] { "sleep", "2" }, new[] { "go_to_sleep", "1.5", "AnimalGoToSleepAndAnim" }, new[] { "take_wheat", "1.5" },
            new[] { "fishing_idle", "2" }, new[] { "healing", "1.5" }, new[] { "run_shield_1", "0.8" }, new[] { "run_shield_2", "0.8" },
            new[] { "run_shield_3", "0.8" }, new[] { "worker_all_walk_cart", "1" },
        };
        /// <summary>
        /// Every clip gets this frame count, and every event fires on frame ClipFrames / 2, which
        /// is 15, so a 1 s attack hits at 0.5 s and a 1.2 s axe swing at 0.6 s.
        /// </summary>
        const int ClipFrames = 30;

        /// <summary>
        /// BuildCrowdPrototypes fills this list and SetCrowdEvents reads it, so events can only be
        /// attached after the prototypes are built.
        /// </summary>
        static readonly List<GPUICrowdPrototype> s_crowdPrototypes = new List<GPUICrowdPrototype>();

        static void BuildCrowdPrototypes()
        {
            // Clearing first keeps a rebuild from listing the prototypes twice.
            s_crowdPrototypes.Clear();
            // All prototypes share this one animation data asset, so each of them gets every clip
            // in s_clips.
            GPUICrowdAnimationData data = Asset<GPUICrowdAnimationData>("Crowd animations");
            foreach (string[] clip in s_clips)
            {
                AnimationClip c = new AnimationClip();
                c.name = clip[0];
                // Invariant culture makes "0.8" parse as 0.8 even where the system's decimal
                // separator is a comma.
                c.length = float.Parse(clip[1], System.Globalization.CultureInfo.InvariantCulture);
                data.clipDataList.Add(new GPUIAnimationClipData { animationClip = c, clipFrameCount = ClipFrames });
            }
            foreach (PrototypeType type in Enum.GetValues(typeof(PrototypeType)))
            {
                // The prefab and the prototype asset are named after the enum value, and
                // SetCrowdEvents later picks out the troll by that name.
                GameObject model = Prefab(type.ToString());
                GPUICrowdPrototype prototype = Asset<GPUICrowdPrototype>(type.ToString(), "prefabObject", model, "animationData", data);
                // The model links back to its prototype, so the prefab and the prototype point at
                // each other.
                Add<GPUICrowdPrefab>(model, "prefabPrototype", prototype);
                s_crowdPrototypes.Add(prototype);
            }
        }

        // The events call AnimationEvents on this scene's "AnimationEvents" object, so they are set per scene.
        static void SetCrowdEvents(GameObject animationEvents)
        {
            foreach (GPUICrowdPrototype prototype in s_crowdPrototypes)
            {
                // Clearing first makes each per-scene call replace the previous scene's event
                // targets instead of adding to them.
                prototype.animationEvents.Clear();
                bool troll = prototype.name == PrototypeType.troll.ToString();
                foreach (GPUIAnimationClipData data in prototype.animationData.clipDataList)
                {
                    // The clip data holds only the AnimationClip, so the event name is looked up
                    // again in s_clips by clip name.
                    string[] clip = Array.Find(s_clips, c => c[0] == data.animationClip.name);
                    // Entries with only a name and a length, such as "walk", carry no event.
                    if (clip.Length < 3) continue;
                    bool melee = clip[2] == "DoMeleeDamage";
                    // A troll's melee hit becomes DoSplashMeleeDamage and gets a second event,
                    // CreateTrollHitFX, on the same frame 15; every other clip keeps its own event
                    // name.
                    AddEvent(prototype, data.animationClip, ClipFrames / 2, animationEvents, troll && melee ? "DoSplashMeleeDamage" : clip[2]);
                    if (troll && melee) AddEvent(prototype, data.animationClip, ClipFrames / 2, animationEvents, "CreateTrollHitFX");
                }
            }
        }

        static void AddEvent(GPUICrowdPrototype prototype, AnimationClip clip, int frame, GameObject target, string method)
        {
            prototype.animationEvents.Add(new GPUIAnimationEvent { animationClip = clip, eventFrame = frame, target = target, methodName = method });
        }

        // ---- agent prefabs ----

        // The units' pace, which a squad's formation keeps too.
        const float MarchSpeed = 3f;

        /// <summary>
        /// Settings for one agent prefab. Fields left unset keep these defaults: a melee unit with
        /// 100 health, 10 damage and light armour that moves at MarchSpeed.
        /// </summary>
        sealed class AgentDef
        {
            public string name;
            public Type component;
            public AgentType type;
            public PrototypeType model;
            public Factions faction;
            public float health = 100f, speed = MarchSpeed, attackRadius = 1.5f, damage = 10f;
            public CombatType combat = CombatType.MELEE;
            public DamageType damageType = DamageType.NORMAL;
            public ArmorType armor = ArmorType.LIGHT;
        }

        /// <summary>
        /// Builds one agent prefab from def. The common children and components come first, then
        /// the def.component script, whose serialized fields are set by name after FillSerialized
        /// has given them starting values.
        /// </summary>
        static GameObject AgentPrefab(AgentDef def)
        {
            GameObject root = Prefab(def.name);
            // Orcs and neutrals both count as enemies for the layer, the tag and the choice of
            // arrow; every other faction counts as the player's.
            bool enemy = def.faction == Factions.ORCS || def.faction == Factions.NEUTRALS;
            root.layer = Layer(enemy ? Consts.LAYER_ENEMY : Consts.LAYER_PLAYER);
            root.tag = enemy ? Consts.TAG_ENEMY : Consts.TAG_PLAYER;
            Add<AudioSource>(Go("audio_source", root));
            Go("agent_selection", root);
            Go("rvo_status", root);
            GameObject arrowHolder = Go("arrow_pos_holder", root, new Vector3(0f, 1.5f, 0f));
            GameObject arrowPos = Go("arrow_pos", arrowHolder, new Vector3(0f, 0f, 0.5f));
            // A capsule 2 high and centred at 1 reaches from the feet at 0 to the head at 2; its
            // 0.4 radius matches the NavAI radius and m_baseRvoRadius.
            CapsuleCollider capsule = Add<CapsuleCollider>(root);
            capsule.radius = 0.4f;
            capsule.height = 2f;
            capsule.center = new Vector3(0f, 1f, 0f);
            // The seeker searches only the layered grid graph.
            Add<Seeker>(root).graphMask = Consts.LAYERED_GRID_GRAPH;
            Add<RVOController>(root);
            Add<Pathfinding.NavAI>(root, "radius", 0.4f, "maxSpeed", def.speed);
            Add<AgentAnimator>(root);
            BaseAgent agent = (BaseAgent)root.AddComponent(def.component);
            // The starting values go in first so that the Set call below overrides them.
            FillSerialized(agent, 0);
            // The localization id is the name in lower case with spaces turned into underscores,
            // so "Worker" gives "worker".
            Set(agent, "m_useGPUI", true, "m_prototypeType", def.model, "m_mainGraphType", GameGraphType.UNITS_GRAPH, "m_faction", def.faction,
                "m_baseHealth", def.health, "m_armorType", def.armor, "m_nameLocalizationId", def.name.ToLowerInvariant().Replace(' ', '_'),
                "m_onSelectedSFX", s_silence, "m_hpBarYOffset", 2.5f, "m_hpBarWidth", 1f, "m_combatSizeX", 0.8f, "m_combatSizeZ", 0.8f,
                "m_ragdollPrefab", s_ragdollPrefab);
            // Only Agent subtypes get combat data; any other BaseAgent stops after the common
            // fields.
            if (agent is Agent)
            {
                // Each prefab gets its own damage asset, and its stun damage is half the base
                // damage, so a damage of 5 gives 2.5.
                DamageDataSO damage = Asset<DamageDataSO>(def.name + " damage", "baseDamage", def.damage, "damageType", def.damageType,
                    "radius", 0.5f, "baseStunDamage", def.damage / 2f, "basePushForce", 1f, "ragdollPushForce", 10f);
                // Level stats run from the base health at level 1 to twice that at level 5, for
                // example 50 to 100 for the worker; the float health is cut to an int.
                Set(agent, "m_agentType", def.type, "m_moveSpeed", def.speed, "m_attackRadius", def.attackRadius, "m_combatType", def.combat,
                    "m_damageDataSO", damage, "m_arrowPos", arrowPos.transform, "m_arrowPosHolder", arrowHolder.transform,
                    "m_startMoveSFX", s_silence, "m_baseRvoRadius", 0.4f, "m_rvoRadiusInCombat", 0.5f,
                    "m_levelStats", Asset<AgentLvLStats>(def.name + " levels", "healthLvl1", (int)def.health, "healthMaxLvl", (int)(def.health * 2f),
                        "stunHealthLvl1", 50, "stunHealthMaxLvl", 100, "maxLvl", 5, "attackDelay", 1f));
                // Only ranged units get an arrow here, and enemies get the enemy arrow.
                if (def.combat == CombatType.RANGED) Set(agent, "m_arrowPrefab", enemy ? s_enemyArrowPrefab : s_arrowPrefab);
            }
            return root;
        }

        static GameObject s_arrowPrefab, s_ragdollPrefab;

        // The body a dead agent falls as: an animator for the last pose, a rigid body and a skinned mesh.
        static GameObject RagdollPrefab()
        {
            GameObject g = Prefab("Ragdoll");
            Add<Animator>(g);
            // The body sits 1 unit up, the same centre as an agent's capsule.
            GameObject body = Go("body", g, new Vector3(0f, 1f, 0f));
            Add<CapsuleCollider>(body);
            Add<Rigidbody>(body);
            Add<SkinnedMeshRenderer>(body).material = Mat("Body");
            Add<Ragdoll>(g);
            return g;
        }

        /// <summary>
        /// Order matters: the prototypes first, then the ragdoll that AgentPrefab reads, then the
        /// worker.
        /// </summary>
        static void BuildAgentAssets()
        {
            BuildCrowdPrototypes();
            s_ragdollPrefab = RagdollPrefab();
            // The worker has 50 health and 5 damage and keeps the melee default, so AgentPrefab
            // gives it no arrow prefab.
            s_workerPrefab = AgentPrefab(new AgentDef { name = "Worker", component = typeof(WorkerAgent), type = AgentType.WORKER, model = PrototypeType.man_worker, faction = Factions.PLAYER, health = 50f, damage = 5f });
            Set(s_workerPrefab.GetComponent<WorkerAgent>(), "m_hammerHitSFX", s_silence);
            // A negative amount per minute makes each worker use up food instead of adding it.
            Add<WorkerResourceModifier>(s_workerPrefab, "m_resourceType", ResourceType.FOOD, "m_sourceCatergory", ResourceSourceCategory.WORKERS_EATING,
                "m_baseAmmountPerMinute", -1f);
            Add<HungryMoodModifier>(s_workerPrefab, "m_moodType", MoodType.HUNGRY);
            Add<NoHomeMoodModifier>(s_workerPrefab, "m_moodType", MoodType.NO_HOME);
            // The cart gets wood, stone and gold children, which WorkerCart receives as its three
            // loads.
            s_workerCartPrefab = Prefab("Worker cart");
            Add<WorkerCart>(s_workerCartPrefab, "m_wood", Go("wood", s_workerCartPrefab, false), "m_stone", Go("stone", s_workerCartPrefab, false),
                "m_gold", Go("gold", s_workerCartPrefab, false));
            // The worker prefab already exists when the military assets are built, so its arrow is
            // assigned after them, below.
            BuildMilitaryAssets();
            // Hunters shoot the soldiers' arrows.
            Set(s_workerPrefab.GetComponent<WorkerAgent>(), "m_arrowPrefab", s_arrowPrefab);
        }
    }
}
