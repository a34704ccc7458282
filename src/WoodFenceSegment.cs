/*
 * Rebuilds the visible pieces of a wooden fence segment whenever UpdateSize runs, from the
 * BaseWallSegment given to the base view. Previous stakes, bottom pieces and torches are
 * destroyed. Stakes are then laid along local z with random tilt and height, and leftover length
 * passes to the next segment on the same edge through woodWallPartsAdditionalSpace. Corners near a
 * neighbour get extra stakes from CreatePartBetweenEdges, and every stake advances a counter kept
 * on the wall's creator.
 */
using Pathfinding;
using System.Collections.Generic;
using UnityEngine;

public class WoodFenceSegment : WallView
{
    [SerializeField] private GameObject m_wallPartPrefab;
    [SerializeField] private GameObject m_wallBotPrefab;
    [SerializeField] private GameObject m_torchPrefab;

	private List<GameObject> m_wallObjs = new List<GameObject>();
	private List<GameObject> m_wallBotObjs = new List<GameObject>();
    private List<GameObject> m_wallTorches = new List<GameObject>();

	public override void UpdateSize()
	{
		base.UpdateSize();

		m_mainMul = m_wall.sideChanged ? -1 : 1;

		var edge = m_wall.m_end - m_wall.m_start;
		float length = Vector3.Distance(m_wall.m_start, m_wall.m_end);

		HandyFunctions.DestroyAllGameObjects(m_wallObjs);
		HandyFunctions.DestroyAllGameObjects(m_wallBotObjs);
        HandyFunctions.DestroyAllGameObjects(m_wallTorches);


        float wallPartLength = m_wallPartPrefab.GetComponent<WallElement>().length;
		var additionalWallLength = 0f;
		if (m_wall.m_prevWallSegment != null && m_wall.m_prevWallSegment.type == BuildingType.WOOD_WALL && m_wall.m_prevWallSegment.edgeId == m_wall.edgeId)
		{
			additionalWallLength = m_wall.m_prevWallSegment.woodWallPartsAdditionalSpace;
			// length itself is shortened here, so bottom pieces and torches below use the
			// shortened value too.
			length -= additionalWallLength;
		}
		int objsCount = (int)(length / wallPartLength);
		var reminder = (length - objsCount * wallPartLength);

		// A remainder above half a part adds a part and stores the overhang; otherwise the
		// negative gap is stored for the next segment.
		if (m_wall.m_nextWallSegment != null && m_wall.m_nextWallSegment.edgeId == m_wall.edgeId)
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

		for (int i = 0; i < objsCount; i++)

		{
			var wallPart = Instantiate(m_wallPartPrefab, wallParts);
            // The counter lives on the creator, so across all its segments wallPartFlag flips and
            // the counter resets on every second part.
            m_wall.wallCreator.wallPartCounter++;
            if (m_wall.wallCreator.wallPartCounter > 1)
            {
                m_wall.wallCreator.wallPartFlag = !m_wall.wallCreator.wallPartFlag;
                m_wall.wallCreator.wallPartCounter = 0;
            }
			wallPart.transform.localPosition = new Vector3(m_woodWallOffsetX,
                Random.Range(-0.1f, 0.1f),
                (i * wallPartLength + wallPartLength / 2 - length / 2 + additionalWallLength));
			wallPart.transform.localScale = new Vector3(0.9f, 0.5f, 0.9f);
			float interval = 1.2f;
			float randomZ = Random.Range(0f, interval) - interval / 2;
			float randomY = Random.Range(0f, interval) - interval / 2;
			// Each stake tilts randomly about x and z by up to 0.6 degrees.
			wallPart.transform.localEulerAngles = new Vector3(randomY, 0, randomZ);
			m_wallObjs.Add(wallPart);
		}

		// Corners are bridged only when a neighbour exists. A and B are the two fence lines'
		// corner points, and the debug line shows the gap in the editor for 10 seconds.
		if (m_wall.endIsWallCorner && m_wall.m_nextWallSegment)
		{
			var A = m_wall.m_end + this.transform.right * m_woodWallOffsetX;
			var B = m_wall.m_nextWallSegment.start + m_wall.m_nextWallSegment.transform.right * m_woodWallOffsetX;
			Debug.DrawLine(A, B, Color.red, 10);
			CreatePartBetweenEdges(A, B, wallPartLength);
		}

		if (m_wall.startIsWallCorner && m_wall.m_prevWallSegment)
		{
			var A = m_wall.m_start + this.transform.right * m_woodWallOffsetX;
			var B = m_wall.m_prevWallSegment.end + m_wall.m_prevWallSegment.transform.right * m_woodWallOffsetX;
			Debug.DrawLine(A, B, Color.red, 10);
			CreatePartBetweenEdges(A, B, wallPartLength);
		}

		//botwall
		float wallBotLength = m_wallBotPrefab.GetComponent<WallElement>().length;
		// floor(length / piece length) bottom pieces, turned 180 degrees on the flipped side.
		int wallBotCount = (int)(length / wallBotLength);
		GameObject wallBotPart = null;
		for (int i = 0; i < wallBotCount; i++)
		{
			wallBotPart = Instantiate(m_wallBotPrefab, wallParts);
			wallBotPart.transform.localPosition = new Vector3(m_woodWallOffsetX, 0, (i * wallBotLength + wallBotLength / 2 - length / 2));
			wallBotPart.transform.localEulerAngles = new Vector3(0, m_wall.sideChanged ? 180 : 0, 0);
			m_wallBotObjs.Add(wallBotPart);
		}

        //torches
        int torchesCount = 0;
        float torchLength = m_torchPrefab.GetComponent<WallElement>().length;
        // floor(length / torchLength) + 1 with index 0 skipped, so no torch sits at the start:
        // length 10 and torch length 3 give 4, placing torches at z -2, 1 and 4.
        torchesCount = (int)(length / torchLength) + 1;
        GameObject torch = null;
        for (int i = 0; i < torchesCount; i++)
        {
            if (i == 0)
                continue;
            torch = Instantiate(m_torchPrefab, wallParts);
            torch.transform.localPosition = new Vector3(0.1f * m_mainMul, 0, (i * torchLength  - length / 2));
            if (m_mainMul == -1)
            {
                torch.transform.localEulerAngles = new Vector3(0, 180, 0);
            }
            m_wallTorches.Add(torch);
        }
    }

    /// <summary>
    /// Fills a corner gap shorter than 2.5 with floor(gap / part) + 1 stakes from A toward B at
    /// part spacing: gap 2 and part 0.8 give 3 stakes at 0, 0.8 and 1.6. World position is set
    /// first, then only local y is replaced by jitter, and each part is flagged as a corner part.
    /// </summary>
    private void CreatePartBetweenEdges(Vector3 A, Vector3 B, float wallPartLength)
	{
		var edge = B - A;

		if (edge.magnitude < 2.5f)
		{
			edge.Normalize();
			var count = (int)(Vector3.Distance(A, B) / wallPartLength) + 1;
			for (int i = 0; i < count; i++)
			{
				var wallPart = Instantiate(m_wallPartPrefab, wallParts);
                m_wall.wallCreator.wallPartCounter++;
                if (m_wall.wallCreator.wallPartCounter > 1)
                {
                    m_wall.wallCreator.wallPartFlag = !m_wall.wallCreator.wallPartFlag;
                    m_wall.wallCreator.wallPartCounter = 0;
                }

                wallPart.transform.position = (A + edge * i * wallPartLength);
				wallPart.transform.localPosition = new Vector3(wallPart.transform.localPosition.x,
                    Random.Range(-0.1f, 0.1f),
                    wallPart.transform.localPosition.z);
				wallPart.transform.localScale = new Vector3(0.9f, 0.5f, 0.9f);
				float interval = 1.2f;
				float randomZ = Random.Range(0f, interval) - interval / 2;
				float randomY = Random.Range(0f, interval) - interval / 2;
				wallPart.transform.localEulerAngles = new Vector3(randomY, 0, randomZ);
				wallPart.GetComponent<WallElement>().isCornerWallPart = true;
				m_wallObjs.Add(wallPart);
			}
		}
	}
}
