/*
 * Rebuilds a wooden wall segment's pieces from its start and end points each time UpdateSize runs.
 * It destroys the previous pieces and lays a line of wall parts: two mirrored lines for two-sided
 * defence, otherwise one line plus posts and two kinds of fence. It then fills short gaps at
 * corners, asks WallsAnalyzer for corner cylinders and tiles the floor. Wood segments on the same
 * edge pass leftover length on through woodWallPartsAdditionalSpace, and the two wall-part prefabs
 * alternate through a flag and counter held by the wall creator.
 */
using UnityEngine;
using System.Collections.Generic;

public class WoodWallSegment : WallView
{
    [SerializeField]
    GameObject m_wallPart1Prefab;
    [SerializeField]
    GameObject m_wallPart2Prefab;
    [SerializeField]
    GameObject m_wallFloorPrefab;
    [SerializeField]
    GameObject m_stolbPrefab;
    [SerializeField]
    GameObject m_fenceMidPrefab;
    [SerializeField]
    GameObject m_fenceCornerPrefab;
    [SerializeField] float m_woodWallStolbOffsetX = 0.66f;

    /// <summary>
    /// Every piece UpdateSize spawns goes into one of these lists, so the next call can destroy it
    /// before rebuilding.
    /// </summary>
    List<GameObject> m_wallObjs = new List<GameObject>();
    List<GameObject> m_floorObjs = new List<GameObject>();
    List<GameObject> m_stolbObjs = new List<GameObject>();
    List<GameObject> m_fenceMidObjs = new List<GameObject>();
    List<GameObject> m_fenceCornersObjs = new List<GameObject>();

    public override void UpdateSize()
    {
        base.UpdateSize();

        float lenght = Vector3.Distance(m_wall.m_start, m_wall.m_end);

        HandyFunctions.DestroyAllGameObjects(m_wallObjs);
        HandyFunctions.DestroyAllGameObjects(m_floorObjs);
        HandyFunctions.DestroyAllGameObjects(m_stolbObjs);
        HandyFunctions.DestroyAllGameObjects(m_fenceMidObjs);
        HandyFunctions.DestroyAllGameObjects(m_fenceCornersObjs);

        // This is the side multiplier for local x. It is -1 when sideChanged, so the single line
        // moves to the other side, but two-sided walls use 1 because both sides get a line.
        m_mainMul = m_wall.sideChanged ? -1 : 1;
        if (m_wall.twoSideDeffence)
            m_mainMul = 1;

        float wallPartLength = m_wallPart1Prefab.GetComponent<WallElement>().length;
        float wallPartOffset = 0;
        // A preceding wood segment on the same edge leaves an offset. It is positive when that
        // segment's last part ran past its end and negative when it stopped short, so this segment
        // shortens or lengthens by that amount and shifts its parts to match.
        if(m_wall.prevWallSegment != null && m_wall.prevWallSegment.type == BuildingType.WOOD_WALL && m_wall.prevWallSegment.edgeId == m_wall.edgeId)
        {
            wallPartOffset = m_wall.prevWallSegment.woodWallPartsAdditionalSpace;
            lenght -= wallPartOffset;
        }

        // Counts the whole parts that fit and the remainder: length 10 with parts of 3 gives 3
        // parts and 1 left over.
        int objsCount = (int)(lenght / wallPartLength);
        float lastWallPartLength = lenght - objsCount * wallPartLength;
        // The remainder is handed on only when the next segment continues the same edge. A
        // remainder over half a part (2 of 3) adds one part and passes an overrun of 1. A smaller
        // one (1 of 3) passes -1, so the next segment lengthens to cover it.
        if(m_wall.nextWallSegment != null && m_wall.m_nextWallSegment.edgeId == m_wall.edgeId)
        {
            if(lastWallPartLength > wallPartLength / 2f)
            {
                objsCount++;
                m_wall.woodWallPartsAdditionalSpace = wallPartLength - lastWallPartLength;
            }
            else
            {
                m_wall.woodWallPartsAdditionalSpace = -lastWallPartLength;
            }
        }

        CreateWallLine(objsCount, wallPartLength, lenght, wallPartOffset, m_mainMul);
        if(m_wall.twoSideDeffence)
        {
            CreateWallLine(objsCount, wallPartLength, lenght, wallPartOffset, -m_mainMul);
        }
        else
        {
            float stolbPartLength = m_stolbPrefab.GetComponent<WallElement>().length;
            // Posts sit at whole multiples of the post length from the segment start, skipping the
            // start itself. Length 10 with posts of 2 gives a count of 6 and posts at z = -3, -1,
            // 1, 3, 5.
            objsCount = (int)(lenght / stolbPartLength) + 1;
            GameObject stolbObj = null;
            for (int i = 0; i < objsCount; i++)
            {
                if (i == 0) continue;
                stolbObj = Instantiate(m_stolbPrefab, wallParts);
                stolbObj.transform.localPosition = new Vector3(m_woodWallStolbOffsetX * m_mainMul, 0, i * stolbPartLength - lenght / 2);
                if(m_mainMul == -1)
                {
                    stolbObj.transform.localEulerAngles = new Vector3(0, 180, 0);
                }
                m_stolbObjs.Add(stolbObj);
            }

            float cornerFenceLength = m_fenceCornerPrefab.GetComponent<WallElement>().length;
            objsCount = (int)(lenght / cornerFenceLength);
            // Corner fence pieces begin at the second slot and alternate between yaw 0 and 180.
            // Length 10 with pieces of 2 puts them at z = -2, 0, 2, 4 with yaws 0, 180, 0, 180.
            for (int i = 1; i < objsCount; i++)
            {
                GameObject fenceObj = Instantiate(m_fenceCornerPrefab, wallParts);
                fenceObj.transform.localPosition = new Vector3(m_woodWallStolbOffsetX * m_mainMul, m_wall.floorHeight, cornerFenceLength / 2 + i * cornerFenceLength - lenght / 2);
                fenceObj.transform.localEulerAngles = new Vector3(0, ((i + 1) % 2) * 180, 0);
                m_fenceCornersObjs.Add(fenceObj);
            }

            float midFenceLength = m_fenceMidPrefab.GetComponent<WallElement>().length;
            objsCount = (int)(lenght / midFenceLength);
            // One extra mid piece is added when the last corner piece, moved back by one corner
            // length, still lies beyond the centre of the last regular mid piece. With length 10,
            // corner pieces of 2 and mid pieces of 4, the value 4 - 2 = 2 exceeds the centre at 1,
            // so 3 mid pieces are made instead of 2.
            if (m_fenceCornersObjs.Count > 0)
            {
                float curLength = midFenceLength / 2 + (objsCount - 1) * midFenceLength - lenght / 2;
                if (m_fenceCornersObjs[m_fenceCornersObjs.Count - 1].transform.localPosition.z - cornerFenceLength > curLength)
                {
                    objsCount++;
                }
            }
            for (int i = 0; i < objsCount; i++)
            {
                GameObject fenceObj = Instantiate(m_fenceMidPrefab, wallParts);
                fenceObj.transform.localPosition = new Vector3(m_woodWallStolbOffsetX * m_mainMul, m_wall.floorHeight, midFenceLength / 2 + i * midFenceLength - lenght / 2);
                m_fenceMidObjs.Add(fenceObj);
            }
        }

        if (m_wall.endIsWallCorner)
        {
            // The gap to the next segment is filled only when neither segment has its side changed
            // and the next one is not a stone wall. Both gap ends are taken on the offset wall
            // line.
            if(m_wall.nextWallSegment && !m_wall.sideChanged && m_wall.nextWallSegment.sideChanged == m_wall.sideChanged && m_wall.nextWallSegment.type != BuildingType.STONE_WALL)
            {
                Vector3 A = m_wall.m_end + transform.right * m_woodWallOffsetX;
                Vector3 B = m_wall.nextWallSegment.start + m_wall.nextWallSegment.transform.right * m_woodWallOffsetX * m_mainMul;
                CreatePartBetweenEdges(A, B, wallPartLength);
            }

            MapPoint p = m_wall.edgePointB.GetComponent<MapPoint>();
            // A cylinder is made at the end point only when WallsAnalyzer asks for one and the map
            // point holds none yet, so a second request for the same point adds nothing.
            if (WallsAnalyzer.instance.IsNeedCylinderInPoint(m_wall.cell, m_wall.edgeId, p, true) && !p.haveCylinder)
            {
                p.CreateCylinder(m_wall.m_end, m_wall, false);
            }
        }
        if (m_wall.startIsWallCorner)
        {
            if (m_wall.prevWallSegment && !m_wall.sideChanged && m_wall.prevWallSegment.sideChanged == m_wall.sideChanged && m_wall.prevWallSegment.type != BuildingType.STONE_WALL)
            {
                Vector3 A = m_wall.m_start + transform.right * m_woodWallOffsetX;
                Vector3 B = m_wall.prevWallSegment.end + m_wall.prevWallSegment.transform.right * m_woodWallOffsetX * m_mainMul;
                CreatePartBetweenEdges(A, B, wallPartLength);
            }

            MapPoint p = m_wall.edgePointA.GetComponent<MapPoint>();
            if (WallsAnalyzer.instance.IsNeedCylinderInPoint(m_wall.cell, m_wall.edgeId, p, true) && !p.haveCylinder)
            {
                p.CreateCylinder(m_wall.m_start, m_wall, false);
            }
        }

        float floorPartLength = m_wallFloorPrefab.GetComponent<WallElement>().length;

        // Lays whole floor tiles first, and always at least one, even when the segment is shorter
        // than a tile.
        objsCount = (int)(lenght / floorPartLength);
        float localScale = floorPartLength;
        if(objsCount == 0)
        {
            objsCount = 1;
            localScale = floorPartLength;
        }

        GameObject floorObj = null;
        for (int i = 0; i < objsCount; i++)
        {
            floorObj = Instantiate(m_wallFloorPrefab, wallParts);
            floorObj.transform.localPosition = new Vector3(0f, m_wall.floorHeight, i * floorPartLength + floorPartLength / 2 - lenght / 2);
            floorObj.transform.localScale = new Vector3(floorObj.transform.localScale.x, floorObj.transform.localScale.y, localScale);
            m_floorObjs.Add(floorObj);
        }

        // The leftover decides how the floor ends. Under half a tile stretches the last tile;
        // otherwise a tile of leftover length is added. Length 10 with tiles of 3 leaves 1, so the
        // last tile's z scale grows by 1 and it moves 0.5 forward. Length 2 forces one tile and
        // leaves -1, so that tile shrinks to 2 and is re-centred at z 0.
        if (floorObj != null)
        {
            float lastFloorLen = lenght - floorPartLength * objsCount;
            if(lastFloorLen < floorPartLength / 2f)
            {
                floorObj.transform.localScale = new Vector3(floorObj.transform.localScale.x, floorObj.transform.localScale.y, floorObj.transform.localScale.z + lastFloorLen);
                floorObj.transform.localPosition += new Vector3(0, 0, lastFloorLen / 2);
            }
            else
            {
                floorObj = Instantiate(m_wallFloorPrefab, wallParts);
                floorObj.transform.localScale = new Vector3(floorObj.transform.localScale.x, floorObj.transform.localScale.y, lastFloorLen);
                floorObj.transform.localPosition = new Vector3(0f, m_wall.floorHeight, objsCount * floorPartLength - lenght / 2 + lastFloorLen / 2);
                m_floorObjs.Add(floorObj);
            }
        }
    }

    /// <summary>
    /// Lays objsCount parts centred along local z at x = m_woodWallOffsetX * mul. Each part is
    /// shifted by wallPartOffset and tilted randomly by up to ±0.6 degrees about x and z.
    /// </summary>
    void CreateWallLine(int objsCount, float wallPartLength, float totalLength, float wallPartOffset, float mul)
    {
        for (int i = 0; i < objsCount; i++)
        {
            GameObject wallObj;
            if (m_wall.wallCreator.wallPartFlag)
            {
                wallObj = Instantiate(m_wallPart1Prefab, wallParts);
            }
            else
            {
                wallObj = Instantiate(m_wallPart2Prefab, wallParts);
            }
            // The shared counter flips the prefab choice after every second part. This gives pairs
            // of part 1 and part 2 that continue across segments and corner fills.
            m_wall.wallCreator.wallPartCounter++;
            if (m_wall.wallCreator.wallPartCounter > 1)
            {
                m_wall.wallCreator.wallPartFlag = !m_wall.wallCreator.wallPartFlag;
                m_wall.wallCreator.wallPartCounter = 0;
            }

            wallObj.transform.localPosition = new Vector3(m_woodWallOffsetX * mul, 0, i * wallPartLength + wallPartLength / 2 - totalLength / 2 + wallPartOffset);
            float randomZRot = 1.2f;
            float zRot = UnityEngine.Random.Range(0, randomZRot) - randomZRot / 2;
            float xRot = UnityEngine.Random.Range(0, randomZRot) - randomZRot / 2;
            wallObj.transform.localEulerAngles = new Vector3(xRot, 0, zRot);
            m_wallObjs.Add(wallObj);
        }
    }

    /// <summary>
    /// Fills the space between two segment ends with parts stepping from A towards B, and does
    /// nothing for gaps of 2.5 or more. The count is the whole parts in the distance plus one, so a
    /// 1.0 gap with parts of 0.75 gets 2.
    /// </summary>
    void CreatePartBetweenEdges(Vector3 A, Vector3 B, float wallPartLength)
    {
        Vector3 vec = B - A;
        if(vec.magnitude >= 2.5f)
            return;

        vec.Normalize();

        float dist = Vector3.Distance(A, B);
        int count = (int)(dist / wallPartLength) + 1;
        for(int i = 0; i < count; i++)
        {
            GameObject wallObj;
            if (m_wall.wallCreator.wallPartFlag)
            {
                wallObj = Instantiate(m_wallPart1Prefab, wallParts);
            }
            else
            {
                wallObj = Instantiate(m_wallPart2Prefab, wallParts);
            }
            m_wall.wallCreator.wallPartCounter++;
            if (m_wall.wallCreator.wallPartCounter > 1)
            {
                m_wall.wallCreator.wallPartFlag = !m_wall.wallCreator.wallPartFlag;
                m_wall.wallCreator.wallPartCounter = 0;
            }

            Vector3 wallObjPos = A + vec * i * wallPartLength;
            wallObj.transform.position = wallObjPos;
            // The world position is set first so the part follows the A–B line. Then the local
            // height is reset to 0 so the part sits at the same base height as the line parts.
            wallObj.transform.localPosition = new Vector3(wallObj.transform.localPosition.x, 0f, wallObj.transform.localPosition.z);

            float randomZRot = 1.2f;
            float zRot = UnityEngine.Random.Range(0, randomZRot) - randomZRot / 2;
            float xRot = UnityEngine.Random.Range(0, randomZRot) - randomZRot / 2;
            wallObj.transform.localEulerAngles = new Vector3(xRot, 0, zRot);
            wallObj.GetComponent<WallElement>().isCornerWallPart = true;
            m_wallObjs.Add(wallObj);
        }
    }
}
