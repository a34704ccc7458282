/*
 * A market that trades one special resource and gets a bonus from nearby markets. A new market
 * picks a random model among four and shows the bonus radius while it is being placed. A loaded
 * one takes its model and trade state from the save instead. A worker arriving at the market
 * claims a special resource: the one already traded, or a random free one from ResourceManager. A
 * worker leaving in the daytime releases it. MarketsBonusAreaManager feeds the market counts that
 * set the temporary bonus text and the real bonus. The real bonus goes into
 * BuildingResourceModifier and raises the mood value.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Market : BaseBuilding
{
    public delegate void OnBonusUpdated();
    public event OnBonusUpdated onBonusUpdated;

    [SerializeField, Space(10f)]
    float m_bonusRadius = 3f;

    [SerializeField, Space(10f)]
    float m_maxBonus = 1f;

    [SerializeField]
    float m_bonusStep = 0.1f;

    [SerializeField]
    Transform m_tradingPlace;

    [SerializeField] GameObject m_bonusRadiusCylinder;
    [SerializeField] GameObject m_bonusText;
    [SerializeField] MeshFilter m_bonusMeshFilter;

    /// <summary>
    /// m_currentBonus is the applied bonus, m_tempBonus the preview shown in the text; both come
    /// from the same formula.
    /// </summary>
    float m_currentBonus = 0;
    float m_tempBonus = 0;
    /// <summary>
    /// Index of the visual variant shown by MarketLevel, kept across saves.
    /// </summary>
    int m_marketIndex = 0;

    SpecialResourcesType m_currentResourceType = SpecialResourcesType.NONE;

    bool m_specialResChosen = false;
    bool m_waitResource = false;

    List<MarketResourceView> m_resourcesView = new List<MarketResourceView>();

    BuildingResourceModifier m_resourceModifier;
    MarketMoodModifier m_moodModifier;

    public override void OnEnable()
    {
        // InitLvl runs before base.OnEnable; the modifiers are fetched only after both.
        InitLvl();

        base.OnEnable();

        m_resourceModifier = GetComponent<BuildingResourceModifier>();
        m_moodModifier = GetComponent<MarketMoodModifier>();
    }

    void Start()
    {
        if (!Game.IN_SAVE_LOAD_GAME)
        {
            LoadMaterialsAfterPlace();
            // Picks one of four model variants for a newly built market.
            m_marketIndex = Random.Range(0, 4);
            ShowMarket();
            m_bonusMeshFilter.gameObject.GetComponent<cakeslice.Outline>().color = 0;



            // Shows the bonus radius while the market is being placed; Place hides it again.
            Map.instance.ShowMarketBonusRadius();

            // в начале зеленый круг
            MarketsBonusAreaManager.instance.SetInspectedMarket(this);
        }
        else
        {
            // A loaded market registers with the manager here instead of through Place.
            MarketsBonusAreaManager.instance.LoadMarket(this);
        }

        InitMaterials();

        m_bonusText.GetComponent<Billboard>().m_cam = MyCamera.instance.camera;
        // The bonus text stays visible only for a freshly created market.
        ShowBonusText(!Game.IN_SAVE_LOAD_GAME);
        CreateBonusAreaMesh();
    }

    protected override void AfterBuildingLevelChanged()
    {
        // A new level has its own variant list, so the chosen model is shown again.
        ShowMarket();

        if (!Game.IN_SAVE_LOAD_GAME)
        {
            // Resource visuals are redrawn only in normal play; a load restores them separately.
            ShowResView();
        }
    }

    public override void Place(MapCell cell)
    {
        if (!Game.IN_SAVE_LOAD_GAME)
        {
            // Registers with the bonus area manager before the base placement runs.
            MarketsBonusAreaManager.instance.PlaceMarket(this);
        }
        base.Place(cell);

        Map.instance.HideMarketBonusRadius();
    }

    protected override void Die()
    {
        base.Die();

        // The market leaves the bonus area first, then releases its traded resource.
        MarketsBonusAreaManager.instance.RemoveMarket(this);

        ResetTradingRes();
    }

    private void FindRessView()
    {
        // Includes inactive children so the views of all resource types are found.
        m_resourcesView = new List<MarketResourceView>(GetComponentsInChildren<MarketResourceView>(true));
    }

    private void ShowResView()
    {
        if (m_currentResourceType == SpecialResourcesType.NONE)
            return;

        // Picks the view matching the traded resource; with none traded, nothing is shown.
        MarketResourceView c = m_resourcesView.Find(x => x.type == m_currentResourceType);
        c.ShowRandomResorces();
    }

    private void HideResView()
    {
        MarketResourceView c = m_resourcesView.Find(x => x.type == m_currentResourceType);
        c.HideResorces();
    }

    void CreateBonusAreaMesh()
    {
        Mesh mesh = new Mesh();

        // Fan mesh: one centre vertex plus 50 rim vertices, 7.2 degrees apart, at m_bonusRadius on
        // the x/z plane.
        int count = 50;
        Vector3[] vertices = new Vector3[count + 1];
        Vector2[] uv = new Vector2[count + 1];
        int[] triangles = new int[count * 3];

        vertices[0] = Vector3.zero;
        uv[0] = Vector2.zero;

        float angle = 0;

        for (int i = 0; i < count; i++)
        {
            vertices[i + 1] = vertices[0] + new Vector3(m_bonusRadius * Mathf.Cos(angle), 0, m_bonusRadius * Mathf.Sin(angle));

            angle += 360f / count * Mathf.Deg2Rad;

            uv[i + 1] = Vector2.one;

            int next = i + 1;
            // The last triangle wraps to vertex 1: for i = 49 it is (0, 50, 1), closing the disc.
            int last = i == count - 1 ? 1 : i + 2;
            triangles[i * 3] = 0;
            triangles[i * 3 + 1] = next;
            triangles[i * 3 + 2] = last;
        }

        mesh.vertices = vertices;
        mesh.triangles = triangles;
        mesh.uv = uv;

        m_bonusMeshFilter.mesh = mesh;
    }

    public override void SetWorkerInPlace(WorkerAgent worker, bool inPlace)
    {
        if (inPlace)
        {
            // A worker already counted is ignored, so repeated arrival calls do not trade twice.
            if (!m_workersInPlace.Contains(worker))
            {
                bool hasFreeResource = false;
                SpecialResourcesType specType = SpecialResourcesType.NONE;

                // A resource already traded is kept; otherwise a random free special resource is
                // claimed if ResourceManager has one.
                if (m_currentResourceType != SpecialResourcesType.NONE)
                {
                    hasFreeResource = true;
                    specType = m_currentResourceType;
                }
                else if (ResourceManager.instance.HaveFreeSpecResource())
                {
                    hasFreeResource = true;
                    specType = ResourceManager.instance.GetRandomFreeSpecResource();
                }

                if (hasFreeResource)
                {
                    m_workersInPlace.Add(worker);
                    // forceAdd registers the trade again even when the type is unchanged.
                    SetTradingRes(specType, true);
                }
                else
                {
                    // No resource is available, so the worker is sent away instead of being
                    // counted.
                    worker.ResetWork();
                }
            }
        }
        else
        {
            if (m_workersInPlace.Contains(worker))
            {
                m_workersInPlace.Remove(worker);
                // At night a leaving worker keeps the trade, so the resource stays claimed.
                if (SunAndMoon.instance.isDay)
                    ResetTradingRes();
            }
        }

        OnWorkerInPlaceGovnoObhod();
        // The panel is refreshed after the rate and mood modifiers have counted the workers in place.
        MainGUI.instance.UpdateCurrentInfoGUI();
    }

    public override void ApplySaveData(BuildingSave save)
    {
        // Copies this market's model index and trade state into the save object, which must be a
        // MarketBuildingSave.
        base.ApplySaveData(save);
        (save as MarketBuildingSave).m_modelIndex = m_marketIndex;
        (save as MarketBuildingSave).m_currentResourceType = (int)m_currentResourceType;
        (save as MarketBuildingSave).m_specialResChosen = m_specialResChosen;
        (save as MarketBuildingSave).m_waitResource = m_waitResource;
    }

    public override void Load(BuildingSave save)
    {
        var saveData = save as MarketBuildingSave;

        // The market fields are restored and the model is shown before base.Load runs.
        m_marketIndex = saveData.m_modelIndex;

        m_currentResourceType = (SpecialResourcesType)saveData.m_currentResourceType;
        m_specialResChosen = saveData.m_specialResChosen;
        m_waitResource = saveData.m_waitResource;

        ShowMarket();

        base.Load(save);
    }

    public override int CountWorkersInPlace()
    {
        // Workers count only while a resource is chosen and the market is not waiting for it.
        if (m_specialResChosen && !m_waitResource)
            return base.CountWorkersInPlace();

        return 0;
    }

    void UpdatMargetGUI()
    {
    }

    IEnumerator FixResLoadBug()
    {
        yield return new WaitForSeconds(3);
        if (m_currentResourceType != SpecialResourcesType.NONE &&
            m_workersInPlace.Count > 0 &&
            ResourceManager.instance.GetSpecResData(m_currentResourceType).freeCount < 0)
        {
            m_workersInPlace[0].ResetWork();
            ResetTradingRes();
        }
    }

    private void ShowMarket()
    {
        (m_buildingLevel as MarketLevel).ShowMarket(m_marketIndex);
        FindRessView();
    }

    private void ShowBonusText(bool val)
    {
        if (val)
        {
            UpdateBonusText();
            m_bonusText.SetActive(true);
        }
        else
        {
            m_bonusText.SetActive(false);
        }
    }

    public void UpdateBonusText()
    {
        // Shows the preview bonus as a percentage after the localized word.
        m_bonusText.GetComponent<TMPro.TextMeshPro>().text = Localization.GetText("bonus") + " " + (m_tempBonus * 100).ToString() + "%";
    }

    public void ShowBonusRadius()
    {
        m_bonusRadiusCylinder.SetActive(true);
        ShowBonusText(true);
    }

    public void HideBonusRadius()
    {
        m_bonusRadiusCylinder.gameObject.SetActive(false);
        ShowBonusText(false);
    }

    public void ResetTradingRes()
    {
        // Does nothing when no resource is traded.
        if (m_currentResourceType == SpecialResourcesType.NONE)
            return;

        m_specialResChosen = false;

        // The view is hidden before the type is reset, because HideResView finds the view by the
        // current type.
        HideResView();

        ResourceManager.instance.RemoveSpecialReaourceTradeFromMarket(m_currentResourceType, this);

        m_currentResourceType = SpecialResourcesType.NONE;
    }

    public void SetTradingRes(SpecialResourcesType type, bool forceAdd = false)
    {
        if (forceAdd || m_currentResourceType != type)
        {
            m_specialResChosen = true;

            m_currentResourceType = type;
            ResourceManager.instance.SetSpecialReaourceTradeInMarket(type, this);
            ShowResView();
        }
    }

    public void SetWaitResource(bool val)
    {
        m_waitResource = val;
    }

    public void SetInBonuseArea(bool val)
    {
        m_inBonusArea = val;
    }

    public void SetTempBonus(int marketInBonusArea)
    {
        // The bonus grows by m_bonusStep for each market in the area, up to m_maxBonus: with a
        // step of 0.1 and a maximum of 1, four markets give 0.4 and twelve give 1.
        m_tempBonus = Mathf.Min(marketInBonusArea * m_bonusStep, m_maxBonus);
        UpdateBonusText();
    }

    public void UpdateBonus(int marketInBonusArea)
    {
        m_currentBonus = Mathf.Min(marketInBonusArea * m_bonusStep, m_maxBonus);
        // The applied bonus goes into the resource modifier, and listeners are told about it.
        GetComponent<BuildingResourceModifier>().bonus = m_currentBonus;
        onBonusUpdated?.Invoke();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // A market destroyed before placement is only a preview, so the radius display and the
        // inspected market are cleared.
        if (!isPlaced)
        {
            Map.instance.HideMarketBonusRadius();

            MarketsBonusAreaManager.instance.ResetInspectedMarket();
        }

        StopAllCoroutines();
    }

    public bool specialResourceChosen { get { return m_specialResChosen; } }
    public SpecialResourcesType currentResourceType { get { return m_currentResourceType; } }
    public bool waitResource { get { return m_waitResource; } }
    public Transform tradingPlace { get { return m_tradingPlace; } }

    public float currentBonus { get { return m_currentBonus; } }
    public float bonusRadius { get { return m_bonusRadius; } }

    /// <summary>
    /// Scales the level's mood by 1 plus the bonus: a mood of 10 with a bonus of 0.3 gives 13.
    /// </summary>
    public float mood { get { return m_buildingLevel.stats.mood * (currentBonus + 1); } }

    public override bool isWorking
    {
        get
        {
            // Besides the base conditions, the market needs a chosen resource and must not be
            // waiting for it.
            return base.isWorking && specialResourceChosen && !waitResource;
        }
    }

    public ResourceModifier resourceModifier
    {
        get { return m_resourceModifier; }
    }

    public MarketMoodModifier moodModifier
    {
        get { return m_moodModifier; }
    }

    public float baseBonus
    {
        // Returns the per-market bonus step, not the current bonus.
        get { return m_bonusStep; }
    }
}
