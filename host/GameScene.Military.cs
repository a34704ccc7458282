using System.Collections.Generic;
using Pathfinding;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace Host
{
    // Soldiers, enemies, neutrals and their data: unit prefabs for the barracks, the night armies of
    // EnemyManager (line data and spawn rules), the wolf den, arrows and formations.
    public static partial class GameScene
    {
        static GameObject s_knightPrefab, s_spearmanPrefab, s_knight2hPrefab, s_archerPrefab;
        static List<GameObject> s_enemyPrefabs;
        static List<EnemyLineData> s_enemyLines;
        static List<EnemySpawnRules> s_enemyRules;
        static GameObject s_spawnEffectPrefab;

        static void BuildMilitaryAssets()
        {
            s_arrowPrefab = ArrowPrefab();
            s_formationPrefab = Prefab("Formation");
            Add<Seeker>(s_formationPrefab).graphMask = Consts.LAYERED_GRID_GRAPH;
            Add<NavAI>(s_formationPrefab);
            GameObject positions = Go("positions", s_formationPrefab, false);
            GameObject selection = Prefab("Agent selection");
            AudioSource march = Add<AudioSource>(s_formationPrefab);
            march.clip = Clip("March", 4f);
            Add<Formation>(s_formationPrefab, "m_audioSource", march, "m_agentsPositions", positions.transform,
                "m_agentSelection_prefab", selection, "rowSpace", 1.2f, "columnSpace", 1.2f);

            s_knightPrefab = Soldier("Knight", AgentType.KNIGHT, PrototypeType.knight, 150f, 15f, CombatType.MELEE, 20f, ArmorType.HEAVY);
            s_spearmanPrefab = Soldier("Spearman", AgentType.SPEARMAN, PrototypeType.spearman, 120f, 12f, CombatType.MELEE, 15f, ArmorType.MEDIUM);
            s_knight2hPrefab = Soldier("Two-handed knight", AgentType.KNIGTS2H, PrototypeType.knight2h, 160f, 25f, CombatType.MELEE, 30f, ArmorType.HEAVY);
            s_archerPrefab = Soldier("Archer", AgentType.ARCHER, PrototypeType.archer, 80f, 10f, CombatType.RANGED, 15f, ArmorType.LIGHT);
            s_startUnitPrefab = s_knightPrefab;
            s_agentPrefabs.AddRange(new[] { s_knightPrefab, s_spearmanPrefab, s_knight2hPrefab, s_archerPrefab });

            s_enemyPrefabs = new List<GameObject>
            {
                Enemy("Axeman", AgentType.AXEMAN, PrototypeType.enemy_axeman, 100f, 12f, CombatType.MELEE, ArmorType.LIGHT),
                Enemy("Shield axeman", AgentType.AXEMAN_SHIELD, PrototypeType.enemy_axeman_shield, 140f, 12f, CombatType.MELEE, ArmorType.MEDIUM),
                Enemy("Enemy archer", AgentType.ENEMY_ARCHER, PrototypeType.enemy_archer, 70f, 10f, CombatType.RANGED, ArmorType.LIGHT),
                Enemy("Enemy two-handed knight", AgentType.ENEMY_KNIGHT2H, PrototypeType.enemy_knight2h, 180f, 25f, CombatType.MELEE, ArmorType.HEAVY),
                Enemy("Troll", AgentType.TROLL, PrototypeType.troll, 600f, 40f, CombatType.MELEE, ArmorType.FORTIFIED),
                RamPrefab(),
            };
            s_enemyLines = new List<EnemyLineData>();
            s_enemyRules = new List<EnemySpawnRules>();
            EnemyData(AgentType.AXEMAN, 10, 0, 3, 5);
            EnemyData(AgentType.AXEMAN_SHIELD, 15, 60, 3, 5);
            EnemyData(AgentType.ENEMY_ARCHER, 12, 40, 3, 5);
            EnemyData(AgentType.ENEMY_KNIGHT2H, 25, 120, 2, 4);
            EnemyData(AgentType.TROLL, 80, 300, 1, 1);
            EnemyData(AgentType.RAM, 40, 200, 1, 2);
            Set(s_enemyLines[s_enemyLines.Count - 1], "m_maxSquadLineCount", 1, "m_canHaveFormation", true, "m_formationSize", new Vector2Int(4, 1));

            BuildNeutralsSpawn();
            BuildSpawnEffect();
            s_siegeKits = new List<GameObject> { SiegeKit("Trebuchet", SiegeType.TREBUCHET, 100f, 100f, 20f), SiegeKit("Ballista", SiegeType.BALLISTA, 60f, 60f, 0f) };
            BuildTowerSieges();
        }

        // The engines a tower carries: the model's "shot" clip lets the shell go half-way and loads the next one at its end;
        // the engine costs the kit's price, and a tenth of its gold a minute while it stands.
        static void BuildTowerSieges()
        {
            GameObject stone = Prefab("Trebuchet stone");
            Sphere(stone, 0.3f);
            Add<Rigidbody>(stone);
            Add<TrebuchetShell>(stone, "m_damageDataSO", Asset<DamageDataSO>("Trebuchet damage", "baseDamage", 80f, "damageType", DamageType.SIEGE, "radius", 3f), "m_hitSFX", s_silence);
            GameObject bolt = Prefab("Ballista bolt");
            Sphere(bolt, 0.2f);
            Add<Rigidbody>(bolt);
            GameObject trail = Go("trail", bolt);
            Add<TrailRenderer>(trail);
            Add<TrailDestroyer>(trail).enabled = false;
            Add<BallistaShell>(bolt, "m_damageDataSO", Asset<DamageDataSO>("Ballista damage", "baseDamage", 60f, "damageType", DamageType.PIERCING, "radius", 0.5f),
                "m_hitSFX", s_silence, "m_trailDestroyer", trail.GetComponent<TrailDestroyer>());
            s_towerSiegePrefabs.Add(TowerSiegePrefab(s_siegeKits[0], typeof(TowerTrebuchet), 8f, 35f, 5f, 20f, stone));
            s_towerSiegePrefabs.Add(TowerSiegePrefab(s_siegeKits[1], typeof(TowerBallista), 3f, 30f, 3f, 30f, bolt));
        }

        static GameObject TowerSiegePrefab(GameObject kit, System.Type component, float minRadius, float maxRadius, float reload, float speed, GameObject shell)
        {
            SiegeType type = kit.GetComponent<NotBuildedSiege>().type;
            GameObject g = Prefab("Tower " + type.ToString().ToLowerInvariant());
            g.layer = Layer(Consts.LAYER_PLAYER);
            g.tag = Consts.TAG_PLAYER;
            Add<AudioSource>(Go("audio_source", g));
            Go("agent_selection", g);
            CapsuleCollider capsule = Add<CapsuleCollider>(g);
            capsule.radius = 1f;
            capsule.height = 2f;
            capsule.center = new Vector3(0f, 1f, 0f);
            Add<Seeker>(g).graphMask = Consts.LAYERED_GRID_GRAPH;
            Add<Pathfinding.RVO.RVOController>(g);
            Add<NavAI>(g);
            Add<AgentAnimator>(g);
            Add<cakeslice.MaterialSwitcher>(g);
            Add<PriceHolder>(g, "m_price", kit.GetComponent<PriceHolder>().price);
            GameObject model = Go("model", g);
            Add<MeshRenderer>(model).sharedMaterial = Mat(type + " engine");
            AnimationClip shot = new AnimationClip { name = "shot", length = 1f };
            shot.events = new[] { new AnimationEvent { time = 0.5f, functionName = "Shot" }, new AnimationEvent { time = 1f, functionName = "IdleAnim" } };
            Animator animator = Add<Animator>(model);
            animator.runtimeAnimatorController = new RuntimeAnimatorController { animationClips = new[] { shot } };
            Add<TowerSiegeAnim>(model);
            GameObject arm = Go("base", model, new Vector3(0f, 1.5f, 0f));
            TowerSiege siege = (TowerSiege)g.AddComponent(component);
            FillSerialized(siege, 0);
            Set(siege, "m_useGPUI", false, "m_unityAnimator", animator, "m_faction", Factions.PLAYER, "m_type", type, "m_minRadius", minRadius,
                "m_maxRadius", maxRadius, "m_reloadTime", reload, "m_speed", speed, "m_angularSpeed", 90f, "m_stonePref", shell,
                "m_stone", Go("shell", arm, new Vector3(0f, 1.5f, 0f)), "m_cogwheel", Go("cogwheel", model), "m_shotSFX", s_silence,
                "m_baseHealth", 800f, "m_armorType", ArmorType.FORTIFIED, "m_nameLocalizationId", type.ToString().ToLowerInvariant(),
                "m_onSelectedSFX", s_silence, "m_hpBarYOffset", 3f, "m_hpBarWidth", 1.5f, "m_combatSizeX", 2f, "m_combatSizeZ", 2f);
            if (siege is TowerBallista)
                Set(siege, "m_base", arm, "m_shotPos", arm.transform.Find("shell"), "m_smallCogwheel", Go("small cogwheel", arm));
            Add<TrebuchetResourceModifier>(g, "m_resourceType", ResourceType.GOLD, "m_sourceCatergory", ResourceSourceCategory.MILITARY_SIEGE_SPENDING);
            return g;
        }

        static List<GameObject> s_siegeKits;

        // An engine as the workshop assembles it on a slot; its price sets the assembly time.
        static GameObject SiegeKit(string name, SiegeType type, float gold, float wood, float stone)
        {
            GameObject g = Prefab(name + " kit");
            Add<PriceHolder>(g, "m_price", Asset<PriceData>(name + " price", "m_gold", gold, "m_wood", wood, "m_stone", stone));
            Add<SelectableObject>(g);
            Add<BuildingProcess>(g);
            Add<NotBuildedSiege>(g, "m_type", type);
            return g;
        }

        // The workshop panel: a buy button per engine and a widget per build slot.
        static void SiegePanel(GameObject panel)
        {
            Add<CreateSiegeGUI>(panel);
            foreach (GameObject kit in s_siegeKits)
            {
                SiegeType type = kit.GetComponent<NotBuildedSiege>().type;
                GameObject g = Ui(kit.name.Replace(" kit", ""), panel);
                Img(g, "icon").material = Mat("Icon");
                Add<Button3D>(g, "renderOnMouseOver", false);
                CreateSiegeButtonGUI button = Add<CreateSiegeButtonGUI>(g, "m_siegeType", type, "m_descriptionID", type.ToString().ToLowerInvariant() + "_info");
                Engine.AddPersistentListener(Add<Button>(g).onClick, button, "BuySiege");
                Label(g, "Label", kit.name.Replace(" kit", ""));
            }
            for (int i = 0; i < 2; i++)
            {
                GameObject g = Ui("Place " + (i + 1), panel);
                GameObject engine = Ui("Engine", g, false);
                Img(engine, "icon").material = Mat("Icon");
                Add<Button3D>(engine, "renderOnMouseOver", false);
                Add<SiegePlaceGUI>(g, "m_icon", engine, "m_empty", Ui("Empty", g), "m_emptyBorder", Ui("Border", g, false), "m_progress", Ui("Progress", g).transform);
            }
        }

        // The tower panel's buttons: mount a trebuchet or a ballista the workshops have built, or take the engine off.
        static void TowerSiegeGridButtons(GameObject grid)
        {
            GridButton<AddTowerSiegeButton>(grid, "Mount trebuchet", "tower_trebuchet");
            Set(grid.transform.Find("Mount trebuchet").GetComponent<AddTowerSiegeButton>(), "m_type", SiegeType.TREBUCHET);
            GridButton<AddTowerSiegeButton>(grid, "Mount ballista", "tower_ballista");
            GridButton<RemoveTowerSiegeButton>(grid, "Remove engine", "remove_tower_siege");
        }

        static GameObject Soldier(string name, AgentType type, PrototypeType model, float health, float damage, CombatType combat, float gold, ArmorType armor)
        {
            GameObject g = AgentPrefab(new AgentDef { name = name, component = typeof(Agent), type = type, model = model, faction = Factions.PLAYER,
                health = health, damage = damage, combat = combat, armor = armor, attackRadius = combat == CombatType.RANGED ? 15f : 1.5f,
                damageType = combat == CombatType.RANGED ? DamageType.ARROW : DamageType.NORMAL });
            Add<PriceHolder>(g, "m_price", Asset<PriceData>(name + " price", "m_gold", gold, "m_wood", 0f, "m_stone", 0f));
            Add<AgentResourceModifier>(g, "m_resourceType", ResourceType.GOLD, "m_sourceCatergory", ResourceSourceCategory.MILITARY_TROOPS_SPENDING);
            Add<AgentLevelModifier>(g, "m_expForHit", 5f);
            Add<AgentLevelUpModifier>(g);
            return g;
        }

        static GameObject Enemy(string name, AgentType type, PrototypeType model, float health, float damage, CombatType combat, ArmorType armor)
        {
            return AgentPrefab(new AgentDef { name = name, component = typeof(Agent), type = type, model = model, faction = Factions.ORCS,
                health = health, damage = damage, combat = combat, armor = armor, speed = 2.5f, attackRadius = combat == CombatType.RANGED ? 14f : 1.5f,
                damageType = combat == CombatType.RANGED ? DamageType.ARROW : DamageType.NORMAL });
        }

        // The battering ram: four orcs push it from their places at its sides; its "attack" clip strikes half-way and ends the blow.
        static GameObject RamPrefab()
        {
            GameObject g = AgentPrefab(new AgentDef { name = "Ram", component = typeof(Ram), type = AgentType.RAM, model = PrototypeType.troll, faction = Factions.ORCS,
                health = 400f, damage = 60f, armor = ArmorType.FORTIFIED, speed = 1.5f, attackRadius = 2f });
            g.GetComponent<Seeker>().graphMask = Consts.TERRAIN_GRAPH;
            AnimationClip attack = new AnimationClip { name = "attack", length = 2f };
            attack.events = new[] { new AnimationEvent { time = 1f, functionName = "DoMeleeDamage" }, new AnimationEvent { time = 2f, functionName = "StopAttack" } };
            Animator animator = Add<Animator>(g);
            animator.runtimeAnimatorController = new RuntimeAnimatorController { animationClips = new[] { attack } };
            List<SiegeAgentPlace> places = new List<SiegeAgentPlace>();
            for (int i = 0; i < 4; i++)
            {
                places.Add(Add<SiegeAgentPlace>(Go("crew place " + (i + 1), g, new Vector3(i < 2 ? -1f : 1f, 0f, i % 2 == 0 ? 0.8f : -0.8f))));
            }
            Set(g.GetComponent<Ram>(), "m_useGPUI", false, "m_unityAnimator", animator, "m_places", places, "m_ramModel", Go("ram", g).transform,
                "m_slopePos1", Go("front", g, new Vector3(0f, 0f, 1.5f)).transform, "m_slopePos2", Go("back", g, new Vector3(0f, 0f, -1.5f)).transform,
                "m_wheels1", new List<Transform>(), "m_wheels2", new List<Transform>(), "m_combatSizeX", 2f, "m_combatSizeZ", 3f);
            return g;
        }

        static void EnemyData(AgentType type, int cost, int minDanger, int lineSize, int squads)
        {
            s_enemyRules.Add(Asset<EnemySpawnRules>(type + " rule", "type", type, "dangerCost", cost, "minWaveDanger", minDanger));
            s_enemyLines.Add(Asset<EnemyLineData>(type + " line", "m_enemyType", type, "m_minSquadLineSize", lineSize, "m_maxSquadLineSize", lineSize,
                "m_maxSquadLineCount", 2, "m_maxSquadsInLine", squads, "m_distBetweenSquads", 2f, "m_distBetweenAgents", 1f, "m_formationType", AgentType.AXEMAN));
        }

        static GameObject ArrowPrefab()
        {
            GameObject g = Prefab("Arrow");
            Sphere(g, 0.1f);
            GameObject holder = Go("arrow_holder", g);
            Add<TrailRenderer>(Go("fire_trail", holder, false));
            Add<ParticleSystem>(Go("fire", holder, false));
            Add<Arrow>(g, "m_trail", Add<TrailRenderer>(Go("trail", g)), "m_audioSource", Add<AudioSource>(g), "m_rotateToSpeed", holder.transform,
                "m_damageDataSO", Asset<DamageDataSO>("Arrow damage", "baseDamage", 10f, "damageType", DamageType.ARROW, "radius", 0.3f));
            return g;
        }

        static void BuildNeutralsSpawn()
        {
            GameObject wolf = AgentPrefab(new AgentDef { name = "Wolf", component = typeof(Neutral), type = AgentType.NEUTRAL_WOLF, model = PrototypeType.neutral_wolf,
                faction = Factions.NEUTRALS, health = 80f, damage = 8f, speed = 3.5f });
            GameObject boss = AgentPrefab(new AgentDef { name = "Wolf leader", component = typeof(Neutral), type = AgentType.NEUTRAL_WOLF_BOSS, model = PrototypeType.neutral_wolf_boss,
                faction = Factions.NEUTRALS, health = 250f, damage = 15f, speed = 3.5f });
            Set(boss.GetComponent<Neutral>(), "m_isBoss", true);
            s_agentPrefabs.AddRange(new[] { wolf, boss });
            BuildingDef den = Def(BuildingType.NEUTRAL_EASY, typeof(NeutralsSpawn), "Wolf den", BuildingCategory.MILITARY, 4f, 3f, 0f, 0f, 0f, 500,
                (root, building) =>
                {
                    Set(building, "m_neutralPref", wolf, "m_bossPref", boss, "m_faction", Factions.NEUTRALS, "m_spendResourcesForBuilding", false);
                    Add<BaseResource>(root, "m_type", ResourceType.NEUTRALS_EASY, "m_colliders", List<Collider>(Sphere(root, 4f)));
                }, BuildingLevelType.NEUTRAL_EASY_1);
            den.inMenu = false;
            s_neutralsSpawnPrefab = BuildingPrefab(den);
        }

        // The crystal that falls on the cell enemies come from; the army marches once it has landed.
        static void BuildSpawnEffect()
        {
            GameObject g = Prefab("Enemy spawn effect");
            GameObject crystal = Go("crystal", g, new Vector3(0f, 1f, 0f));
            Sphere(crystal, 0.3f);
            Add<Rigidbody>(crystal).isKinematic = true;
            EnemySpawnEffect effect = Add<EnemySpawnEffect>(g, "m_sparklings", Add<ParticleSystem>(Go("sparks", g)), "m_sparklings2", Add<ParticleSystem>(Go("sparks trail", g)),
                "m_fog", Add<ParticleSystem>(Go("fog", g)));
            GameObject burst = Prefab("Crystal burst");
            ParticleSystem particles = Add<ParticleSystem>(burst);
            ParticleSystem.MainModule main = particles.main;
            main.loop = false;
            Add<DestroyWhepPSStoped>(burst, "m_particles", List(particles));
            Set(effect, "m_core", Add<SpawnCrystal>(crystal, "m_destroyParticleSystem", burst, "m_crystalAnim", Add<Animator>(crystal), "m_enemySpawnEffect", effect));
            s_spawnEffectPrefab = g;
        }

        // The summon button and the spell it arms: the spell follows the mouse until a click calls the archers there.
        static GameObject SummonSpell(GameObject magic)
        {
            GameObject spell = Go("Summon ancient archers", null, false);
            Add<SummonAncientArchers>(spell, "m_archerPrefab", s_archerPrefab, "m_summonFX", s_fxPrefab);
            GameObject button = Btn(magic, "Summon spell", null, null);
            SummonSpellGUI gui = Add<SummonSpellGUI>(button, "m_spell", spell, "m_icon", Img(button, "Icon"), "m_progressBar", Img(button, "Recharge"));
            Engine.AddPersistentListener(button.GetComponent<Button>().onClick, gui, "CastSpell");
            return button;
        }

        // The invisible scouts EnemyManager sends to find walls for ladders and siege towers.
        static void BuildHiddenSiegeAgents(GameObject enemyManager)
        {
            foreach (string name in new[] { "Hidden siege tower agent", "Hidden siege ladder agent" })
            {
                GameObject g = Go(name, enemyManager, false);
                g.layer = Layer(Consts.LAYER_ENEMY);
                Add<AudioSource>(Go("audio_source", g));
                Go("agent_selection", g);
                Go("rvo_status", g);
                Add<CapsuleCollider>(g).isTrigger = true;
                Add<Seeker>(g).graphMask = Consts.LAYERED_GRID_GRAPH;
                Add<Pathfinding.RVO.RVOController>(g);
                Add<NavAI>(g, "radius", 0.4f, "maxSpeed", 3f);
                Add<AgentAnimator>(g);
                bool ladder = name.Contains("ladder");
                EnemyManagerAgent agent = Add<EnemyManagerAgent>(g, "m_useGPUI", false, "m_faction", Factions.ORCS, "m_agentType", ladder ? AgentType.LADDER : AgentType.SIEGE_TOWER,
                    "m_nearBuildingPositionType", ladder ? NearBuildingPositionType.LADDER : NearBuildingPositionType.SIEGE_TOWER, "m_baseHealth", 1f, "m_godMode", true,
                    "m_levelStats", Asset<AgentLvLStats>(name + " levels", "maxLvl", 1), "m_moveSpeed", 3f, "m_onSelectedSFX", s_silence, "m_startMoveSFX", s_silence);
                Set(enemyManager.GetComponent<EnemyManager>(), ladder ? "m_hidenSiegeLadderAgent" : "m_hidenSiegeTowerAgent", agent);
            }
        }
    }
}
