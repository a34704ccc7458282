/*
 * Keeps the colony's stock of gold, food, wood and stone, the storage limit for each, worker
 * places, mood, reserved military places and a count of each special resource. Amounts change
 * through ChangeResource, the Spend methods and the price helpers, which refund or charge
 * buildings. Most of these skip their work while Game.instance.freeBuilding is set. Special
 * resources are counted per type in SpecialResourceData, which also tracks which markets trade a
 * unit and which wait for one. Init must run before use: it publishes the static instance and
 * fills the special-resource table, which every special-resource lookup needs.
 */
using System.Collections.Generic;
using UnityEngine;
using static BuildingIndicator;
using static WorkerTask;

[System.Serializable]
public class ResourceManagerSave
{
    public float gold;
    public float food;
    public float wood;
    public float stone;
}

public class ResourceManager : MonoBehaviour
{
    public delegate void OnResourceCountChanged();
    public event OnResourceCountChanged onResourceCountChanged;

    public delegate void OnLimitChanged();
    public event OnLimitChanged onLimitChanged;

    /// <summary>
    /// Assigned only in Init, so instance is null until Init has run; ResourcePlace.OnEnable calls
    /// through it.
    /// </summary>
    static ResourceManager m_instance = null;

    [SerializeField] private int m_startMood = 0;
    [SerializeField] private int m_moodForRation = 2;

    [SerializeField] private float m_gold = 500;
    [SerializeField] private float m_food = 100;
    [SerializeField] private float m_wood = 700;
    [SerializeField] private float m_stone = 200;

    /// <summary>
    /// Storage caps, applied by CheckResourceLimits after each ChangeResource call and after a
    /// limit is lowered.
    /// </summary>
    float m_goldLimit = 500;
    float m_foodLimit = 500;
    float m_woodLimit = 400;
    float m_stoneLimit = 150;

    int m_workerPlaces = 0;
    /// <summary>
    /// Sum of all AddMood deltas; the mood property adds m_startMood on top.
    /// </summary>
    float m_fullMood = 0;

    int m_reservedMilitaryPlace = 0;

    Dictionary<SpecialResourcesType, SpecialResourceData> m_specResources = new Dictionary<SpecialResourcesType, SpecialResourceData>();

    List<ResourcePlace> m_places = new List<ResourcePlace>();

    /// <summary>
    /// Tracks one special resource type: units owned, units held by trading markets, and markets
    /// queued for a unit. The free amount is count minus trading markets minus in-trade units.
    /// </summary>
    public class SpecialResourceData
    {
        int m_count = 0;
        int m_inTrade = 0;
        SpecialResourcesType m_type = SpecialResourcesType.CAVIAR;
        List<Market> m_markets = new List<Market>();
        List<Market> m_waitMarkets = new List<Market>();

        public SpecialResourceData(SpecialResourcesType type, int count = 0)
        {
            m_type = type;
            m_count = count;
        }

        /// <summary>
        /// A new unit goes straight to the oldest waiting market, if there is one. Example: count
        /// 2, two trading markets, one waiting gives count 3, three trading markets, freeCount 0.
        /// </summary>
        public void Add()
        {
            m_count++;

            if (m_waitMarkets.Count > 0)
            {
                m_waitMarkets[0].SetWaitResource(false);
                m_markets.Add(m_waitMarkets[0]);
                m_waitMarkets.RemoveAt(0);
            }
        }

        /// <summary>
        /// With val true, the market is added to the trading list unless it is already there. With
        /// val false, it is taken out of the trading list, or out of the waiting list if it was not
        /// trading.
        /// </summary>
        public void TradeInMarket(Market market, bool val)
        {
            if (val)
            {
                if (!m_markets.Contains(market))
                    m_markets.Add(market);
            }
            else
            {
                if (m_markets.Contains(market))
                    m_markets.Remove(market);
                else
                    m_waitMarkets.Remove(market);
            }
        }

        /// <summary>
        /// A market is queued at most once; Add serves the queue in order of arrival.
        /// </summary>
        public void AddToWaitingMarket(Market market)
        {
            if (!m_waitMarkets.Contains(market))
                m_waitMarkets.Add(market);
        }

        /// <summary>
        /// After a unit is lost, if fewer units remain than are in use (count is below markets plus
        /// in trade), one trading market must give up its good: the first market frees its worker, otherwise
        /// one in-trade unit is released.
        /// </summary>
        public void Remove()
        {
            m_count--;

            if(freeCount < 0)
            {
                if(m_markets.Count > 0)
                {
                    // This only asks the first market's WorkingPlace to free its worker slot 0;
                    // this method does not remove the market from m_markets.
                    m_markets[0].GetComponent<WorkingPlace>().FreeWorkerInPlace(0);
                }
                else if(m_inTrade > 0)
                {
                    m_inTrade--;
                }
            }
        }

        public bool haveFree { get { return freeCount > 0; } }
        public int count { get { return m_count; } }
        /// <summary>
        /// Goes negative when more units are in use than owned, which is the case Remove handles.
        /// </summary>
        public int freeCount { get { return m_count - (m_markets.Count + m_inTrade); }}
    }

    public void Init()
    {
        m_instance = this;

        CreateResourcedDict();
    }

    string m_input = "";

    void Update()
    {
        UpdateInput();
        UpdateFoodNotifications();
    }

    void UpdateInput()
    {
        // Typed characters pile up across frames, and the buffer is cut to its last 20 characters
        // below so it cannot grow without bound.
        m_input += Input.inputString;
        // Entering this phrase adds 1000 each of gold, wood and stone; ChangeResource still caps
        // the result at each limit. The buffer is then cleared so the bonus is given once per
        // entry.
        if (m_input.Contains("greedisgood"))
        {
            ChangeResource(ResourceType.GOLD, 1000, true);
            ChangeResource(ResourceType.WOOD, 1000, true);
            ChangeResource(ResourceType.STONE, 1000, true);

            m_input = string.Empty;
        }

        if (m_input.Length > 20)
            m_input = m_input.Remove(0, m_input.Length - 20);
    }

    void UpdateFoodNotifications()
    {
    }

    /// <summary>
    /// Makes one entry per SpecialResourcesType except NONE, so a lookup with NONE throws
    /// KeyNotFoundException in the methods that don't test for it. A second call would throw on
    /// duplicate keys.
    /// </summary>
    void CreateResourcedDict ()
    {
        System.Array types = System.Enum.GetValues(typeof(SpecialResourcesType));

        foreach(SpecialResourcesType type in types)
        {
            if(type != SpecialResourcesType.NONE)
                m_specResources.Add(type, new SpecialResourceData(type));
        }
    }

    public void AddSpecialResource(SpecialResourcesType res)
    {
        if(res != SpecialResourcesType.NONE)
        {
            m_specResources[res].Add();
            MainGUI.instance.UpdateCurrentInfoGUI();
        }
    }
    public void SetSpecialReaourceTradeInMarket(SpecialResourcesType res, Market market)
    {
        m_specResources[res].TradeInMarket(market, true);
    }

    public void SetMarketWaitSpecialresource(SpecialResourcesType res, Market market)
    {
        m_specResources[res].AddToWaitingMarket(market);
    }

    public void RemoveSpecialReaourceTradeFromMarket(SpecialResourcesType res, Market market)
    {
        market.SetWaitResource(false);
        m_specResources[res].TradeInMarket(market, false);
    }

    public void RemoveSpecialResource(SpecialResourcesType res)
    {
        if (res != SpecialResourcesType.NONE)
        {
            m_specResources[res].Remove();
            MainGUI.instance.UpdateCurrentInfoGUI();
        }
    }

    public SpecialResourceData GetSpecResData(SpecialResourcesType type)
    {
        return m_specResources[type];
    }
    #region Get methods

    /// <summary>
    /// Collects every type with a free unit and picks one uniformly; Random.Range with ints
    /// excludes the upper bound. Returns NONE when no type has a free unit.
    /// </summary>
    public SpecialResourcesType GetRandomFreeSpecResource()
    {
        List<SpecialResourcesType> keys = new List<SpecialResourcesType>();
        foreach (var kvp in m_specResources)
        {
            if (kvp.Value.haveFree)
                keys.Add(kvp.Key);
        }

        if (keys.Count > 0)
            return keys[Random.Range(0, keys.Count)];
        else
            return SpecialResourcesType.NONE;
    }

    public bool HaveFreeSpecResource()
    {
        foreach (var kvp in m_specResources)
        {
            if (kvp.Value.haveFree)
                return true;
        }
        return false;
    }

    public bool HaveFreeSpecResource(SpecialResourcesType type)
    {
        return m_specResources[type].haveFree;
    }
    #endregion

    #region On change methods

    /// <summary>
    /// Caps only the upper side; ChangeResource clamps at zero itself before calling this.
    /// </summary>
    void CheckResourceLimits()
    {
        if (m_gold > m_goldLimit)
            m_gold = m_goldLimit;
        if (m_stone > m_stoneLimit)
            m_stone = m_stoneLimit;
        if (m_wood > m_woodLimit)
            m_wood = m_woodLimit;
        if (m_food > m_foodLimit)
            m_food = m_foodLimit;
    }

    /// <summary>
    /// Only gold is clamped at zero here. None of the Spend methods apply limits or go through
    /// ChangeResource.
    /// </summary>
    public void SpendGold(float ammount) 
    {
        if (Game.instance.freeBuilding)
        {
            return;
        }

        m_gold -= ammount;
        if (m_gold < 0)
            m_gold = 0;

        if (onResourceCountChanged != null) onResourceCountChanged();
        StatsGUI.instance.UpdateStats();
    }

    public void SpendFood(float val)
    {
        if (Game.instance.freeBuilding)
        {
            return;
        }

        m_food -= val;

        if (onResourceCountChanged != null) onResourceCountChanged();
        StatsGUI.instance.UpdateStats();
    }

    public void SpendWood(float val)
    {
        if (Game.instance.freeBuilding)
        {
            return;
        }

        m_wood -= val;

        if (onResourceCountChanged != null) onResourceCountChanged();
        StatsGUI.instance.UpdateStats();
    }

    public void SpendStone(float ammount) 
    {
        if (Game.instance.freeBuilding)
        {
            return;
        }

        m_stone -= ammount;

        if (onResourceCountChanged != null) onResourceCountChanged();
        StatsGUI.instance.UpdateStats();
    }

    /// <summary>
    /// Food is not part of a building price check; only gold, stone and wood are compared.
    /// </summary>
    public bool CanBuyBuilding(BuildingType type)
    {
        if (Game.instance.freeBuilding || Game.IN_SAVE_LOAD_GAME)
        {
            return true;
        }

        PriceData price = BuildingManager.instance.GetPrice(type);
        return m_gold >= price.gold && m_stone >= price.stone && m_wood >= price.wood;
    }

    /// <summary>
    /// Adds up each building's next-type price. An empty argument list leaves all three at 0.
    /// </summary>
    public void GetUpgradeBuildingsPrice(out float gold, out float stone, out float wood, params BaseBuilding[] buildings)
    {
        gold = 0;
        stone = 0;
        wood = 0;

        for (int i = 0; i < buildings.Length; i++)
        {
            BuildingPrice price = buildings[i].GetNextTypePrice();
            gold += price.price;
            stone += price.stone;
            wood += price.wood;
        }
    }

    /// <summary>
    /// Half of each building's price, truncated per building before summing. Example: gold 25 and
    /// 31 give 12 + 15 = 27, not 28.
    /// </summary>
    public void GetSecondSideDeffencePrice(out int gold, out int stone, out int wood, params BaseBuilding[] buildings)
    {
        gold = 0;
        stone = 0;
        wood = 0;

        for (int i = 0; i < buildings.Length; i++)
        {
            PriceData priceData = buildings[i].price;
            gold += (int)(priceData.gold * 0.5f);
            stone += (int)(priceData.stone * 0.5f);
            wood += (int)(priceData.wood * 0.5f);
        }
    }

    /// <summary>
    /// Refunds half the given price. The refund goes through ChangeResource, so it is capped by the
    /// current limits.
    /// </summary>
    public void GiveResourcesForDisassembledBuilding(BuildingPrice price)
    {
        if (Game.instance.freeBuilding)
        {
            return;
        }

        ChangeResource(ResourceType.GOLD, price.price * 0.5f);
        ChangeResource(ResourceType.WOOD, price.wood * 0.5f);
        ChangeResource(ResourceType.STONE, price.stone * 0.5f);

        StatsGUI.instance.UpdateStats();
    }

    /// <summary>
    /// During save/load this returns false, and that check comes before freeBuilding, unlike
    /// CanBuyBuilding and CanRepairBuilding, which return true.
    /// </summary>
    public bool CanLvlUpBuilding(BaseBuilding building)
    {
        if (Game.IN_SAVE_LOAD_GAME)
        {
            return false;
        }

        if (Game.instance.freeBuilding)
            return true;

        PriceData price = building.nextLvlPrice;
        return (m_gold >= price.gold && m_stone >= price.stone && m_wood >= price.wood);
    }

    /// <summary>
    /// A repair costs half the building's price, matching the amount BuyBuildingRepair charges.
    /// </summary>
    public bool CanRepairBuilding(BaseBuilding building)
    {
        if (Game.instance.freeBuilding || Game.IN_SAVE_LOAD_GAME)
        {
            return true;
        }

        PriceData price = building.price;
        return (m_gold >= price.gold * 0.5f && m_stone >= price.stone * 0.5f && m_wood >= price.wood * 0.5f);
    }

    public void BuyBuildingRepair(BaseBuilding building)
    {
        if (Game.instance.freeBuilding || Game.IN_SAVE_LOAD_GAME)
        {
            return;
        }

        PriceData price = building.price;
        // Each call clamps at zero, and each triggers a stats update, so a repair refreshes stats
        // three times plus once below.
        ChangeResource(ResourceType.GOLD, - price.gold * 0.5f, true);
        ChangeResource(ResourceType.WOOD, - price.wood * 0.5f, true);
        ChangeResource(ResourceType.STONE, - price.stone * 0.5f, true);

        if (onResourceCountChanged != null) onResourceCountChanged();
        StatsGUI.instance.UpdateStats();

    }

    /// <summary>
    /// Returns the first registered place, in order of registration, that is strictly inside its
    /// own fixingRadius of the position and has no building; null otherwise.
    /// </summary>
    public ResourcePlace GetFreeResourcePlaceNearPosition(Vector3 position)
    {
        foreach (ResourcePlace place in m_places)
        {
            if (Vector3.Distance(place.position, position) < place.fixingRadius && !place.haveBuilding)
                return place;
        }

        return null;
    }

    /// <summary>
    /// The place stays registered even when no map cell is found there; that case is only logged.
    /// </summary>
    public void AddResourcePlace(ResourcePlace place)
    {
        m_places.Add(place);

        if(!Map.instance.GetCell(place.transform.position,false))
        {
            Debug.LogError("AddResourcePlace cell == null!");
        }
    }

    /// <summary>
    /// Never goes below zero; a call at zero does nothing.
    /// </summary>
    public void RemoveReservedMilitaryPlace()
    {
        if (m_reservedMilitaryPlace > 0)
            --m_reservedMilitaryPlace;
    }


    public void AddWorkerPlace(int val)
    {
        m_workerPlaces += val;
        Game.instance.UpdateStats();
    }

    public void RemoveWorkerPlace(int val)
    {
        m_workerPlaces -= val;
        if (m_workerPlaces < 0)
            m_workerPlaces = 0;
        Game.instance.UpdateStats();
    }

    /// <summary>
    /// moodType does not affect the total. The tutorial check uses the accumulated sum without
    /// m_startMood, so it triggers once the deltas reach zero or below.
    /// </summary>
    public void AddMood(float val, MoodType moodType)
    {
        m_fullMood += val;

        if(Game.TUTORIAL_ENABLED)
        {
            if(m_fullMood <= 0 && SunAndMoon.instance && SunAndMoon.instance.isDay && !TutorialMood.COMPLETED && 
                !TutorialMood.ACTIVE && !TutorialGUI.instance.inProgress && TutorialAssignWorkers.COMPLETED)
            {
                TutorialGUI.instance.SetStage(new TutorialMood());
            }
        }

        Game.instance.UpdateStats();
    }

    public void RemoveMood(float val, MoodType moodType)
    {
        AddMood(-val, moodType);
    }

    public float mood { get { return m_fullMood + m_startMood; } }

    public bool HaveFood(float count)
    {
        return m_food >= count;
    }

    public float gold { get { return m_gold; } }
    public float wood { get { return m_wood; } }
    public float food { get { return m_food; } }
    public float stone { get { return m_stone; } }

    public float goldLimit { get { return m_goldLimit; } }
    public float woodLimit { get { return m_woodLimit; } }
    public float foodLimit { get { return m_foodLimit; } }
    public float stoneLimit { get { return m_stoneLimit; } }

    public int workerPlaces { get { return m_workerPlaces; } }

    public int reservedMilitaryPlaces { get { return m_reservedMilitaryPlace; } }

    /// <summary>
    /// Checks the flags in the order food, stone, gold, wood and returns the first match, so a
    /// combined flag reads only one amount; 0 when none match.
    /// </summary>
    public float GetResource(ResourceType type) 
    {
        if (IsResourceTypeIntersect(type, ResourceType.FOOD))
            return m_food;
        else if (IsResourceTypeIntersect(type, ResourceType.STONE))
            return m_stone;
        else if (IsResourceTypeIntersect(type, ResourceType.GOLD))
            return m_gold;
        else if (IsResourceTypeIntersect(type, ResourceType.WOOD))
            return m_wood;
        return 0;
    }

    #endregion

    #region Change Resources methods

    /// <summary>
    /// Only the first matching resource, in the same order as GetResource, is changed. It is
    /// clamped at zero, and then all four amounts are capped. Example: gold 480, limit 500, +50
    /// gives 530, capped to 500.
    /// </summary>
    public void ChangeResource(ResourceType type, float count, bool updateStats = false)
    {
        if (IsResourceTypeIntersect(type, ResourceType.FOOD))
        {
            m_food += count;
            if (m_food < 0)
                m_food = 0;
        }
        else if (IsResourceTypeIntersect(type, ResourceType.STONE))
        {
            m_stone += count;
            if (m_stone < 0)
                m_stone = 0;
        }
        else if (IsResourceTypeIntersect(type, ResourceType.GOLD))
        {
            m_gold += count;
            if (m_gold < 0)
                m_gold = 0;
        }
        else if (IsResourceTypeIntersect(type, ResourceType.WOOD))
        {
            m_wood += count;
            if (m_wood < 0)
                m_wood = 0;
        }
       
        CheckResourceLimits();

        if (onResourceCountChanged != null) onResourceCountChanged();
        if (updateStats) Game.instance.UpdateStats();
    }

    /// <summary>
    /// Bitwise overlap of two ResourceType values; true when they share any set bit.
    /// </summary>
    public static bool IsResourceTypeIntersect(ResourceType A, ResourceType B)
    {
        return (A & B) > 0;
    }

    public void Eat()
    {
        // Each worker takes 5 units per call; ChangeResource routes the WHEAT value by flag
        // overlap.
        ChangeResource(ResourceType.WHEAT, -WorkerManager.instance.workerCount * 5);
    }

    #endregion

     
    /// <summary>
    /// Zero and above is ok, -1 to -9 is bad, -10 and below is angry.
    /// </summary>
    public static string MoodIcon(int mood)
    {
        if (mood >= 0)
            return "mood_ok";
        else if (mood < 0 && mood > -10)
            return "mood_bad";
        else return "mood_angry";
    }

    /// <summary>
    /// Amounts are assigned as saved, with no limit check and no change event.
    /// </summary>
    public void Load(ResourceManagerSave save)
    {
        m_gold = save.gold;
        m_wood = save.wood;
        m_stone = save.stone;
        m_food = save.food;
    }

    public bool IsEnoughResources(PriceData price)
    {
        if (Game.instance.freeBuilding)
        {
            return true;
        }

        return m_gold >= price.gold && m_wood >= price.wood && m_stone >= price.stone;
    }

    /// <summary>
    /// When the price cannot be paid, nothing is charged and nothing reports it; callers test
    /// IsEnoughResources first if they need to know.
    /// </summary>
    public void Buy(PriceData price)
    {
        if (Game.instance.freeBuilding)
        {
            return;
        }

        if (IsEnoughResources(price))
        {
            ChangeResource(ResourceType.GOLD, - price.gold, true);
            ChangeResource(ResourceType.WOOD, - price.wood, true);
            ChangeResource(ResourceType.STONE, - price.stone, true);
        }
    }

    /// <summary>
    /// mult scales the refund, e.g. gold 100 with mult 0.5 returns 50, still capped by the limits.
    /// </summary>
    public void ReturnPrice(PriceData price, float mult = 1)
    {
        if (Game.instance.freeBuilding)
        {
            return;
        }

        ChangeResource(ResourceType.GOLD, price.gold * mult, true);
        ChangeResource(ResourceType.WOOD, price.wood * mult, true);
        ChangeResource(ResourceType.STONE, price.stone * mult, true);
    }

    /// <summary>
    /// Builds a new snapshot on each read, so later changes don't alter a snapshot already taken.
    /// </summary>
    public ResourceManagerSave save
    {
        get
        {
            ResourceManagerSave save = new ResourceManagerSave();
            save.gold = m_gold;
            save.wood = m_wood;
            save.stone = m_stone;
            save.food = m_food;
            return save;
        }
    }

    #region Limits

    /// <summary>
    /// Matches exact values only, unlike the flag tests in ChangeResource; a combined flag changes
    /// no limit but still raises onLimitChanged.
    /// </summary>
    public void AddResourceLimit(ResourceType resType, float count)
    {
        switch(resType)
        {
            case ResourceType.FOOD: m_foodLimit += count; break;
            case ResourceType.WOOD: m_woodLimit += count; break;
            case ResourceType.STONE: m_stoneLimit += count; break;
            case ResourceType.GOLD: m_goldLimit += count; break;
        }

        if (onLimitChanged != null) onLimitChanged();
    }

    /// <summary>
    /// After the limit drops, stored amounts above it are cut down to the new cap.
    /// </summary>
    public void RemoveResourceLimit(ResourceType resType, float count)
    {
        AddResourceLimit(resType, -count);
        CheckResourceLimits();
        
    }

    /// <summary>
    /// Exact-value match as in AddResourceLimit; any other value gives false.
    /// </summary>
    public bool IsResourceReachLimit(ResourceType resType)
    {
        switch (resType)
        {
            case ResourceType.FOOD: return m_food >= m_foodLimit;
            case ResourceType.WOOD: return m_wood >= m_woodLimit;
            case ResourceType.STONE: return m_stone >= m_stoneLimit;
            case ResourceType.GOLD: return m_gold >= m_goldLimit;
        }
        return false;
    }
    #endregion

    public static ResourceManager instance { get { return m_instance; } }
}
