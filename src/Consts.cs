/*
 * Holds game-wide settings: tag and layer name strings, pathfinding graph bits and indices,
 * gameplay tuning numbers, UI icon and colour names, and preference key strings. Most values are
 * compile-time constants, and several are derived from CELL_SIZE. The layer index fields stay at 0
 * and DEFAULT_NN stays null until Init resolves the indices through LayerMask.NameToLayer and
 * builds the nearest-node constraint. Init must therefore run before any code reads them.
 */
using Pathfinding;
using UnityEngine;
using Cinemachine;

public class Consts
{
    /// <summary>
    /// These explicit values match the GRAPH_GROUND_TAG, GRAPH_COMBAT_TAG,
    /// GRAPH_DEFENSE_STRUCTURE_TAG and GRAPH_UNDER_BUILDING_TAG integers below (0, 1, 2, 5), so
    /// changing one side alone breaks that match.
    /// </summary>
    public enum NavTags
    {
        BASIC_GROUND = 0,
        COMBAT = 1,
        DEFENCE_STRUCTURES = 2,
        COMBAT_UNDER_AGENT = 3,
        NEAR_TREE = 4,
        BUILDING_MESH = 5
    }
    /// <summary>
    /// Tag strings must match the project's tag list exactly, including case, or comparisons
    /// against them never succeed.
    /// </summary>
    public const string TAG_ENEMY = "enemy";
    public const string TAG_ENEMY_ARROW_STICK = "enemy_arrow_stick";
    public const string TAG_PLAYER = "player";
    public const string TAG_SHIELD = "shield";
    public const string TAG_SHIELD_EXTRA = "shield_extra";
    public const string TAG_BUILDING_FITABLE = "building_fitable";
    public const string TAG_AGENT_SELECTION = "agent_selection";
    public const string TAG_BUILDING = "building";
    public const string TAG_GROUND = "ground";
    public const string TAG_GROUND_NEAR_SEIGE_LINK = "ground_near_seige_link";
    public const string TAG_DONT_HIDE_COLLIDER = "dont_hide_collider";
    public const string TAG_IGNORE_CHANGE_MATERIAL = "ignore_change_material";
    public const string TAG_SQUAD = "squad";
    public const string TAG_CHARACTER_WALL_POSITION = "character_wall_position";
    /// <summary>
    /// Init resolves these layer names to indices, and a name missing from the project's layer list
    /// makes NameToLayer return -1 for it.
    /// </summary>
    public const string LAYER_DEFAULT = "Default";
    public const string LAYER_FLOOR = "floor";
    public const string LAYER_GRAPH_OBSTACLE = "graph_obstacle";
    public const string LAYER_GRAPH_WALKABLE = "graph_walkable";
    public const string LAYER_WALLS = "walls";
    public const string LAYER_ENEMY = "enemy";
    public const string LAYER_PLAYER = "player";
    public const string LAYER_DEBRIS = "Debris";
    public const string LAYER_SQUAD_CELL = "squad_cell";
    public const string LAYER_SELECTABLE_OBJECT = "SelectableObject";
    public const string LAYER_OUTLINE_SELECTION = "OutlineSelection";
    public const string LAYER_BUILDINGS_COLLISIONS = "buildings_collision";
    public const string LAYER_ONLY_BUILDINGS_COLLISIONS = "only_building_collision";
    public const string LAYER_ICON_RENDERER = "icon_renderer";
    public const string LAYER_DOOR_TRIGGER = "door_trigger";
    public const string LAYER_GRASS_MASK = "grass_mask";
    public const string LAYER_TERRAIN_EDITORS = "terrain_editors";
    public const string LAYER_AGENT_WALKABLE = "agent_walkable";
    //graphs masks
    public const int LAYERED_GRID_GRAPH = 1 << 0; //1
    /// <summary>
    /// Each graph flag is a separate bit, so flags can be OR-ed into one mask: for example,
    /// LAYERED_GRID_GRAPH | TERRAIN_GRAPH is 1 + 8 = 9.
    /// </summary>
    public const int HELPER_GRID_GRAPH = 1 << 1; // 2
    public const int POINT_GRAPH = 1 << 2; // 4
    public const int TERRAIN_GRAPH = 1 << 3; // 8
    public const int CELL_GRAPH = 1 << 4; // 16
    // graphs ids
    public const int LAYERED_GRID_GRAPH_ID = 0;
    /// <summary>
    /// These are graph indices, not masks: index 2 corresponds to mask bit 1 &lt;&lt; 2 = 4
    /// (POINT_GRAPH), and indices 3 and 4 pair with TERRAIN_GRAPH and CELL_GRAPH the same way.
    /// </summary>
    public const int POINT_GRAPH_ID = 2;
    public const int TERRAIN_GRAPH_ID = 3;
    public const int CELL_GRAPH_ID = 4;
    // graphs tags
    public const int GRAPH_GROUND_TAG_ID = 1;
    /// <summary>
    /// Tag numbers are plain integers, and a tag mask needs 1 &lt;&lt; tag, so ground tag 0 becomes
    /// mask 1, the value DEFAULT_NN.tags gets in Init.
    /// </summary>
    public const int GRAPH_GROUND_TAG = 0;
    public const int GRAPH_COMBAT_TAG = 1;
    public const int GRAPH_DEFENSE_STRUCTURE_TAG = 2;
    public const int GRAPH_UNDER_BUILDING_TAG = 5;
    public const float STUCK_DISTANCE = 0.1f;
    /// <summary>
    /// Evaluates to 1.65 at compile time.
    /// </summary>
    public const float GRID_CELL_SIZE_MULL_FOR_CROWD_PRC = 0.5F * 3.3f;
    public const float BANNER_BEARER_RESURRECT_TIME = 10f;
    /// <summary>
    /// Until Init runs, each of these holds 0, Unity's built-in Default layer index, so reads
    /// before Init refer to Default instead of the named layer.
    /// </summary>
    public static int LAYER_DEFAULT_INT = 0;
    public static int LAYER_BUILDINGS_INT = 0;
    public static int LAYER_FLOOR_INT = 0;
    public static int LAYER_PLAYER_INT = 0;
    public static int LAYER_ENEMY_INT = 0;
    public static int LAYER_WALLS_INT = 0;

    public static int LAYER_BUILDINGS_COLLISIONS_INT = 0;
    public static int LAYER_ONLY_BUILDINGS_COLLISIONS_INT = 0;
    public static int LAYER_DEFFENSIVE_STRUCTURES_INT = 0;
    public static int LAYER_DEBRIS_INT = 0;
    public static int LAYER_SELECTABLE_OBJECT_INT = 0;
    public static int LAYER_DOOR_TRIGGER_INT = 0;
    public static int LAYER_GRASS_MASK_INT = 0;
    public static int LAYER_TERRAIN_EDITORS_INT = 0;
    public static int LAYER_AGENT_WALKABLE_INT = 0;
    public const int MAX_SQUADS_ATTACKING_ONE_SQUAD_ON_TOWER = 3;
    public const float MAX_CROWD_PRC = 0.75f;
    public const int MAX_RANGED_COMBAT_CHECKS_PER_FRAME = 5;
    public const float TOWER_HEIGHT = 5.8f;
    public const float WALL_HEIGHT = 3f;
    public const int BANNER_BEARER_LEVEL = 2;
    public const float MAX_CLOSE_ENEMY_CHECK_TIME = 0.25f;
    /// <summary>
    /// Static rather than const, so its value can change at runtime.
    /// </summary>
    public static bool ZERO_DAMAGE = false;
    public const int REROLL_PRICE = 50;
    public const float HEAL_PRICE_MUL = 0.5f;
    public const float BASE_EXPIRIENCE_MUL = 1f;
    public const float TRAINING_CAMP_EXPIRIENCE_MUL = 1.5f;
    public const int NO_FOOD_MOOD_PER_CITIZEN = -1;
    public const int MOOD_PER_CITIZEN = 1;
    public const int BAD_MOOD_THRESHOLD = 0;
    public const int ANGRY_MOOD_THRESHOLD = -10;

    public const string GOOD_MOOD_COLOR = "#00ff00";
    public const string ZERO_MOOD_COLOR = "#ffff00";
    public const string BAD_MOOD_COLOR = "#ff0000";
    public const string GOLD_ICON = "ic_gold";
    public const string MOOD_OK_ICON = "mood_ok";
    public const string MOOD_BAD_ICON = "mood_bad";
    public const string MOOD_ANGRY_ICON = "mood_angry";
    public const string MOOD_SLEEP_ICON = "mood_sleep";
    public const string FOOD_ICON = "ic_food";
    public const string PEOPLE_ICON = "ic_man";
    public const string ARMY_ICON = "ic_units";
    public const string STONE_ICON = "ic_stone";
    public const string WOOD_ICON = "ic_wood";
    public const string MILITARY_ICON = "ic_build_military";
    public const string MILK_ICON = "icon_res_milk";
    public const string WOOL_ICON = "icon_res_whool";
    public const string LEATHER_DEER_ICON = "icon_res_deer_leather";
    public const string LEATHER_BOAR_ICON = "icon_res_boar_leather";
    public const string CAVIAR_ICON = "icon_res_caviar";
    public const string FLOUR_ICON = "icon_res_flour";

    public const string LMB_ICON = "ic_lmb";
    public const string RMB_ICON = "ic_rmb";
    public const string HEALTH_ICON = "ui_icon_heart";
    public const string DAMAGE_NORMAL_ICON = "damage_normal";
    public const string DAMAGE_PIERCING_ICON = "damage_piercing";
    public const string DAMAGE_ARROW_ICON = "damage_arrow";
    public const string DAMAGE_SIEGE_ICON = "damage_siege";
    public const string DAMAGE_MAGIC_ICON = "ic_damage_magic";
    public const string DAMAGE_PURE_ICON = "ic_damage_pure";

    public const string ARMOR_UNARMORED_ICON = "armour_low";
    public const string ARMOR_LIGHT_ICON = "armour_low";
    public const string ARMOR_MEDIUM_ICON = "armour_med";
    public const string ARMOR_HEAVY_ICON = "armour_good";
    public const string ARMOR_FORTIFIED_ICON = "armour_siege";

    public const float CARD_BASE_SCALE = 1f; // in canvas

    public const float CARVAN_PLACE_MARKET_INCOME_MULT = 0.5f;

    public const float GROUND_LEVEL_HEIGHT_WITH_OFFSET = 5.5f;
    public const float WATER_OFFSET = 0.5f;
    public const float CELL_SIZE = 2.5f;
    /// <summary>
    /// Derived at compile time from CELL_SIZE 2.5: HALF_CELL_SIZE is 1.25 and
    /// CACHED_RANGED_COMBAT_CELL_SIZE is about 0.4167. Changing CELL_SIZE rescales these,
    /// MIN_WALL_SEGMENT_FOR_GATES and MAP_SIZE together.
    /// </summary>
    public const float HALF_CELL_SIZE = CELL_SIZE/2f;
    public const float CACHED_RANGED_COMBAT_CELL_SIZE = CELL_SIZE / 6;
    public const float RANGED_ATTACK_OFFSET = 3f;
    public const float OUT_BORDER_GROUND_HEIGHT = 6f;
    public const float BASE_LAKE_DEPTH = 2.5f;
    public const float TERRAIN_LEVEL_HEIGHT = 2f;
    public const float NEAR_BUILDING_POSITION_RADIUS = 0.4f;
    public const int MAX_ENEMIES_ON_TOWER = 9;
    public const int MAX_ENEMIES_ATTACKING_SQUAD_ON_TOWER = 27;
    /// <summary>
    /// 2.5 * 2.8 = 7 world units.
    /// </summary>
    public const float MIN_WALL_SEGMENT_FOR_GATES = CELL_SIZE * 2.8f;
    public const int NO_WALLS_ZONE = -1;
    public const int ARCHER_PROTOTYPE_ID = 0;
    /// <summary>
    /// 2.5 * 96 = 240 world units, that is 96 cells across.
    /// </summary>
    public const float MAP_SIZE = CELL_SIZE * 96;
    public const float TERRAIN_HEIGHT = 100;
    public const float ENEMY_FIND_WALL_POSITION_RADIUS_MULT = 1.5f;
    public const int GPUI_PREFAB_ON_WALL_POSITION_IN_SEARCH = 5;
    public const float DEFAULT_ANIMATION_TRANSITION_TIME = 0.25f;
    /// <summary>
    /// Null until Init builds it.
    /// </summary>
    public static NNConstraint DEFAULT_NN;
    public const KeyCode TRAILER_RESET = KeyCode.B;
    public const string SAVE_FOLDER = "saves";
    public const float GRAPH_REBUILD_OFFSET_Y = 1;
    public const float REPAIR_PRC = 0.5f;
    public const float DISASSEMBLE_RES_MULT = 0.5f;
    public const float TWO_SIDE_DEFFENCE_PRICE_MULT = 0.5f;
    public const int MAX_ATTACKERS_ON_TOWER = 9;
    public const float HUNGRY_DAMAGE_PRC = 0.003f;
    public const float MIN_UPDATE_AGENT_CELL_DISTANCE = 0.1f;
    public const float ADDITIONAL_ENEMY_ASSIGN_COST_PER_1_ASSIGN = 0.5f;
    public const float SIEGE_ADDITIONAL_ASSIGN_PRICE = 2.5f;
    public const string GAME_QUALITY_SAVE_NAME = "GAME_QUALITY_SAVE_NAME";
    public const string GAME_QUALITY_GRASS = "GAME_QUALITY_GRASS";
    public const string MUSIC_VOLUME = "MUSIC_VOLUME";
    public const string SFX_VOLUME = "SFX_VOLUME";
    public const string TUTORIAL_ENABLED_PAYER_PREF = "TUTORIAL_ENABLED";
    public const int MAX_NEAR_BUILDING_POSITIONS_TO_CHOOSE_FROM = 3;
    /// <summary>
    /// A const bool, so the compiler decides any branch that tests it.
    /// </summary>
    public const bool USE_BUILDINGS_POINT_GRAPH = false;
    /// <summary>
    /// Color and Vector3 cannot be const, so these are mutable static fields, and a change made by
    /// any caller is seen by every reader; green here is (0, 1, 0, 1).
    /// </summary>
    public static Color BORDER_LINES_SELECTION_GREEN = new Color((0/255f), (255/255f), (0/255f), 1);
    public static Color BORDER_LINES_SELECTION_BLUE = new Color(0.07f, 0.72f, 1f, 1);
    public static Color BORDER_LINES_LEVEL_UP = new Color(1f, 0.88f, 0.07f, 1);
    public static Vector3 GRASS_REMOVE_OFFSET = new Vector3(0, -10f, 0);
    /// <summary>
    /// Resolves every layer index from its name and builds DEFAULT_NN; call it at startup before
    /// any reader, and a repeat call recomputes the same indices with a new constraint object.
    /// </summary>
    public static void Init()
    {
        // The buildings index comes from the graph_obstacle layer name.
        LAYER_BUILDINGS_INT = LayerMask.NameToLayer(LAYER_GRAPH_OBSTACLE);
        LAYER_FLOOR_INT = LayerMask.NameToLayer(LAYER_FLOOR);
        LAYER_PLAYER_INT = LayerMask.NameToLayer(LAYER_PLAYER);
        LAYER_ENEMY_INT = LayerMask.NameToLayer(LAYER_ENEMY);
        LAYER_WALLS_INT = LayerMask.NameToLayer(LAYER_WALLS);
        LAYER_BUILDINGS_COLLISIONS_INT = LayerMask.NameToLayer(LAYER_BUILDINGS_COLLISIONS);
        LAYER_ONLY_BUILDINGS_COLLISIONS_INT = LayerMask.NameToLayer(LAYER_ONLY_BUILDINGS_COLLISIONS);
        // The defensive structures index comes from the graph_walkable layer name.
        LAYER_DEFFENSIVE_STRUCTURES_INT = LayerMask.NameToLayer(LAYER_GRAPH_WALKABLE);
        LAYER_DEBRIS_INT = LayerMask.NameToLayer(LAYER_DEBRIS);
        LAYER_SELECTABLE_OBJECT_INT = LayerMask.NameToLayer(LAYER_SELECTABLE_OBJECT);
        LAYER_DOOR_TRIGGER_INT = LayerMask.NameToLayer(LAYER_DOOR_TRIGGER);
        LAYER_GRASS_MASK_INT = LayerMask.NameToLayer(LAYER_GRASS_MASK);
        LAYER_DEFAULT_INT = LayerMask.NameToLayer(LAYER_DEFAULT);
        LAYER_TERRAIN_EDITORS_INT = LayerMask.NameToLayer(LAYER_TERRAIN_EDITORS);
        LAYER_AGENT_WALKABLE_INT = LayerMask.NameToLayer(LAYER_AGENT_WALKABLE);
        DEFAULT_NN = new Pathfinding.NNConstraint();
        // Mask 1 is bit 0, LAYERED_GRID_GRAPH, so queries using this constraint consider only that
        // graph.
        DEFAULT_NN.graphMask = 1;
        DEFAULT_NN.constrainTags = true;
        // With constrainTags on, tags is a bitmask of allowed node tags, so 1 admits only tag 0,
        // BASIC_GROUND.
        DEFAULT_NN.tags = 1;
        // Combined with walkable = true, only walkable nodes qualify.
        DEFAULT_NN.constrainWalkability = true;
        DEFAULT_NN.walkable = true;
    }

}
