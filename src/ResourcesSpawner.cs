/*
 * Places resources and neutral camps on map cells around a chosen centre cell, one cloned prefab
 * per ResourceType. Spawn runs in a fixed order: it generates trees, then does ring-by-ring
 * spawns, then extra spawns out to m_maxRadius, then the same two passes for neutrals, and finally
 * saves terrain changes. Every placement goes through CreateResource. CreateResource clones the
 * prefab, parents it to the cell and asks the cell for a valid position. It destroys the clone on
 * failure and counts each success in m_createdResources. CreateRandomFood reads those counts to
 * favour the food types placed least so far.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = System.Object;

public class ResourcesSpawner : MonoBehaviour
{
    [SerializeField] private ResourceSpawnSettings goldSpawnSettings;
    [SerializeField] private ResourceSpawnSettings stoneSpawnSettings;
    
    [Space(10)]
    [SerializeField] GameObject m_boarSpawner;
    [SerializeField] GameObject m_deerSpawner;
    [SerializeField] GameObject m_cowPlace;
    [SerializeField] GameObject m_sheepPlace;
    [SerializeField] private GameObject m_wheatPlace;
    [SerializeField] GameObject m_miningGoldSpawner;
    [SerializeField] GameObject m_miningStoneSpawner;
    [SerializeField] GameObject m_lake;
    [SerializeField] GameObject m_neutrals_easy;
    [SerializeField] private GameObject m_terrainSlope;
    [SerializeField] private GameObject m_castlePlace;
    

    /// <summary>
    /// LoadSettings in ResourcesSpawnerSettingsLibrary assigns these through the two properties
    /// below; Spawn reads both, so that must happen before Spawn is called.
    /// </summary>
    [Space(10)] [SerializeField] private ResourcesSpawnerSettings m_settings;
    [SerializeField] private NeutralsSpawnSettings m_neutralsSettings;

    public ResourcesSpawnerSettings resourceSpawnSettins
    {
        get => m_settings;
        set => m_settings = value;
    }

    public NeutralsSpawnSettings neutralsSettings
    {
        get => m_neutralsSettings;
        set => m_neutralsSettings = value;
    }

    [Space(10)]
    #region ДЕБАГ
    [SerializeField] MapCell m_dbgCell;
    [SerializeField] Transform m_dbgTransofrm;
    [SerializeField] private ResourceType m_dbgResType;
    [SerializeField] bool m_dbgUsePassedPos;
    [SerializeField] bool m_dbgCreateRes;
    #endregion

    /// <summary>
    /// Assigned in Start, so instance is null for any caller that runs before this component's
    /// first Start.
    /// </summary>
    private static ResourcesSpawner m_instance;
    public static ResourcesSpawner instance => m_instance;
    private float m_startTime;
    
    /// <summary>
    /// Outer ring used by the additional resource and neutral spawns; each spawn entry supplies
    /// only its own minimum radius.
    /// </summary>
    int m_maxRadius = 5;

    /// <summary>
    /// Count of successful placements per type; entries are only added or incremented, never
    /// removed, so counts build up over every Spawn call.
    /// </summary>
    private Dictionary<ResourceType, int> m_createdResources = new Dictionary<ResourceType, int>();
    public List<MapCell> cellsWithForest = new List<MapCell>();
    
    
    private void Start()
    {
        m_instance = this;
    }

    private void Update()
    {
        if (m_dbgCreateRes)
        {
            // The final true makes CreateResource check the passed position; it clears
            // m_dbgCreateRes only when that check passes, so a rejected position is retried next
            // frame.
            CreateResource(m_dbgResType, m_dbgCell, m_dbgTransofrm.position, m_dbgUsePassedPos, true);
        }
    }

    private struct ResourceSpawn
    {
        public ResourceSpawnSettings settings;
        public int minCount;
        public int maxCount;
    
        public ResourceSpawn(ResourceSpawnSettings settings, int minCount, int maxCount)
        {
            this.settings = settings;
            this.minCount = minCount;
            this.maxCount = maxCount;
        }
    }
   
    /// <summary>
    /// Needs Map.instance, TreesGenerator.instance and TerrainEditor.instance to exist, and the two
    /// settings assets to be assigned.
    /// </summary>
    public void Spawn(MapCell centerCell)
    {
        m_startTime = Time.realtimeSinceStartup;
        TreesGenerator.instance.GenerateTrees(true, centerCell);

        // List slot i spawns exactly on ring i + 1 (minimum and maximum are both i + 1), so a list
        // of three entries fills rings 1, 2 and 3 in turn.
        for (int i = 0; i < m_settings.m_radiusesResources.Count; i++)
        {
            CreateResRadius(i + 1, i + 1, m_settings.m_radiusesResources[i]);
        }

        for (int i = 0; i < m_settings.m_additionalResourcesSpawns.Count; i++)
        {
            var resSpawn = m_settings.m_additionalResourcesSpawns[i];
            for (int j = 0; j < resSpawn.сount; j++)
            {
                // Food types go through CreateRandomFood, which picks the least-placed food type
                // instead of using this entry's own type.
                if (ResourceManager.IsResourceTypeIntersect(resSpawn.settings.type, ResourceType.FOOD))
                {
                    if(!CreateRandomFood(resSpawn.minRadius,m_maxRadius)){ }
                }
                else
                {
                    MapCell cell = Map.instance.GetRandomCellInRadius(resSpawn.minRadius,m_maxRadius,resSpawn.settings.resourcesFilter, resSpawn.settings.excludeResources);
                    // A null cell ends only this entry's remaining count; the outer loop goes on
                    // with the next entry.
                    if (cell == null)
                        break;
                    CreateResource(resSpawn.settings.type, cell, Vector3.zero);
                }
            }
        }

        // Neutral camps use the same ring scheme as resources, so slot i again maps to ring i + 1.
        for (int i = 0; i < m_neutralsSettings.m_neutralsRadiuses.Count; i++)
        {
            CreateResRadius(i + 1, i + 1, m_neutralsSettings.m_neutralsRadiuses[i]);
        }

        for (int i = 0; i < m_neutralsSettings.m_additionalNeutralsSpawns.Count; i++)
        {
            var resSpawn = m_neutralsSettings.m_additionalNeutralsSpawns[i];
            for (int j = 0; j < resSpawn.сount; j++)
            {
                MapCell cell = Map.instance.GetRandomCellInRadius(resSpawn.minRadius,m_maxRadius,resSpawn.settings.resourcesFilter, resSpawn.settings.excludeResources);
                if (cell == null)
                    break;
                CreateResource(resSpawn.settings.type, cell, Vector3.zero);
            }
        }
       
        TerrainEditor.instance.SaveChanges();

        // Elapsed real time in milliseconds: for example, 0.0425 s since m_startTime prints 42.5.
        print("resourse create time :" + ((Time.realtimeSinceStartup - m_startTime) * 1000f).ToString());
    }
    
    /// <summary>
    /// Places each entry of resList a random number of times between minRadius and maxRadius. The
    /// first failure to find or fill a cell ends that entry early.
    /// </summary>
    private void CreateResRadius(int minRadius, int maxRadius, ResourceSpawnList resList)
    {
        // Inside this class the name ResourceSpawn means the nested struct above, so global:: is
        // needed to reach the top-level ResourceSpawn type that resList holds.
        foreach (global::ResourceSpawn resSpawn in resList.spawns)
        {
            // The integer overload of Random.Range excludes its upper bound, hence the + 1:
            // minCount 2 and maxCount 4 give 2, 3 or 4.
            int spawnCount = UnityEngine.Random.Range(resSpawn.minCount, resSpawn.maxCount + 1);
            var filterCells = new List<MapCell>();
            
            for (int i = 0; i < spawnCount; i++)
            {
                if(resSpawn.settings.type == ResourceType.FOOD)
                {
                    // CreateRandomFood reports success once it has chosen a type and a cell, even
                    // if the placement itself is then rejected.
                    if(CreateRandomFood(minRadius,maxRadius)) { continue; }
                    break;
                }
                
                MapCell cell = Map.instance.GetRandomCellInRadius(minRadius,maxRadius,resSpawn.settings.resourcesFilter, resSpawn.settings.excludeResources, filterCells);
                if (cell == null)
                    break;

                // Cells where placement was rejected are gathered in filterCells and passed to the
                // next GetRandomCellInRadius call of this entry.
                if (CreateResource(resSpawn.settings.type, cell, Vector3.zero) == null)
                {
                    filterCells.Add(cell);
                }
            }            
        }
    }
  
    /// <summary>
    /// Returns the placed object, or null if the cell is null, the type has no prefab, or the cell
    /// rejects the position; on rejection the clone is destroyed. usePassedPosition puts the object
    /// at resPosition instead of asking the cell, and checkPassedPosition then validates that spot.
    /// </summary>
    public GameObject CreateResource(ResourceType type, MapCell cell, Vector3 resPosition, bool usePassedPosition = false, bool checkPassedPosition = false)
    {
        if (cell == null)
            return null;
        
        GameObject resObj = GetResourcePref(type);

        if (resObj == null)
        {
            return null;
        }
        
        // Parenting comes before positioning, so the clone sits under the cell even while its
        // position is checked.
        resObj.transform.SetParent(cell.transform);


        if (usePassedPosition)
        {
            resObj.transform.position = resPosition;
            
            if (checkPassedPosition)
            {
                Vector3 outPos = Vector3.zero;
                if (!cell.CheckPosition(resObj.GetComponent<BaseResource>(), out outPos, resPosition, MapCell.CellAreaType.INSIDE_ROUNDED))
                {
                    Destroy(resObj);
                    return null;
                }
                // Reached only after a passed position passes its check, which stops the debug
                // loop in Update.
                m_dbgCreateRes = false;
            }
        }
        else
        {
            Vector3 outPos = Vector3.zero;
            BaseResource resource = resObj.GetComponent<BaseResource>();

            // The cell fills outPos. The object is moved there before the result is checked, but
            // on failure it is destroyed anyway.
            bool res = cell.GetPositionForResource(resource, out outPos, MapCell.CellAreaType.INSIDE_ROUNDED);

            resObj.transform.position = outPos;
            if (!res)
            {
                Destroy(resObj);
                return null;
            }
        }

        if (resObj.GetComponent<BaseResource>() != null)
        {
            resObj.GetComponent<BaseResource>().Init(cell);
        }

        // Only successful placements reach this point, so failed attempts never raise the weights
        // used by CreateRandomFood.
        if (!m_createdResources.ContainsKey(type))
        {
            m_createdResources.Add(type, 1);
        }
        else
        {
            m_createdResources[type] += 1;
        }

        return resObj;
    }

    /// <summary>
    /// For each food type in the settings, looks for a random cell in the ring range and gives the
    /// type a weight of 1 plus its count so far. It then picks at random among the types with the
    /// lowest weight and places that one. Returns false only when no food type found a cell.
    /// </summary>
    bool CreateRandomFood(int minRadius, int maxRadius)
    {
        Dictionary<ResourceType, MapCell> possibleFoods = new Dictionary<ResourceType, MapCell>();
        Dictionary<ResourceType, int> createdFoodsWeights = new Dictionary<ResourceType, int>();
        
        foreach (var food in m_settings.m_possibleFoods.settings)
        {
            MapCell cell = Map.instance.GetRandomCellInRadius(minRadius,maxRadius,food.resourcesFilter, food.excludeResources);
            
            if (cell != null)
            {
                // Dictionary.Add throws on a repeated key, so each food type may appear only once
                // in m_possibleFoods.settings.
                possibleFoods.Add(food.type,cell);

                int weight = 1;
                
                if (m_createdResources.ContainsKey(food.type))
                {
                    weight += m_createdResources[food.type];
                }
                createdFoodsWeights.Add(food.type,weight);
            }
        }

        if (possibleFoods.Count > 0)
        {
            List<ResourceType> useFoods = new List<ResourceType>();
            
            int minValue = -1;
            // In ascending weight order, only the types tied at the first (lowest) weight are
            // kept. With COW placed twice and SHEEP and BOAR not yet placed, the weights are 3, 1
            // and 1, so SHEEP or BOAR is picked, each half the time.
            foreach (var kvp in createdFoodsWeights.OrderBy(x=>x.Value))
            {
                if(minValue == -1)
                    minValue = kvp.Value;
                
                if (minValue != -1 && kvp.Value != minValue)
                    break;
                
                useFoods.Add(kvp.Key);
            }
            
            ResourceType type = useFoods[UnityEngine.Random.Range(0, useFoods.Count)];
            MapCell cell = possibleFoods[type];
            // The return value of CreateResource is ignored here.
            CreateResource(type,cell,Vector3.zero);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Returns a fresh clone for the mapped types and null for any other type; CreateResource
    /// treats that null as a failed placement.
    /// </summary>
    private GameObject GetResourcePref(ResourceType resType)
    {
        switch (resType)
        { 
            case ResourceType.BOAR:
                return Instantiate(m_boarSpawner);
            case ResourceType.COW: 
                return Instantiate(m_cowPlace);           
            case ResourceType.DEER:
                return Instantiate(m_deerSpawner);
            case ResourceType.SHEEP:
                return Instantiate(m_sheepPlace);                 
            case ResourceType.WHEAT:
                return Instantiate(m_wheatPlace);
            case ResourceType.GOLD:    
                return Instantiate(m_miningGoldSpawner);               
            case ResourceType.STONE:
                return Instantiate(m_miningStoneSpawner);               
            case ResourceType.FISH:             
                return Instantiate(m_lake);
            case ResourceType.NEUTRALS_EASY:            
                return Instantiate(m_neutrals_easy);
            case ResourceType.NEUTRALS_MEDIUM:
                return Instantiate(m_neutrals_easy);
            case ResourceType.NEUTRALS_HARD:
                return Instantiate(m_neutrals_easy);
            case ResourceType.TERRAIN_SLOPE:
                return Instantiate(m_terrainSlope);
            case ResourceType.CASTLE_PLACE:
                return Instantiate(m_castlePlace);
            default:
                return null;
        }
    }
    
    /// <summary>
    /// True once at least one object of the type has been placed successfully; since counts are
    /// never removed, it stays true after that.
    /// </summary>
    public bool IsResourceCreated(ResourceType type)
    {
        return m_createdResources.ContainsKey(type);
    }
}
