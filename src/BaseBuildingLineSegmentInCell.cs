using UnityEngine;

/// <summary>
/// One side of its building's combat footprint as a blocking segment in the building's cell.
/// Sides go round the footprint: A back (-z), B right (+x), C front (+z), D left (-x). It is set
/// when the building is placed and again when a tower is turned (UpdateStartEnd).
/// </summary>
public class BaseBuildingLineSegmentInCell : LineSegmentInCell
{
    [SerializeField] private BaseBuildingLineSegmentInCellSide m_side;

    private void Awake()
    {
        m_building = GetComponent<BaseBuilding>();
        m_building.onPlaced += OnPlaced;
    }

    private void OnPlaced(BaseBuilding building)
    {
        UpdateStartEnd();
    }

    public void UpdateStartEnd()
    {
        float x = m_building.m_combatSizeX / 2f;
        float z = m_building.m_combatSizeZ / 2f;
        Vector3 offset = HandyFunctions.XYtoXYZ(m_building.combatBordersOffset, 0f);

        Vector3 backLeft = new Vector3(-x, 0f, -z);
        Vector3 backRight = new Vector3(x, 0f, -z);
        Vector3 frontRight = new Vector3(x, 0f, z);
        Vector3 frontLeft = new Vector3(-x, 0f, z);

        Vector3 localStart;
        Vector3 localEnd;
        switch (m_side)
        {
            case BaseBuildingLineSegmentInCellSide.A:
                localStart = backLeft;
                localEnd = backRight;
                break;
            case BaseBuildingLineSegmentInCellSide.B:
                localStart = backRight;
                localEnd = frontRight;
                break;
            case BaseBuildingLineSegmentInCellSide.C:
                localStart = frontRight;
                localEnd = frontLeft;
                break;
            default:
                localStart = frontLeft;
                localEnd = backLeft;
                break;
        }

        m_start = transform.TransformPoint(localStart + offset);
        m_end = transform.TransformPoint(localEnd + offset);
        SetCell(m_building.cell);
    }
}
