/*
 * Builds the military content in code: the player's soldiers and the orc enemies through
 * AgentPrefab, siege engines with their clips and crew places, arrows and shells with their damage
 * assets, the formation, the wolf den, the tower engines and the spawn crystal.
 * BuildMilitaryAssets first sets the physics layer rules, then fills the static prefab lists and
 * the enemy spawn data. EnemyData appends to s_enemyLines and s_enemyRules, and the Set calls
 * after some of its calls change the last line added, so the order of those calls matters.
 * s_siegeKits must exist before BuildTowerSieges and SiegePanel read it, and s_archerPrefab before
 * SummonSpell.
 */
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
        /// <summary>
        /// These hold the player soldier prefabs. The archer is read again by SummonSpell.
        /// </summary>
        static GameObject s_knightPrefab, s_spearmanPrefab, s_knight2hPrefab, s_archerPrefab;
        static List<GameObject> s_enemyPrefabs;
        /// <summary>
        /// The line data and the spawn rules are kept as parallel lists, one entry each per
        /// EnemyData call.
        /// </summary>
        static List<EnemyLineData> s_enemyLines;
        static List<EnemySpawnRules> s_enemyRules;
        static GameObject s_spawnEffectPrefab, s_enemyArrowPrefab;

        static void BuildMilitaryAssets()
        {
            // Each side's arrows fly on its units' layer, which the project's physics keep from touching itself:
            // an arrow passes through its own side's units.
            Engine.IgnoreLayerCollision(Layer(Consts.LAYER_PLAYER), Layer(Consts.LAYER_PLAYER));
            // The same rule as above applies to the enemy side.
            Engine.IgnoreLayerCollision(Layer(Consts.LAYER_ENEMY), Layer(Consts.LAYER_ENEMY));
            // Arrows (on their side's layer) and a catapult's stones (Default layer) hurt a building where they hit its
            // buildings_collision box (Arrow spares a friendly one there, CatapultaShell hurts no other): they pass the walls
            // layer's bodies and the graphs' obstacle and walkable boxes, there for the graphs' scans (a pushed unit lands on the
            // floor or a buildings_collision box); a lake's circles only shape the terrain.
            foreach (string side in new[] { Consts.LAYER_PLAYER, Consts.LAYER_ENEMY })
            {
                // Each side is cleared against four layers, which gives eight ignored pairs.
                foreach (string layer in new[] { Consts.LAYER_WALLS, Consts.LAYER_GRAPH_OBSTACLE, Consts.LAYER_GRAPH_WALKABLE, Consts.LAYER_TERRAIN_EDITORS })
                    Engine.IgnoreLayerCollision(Layer(side), Layer(layer));
            }
            Engine.IgnoreLayerCollision(Layer(Consts.LAYER_DEFAULT), Layer(Consts.LAYER_GRAPH_OBSTACLE));
            s_arrowPrefab = ArrowPrefab("Arrow", Consts.LAYER_PLAYER);
            s_enemyArrowPrefab = ArrowPrefab("Enemy arrow", Consts.LAYER_ENEMY);
            // The formation paths on the layered grid graph and moves at MarchSpeed.
            s_formationPrefab = Prefab("Formation");
            Add<Seeker>(s_formationPrefab).graphMask = Consts.LAYERED_GRID_GRAPH;
            Add<NavAI>(s_formationPrefab, "maxSpeed", MarchSpeed);
            // The positions child holds the agents' places; Formation receives its transform.
            GameObject positions = Go("positions", s_formationPrefab, false);
            GameObject selection = Prefab("Agent selection");
            AudioSource march = Add<AudioSource>(s_formationPrefab);
            // The march sound clip is created here.
            march.clip = Clip("March", 4f);
            // Rows and columns are spaced 1.2 units apart.
            Add<Formation>(s_formationPrefab, "m_audioSource", march, "m_agentsPositions", positions.transform,
                "m_agentSelection_prefab", selection, "rowSpace", 1.2f, "columnSpace", 1.2f);

            // The arguments are health, damage, combat type, gold price and armor. For example,
            // the knight has 150 health and 15 damage, and costs 20 gold.
            s_knightPrefab = Soldier("Knight", AgentType.KNIGHT, PrototypeType.knight, 150f, 15f, CombatType.MELEE, 20f, ArmorType.HEAVY);
            s_spearmanPrefab = Soldier("Spearman", AgentType.SPEARMAN, PrototypeType.spearman, 120f, 12f, CombatType.MELEE, 15f, ArmorType.MEDIUM);
            s_knight2hPrefab = Soldier("Two-handed knight", AgentType.KNIGTS2H, PrototypeType.knight2h, 160f, 25f, CombatType.MELEE, 30f, ArmorType.HEAVY);
            s_archerPrefab = Soldier("Archer", AgentType.ARCHER, PrototypeType.archer, 80f, 10f, CombatType.RANGED, 15f, ArmorType.LIGHT);
            // The knight also serves as the start unit.
            s_startUnitPrefab = s_knightPrefab;
            s_agentPrefabs.AddRange(new[] { s_knightPrefab, s_spearmanPrefab, s_knight2hPrefab, s_archerPrefab });

            // The ram, the catapult, the ladder and the siege tower come from their own builders
            // but share this list with the foot enemies.
            s_enemyPrefabs = new List<GameObject>
            {
                Enemy("Axeman", AgentType.AXEMAN, PrototypeType.enemy_axeman, 100f, 12f, CombatType.MELEE, ArmorType.LIGHT),
                Enemy("Shield axeman", AgentType.AXEMAN_SHIELD, PrototypeType.enemy_axeman_shield, 140f, 12f, CombatType.MELEE, ArmorType.MEDIUM),
                Enemy("Enemy archer", AgentType.ENEMY_ARCHER, PrototypeType.enemy_archer, 70f, 10f, CombatType.RANGED, ArmorType.LIGHT),
                Enemy("Enemy two-handed knight", AgentType.ENEMY_KNIGHT2H, PrototypeType.enemy_knight2h, 180f, 25f, CombatType.MELEE, ArmorType.HEAVY),
                Enemy("Troll", AgentType.TROLL, PrototypeType.troll, 600f, 40f, CombatType.MELEE, ArmorType.FORTIFIED),
                RamPrefab(),
                CatapultPrefab(),
                LadderPrefab("Siege ladder", typeof(SiegeLadder), AgentType.LADDER, 150f, 2, 3f),
                LadderPrefab("Siege tower", typeof(SiegeTower), AgentType.SIEGE_TOWER, 800f, 4, 4f),
            };
            s_enemyLines = new List<EnemyLineData>();
            s_enemyRules = new List<EnemySpawnRules>();
            // The arguments are danger cost, the wave's minimum danger, line size and squads per
            // line. For example, axemen cost 10 and can appear from danger 0 in lines of 3, with
            // up to 5 squads; a troll costs 80 and needs danger 300.
            EnemyData(AgentType.AXEMAN, 10, 0, 3, 5);
            EnemyData(AgentType.AXEMAN_SHIELD, 15, 60, 3, 5);
            EnemyData(AgentType.ENEMY_ARCHER, 12, 40, 3, 5);
            EnemyData(AgentType.ENEMY_KNIGHT2H, 25, 120, 2, 4);
            EnemyData(AgentType.TROLL, 80, 300, 1, 1);
            EnemyData(AgentType.RAM, 25, 130, 1, 2);
            // This changes the ram's line just added: at most one line, in a 4 by 1 formation.
            Set(s_enemyLines[s_enemyLines.Count - 1], "m_maxSquadLineCount", 1, "m_canHaveFormation", true, "m_formationSize", new Vector2Int(4, 1));
            EnemyData(AgentType.CATAPULT, 30, 130, 1, 2);
            Set(s_enemyLines[s_enemyLines.Count - 1], "m_maxSquadLineCount", 1, "m_canHaveFormation", true, "m_formationSize", new Vector2Int(4, 1));
            EnemyData(AgentType.LADDER, 10, 60, 1, 3);
            Set(s_enemyLines[s_enemyLines.Count - 1], "m_maxSquadLineCount", 1, "m_canHaveFormation", true, "m_formationSize", new Vector2Int(4, 1));
            EnemyData(AgentType.SIEGE_TOWER, 30, 130, 1, 1);
            // The siege tower's formation is 4 by 2, unlike the 4 by 1 of the other engines.
            Set(s_enemyLines[s_enemyLines.Count - 1], "m_maxSquadLineCount", 1, "m_canHaveFormation", true, "m_formationSize", new Vector2Int(4, 2));

            BuildNeutralsSpawn();
            BuildSpawnEffect();
            // The kits are priced in gold, wood and stone; the trebuchet costs 100, 100 and 20,
            // and the ballista 60, 60 and 0. BuildTowerSieges relies on the trebuchet being index
            // 0 and the ballista index 1.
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
            // The trebuchet stone deals 80 siege damage within a 3-unit radius.
            Add<TrebuchetShell>(stone, "m_damageDataSO", Asset<DamageDataSO>("Trebuchet damage", "baseDamage", 80f, "damageType", DamageType.SIEGE, "radius", 3f), "m_hitSFX", s_silence);
            GameObject bolt = Prefab("Ballista bolt");
            Sphere(bolt, 0.2f);
            Add<Rigidbody>(bolt);
            GameObject trail = Go("trail", bolt);
            Add<TrailRenderer>(trail);
            // The trail destroyer starts disabled, so the trail is not removed while the bolt
            // flies.
            Add<TrailDestroyer>(trail).enabled = false;
            // The ballista bolt deals 60 piercing damage within a 0.5-unit radius.
            Add<BallistaShell>(bolt, "m_damageDataSO", Asset<DamageDataSO>("Ballista damage", "baseDamage", 60f, "damageType", DamageType.PIERCING, "radius", 0.5f),
                "m_hitSFX", s_silence, "m_trailDestroyer", trail.GetComponent<TrailDestroyer>());
            // The numbers are minimum range, maximum range, reload time and shell speed. For
            // example, the trebuchet fires from 8 to 35 units, every 5 seconds, at speed 20.
            s_towerSiegePrefabs.Add(TowerSiegePrefab(s_siegeKits[0], typeof(TowerTrebuchet), 8f, 35f, 5f, 20f, stone));
            s_towerSiegePrefabs.Add(TowerSiegePrefab(s_siegeKits[1], typeof(TowerBallista), 3f, 30f, 3f, 30f, bolt));
        }

        static GameObject TowerSiegePrefab(GameObject kit, System.Type component, float minRadius, float maxRadius, float reload, float speed, GameObject shell)
        {
            // The type comes from the kit, so the tower engine and the workshop kit always agree.
            SiegeType type = kit.GetComponent<NotBuildedSiege>().type;
            GameObject g = Prefab("Tower " + type.ToString().ToLowerInvariant());
            g.layer = Layer(Consts.LAYER_PLAYER);
            g.tag = Consts.TAG_PLAYER;
            Add<AudioSource>(Go("audio_source", g));
            Go("agent_selection", g);
            // A capsule of height 2 centered at y 1 spans the ground up to 2 units.
            CapsuleCollider capsule = Add<CapsuleCollider>(g);
            capsule.radius = 1f;
            capsule.height = 2f;
            capsule.center = new Vector3(0f, 1f, 0f);
            Add<Seeker>(g).graphMask = Consts.LAYERED_GRID_GRAPH;
            Add<Pathfinding.RVO.RVOController>(g);
            Add<NavAI>(g);
            Add<AgentAnimator>(g);
            Add<cakeslice.MaterialSwitcher>(g);
            // The tower engine reuses the kit's PriceData as its price.
            Add<PriceHolder>(g, "m_price", kit.GetComponent<PriceHolder>().price);
            GameObject model = Go("model", g);
            Add<MeshRenderer>(model).sharedMaterial = Mat(type + " engine");
            AnimationClip shot = new AnimationClip { name = "shot", length = 1f };
            shot.events = new[] { new AnimationEvent { time = 0.5f, functionName = "Shot" }, new AnimationEvent { time = 1f, functionName = "IdleAnim" } };
            Animator animator = Add<Animator>(model);
            animator.runtimeAnimatorController = new RuntimeAnimatorController { animationClips = new[] { shot } };
            // Animation events call methods on components of the Animator's own object, so Shot
            // and IdleAnim are received by components on model, such as TowerSiegeAnim.
            Add<TowerSiegeAnim>(model);
            GameObject arm = Go("base", model, new Vector3(0f, 1.5f, 0f));
            // AddComponent takes the given type, which must derive from TowerSiege or the cast
            // throws InvalidCastException.
            TowerSiege siege = (TowerSiege)g.AddComponent(component);
            FillSerialized(siege, 0);
            // Every tower engine has 800 health and fortified armor; it turns at 90 and shows its
            // health bar 3 units up.
            Set(siege, "m_useGPUI", false, "m_unityAnimator", animator, "m_faction", Factions.PLAYER, "m_type", type, "m_minRadius", minRadius,
                "m_maxRadius", maxRadius, "m_reloadTime", reload, "m_speed", speed, "m_angularSpeed", 90f, "m_stonePref", shell,
                "m_stone", Go("shell", arm, new Vector3(0f, 1.5f, 0f)), "m_cogwheel", Go("cogwheel", model), "m_shotSFX", s_silence,
                "m_baseHealth", 800f, "m_armorType", ArmorType.FORTIFIED, "m_nameLocalizationId", type.ToString().ToLowerInvariant(),
                "m_onSelectedSFX", s_silence, "m_hpBarYOffset", 3f, "m_hpBarWidth", 1.5f, "m_combatSizeX", 2f, "m_combatSizeZ", 2f);
            if (siege is TowerBallista)
                Set(siege, "m_base", arm, "m_shotPos", arm.transform.Find("shell"), "m_smallCogwheel", Go("small cogwheel", arm));
            // A standing engine takes its upkeep in gold, counted as military siege spending.
            Add<TrebuchetResourceModifier>(g, "m_resourceType", ResourceType.GOLD, "m_sourceCatergory", ResourceSourceCategory.MILITARY_SIEGE_SPENDING);
            return g;
        }

        static List<GameObject> s_siegeKits;

        // An engine as the workshop assembles it on a slot; its price sets the assembly time.
        static GameObject SiegeKit(string name, SiegeType type, float gold, float wood, float stone)
        {
            GameObject g = Prefab(name + " kit");
            // The price asset is named after the engine, for example "Trebuchet price".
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
                // The button's name drops the " kit" suffix; for example, "Trebuchet kit" becomes
                // "Trebuchet", and its description id is "trebuchet_info".
                GameObject g = Ui(kit.name.Replace(" kit", ""), panel);
                Img(g, "icon").material = Mat("Icon");
                Add<Button3D>(g, "renderOnMouseOver", false);
                CreateSiegeButtonGUI button = Add<CreateSiegeButtonGUI>(g, "m_siegeType", type, "m_descriptionID", type.ToString().ToLowerInvariant() + "_info");
                // A click calls BuySiege on that button's own component.
                Engine.AddPersistentListener(Add<Button>(g).onClick, button, "BuySiege");
                Label(g, "Label", kit.name.Replace(" kit", ""));
            }
            // The workshop always shows exactly two build slots.
            for (int i = 0; i < 2; i++)
            {
                GameObject g = Ui("Place " + (i + 1), panel);
                GameObject engine = Ui("Engine", g, false);
                Img(engine, "icon").material = Mat("Icon");
                Add<Button3D>(engine, "renderOnMouseOver", false);
                // Each slot keeps its engine icon, its empty state, its border and its progress
                // transform.
                Add<SiegePlaceGUI>(g, "m_icon", engine, "m_empty", Ui("Empty", g), "m_emptyBorder", Ui("Border", g, false), "m_progress", Ui("Progress", g).transform);
            }
        }

        // The tower panel's buttons: mount a trebuchet or a ballista the workshops have built, or take the engine off.
        static void TowerSiegeGridButtons(GameObject grid)
        {
            GridButton<AddTowerSiegeButton>(grid, "Mount trebuchet", "tower_trebuchet");
            // This sets the mount-trebuchet button's m_type to TREBUCHET.
            Set(grid.transform.Find("Mount trebuchet").GetComponent<AddTowerSiegeButton>(), "m_type", SiegeType.TREBUCHET);
            GridButton<AddTowerSiegeButton>(grid, "Mount ballista", "tower_ballista");
            GridButton<RemoveTowerSiegeButton>(grid, "Remove engine", "remove_tower_siege");
        }

        static GameObject Soldier(string name, AgentType type, PrototypeType model, float health, float damage, CombatType combat, float gold, ArmorType armor)
        {
            // Ranged soldiers reach 15 units and deal arrow damage; melee ones reach 1.5 and deal
            // normal damage.
            GameObject g = AgentPrefab(new AgentDef { name = name, component = typeof(Agent), type = type, model = model, faction = Factions.PLAYER,
                health = health, damage = damage, combat = combat, armor = armor, attackRadius = combat == CombatType.RANGED ? 15f : 1.5f,
                damageType = combat == CombatType.RANGED ? DamageType.ARROW : DamageType.NORMAL });
            // Soldiers cost only gold; their wood and stone prices are zero.
            Add<PriceHolder>(g, "m_price", Asset<PriceData>(name + " price", "m_gold", gold, "m_wood", 0f, "m_stone", 0f));
            Add<AgentResourceModifier>(g, "m_resourceType", ResourceType.GOLD, "m_sourceCatergory", ResourceSourceCategory.MILITARY_TROOPS_SPENDING);
            // Each hit a soldier lands gives it 5 experience.
            Add<AgentLevelModifier>(g, "m_expForHit", 5f);
            Add<AgentLevelUpModifier>(g);
            return g;
        }

        static GameObject Enemy(string name, AgentType type, PrototypeType model, float health, float damage, CombatType combat, ArmorType armor)
        {
            // Enemies move at 2.5 and have no price; ranged enemies reach 14 units, one less than
            // the player's archers.
            return AgentPrefab(new AgentDef { name = name, component = typeof(Agent), type = type, model = model, faction = Factions.ORCS,
                health = health, damage = damage, combat = combat, armor = armor, speed = 2.5f, attackRadius = combat == CombatType.RANGED ? 14f : 1.5f,
                damageType = combat == CombatType.RANGED ? DamageType.ARROW : DamageType.NORMAL });
        }

        // The battering ram: four orcs push it from their places at its sides; its "attack" clip strikes half-way and ends the blow.
        // Its reach (3 m) covers the 1.5 m from its spot beside a building's near positions to the building's side.
        static GameObject RamPrefab()
        {
            // The clip is 2 seconds long, with DoMeleeDamage at 1 and StopAttack at 2. The ram has
            // 400 health, 60 damage and a crew of 4.
            Ram ram = (Ram)SiegeEngine(new AgentDef { name = "Ram", component = typeof(Ram), type = AgentType.RAM, model = PrototypeType.troll, faction = Factions.ORCS,
                health = 400f, damage = 60f, armor = ArmorType.FORTIFIED, speed = 2f, attackRadius = 3f }, 4, AnimClip("attack", 2f, 1f, "DoMeleeDamage", 2f, "StopAttack"));
            // The two slope points sit 1.5 units ahead of and behind the ram's center.
            Set(ram, "m_ramModel", Go("ram", ram.gameObject).transform,
                "m_slopePos1", Go("front", ram.gameObject, new Vector3(0f, 0f, 1.5f)).transform, "m_slopePos2", Go("back", ram.gameObject, new Vector3(0f, 0f, -1.5f)).transform);
            return ram.gameObject;
        }

        // The catapult: its "attack" clip throws the stone half-way (DoRangeAttack) and reloads at the end; the shell hurts what it lands on.
        static GameObject CatapultPrefab()
        {
            Catapult catapult = (Catapult)SiegeEngine(new AgentDef { name = "Catapult", component = typeof(Catapult), type = AgentType.CATAPULT, model = PrototypeType.troll,
                faction = Factions.ORCS, health = 300f, damage = 50f, combat = CombatType.RANGED, damageType = DamageType.SIEGE, armor = ArmorType.FORTIFIED, speed = 2f,
                attackRadius = 30f }, 4, AnimClip("attack", 2f, 1f, "DoRangeAttack", 2f, "StopAttack"));
            GameObject shell = Prefab("Catapult shell");
            // The shell's sphere is made with the false flag, unlike the trebuchet and ballista
            // shells.
            Sphere(shell, 0.3f, false);
            Add<Rigidbody>(shell);
            GameObject trail = Go("trail", shell);
            Add<TrailRenderer>(trail);
            Add<TrailDestroyer>(trail).enabled = false;
            Add<CatapultaShell>(shell, "m_hitSFX", s_silence, "m_trailDestroyer", trail.GetComponent<TrailDestroyer>(),
                "m_damageDataSO", Asset<DamageDataSO>("Catapult shell damage", "baseDamage", 50f, "damageType", DamageType.SIEGE, "radius", 5f));
            Set(catapult, "m_stone", Go("stone", catapult.gameObject, new Vector3(0f, 3f, -1f)), "m_shotSFX", s_silence, "m_arrowPrefab", shell);
            // The catapult's m_damageRadius is 5, the same as its shell's damage radius.
            catapult.m_damageRadius = 5f;
            return catapult.gameObject;
        }

        // Ladders and siege towers: pushed to a wall, the "nearWall" clip leans them on it and its end rebuilds the graph around them,
        // so the link from their foot to their top and their climbing positions join the wall walk.
        static GameObject LadderPrefab(string name, System.Type component, AgentType type, float health, int crew, float height)
        {
            SiegeLadderBase ladder = (SiegeLadderBase)SiegeEngine(new AgentDef { name = name, component = component, type = type, model = PrototypeType.troll,
                faction = Factions.ORCS, health = health, damage = 0f, armor = ArmorType.FORTIFIED, speed = 2f, attackRadius = 2f }, crew, AnimClip("nearWall", 1f, 1f, "NearWallAnimationEnded"));
            GameObject g = ladder.gameObject;
            GameObject updater = Prefab(name + " graph updater");
            Add<GraphUpdater>(updater);
            // The same 1 by 0.1 by 2 box appears on both walkable layers, centered at y 0.05 so
            // its bottom lies on the ground.
            GameObject walkable = Go("graph_walkable", g);
            walkable.layer = Layer(Consts.LAYER_GRAPH_WALKABLE);
            BoxCollider ground = Add<BoxCollider>(walkable);
            ground.size = new Vector3(1f, 0.1f, 2f);
            ground.center = new Vector3(0f, 0.05f, 0f);
            GameObject agentWalkable = Go("agent_walkable", g);
            agentWalkable.layer = Layer(Consts.LAYER_AGENT_WALKABLE);
            BoxCollider step = Add<BoxCollider>(agentWalkable);
            step.size = ground.size;
            step.center = ground.center;
            // For the 3-unit ladder the top is at (0, 3, 2); for the 4-unit tower it is at (0, 4,
            // 2).
            GameObject top = Go("top", g, new Vector3(0f, height, 2f));
            NodeLinkSiegeLadder link = Add<NodeLinkSiegeLadder>(Go("link", g, new Vector3(0f, 0f, -0.5f)));
            link.end = top.transform;
            // The link starts inactive.
            link.gameObject.SetActive(false);
            CharacterWallPosition foot = LadderPosition(g, "foot position", new Vector3(0f, 0f, -0.5f));
            CharacterWallPosition upper = LadderPosition(g, "top position", top.transform.localPosition);
            // The foot and the top list each other, so paths between them go both ways.
            Set(foot, "m_connections", List(upper));
            Set(upper, "m_connections", List(foot));
            // Only the top position connects with the wall. The rebuild box grows with height: 3
            // by 5 by 5 for the ladder and 3 by 6 by 5 for the tower, offset 1 unit forward.
            Set(ladder, "m_graphUpdater_prefab", updater, "m_graphWalkable", walkable, "m_agentWalkable", agentWalkable, "m_links", List(link),
                "m_positions", List(foot, upper), "m_positionsConnectedWithWall", List(upper),
                "m_graphRebuildSize", new Vector3(3f, height + 2f, 5f), "m_graphRebuildOffset", new Vector3(0f, 0f, 1f));
            return g;
        }

        // A place on the ladder for the wall walk's paths; only orcs use it.
        static CharacterWallPosition LadderPosition(GameObject ladder, string name, Vector3 at)
        {
            GameObject g = Go(name, ladder, at);
            // Each position shows an indicator with reach and no-reach materials, is marked as on
            // a ladder, and is closed to the player.
            return Add<CharacterWallPosition>(g, "m_indicator", Add<MeshRenderer>(Go("indicator", g)), "materialCanReach", Mat("Can reach"),
                "materialCanNotReach", Mat("Can not reach"), "m_isOnLadder", true, "m_canBeUsedByPlayer", false);
        }

        // An engine the orcs push: it runs on the terrain graph, its Unity animator plays the given clips, its crew stands at places on its sides.
        static SiegeBase SiegeEngine(AgentDef def, int crew, params AnimationClip[] clips)
        {
            GameObject g = AgentPrefab(def);
            // Engines path on the terrain graph, while the formation and the tower engines use the
            // layered grid graph.
            g.GetComponent<Seeker>().graphMask = Consts.TERRAIN_GRAPH;
            Animator animator = Add<Animator>(g);
            animator.runtimeAnimatorController = new RuntimeAnimatorController { animationClips = clips };
            List<SiegeAgentPlace> places = new List<SiegeAgentPlace>();
            for (int i = 0; i < crew; i++)
            {
                // The places alternate sides and fill the front pair first: (-1, 0, 0.8), (1, 0,
                // 0.8), (-1, 0, -0.8), (1, 0, -0.8). A crew of 2 uses only the front pair, and a
                // fifth place would repeat the third one's spot.
                places.Add(Add<SiegeAgentPlace>(Go("crew place " + (i + 1), g, new Vector3(i % 2 == 0 ? -1f : 1f, 0f, i < 2 ? 0.8f : -0.8f))));
            }
            // This is null unless def.component derives from SiegeBase, so every caller passes a
            // siege type.
            SiegeBase siege = g.GetComponent<SiegeBase>();
            Set(siege, "m_useGPUI", false, "m_unityAnimator", animator, "m_places", places,
                "m_wheels1", new List<Transform>(), "m_wheels2", new List<Transform>(), "m_combatSizeX", 2f, "m_combatSizeZ", 3f);
            return siege;
        }

        // A clip of the given length with events: pairs of time and method name.
        static AnimationClip AnimClip(string name, float length, params object[] events)
        {
            // An odd number of arguments drops the last one. Each time must be a boxed float,
            // since passing the int 1 instead of 1f throws InvalidCastException. For example, (1f,
            // "Shot", 2f, "End") gives two events.
            AnimationEvent[] list = new AnimationEvent[events.Length / 2];
            for (int i = 0; i < list.Length; i++) list[i] = new AnimationEvent { time = (float)events[2 * i], functionName = (string)events[2 * i + 1] };
            return new AnimationClip { name = name, length = length, events = list };
        }

        static void EnemyData(AgentType type, int cost, int minDanger, int lineSize, int squads)
        {
            // The rule asset is named after the type, for example "AXEMAN rule".
            s_enemyRules.Add(Asset<EnemySpawnRules>(type + " rule", "type", type, "dangerCost", cost, "minWaveDanger", minDanger));
            // The minimum and maximum line sizes are equal. By default a type has up to 2 lines,
            // squads 2 units apart and agents 1 apart, and every line uses the AXEMAN formation
            // type.
            s_enemyLines.Add(Asset<EnemyLineData>(type + " line", "m_enemyType", type, "m_minSquadLineSize", lineSize, "m_maxSquadLineSize", lineSize,
                "m_maxSquadLineCount", 2, "m_maxSquadsInLine", squads, "m_distBetweenSquads", 2f, "m_distBetweenAgents", 1f, "m_formationType", AgentType.AXEMAN));
        }

        static GameObject ArrowPrefab(string name, string layer)
        {
            GameObject g = Prefab(name);
            // The arrow takes its side's layer, so the collision rules above decide what it can
            // hit.
            g.layer = Layer(layer);
            Sphere(g, 0.1f);
            GameObject holder = Go("arrow_holder", g);
            // The fire trail and the fire particles start inactive under the holder that turns the
            // arrow toward its speed.
            Add<TrailRenderer>(Go("fire_trail", holder, false));
            Add<ParticleSystem>(Go("fire", holder, false));
            Add<Arrow>(g, "m_trail", Add<TrailRenderer>(Go("trail", g)), "m_audioSource", Add<AudioSource>(g), "m_rotateToSpeed", holder.transform,
                "m_damageDataSO", Asset<DamageDataSO>(name + " damage", "baseDamage", 10f, "damageType", DamageType.ARROW, "radius", 0.3f));
            return g;
        }

        static void BuildNeutralsSpawn()
        {
            GameObject wolf = AgentPrefab(new AgentDef { name = "Wolf", component = typeof(Neutral), type = AgentType.NEUTRAL_WOLF, model = PrototypeType.neutral_wolf,
                faction = Factions.NEUTRALS, health = 80f, damage = 8f, speed = 3.5f });
            GameObject boss = AgentPrefab(new AgentDef { name = "Wolf leader", component = typeof(Neutral), type = AgentType.NEUTRAL_WOLF_BOSS, model = PrototypeType.neutral_wolf_boss,
                faction = Factions.NEUTRALS, health = 250f, damage = 15f, speed = 3.5f });
            // Only the leader is marked as a boss; both wolves are added to s_agentPrefabs.
            Set(boss.GetComponent<Neutral>(), "m_isBoss", true);
            s_agentPrefabs.AddRange(new[] { wolf, boss });
            BuildingDef den = Def(BuildingType.NEUTRAL_EASY, typeof(NeutralsSpawn), "Wolf den", BuildingCategory.MILITARY, 4f, 3f, 0f, 0f, 0f, 500,
                (root, building) =>
                {
                    Set(building, "m_neutralPref", wolf, "m_bossPref", boss, "m_faction", Factions.NEUTRALS, "m_spendResourcesForBuilding", false);
                    // The den counts as an easy neutrals resource inside a 4-unit sphere collider
                    // on its root.
                    Add<BaseResource>(root, "m_type", ResourceType.NEUTRALS_EASY, "m_colliders", List<Collider>(Sphere(root, 4f)));
                }, BuildingLevelType.NEUTRAL_EASY_1);
            // The den is kept out of the build menu, and its prefab is kept in
            // s_neutralsSpawnPrefab.
            den.inMenu = false;
            s_neutralsSpawnPrefab = BuildingPrefab(den);
        }

        // The crystal that falls on the cell enemies come from; the army marches once it has landed.
        static void BuildSpawnEffect()
        {
            GameObject g = Prefab("Enemy spawn effect");
            GameObject crystal = Go("crystal", g, new Vector3(0f, 1f, 0f));
            Sphere(crystal, 0.3f);
            // The crystal is kinematic, so physics does not move it.
            Add<Rigidbody>(crystal).isKinematic = true;
            EnemySpawnEffect effect = Add<EnemySpawnEffect>(g, "m_sparklings", Add<ParticleSystem>(Go("sparks", g)), "m_sparklings2", Add<ParticleSystem>(Go("sparks trail", g)),
                "m_fog", Add<ParticleSystem>(Go("fog", g)));
            GameObject burst = Prefab("Crystal burst");
            ParticleSystem particles = Add<ParticleSystem>(burst);
            ParticleSystem.MainModule main = particles.main;
            // The burst plays once, and DestroyWhepPSStoped watches it through its particle list.
            main.loop = false;
            Add<DestroyWhepPSStoped>(burst, "m_particles", List(particles));
            // The crystal and the effect reference each other: the effect holds it as m_core, and
            // it holds the effect.
            Set(effect, "m_core", Add<SpawnCrystal>(crystal, "m_destroyParticleSystem", burst, "m_crystalAnim", Add<Animator>(crystal), "m_enemySpawnEffect", effect));
            s_spawnEffectPrefab = g;
        }

        // The summon button and the spell it arms: the spell follows the mouse until a click calls the archers there.
        static GameObject SummonSpell(GameObject magic)
        {
            // The spell object has no parent and is created with the false flag; SummonSpellGUI
            // receives it as m_spell.
            GameObject spell = Go("Summon ancient archers", null, false);
            Add<SummonAncientArchers>(spell, "m_archerPrefab", s_archerPrefab, "m_summonFX", s_fxPrefab);
            GameObject button = Btn(magic, "Summon spell", null, null);
            SummonSpellGUI gui = Add<SummonSpellGUI>(button, "m_spell", spell, "m_icon", Img(button, "Icon"), "m_progressBar", Img(button, "Recharge"));
            // A click calls CastSpell on the button's SummonSpellGUI.
            Engine.AddPersistentListener(button.GetComponent<Button>().onClick, gui, "CastSpell");
            return button;
        }

        // The invisible scouts EnemyManager sends to find walls for ladders and siege towers.
        static void BuildHiddenSiegeAgents(GameObject enemyManager)
        {
            foreach (string name in new[] { "Hidden siege tower agent", "Hidden siege ladder agent" })
            {
                // Both scouts are children of the enemy manager and sit on the enemy layer.
                GameObject g = Go(name, enemyManager, false);
                g.layer = Layer(Consts.LAYER_ENEMY);
                Add<AudioSource>(Go("audio_source", g));
                Go("agent_selection", g);
                Go("rvo_status", g);
                // The capsule is a trigger, so the scout does not collide physically.
                Add<CapsuleCollider>(g).isTrigger = true;
                Add<Seeker>(g).graphMask = Consts.LAYERED_GRID_GRAPH;
                Add<Pathfinding.RVO.RVOController>(g);
                Add<NavAI>(g, "radius", 0.4f, "maxSpeed", 3f);
                Add<AgentAnimator>(g);
                // Whether the name contains "ladder" picks the agent type, the near-building
                // position type and the manager field for each scout.
                bool ladder = name.Contains("ladder");
                // With god mode, 1 health and a single level, the scouts only move, at speed 3.
                EnemyManagerAgent agent = Add<EnemyManagerAgent>(g, "m_useGPUI", false, "m_faction", Factions.ORCS, "m_agentType", ladder ? AgentType.LADDER : AgentType.SIEGE_TOWER,
                    "m_nearBuildingPositionType", ladder ? NearBuildingPositionType.LADDER : NearBuildingPositionType.SIEGE_TOWER, "m_baseHealth", 1f, "m_godMode", true,
                    "m_levelStats", Asset<AgentLvLStats>(name + " levels", "maxLvl", 1), "m_moveSpeed", 3f, "m_onSelectedSFX", s_silence, "m_startMoveSFX", s_silence);
                // This assumes the passed object already carries EnemyManager; without it
                // GetComponent returns null.
                Set(enemyManager.GetComponent<EnemyManager>(), ladder ? "m_hidenSiegeLadderAgent" : "m_hidenSiegeTowerAgent", agent);
            }
        }
    }
}
