/*
 * Rebuilds the visible pieces of a stone wall segment each time UpdateSize runs, reading the
 * BaseWallSegment given to the base view, so SetWall must be called first. Previous pieces are
 * destroyed, then wall-part prefabs are laid on one or both sides, bricks are scattered over all
 * four faces and a top box is stretched along each built side. Leftover length is handed to the
 * next segment on the same edge through woodWallPartsAdditionalSpace. At corners a cylinder may be
 * added to the map point, and short connectors join the top boxes of neighbouring stone segments;
 * DestroySideTopBox removes them per side.
 */
using Pathfinding;
using System.Collections.Generic;
using UnityEngine;

public class StoneWallSegment : WallView
{
    [SerializeField] private GameObject m_wallPartPrefab;
    [SerializeField] private GameObject m_wallBrickPrefab;
    [SerializeField] private GameObject m_topBoxPrefab;
    [SerializeField] private GameObject m_topBoxCylinderPrefab;
    [SerializeField] protected Transform m_box;
    [SerializeField] private float m_topWallOffsetX = -0.5f;
    [SerializeField] private float m_topWallOffsetY = 3.77f;
    [SerializeField] private float m_topBoxOffsetY = 3.352f;
    private List<GameObject> m_wallObjs = new List<GameObject>();
    private List<GameObject> m_bricks = new List<GameObject>();

    /// <summary>
    /// Connector box and cylinder toward the next and previous segment. A non-empty list makes
    /// CreateSideTopBox return null for that side, so each side is joined once per rebuild.
    /// </summary>
    private List<GameObject> m_nextSideTopBoxConnection = new List<GameObject>();
    private List<GameObject> m_prevSideTopBoxConnection = new List<GameObject>();

    public override void UpdateSize()
    {
        base.UpdateSize();

        // Side sign, +1 normally and -1 when the wall's side is flipped; it mirrors x offsets and
        // rotations of side pieces.
        m_mainMul = m_wall.sideChanged ? -1 : 1;

        m_box.gameObject.SetActive(true);
        m_box.localScale = new Vector3(m_box.localScale.x, m_box.localScale.y, m_wall.m_combatSizeZ);

        var edge = m_wall.m_end - m_wall.m_start;
        float length = Vector3.Distance(m_wall.m_start, m_wall.m_end);

        HandyFunctions.DestroyAllGameObjects(m_wallObjs);
        HandyFunctions.DestroyAllGameObjects(m_bricks);
        // Connector objects are also held in m_wallObjs and were destroyed above; clearing the
        // lists lets CreateSideTopBox build both sides again.
        m_prevSideTopBoxConnection.Clear();
        m_nextSideTopBoxConnection.Clear();

        // With defence on both sides, the first side is built at +1 and the second at -1, whatever
        // sideChanged says.
        if (m_wall.twoSideDeffence)
        {
            m_mainMul = 1;
        }

        float wallPartLength = m_wallPartPrefab.GetComponent<WallElement>().length;
        var additionalWallLength = 0f;
        float correctedLength = length;
        // Only a previous stone segment on the same edge passes its leftover; a negative value
        // lengthens the fitting length.
        if (m_wall.prevWallSegment != null && m_wall.prevWallSegment.type == BuildingType.STONE_WALL && m_wall.prevWallSegment.edgeId == m_wall.edgeId)
        {
            additionalWallLength = m_wall.prevWallSegment.woodWallPartsAdditionalSpace;
            correctedLength -= additionalWallLength;
        }
        int objsCount = (int)(correctedLength / wallPartLength);
        var reminder = (correctedLength - objsCount * wallPartLength);

        // When the next segment continues this edge, the remainder is rounded to whole parts. With
        // part length 3 and corrected length 11, there are 3 parts and a remainder of 2. That is
        // above 1.5, so 4 parts are made and space 1 is stored. A remainder of 1 stores -1, which
        // the next segment's length then gains.
        if (m_wall.nextWallSegment != null && m_wall.nextWallSegment.edgeId == m_wall.edgeId)
        {
            if (reminder > wallPartLength / 2f)
            {
                objsCount += 1;
                m_wall.woodWallPartsAdditionalSpace = (wallPartLength - reminder);
            }
            else
            {
                m_wall.woodWallPartsAdditionalSpace = (-reminder);
            }
        }

        CreateSide(objsCount, wallPartLength, length, additionalWallLength, m_mainMul);
        if (m_wall.twoSideDeffence)
        {
            CreateSide(objsCount, wallPartLength, length, additionalWallLength, -m_mainMul);
        }
        else
        {
            // A single-sided wall gets a row of thin bricks instead of a second side: length 6
            // gives ceil(5) = 5, and the loop places 4 bricks at z -2.4, -1.2, 0 and 1.2.
            float wallBrickLength = 1.2f;
            var bricksCount = Mathf.CeilToInt(length / wallBrickLength);
            for (int i = 0; i < bricksCount - 1; i++)
            {
                var brick = Instantiate(m_wallBrickPrefab, wallParts);
                var brickWidth = Random.Range(0.4f, 0.45f);
                brick.transform.localScale = new Vector3(0.2f, 0.2f, brickWidth);
                brick.transform.localPosition = new Vector3(0.55f * m_mainMul, 2.95f, i * wallBrickLength - length / 2 + wallBrickLength / 2);
                m_bricks.Add(brick);
            }
        }

        // Both long faces and both end faces get scattered bricks.
        CreateBricks(length, 1, true);
        CreateBricks(length, -1, true);
        CreateBricks(length, 1, false);
        CreateBricks(length, -1, false);

        List<GameObject> topBoxConnecion = null;
        // At the end corner, the shared point gets a cylinder if the analyzer reports enough walls
        // there. Top boxes are joined only with a built, alive stone neighbour on the same side,
        // each segment building one half of the connector.
        if (m_wall.endIsWallCorner)
        {
            var point = m_wall.edgePointB.GetComponent<MapPoint>();
            if (WallsAnalyzer.instance.IsNeedCylinderInPoint(m_wall.cell, m_wall.edgeId, point) && !point.haveCylinder)
            {
                point.CreateCylinder(m_wall.m_end, m_wall);
            }
            if (m_wall.nextWallSegment != null
                && m_wall.nextWallSegment.builded
                && m_wall.nextWallSegment.alive
                && m_wall.nextWallSegment.sideChanged == m_wall.sideChanged
                && m_wall.nextWallSegment.type == BuildingType.STONE_WALL)
            {
                CreateSideTopBox(m_wall.nextWallSegment, false);
                topBoxConnecion = (m_wall.nextWallSegment.wallView as StoneWallSegment).CreateSideTopBox(m_wall, true);
            }
        }
        if (m_wall.startIsWallCorner)
        {
            var point = m_wall.edgePointA.GetComponent<MapPoint>();
            if (WallsAnalyzer.instance.IsNeedCylinderInPoint(m_wall.cell, m_wall.edgeId, point) && !point.haveCylinder)
            {
                point.CreateCylinder(m_wall.m_start, m_wall);
            }
            if (m_wall.prevWallSegment != null
                && m_wall.prevWallSegment.builded
                && m_wall.prevWallSegment.alive
                && m_wall.prevWallSegment.sideChanged == m_wall.sideChanged
                && m_wall.prevWallSegment.type == BuildingType.STONE_WALL)
            {
                CreateSideTopBox(m_wall.prevWallSegment, true);
                topBoxConnecion = (m_wall.prevWallSegment.wallView as StoneWallSegment).CreateSideTopBox(m_wall, false);
            }
        }
        // The neighbour's connector pieces get their outline component disabled.
        if (topBoxConnecion != null)
        {
            foreach (var obj in topBoxConnecion)
            {
                (obj.GetComponent<cakeslice.Outline>() as MonoBehaviour).enabled = false;
            }
        }
    }

    /// <summary>
    /// Scatters randomly sized bricks over one face, ceil(length × wallHeight / 4) of them: length
    /// 6 and height 3 give 5. For createInLength the face is the long side at x sign mul, otherwise
    /// the end at z sign mul. Each centre sits half a brick inside the face, then moves outward by
    /// wiggle 0.07 so the brick protrudes. The other coordinates are random, one brick width from
    /// the edges.
    /// </summary>
    private void CreateBricks(float length, float mul, bool createInLength)
    {
        float wiggle = 0.07f;
        var bricksCount = Mathf.CeilToInt(length * m_wall.wallHeight / 4f);
        for (int i = 0; i < bricksCount; i++)
        {
            var brick = Instantiate(m_wallBrickPrefab, wallParts);
            var brickWidth = Random.Range(0.15f, 0.3f);
            if (createInLength)
            {
                brick.transform.localScale = new Vector3(brickWidth, brickWidth, brickWidth * 1.2f);
                brick.transform.localPosition = new Vector3(m_wall.wallWidth / 2 * mul + brickWidth * -mul / 2 - (wiggle * -mul),
                    Random.Range(brickWidth, m_wall.wallHeight - brickWidth),
                    Random.Range(-length / 2 + brickWidth, length / 2 - brickWidth));
            }
            else
            {
                brick.transform.localScale = new Vector3(brickWidth * 1.2f, brickWidth, brickWidth);
                brick.transform.localPosition = new Vector3(Random.Range(-m_wall.wallWidth / 2 + brickWidth, m_wall.wallWidth / 2 - brickWidth),
                    Random.Range(brickWidth, m_wall.wallHeight - brickWidth),
                    length / 2 * mul + brickWidth / 2 * -mul - (wiggle * -mul));
            }

            m_bricks.Add(brick);
        }
    }

    /// <summary>
    /// Builds one side from objsCount parts and a top box scaled to the full length. Part centres
    /// are i*part + part/2 - total/2 + offset: length 10, part 3, offset 0 gives -3.5, -0.5 and
    /// 2.5. A mul other than 1 mirrors x and turns parts 180 degrees.
    /// </summary>
    private void CreateSide(int objsCount, float wallPartLength, float totalLength, float wallPartOffset, float mul)
    {
        for (int i = 0; i < objsCount; i++)
        {
            var wallPart = Instantiate(m_wallPartPrefab, wallParts);
            wallPart.transform.localPosition = new Vector3(m_topWallOffsetX * mul, m_topWallOffsetY, i * wallPartLength + wallPartLength / 2 - totalLength / 2 + wallPartOffset);
            wallPart.transform.localEulerAngles = new Vector3(0, mul == 1 ? 0 : 180, 0);
            m_wallObjs.Add(wallPart);
        }
        var result = Instantiate(m_topBoxPrefab, wallParts);
        result.transform.localScale = new Vector3(result.transform.localScale.x, result.transform.localScale.y, totalLength);
        result.transform.localPosition = new Vector3(m_woodWallOffsetX * mul, m_topBoxOffsetY, 0);
        m_wallObjs.Add(result);
    }

    /// <summary>
    /// Builds this segment's half of a corner connector and returns that side's list. It returns
    /// null if the side is already joined or the gap is 2.5 or more. a is this corner at top-box
    /// height, shifted sideways; b is the matching corner of the other segment.
    /// </summary>
    private List<GameObject> CreateSideTopBox(BaseWallSegment otherWallSegment, bool isPrev)
    {
        if (isPrev && m_prevSideTopBoxConnection.Count > 0)
        {
            return null;
        }
        if (!isPrev && m_nextSideTopBoxConnection.Count > 0)
        {
            return null;
        }
        Vector3 a;
        if (isPrev)
        {
            a = m_wall.m_start + this.transform.right * m_woodWallOffsetX + new Vector3(0, m_topBoxOffsetY, 0);
        }
        else
        {
            a = m_wall.end + this.transform.right * m_woodWallOffsetX + new Vector3(0, m_topBoxOffsetY, 0);
        }

        Vector3 b;
        if (isPrev)
        {
            b = otherWallSegment.end + otherWallSegment.transform.right * m_woodWallOffsetX * m_mainMul + new Vector3(0, m_topBoxOffsetY, 0);
        }
        else
        {
            b = otherWallSegment.start + otherWallSegment.transform.right * m_woodWallOffsetX * m_mainMul + new Vector3(0, m_topBoxOffsetY, 0);
        }
        var edge = b - a;

        // The box is scaled to half the gap and centred a quarter of the way from a, so it spans a
        // to the midpoint; the cylinder caps a.
        if (edge.magnitude < 2.5f)
        {
            var objBox = Instantiate(m_topBoxPrefab, wallParts);
            objBox.transform.localScale = new Vector3(objBox.transform.localScale.x, objBox.transform.localScale.y, edge.magnitude / 2);
            objBox.transform.position = a + edge / 2 - edge / 4;
            objBox.transform.forward = edge;
            m_wallObjs.Add(objBox);

            var objCylinder = Instantiate(m_topBoxCylinderPrefab, wallParts);
            objCylinder.transform.position = a;
            m_wallObjs.Add(objCylinder);

            if (isPrev)
            {
                m_prevSideTopBoxConnection.Add(objBox);
                m_prevSideTopBoxConnection.Add(objCylinder);
                return m_prevSideTopBoxConnection;
            }
            else
            {
                m_nextSideTopBoxConnection.Add(objBox);
                m_nextSideTopBoxConnection.Add(objCylinder);
                return m_nextSideTopBoxConnection;
            }
        }
        return null;
    }

    /// <summary>
    /// Pieces are detached, dropped from m_wallObjs so the bulk destroy won't see them again, and
    /// destroyed. Already-destroyed entries compare as null and are skipped. Clearing the list lets
    /// CreateSideTopBox rebuild that side.
    /// </summary>
    public void DestroySideTopBox(bool prev)
    {
        List<GameObject> sideTopBoxConnection;
        if (prev)
        {
            sideTopBoxConnection = m_prevSideTopBoxConnection;
        }
        else
        {
            sideTopBoxConnection = m_nextSideTopBoxConnection;
        }
        foreach (var obj in sideTopBoxConnection)
        {
            if (obj == null)
                continue;
            obj.transform.parent = null;
            m_wallObjs.Remove(obj);
            Destroy(obj);
        }
        sideTopBoxConnection.Clear();
    }
}
