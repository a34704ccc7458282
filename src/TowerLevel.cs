/*
 * A tower's building level has door and wall parts for its left, right, back and front sides, plus
 * a ground-level front. Each ShowXDoor call shows one side's door parts and hides its wall parts,
 * or the reverse when flag is false. Hidden parts are also disabled in the building process. The
 * defence top and catapult top objects are exposed for other code to switch.
 */
using System.Collections.Generic;
using UnityEngine;

public class TowerLevel : BuildingLevel
{
    [SerializeField, Space(10f)]
    private List<GameObject> m_lDoor;

    [SerializeField]
    private List<GameObject> m_lWall;

    [SerializeField]
    private List<GameObject> m_rDoor;

    [SerializeField]
    private List<GameObject> m_rWall;

    [SerializeField]
    private List<GameObject> m_bDoor;

    [SerializeField]
    private List<GameObject> m_bWall;

    [SerializeField]
    private List<GameObject> m_fDoor;

    [SerializeField]
    private List<GameObject> m_fWall;

    [SerializeField]
    private List<GameObject> m_fDoorGround;

    [SerializeField]
    private List<GameObject> m_fWallGround;

    [SerializeField, Space(10f)]
    private GameObject m_defTop;

    [SerializeField]
    private GameObject m_catapultTop;

    public void ShowRightDoor(bool flag)
    {
        foreach (GameObject doorPart in m_rDoor)
        {
            SetElemActive(doorPart, flag);
        }

        foreach (GameObject wallPart in m_rWall)
        {
            // Walls get the opposite flag, so each side shows either its door or its wall, never
            // both.
            SetElemActive(wallPart, !flag);
        }
    }

    public void ShowLeftDoor(bool flag)
    {
        foreach (GameObject doorPart in m_lDoor)
        {
            SetElemActive(doorPart, flag);
        }

        foreach (GameObject wallPart in m_lWall)
        {
            SetElemActive(wallPart, !flag);
        }
    }

    public void ShowBackDoor(bool flag)
    {
        foreach (GameObject doorPart in m_bDoor)
        {
            SetElemActive(doorPart, flag);
        }

        foreach (GameObject wallPart in m_bWall)
        {
            SetElemActive(wallPart, !flag);
        }
    }

    public void ShowFrontDoor(bool flag)
    {
        foreach (GameObject doorPart in m_fDoor)
        {
            SetElemActive(doorPart, flag);
        }

        foreach (GameObject wallPart in m_fWall)
        {
            SetElemActive(wallPart, !flag);
        }
    }

    public void ShowGroundDoor(bool flag)
    {
        foreach (GameObject doorPart in m_fDoorGround)
        {
            SetElemActive(doorPart, flag);
        }

        foreach (GameObject wallPart in m_fWallGround)
        {
            SetElemActive(wallPart, !flag);
        }
    }

    /// <summary>
    /// для запрещения строительства
    /// </summary>
    private void SetElemActive(GameObject obj, bool flag)
    {
        obj.SetActive(flag);
        BuildingProcessStep buildingProcessStep = obj.GetComponent<BuildingProcessStep>();
        if (buildingProcessStep != null)
        {
            // A hidden part's build step is disabled, and a shown part's step is enabled again;
            // parts without a step are only toggled.
            buildingProcessStep.disabled = !flag;
        }
    }

    public GameObject defTop { get { return m_defTop; } }
    public GameObject catapultTop { get { return m_catapultTop; } }
}
