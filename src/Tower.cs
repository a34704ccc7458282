using System.Collections.Generic;
using UnityEngine;
using System;
using Pathfinding;
using Drawing;


#if UNITY_EDITOR
using UnityEditor;
#endif

[Serializable]
public class TowerSave : BuildingSave
{
    public Vector3Ser savedDirection;
    public Vector3Ser savedPosition;
    
    public int gatePointID;
    public int mapPointID;

    public bool leftDoor;
    public bool rightDoor;
    public bool frontDoor;
    public bool backDoor;

    public bool groundDoorDisabled;

    public bool haveTrebuchet;
    public float trebuchetHealth = 1;
}

public class Tower : BaseBuilding
{
    [SerializeField] private GameObject m_destroyedDebrisPrefab;
    [SerializeField]private Transform m_siegePosition;
    [SerializeField] private float m_stairsOffset = 2.0f;

    [Space(10)]
    [SerializeField] private List<CharacterWallPosition> m_midTowerPositionsToConnectToWalls;

    [SerializeField] private GameObject m_gatePriceText;

    [SerializeField]
    private WallType m_wallType = WallType.WOOD_FENCE;
    private TowerTrebuchet m_trebuchet;


    private bool m_rDoor = false;
    private bool m_lDoor = false;
    private bool m_fDoor = false;
    private bool m_bDoor = false;
    private bool m_groundDoor = false;

    
    public GatePoint gatePoint;
    
    private GameObject m_mapPoint;
    private bool m_haveTowerSiege = false;

    private Vector3 m_savedDirection = new Vector3(1, 0, 0);
    private Vector3 m_savedPosition = Vector3.zero;

    private TowerLevel m_towerLevel;
    private GateLevel m_gateLevel;
    private bool m_gateDoorLocked=false;

    private int m_edgeId = -1;

    private List<CharacterWallPosition> m_connectedPositionsFromOtherBuildings = new List<CharacterWallPosition>();
    private List<Agent> m_childAgents = new List<Agent>();


    public override void OnEnable()
	{
        base.OnEnable();
        m_towerLevel = m_buildingLevel as TowerLevel;
        m_gateLevel = m_buildingLevel as GateLevel;

        if (doorObstacle)
        {
            doorObstacle.SetActive(false);
        }
        OnWallPositionsManager.instance.AddBuilding(this);



        if ((isGate) || (isTower))
            m_removeOnDie = false;

        ShowTorches(false);

        UpdateOnWallPositionsList();
        if (isTower)
        { 
            ShowSiegeTowerTop(false);
        }

        if(m_gatePriceText)
        {
            m_gatePriceText.GetComponent<Billboard>().m_cam = MyCamera.instance.camera;
            m_gatePriceText.SetActive(false);
        }
    }


    private void OnDisable()
    {
        base.OnDisable();
        if (OnWallPositionsManager.instance)
        {
            OnWallPositionsManager.instance.RemoveBuilding(this);
        }
    }

    // Update is called once per frame
    protected override void Update()
	{
        base.Update();
    }


    public override void Disassemble()
    {
        base.Disassemble();


        if (isTower)
        {
            m_mapPoint.GetComponent<MapPoint>().m_tower = null;

            if (!WallsAnalyzer.instance.HaveWallInThisPoint(cell, edgeId, m_mapPoint.GetComponent<MapPoint>()))
            {
                m_mapPoint.GetComponent<MapPoint>().ShowTorch();
            }

            // restore wall segment start end positions if tower edjust to walls
            List<BaseWallSegment> wallSegments = WallsAnalyzer.instance.GetWalls(m_mapPoint.GetComponent<MapPoint>(), false);
            foreach (BaseWallSegment wallSegment in wallSegments)
            {
                wallSegment.RestoreOriginalStartEndCornerVals();
            }

            // restore size
            foreach (BaseWallSegment wallSegment in wallSegments)
            {
                wallSegment.RestoreOriginalSize();
            }


            // destory on wall position
            OnWallPositionsManager.instance.RemoveBuilding(this);
            OnWallPositionsManager.instance.DestroyOverlapingOnWallPositions(true, true);
        }
    }


    public void ShowRightDoor(bool flag)
    {
        m_rDoor = flag;
        if (isBuild || !isPlaced)
        {
            m_currentLvl.GetComponent<TowerLevel>().ShowRightDoor(flag);
        }
    }


    public void ShowLeftDoor(bool flag)
    {
        m_lDoor = flag;
        if (isBuild || !isPlaced)
        {
            m_currentLvl.GetComponent<TowerLevel>().ShowLeftDoor(flag);
        }
    }


    public void ShowBackDoor(bool flag)
    {
        m_bDoor = flag;
        if (isBuild || !isPlaced)
        {
            m_currentLvl.GetComponent<TowerLevel>().ShowBackDoor(flag);
        }
    }


    public void ShowFrontDoor(bool flag)
    {
        m_fDoor = flag;
        if (isBuild || !isPlaced)
        {
            m_currentLvl.GetComponent<TowerLevel>().ShowFrontDoor(flag);
        }
    }


    public void ShowGroundDoor(bool flag)
    {
        m_groundDoor = flag;
        if (isBuild || !isPlaced)
        {
            m_currentLvl.GetComponent<TowerLevel>().ShowGroundDoor(flag);
        }
    }


    public override void Place(MapCell cell)
    {
        base.Place(cell);
        
        if(isGate)
        {

            m_forCollision.size = new Vector3(m_combatSizeX, m_forCollision.size.y, m_combatSizeZ);

            Vector3 offset = Quaternion.Euler(0, 90, 0) * (m_wallSegmentCollider.B.position - m_wallSegmentCollider.A.position);
            offset.y = 0;
            transform.forward = offset;

            if(m_wallSegmentCollider.sideChanged != sideChanged)
            {
                ChangeSide();
            }

            ShowGatePrice(false);
        }
        

        if (isTower)
        {
            MapPoint mapPoint = m_mapPoint.GetComponent<MapPoint>();
            mapPoint.m_tower = this;
            mapPoint.ResetCylinder();

            // hide menu torch
            if (mapPoint.haveTorch)
            {
                mapPoint.HideTorch();
                if (mapPoint.underAttack)
                    ShowAttackTorches(true);
            
            }
        }



        // for bitmapgatepoint
        if (gatePoint != null)
        {
            gatePoint.hiden = true;
            gatePoint.Show(false);
        }
        
    }


    protected override void Hided()
    {
        base.Hided();
        if(gatePoint)
            gatePoint.hiden = false;
    }


    protected override void Die()
    {
        base.Die();
    }
    
    private void OnDrawGizmos()
    {
        base.OnDrawGizmos();
    }


    protected override void OnDestroy()
    {
        base.OnDestroy();
    }


    public bool SavePositionAndDirection()
    {
        bool haveChanged = true;
        if ((m_savedDirection - transform.forward).magnitude < 0.01f)
        {
            if ((m_savedPosition - transform.position).magnitude < 0.01f)
            {
                haveChanged = false;
            }
        }

        m_savedDirection = transform.forward;
        m_savedPosition = transform.position;

        BaseBuildingLineSegmentInCell[] segments = GetComponents<BaseBuildingLineSegmentInCell>();
        foreach(var segment in segments)
        {
            segment.UpdateStartEnd();
        }

        return haveChanged;
    }

    public override void LvlUp()
	{
		base.LvlUp();
    }

    public void LoadPositionAndDirection()
    {
        transform.forward = m_savedDirection;
        transform.position = m_savedPosition;
    }

    public void DestroyTowerAndCreateWall()
    {
    }

    protected override void CreateDestroyed()
    {
        m_destroyedObject.SetActive(true);

        if(m_isGate)
        {
            CreateDestroyedDebris(m_destroyedDebrisPrefab, 1.5f, m_combatSizeX);

        }
        else if(m_isTower)
        {
            m_destroyedObject.transform.localPosition = Vector3.zero;

            m_destroyedObject.transform.forward = transform.forward;
            m_needShowDestroyedObj = true;

            StopDestroyFX(false);
        }
    }

    protected override void Built()
    {
        base.Built();

        if(m_isTower)
        {
            BaseQuest quest = QuestManager.instance.GetQuestTypeOf(QuestType.QUEST_TOWER);
            if (quest != null)
                quest.Complete();

            if (m_mapPoint.GetComponent<MapPoint>().haveTorch)
            {
                ShowTorches(true);
            }

            ShowFrontDoor(m_fDoor);
            ShowBackDoor(m_bDoor);
            ShowLeftDoor(m_lDoor);
            ShowRightDoor(m_rDoor);
            ShowGroundDoor(m_groundDoor);

            ShowSiegeTowerTop(false);
        }
    }


    public override void AfterWallLinksRebuilded()
    {
        base.AfterWallLinksRebuilded();
        if (isBuild)
        {
            // set connections
            if (m_isStairs)
            {
                RemoveConnectionsToOtherBuildings();
                CharacterWallPosition stairsPosition = m_onWallPositionsListNoNeighbours[m_onWallPositionsListNoNeighbours.Count - 1];
                var closestPositionOfAnotherBuilding = OnWallPositionsManager.instance.GetClosestOnWallPosition(stairsPosition.position, m_onWallPositionsListNoNeighbours);
                if (closestPositionOfAnotherBuilding)
                {
                    stairsPosition.AddConnection(closestPositionOfAnotherBuilding);
                    closestPositionOfAnotherBuilding.AddConnection(stairsPosition);

                    m_connectedPositionsFromOtherBuildings.Add(closestPositionOfAnotherBuilding);
                }
            }
            else if (m_isTower)
            {
                RemoveConnectionsToOtherBuildings();
                List<BaseWallSegment> targetWalls = m_cell.GetWallsWithEdgePointAsOriginalCornerPoint(m_mapPoint, null, false);

                List<CharacterWallPosition> wallsPositions = new List<CharacterWallPosition>();
                targetWalls.ForEach(x => {

                    wallsPositions.AddRange(x.onWallPositionsList);

                });

                foreach (var midTowerPos in m_midTowerPositionsToConnectToWalls)
                {

                    Vector3 pointNoY = new Vector3(position.x, midTowerPos.position.y, position.z);
                    float angleLimit = 0.71f;
                    var closestPositionOfAnotherBuilding = OnWallPositionsManager.instance.GetClosestOnWallPositionWithDotLimit(wallsPositions, midTowerPos.position, pointNoY, angleLimit);

                    if (closestPositionOfAnotherBuilding == null)
                        continue;

                    float towerConectedPosToBuildingDistance = Vector3.Distance(midTowerPos.position, closestPositionOfAnotherBuilding.position);
                    float distanceFound = -1.0f;
                    bool connectionExist = false;
                    foreach(var otherMidTowerPos in m_midTowerPositionsToConnectToWalls)
                    {
                        if (midTowerPos == otherMidTowerPos)
                            continue;

                        foreach(var connection in otherMidTowerPos.connections)
                        {
                            if(connection == closestPositionOfAnotherBuilding)
                            {
                                distanceFound = Vector3.Distance(otherMidTowerPos.position, closestPositionOfAnotherBuilding.position);

                                if(distanceFound > towerConectedPosToBuildingDistance)
                                {
                                    otherMidTowerPos.RemoveConnection(closestPositionOfAnotherBuilding);
                                    closestPositionOfAnotherBuilding.RemoveConnection(otherMidTowerPos);
                                }

                                connectionExist = true;
                                break;
                            }
                        }

                        if (connectionExist)
                            break;
                    }

                    if (connectionExist && distanceFound < towerConectedPosToBuildingDistance)
                        continue;

                    if (closestPositionOfAnotherBuilding)
                    {
                        midTowerPos.AddConnection(closestPositionOfAnotherBuilding);
                        closestPositionOfAnotherBuilding.AddConnection(midTowerPos);

                        m_connectedPositionsFromOtherBuildings.Add(closestPositionOfAnotherBuilding);
                    }
                }
                
            }
            else if(m_isGate)
            {
                m_connectedPositionsFromOtherBuildings.Clear();
                foreach(var pos in m_onWallPositionsList)
                {
                    foreach(var connectedPos in pos.connections)
                    {
                        if(connectedPos.building != this && m_connectedPositionsFromOtherBuildings.Contains(connectedPos) == false)
                        {
                            m_connectedPositionsFromOtherBuildings.Add(connectedPos);
                        }
                    }
                }
        
            }
        }

        
    }

    private void RemoveConnectionsToOtherBuildings()
    {
        if(m_isStairs)
        {
            CharacterWallPosition stairsPosition = m_onWallPositionsListNoNeighbours[m_onWallPositionsListNoNeighbours.Count - 1];
            foreach (var connectionFromOtherBuilding in m_connectedPositionsFromOtherBuildings)
            {
                connectionFromOtherBuilding.RemoveConnection(stairsPosition);
                stairsPosition.RemoveConnection(connectionFromOtherBuilding);
            }

            
        }
        else
        {
            foreach (var connectionFromOtherBuilding in m_connectedPositionsFromOtherBuildings)
            {
                foreach (var onWallPosition in m_onWallPositionsList)
                {
                    onWallPosition.RemoveConnection(connectionFromOtherBuilding);
                    connectionFromOtherBuilding.RemoveConnection(onWallPosition);
                }
            }
        }

        m_connectedPositionsFromOtherBuildings.Clear();
    }


    public void OpenDoor()
    {
        if (m_isGate && !m_gateLevel.gateDoor.opened)
        {
            if (doorObstacle)
            {
                doorObstacle.SetActive(false);
            }

            UpdateGraph(false, false);

            m_gateLevel.gateDoor.OpenDoor();
        }
    }

    public override void HideAllOnWallPositions()
    {
        RemoveConnectionsToOtherBuildings();
        DisableOnWallPositios();

        OnWallPositionsManager.instance.UpdateZones();
    }


    public void CloseDoor()
    {
        if (m_isGate && m_gateLevel.gateDoor.opened)
        {
            if (doorObstacle)
            {
                doorObstacle.SetActive(true);
            }

            UpdateGraph(false, false);

            m_gateLevel.gateDoor.CloseDoor();
        }
    }

    public bool doorOpened
    {
        get
        {
            return m_gateLevel.gateDoor.opened;
        }
    }


    private void ShowTorches(bool val)
    {
        List<Torch> torches = new List<Torch>(currentView.GetComponentsInChildren<Torch>(true));
        torches.ForEach(x => x.gameObject.SetActive(val));
    }

    public void ShowAttackTorches(bool val)
    {
        List<Torch> torches = new List<Torch>(currentView.GetComponentsInChildren<Torch>(true));

        if (val)
        {
            torches.ForEach(x => x.SetAttackColor());
        }
        else
        {
            torches.ForEach(x => x.SetNormalColor());
        }
    }


    public void ShowSiegeTowerTop(bool val)
    {
        var towerLevel = (TowerLevel)m_buildingLevel;
        towerLevel.catapultTop.SetActive(val);
        towerLevel.defTop.SetActive(!val);
    }

    public void HaveTowerSiege(bool val)
    {
        m_haveTowerSiege = val;
        if(m_haveTowerSiege)
        {
            OccupyTopPositionsByTrebuchet();
        }
        else
        {
            FreeTopPositionsFromTrebuchet();
        }
    }

    public void SetChildsAllAgentInTower()
    {
        m_childAgents = Game.instance.GetAgentsInBuilding(this, Factions.ANY);
        foreach (var agent in m_childAgents)
        {
            agent.transform.parent = this.transform;
        }
    }

    public void RestoreChildAgentsParent()
    {

        foreach (var agent in m_childAgents)
        {
            agent.transform.parent = null;
            agent.navAI.UdateNearestNode(agent.position);
            agent.navAI.RepathASAP();
        }

        
        m_childAgents.Clear();
    }


    public void RestNodeUnderBuilding()
    {
        if (isBuild)
        {
            AstarPath.active.AddWorkItem(() => {
                var nodesUnderTower = HandyFunctions.GetNodesUnderTransform(transform, new Bounds(Vector3.zero, combatSize));
                nodesUnderTower.ForEach(node => { node.Tag = 0; });
            });
        }
    }

    public bool canBePlaced
    {
        get
        {
            bool isGate = (m_isGate) ? m_buildingCollisionChecker.gateCollisionCheck : true;
            bool isRamps = (m_isStairs) ? m_buildingCollisionChecker.rampCollisionCheck : true;
            bool isTower = (m_isTower) ? m_buildingCollisionChecker.towerCollisionCheck : true;
            return (m_buildingCollisionChecker != null && isGate && isRamps && isTower);
        }
    }


    public float stairsOffset
    {
        get { return m_stairsOffset; }
    }


    public MapCell cell
    {
        get { return m_cell; }
    }


    public WallType wallType
    {
        get { return m_wallType; }
    }

    public bool haveTowerSiege
    {
        get { return m_haveTowerSiege; }
    }


    public GameObject mapPoint
    {
        get { return m_mapPoint; }
        set { m_mapPoint = value; }
    }


    private GameObject doorObstacle
    {
        get
        {
            if (m_gateLevel != null)
                return m_gateLevel.doorObstacle;
            return null;
        }
    }


    public int edgeId
    {
        get { return m_edgeId; }
        set { m_edgeId = value; }
    }


    public bool gateDoorLocked
    {
        get { return m_gateDoorLocked; }
        set { m_gateDoorLocked = value; }
    }

    public bool doorOpend
    {
        get
        {
            return !doorObstacle.activeSelf;
        }
    }


    public bool twoSideDeffence {
        get { return m_twoSideDeffence; }
    }


    public bool groundDoor
    {
        get { return m_groundDoor; }
    }


    public Vector3 siegePosition
    {
        get { return m_siegePosition.localPosition; }
    }


    protected override void OnGraphUpdated()
    {
        base.OnGraphUpdated();
        RestoreChildAgentsParent();
        RestNodeUnderBuilding();
    }

    public override void OnDayBegin()
    {
        base.OnDayBegin();

        if (m_isGate && !m_gateDoorLocked)
        {
            OpenDoor();
        }

    }

    public override void OnNightBegin()
    {
        base.OnNightBegin();

        if (m_isGate && !m_gateDoorLocked)
        {
            CloseDoor();
        }
    }

    public override void ApplySaveData(BuildingSave save)
    {
		base.ApplySaveData(save);
        TowerSave towerSave = (TowerSave)save;
        
        towerSave.savedDirection.V = m_savedDirection;
        towerSave.savedPosition.V = m_savedPosition;

        towerSave.gatePointID = (gatePoint != null) ? gatePoint.GetComponent<GatePoint>().id : -1;
        towerSave.mapPointID = (m_mapPoint != null) ? m_mapPoint.GetComponent<VoronoiPoint>().id : -1;

        if(isTower)
        {
            towerSave.leftDoor = m_lDoor;
            towerSave.rightDoor = m_rDoor;
            towerSave.frontDoor = m_fDoor;
            towerSave.backDoor = m_bDoor;
            towerSave.groundDoorDisabled = !m_groundDoor;

        }
    }
	
	public override void Load(BuildingSave save)
    {
        TowerSave towerSave = (TowerSave)save;

        m_savedDirection = towerSave.savedDirection.V;
        m_savedPosition = towerSave.savedPosition.V;

        if (towerSave.gatePointID != -1)
        {

            gatePoint = GatePointsManger.instance.GetGatePoint(towerSave.gatePointID);
            m_wallSegmentCollider = WallSegmentCollider.GetWallSegmentCollider(gatePoint.mapPointA.transform, gatePoint.mapPointB.transform);
            m_edgeId = m_wallSegmentCollider.edgeId;
        }

        if(towerSave.mapPointID != -1)
        {
            m_mapPoint = Map.instance.GetVoronoiPoint(towerSave.mapPointID).gameObject;
        }

        base.Load(save);

        if (isTower)
        {
            TowerLevel towerLevel = m_currentLvl.GetComponent<TowerLevel>();
            ShowBackDoor(towerSave.backDoor);
            ShowFrontDoor(towerSave.frontDoor);
            ShowLeftDoor(towerSave.leftDoor);
            ShowRightDoor(towerSave.rightDoor);
            ShowGroundDoor(!towerSave.groundDoorDisabled);
        }

        m_twoSideDeffence = save.isTwoSideDeffence;
        if (m_isGate && m_twoSideDeffence)
        {
            BuildTwoSideWall();
        }


    }

    public override void Upgrade()
    {
		base.Upgrade();
        
        if (isTower)
        {
            ShowFrontDoor(m_fDoor);
            ShowBackDoor(m_bDoor);
            ShowLeftDoor(m_lDoor);
            ShowRightDoor(m_rDoor);
            ShowGroundDoor(m_groundDoor);
        }
	}

	public override void ChangeLvl(GameObject nextLvl, bool spendResources)
	{
        base.ChangeLvl(nextLvl, spendResources);
        m_towerLevel = m_buildingLevel as TowerLevel;
        m_gateLevel = m_buildingLevel as GateLevel;
    }

    public override void ChangeEdgeSide()
    {
        if (m_isGate)
        {
            m_cell.ChangeEdgeSide(m_edgeId);
        }
    }

    public override void BuildTwoSideWall()
    {
        if(m_isGate)
        {
            m_gateLevel.TwoSideDeffence();
            m_twoSideDeffence = true;
        }
    }

    public bool HaveAgentOnTowerTop()
    {
        Game.instance.GetAgentsInBuilding(this, Factions.ANY);
        foreach(CharacterWallPosition position in m_onWallPositionsList)
        {
            if (position.isOnTopOfTower)
            {
                if (position.agentsCount > 0 || position.haveFilterAgents)
                {
                    return true;
                }

            }
        }

        return false;
    }

    // used to prevent playr occupate places when trebuchet is active
    public void OccupyTopPositionsByTrebuchet()
    {
        foreach (CharacterWallPosition position in m_onWallPositionsList)
        {
            if (position.isOnTopOfTower)
            {
                position.canBeUsedByPlayer = false;
                position.occupiedByTrebuchet = true;
            }
        }
    }

    // free span positions after trebbuchet is move
    public void FreeTopPositionsFromTrebuchet()
    {
        foreach (CharacterWallPosition position in m_onWallPositionsList)
        {
            if (position.isOnTopOfTower)
            {
                position.canBeUsedByPlayer = true;
                position.occupiedByTrebuchet = false;
            }
        }
    }

    public override void ChangeSide()
    {
        base.ChangeSide();
        m_buildingLevel.levelView.transform.localEulerAngles = new Vector3(0.0f, m_sideChanged ? 180 : 0);
    }

    public void ShowGatePrice(bool val)
    {
        m_gatePriceText.SetActive(val);

        string spriteName = "ic_wood";
        float price = this.price.wood;
        if(this.type == BuildingType.GATE_STONE)
        {
            spriteName = "ic_stone";
            price = this.price.stone;
        }

        m_gatePriceText.GetComponent<TMPro.TextMeshPro>().text = Localization.GetText("price") + ": <sprite name=" + spriteName + ">" + price;
    }


    public override void StartRepair()
    {
        base.StartRepair();
        m_destroyedObject.SetActive(false);
    }


    public void UpdateShownDoors(List<WallSegmentCollider> wallSegmentColliders)
    {
        switch(wallSegmentColliders.Count)
        {
            case 1:
                float side = Vector3.Dot(right, wallSegmentColliders[0].position - position);
                ShowLeftDoor(side > 0.0f);
                ShowRightDoor(side < 0.0f);
                ShowBackDoor(false);
                ShowFrontDoor(false);
                ShowGroundDoor(true);

                break;
            case 2:
                ShowLeftDoor(true);
                ShowRightDoor(true);
                ShowBackDoor(false);
                ShowFrontDoor(false);
                ShowGroundDoor(true);
                break;
            case 3:
                ShowLeftDoor(true);
                ShowRightDoor(true);
                ShowBackDoor(true);
                ShowFrontDoor(false);
                ShowGroundDoor(true);
                break;
            case 4:
                ShowLeftDoor(true);
                ShowRightDoor(true);
                ShowBackDoor(true);
                ShowFrontDoor(true);
                ShowGroundDoor(false);
                break;
        }
    }
}
