/*
 * Turns a tiling noise texture into terraced heights for the map cells, groups connected cells of
 * equal height into hill regions, and places ramps between them. CreateHills drives the whole
 * process. It samples the noise for each cell, sorts the value into a height band using two
 * thresholds, builds and merges regions, finds their border edges and lowers parts of regions that
 * no ramp can reach. It then renders the cell heights onto the terrain and places height-remover
 * objects and slope resources along chosen edges. The threshold, tiling and offset fields are
 * copied into a helper material every frame, and the region list and base-ground height are shared
 * state that the later steps read.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.Profiling;

/// <summary>
/// A connected group of cells that share one height, plus the edges where it meets cells outside
/// it; the random colour is used only to tint its gizmos.
/// </summary>
public class MapHillRegion
{
    public float height;
    public List<MapCell> cells = new List<MapCell>();
    public Color color = Color.HSVToRGB(Random.value, Random.value, Random.value);
    public List<CellsEdge> borderEdges = new List<CellsEdge>();

    /// <summary>
    /// True when at least one border neighbour sits lower than the region; SmoothEdges2 uses this
    /// and needHigherEdge to steer its first picks.
    /// </summary>
    public bool needLowerEdge
    { get { return borderEdges.Find(x => x.cell2.height < height) != null; } }

    public bool needHigherEdge
    { get { return borderEdges.Find(x => x.cell2.height > height) != null; } }

    /// <summary>
    /// Closed means no border edge is smoothable, so every outside neighbour differs by 3 or more;
    /// a region with no border edges at all also counts as closed.
    /// </summary>
    public bool isClosed { get { return borderEdges.Find(x => x.canBeSmoothed) == null; } }
}

/// <summary>
/// An edge shared by two cells: A and B are its end objects, cell1 lies inside the region that
/// found it and cell2 lies outside.
/// </summary>
public class CellsEdge
{
    public GameObject A, B;
    public MapCell cell1, cell2;
    /// <summary>
    /// Set by FindBorderEdges, and true only when the two cells differ in height by less than 3.
    /// </summary>
    public bool canBeSmoothed = true;
}

public class MapHillsCreator : MonoBehaviour
{
    [SerializeField] TerrainEditor m_terrainEditor;
    [SerializeField] Map m_map;

    [Space(10), SerializeField] Texture2D m_hillsNoiseTexture;

    [Space(10), SerializeField] Material m_helperMaterial;

    [SerializeField] float m_textureScale = 0.25f;
    [SerializeField] Vector2 m_textureOffset = Vector2.zero;
    [SerializeField] Vector2Int m_dbgIndex = Vector2Int.zero;

    /// <summary>
    /// Noise thresholds: values up to m_edge1 fall in the bottom band, values above m_edge2 in the
    /// top band, and the rest in the middle band.
    /// </summary>
    [Range(0, 1), SerializeField] float m_edge1 = 0.118f;
    [Range(0, 1), SerializeField] float m_edge2 = 0.363f;

    /// <summary>
    /// Fraction of a closed region's cells that FixClosedRegions lowers.
    /// </summary>
    [Space(10), Range(0, 1), SerializeField] float m_closedRegionFixRatio = 0.2f;

    [Space(10), MinMaxRange(0f, 1f)] public RangedFloat m_highGroundSmoothEdgeRatio;
    [MinMaxRange(0f, 1f)] public RangedFloat m_lowGroundSmoothEdgeRatio;
    [SerializeField] GameObject m_terrainEditorHeightRemover_prefab;
    [SerializeField] Transform m_removers;
    /// <summary>
    /// Height of every cell that is not part of a hill; CreateHills sets it to 4 or 6, and
    /// FixClosedRegions and SmoothEdges2 read it.
    /// </summary>
    float m_currentBaseGround;

    List<MapHillRegion> m_hillRegions = new List<MapHillRegion>();
    /// <summary>
    /// Edges that already got a ramp in the current pass; HaveSmoothedEdge checks this list so an
    /// edge found from both neighbouring regions is used once.
    /// </summary>
    List<CellsEdge> m_allSmoothedEdges = new List<CellsEdge>();
    /// <summary>
    /// Both load methods clear this flag so that OnEnable does not overwrite the loaded values with
    /// what the material holds.
    /// </summary>
    bool m_loadParamsOnEnabled = true;

    [Space(10), SerializeField] float m_smoothRadius = 2.5f;
    [SerializeField] int m_gridSmoothRadius = 1;

    /// <summary>
    /// Reads the thresholds, texture, scale and offset back from the helper material; only the x of
    /// the texture scale is kept because Update applies the scale uniformly.
    /// </summary>
    void OnEnable()
    {
        if (m_loadParamsOnEnabled)
        {
            m_hillsNoiseTexture = (Texture2D)m_helperMaterial.GetTexture("_MainTex");
            m_edge1 = m_helperMaterial.GetFloat("_Edge1");
            m_edge2 = m_helperMaterial.GetFloat("_Edge2");
            m_textureScale = m_helperMaterial.GetTextureScale("_MainTex").x;
            m_textureOffset = m_helperMaterial.GetTextureOffset("_MainTex");
        }
    }

    /// <summary>
    /// Writes the current fields into the material every frame; since OnEnable reads from that
    /// material, values edited here are what it finds next time.
    /// </summary>
    void Update()
    {
        m_helperMaterial.SetFloat("_Edge1", m_edge1);
        m_helperMaterial.SetFloat("_Edge2", m_edge2);
        m_helperMaterial.SetTextureScale("_MainTex", new Vector2(m_textureScale, m_textureScale));
        m_helperMaterial.SetTextureOffset("_MainTex", m_textureOffset);
    }

    public void LoadSettings(MapHillsCreatorSettings settings)
    {
        // Each value is the preset base plus a random amount from its range; offsetRandom is
        // sampled twice, once per axis, so x and y get independent shifts.
        m_edge1 = settings.edge1 + settings.edge1Random.random;
        m_edge2 = settings.edge2 + settings.edge2Random.random;
        m_textureOffset = settings.offset + new Vector2(settings.offsetRandom.random, settings.offsetRandom.random);
        m_textureScale = settings.tiling;
        m_helperMaterial.SetTexture("_MainTex", settings.m_noiseTexture);
        // CreateHills reads pixels from this CPU-side copy, while the material gets the original
        // texture.
        m_hillsNoiseTexture = HandyFunctions.TextureToTexture2D(settings.m_noiseTexture);
        // Called directly so the material reflects the new values at once rather than on the next
        // frame.
        Update();

        m_loadParamsOnEnabled = false;
    }

    public void LoadFractalSettings(MapHillsCreatorSettings settings)
    {
        m_helperMaterial.SetTexture("_MainTex", settings.m_noiseTexture);
        m_hillsNoiseTexture = HandyFunctions.TextureToTexture2D(settings.m_noiseTexture);

        // Both thresholds are drawn below 0.31, with m_edge2 at least 0.05 above m_edge1. Example:
        // m_edge1 = 0.28 leaves no room (0.33 is not below 0.31), so m_edge2 stays 1; since no
        // pixel value exceeds 1, no cell then lands in the top band.
        float maxHillHeightByTexture = 0.31f;
        m_edge1 = Random.Range(0, maxHillHeightByTexture);

        m_edge2 = 1;
        float minDiffEdges = 0.05f;
        if (m_edge1 + minDiffEdges < maxHillHeightByTexture)
            m_edge2 = Random.Range(m_edge1 + minDiffEdges, maxHillHeightByTexture);

        m_textureOffset = new Vector2(Random.value, Random.value);
        m_textureScale = Random.Range(0.2f, 1f);

        m_loadParamsOnEnabled = false;
        Update();
    }

    public void ResetRmovers()
    {
        // Each child is detached before Destroy because Destroy only takes effect at the end of
        // the frame; without detaching, childCount would not drop and the loop would never end.
        while (m_removers.childCount > 0)
        {
            var go = m_removers.GetChild(0);
            go.gameObject.SetActive(false);
            go.parent = null;
            Destroy(go.gameObject);
        }
        // Re-enabled here because CreateHills switches the container off when it finishes.
        m_removers.gameObject.SetActive(true);
    }

    public void CreateHills()
    {
        float time = Time.realtimeSinceStartup;

        m_terrainEditor.ResetTerrain();

        m_hillRegions.Clear();
        // Keeps the offset within one texture tile; C# % keeps the sign, so negative values are
        // handled below.
        m_textureOffset.x = m_textureOffset.x % 1;
        m_textureOffset.y = m_textureOffset.y % 1;

        var pixels = m_hillsNoiseTexture.GetPixels32(0);
        // Number of texels that span the whole terrain: with width 512 and scale 0.25 the terrain
        // covers 128 texels, so a smaller scale stretches the noise.
        int textureSize = (int)(m_hillsNoiseTexture.width * m_textureScale);
        Vector2 texOffset = new Vector2(m_textureOffset.x * m_hillsNoiseTexture.width, m_textureOffset.y * m_hillsNoiseTexture.height);
        // Shifts a negative pixel offset up by whole texture widths. Example: width 512 and offset
        // -0.3 give -153.6; Ceil(0.3) = 1 adds 512, giving 358.4.
        if (texOffset.x < 0)
            texOffset.x += Mathf.Ceil(Mathf.Abs(texOffset.x / m_hillsNoiseTexture.width)) * m_hillsNoiseTexture.width;
        if (texOffset.y < 0)
            texOffset.y += Mathf.Ceil(Mathf.Abs(texOffset.y / m_hillsNoiseTexture.height)) * m_hillsNoiseTexture.height;

        Vector2Int index = Vector2Int.zero;
        Vector2 cellPos = Vector2.zero;

        // Chooses one of two height layouts for the whole map, which also fixes the base ground
        // height below.
        bool makeBigHill = Random.value > 0.5f;

        foreach (var cell in m_map.cells)
        {
            // Normalises the cell position to 0..1 across the terrain, then scales it to texels,
            // adds the offset and wraps it so the noise tiles.
            cellPos = new Vector2(cell.position.x / m_terrainEditor.terrain.terrainData.size.x, cell.position.z / m_terrainEditor.terrain.terrainData.size.z);
            index.Set(
                (int)((cellPos.x * textureSize + texOffset.x) % m_hillsNoiseTexture.width),
                (int)((cellPos.y * textureSize + texOffset.y) % m_hillsNoiseTexture.height)
            );

            var pixel = (Color)pixels[index.x + index.y * m_hillsNoiseTexture.height];
            // Only the red channel, in linear space, is used as the noise value.
            var pixelValue = pixel.linear.r;

            float bottom = pixelValue <= m_edge1 ? 1 : 0;
            float middle = (pixelValue > m_edge1 && pixelValue <= m_edge2) ? 1 - bottom : 0;
            float top = pixelValue > m_edge2 ? 1 : 0;

            // Height by band: in the big-hill layout, bottom is 4, middle 6 and top 8 over a base
            // of 4; otherwise bottom stays at the base of 6, middle is 8 and top is 10. Example
            // without a big hill: a value of 0.2 with edges 0.118 and 0.363 is middle, so the
            // height is 8.
            float cHeight = 6;
            if (makeBigHill)
            {
                if (bottom > 0)
                    cHeight = 4;
                else if (top > 0)
                    cHeight = 8;
            }
            else
            {
                if (middle > 0)
                    cHeight = 8;
                else if (top > 0)
                    cHeight = 10;
            }


            // Blocked cells get height 6, which in the big-hill layout is above the base of 4 and
            // so puts them into a hill region.
            if (cell.blocked)
                cell.height = 6;
            else
                cell.height = cHeight;

            m_currentBaseGround = makeBigHill ? 4 : 6;
            // Only cells off the base height join hill regions; base ground is not tracked as a
            // region.
            if (cell.height != m_currentBaseGround)
            {
                AddCellToHillRegion(cell);
            }
        }

        // Order matters here. AddCellToHillRegion can leave touching regions of equal height
        // split, so they are merged before border edges are found, and FixClosedRegions relies on
        // those edges.
        MerdgeRegions();
        FindBorderEdges();
        FixClosedRegions();

        foreach (var cell in m_map.cells)
        {
            // Each cell's inside area is shown with the cell-height material so the render below
            // captures it, and the next loop hides it again.
            cell.ShowInsideArea(MapCellInsideMeshMaterial.CELL_HEIGHT, Consts.LAYER_DEFAULT_INT);
        }

        InitialCellsHeightCam.instance.Render();

        foreach (var cell in m_map.cells)
        {
            cell.HideInsideArea();
        }

        var sortedCells = new List<MapCell>(m_map.cells);
        sortedCells.Sort((a, b) => a.height.CompareTo(b.height));

        // Terrain heights are updated from the rendered cell heights before any ramp objects are
        // placed.
        m_terrainEditor.UpdateFromRenderTexture(InitialCellsHeightCam.instance.renderTexture);

        // The remover objects stay active under m_removers through the renders below, after which
        // the container is switched off.
        SmoothEdges2();

        m_terrainEditor.SaveChanges();
        InitialTerrainHeightCam.instance.Render();

        // Centred at 120,120 with size 240, so it covers x and z from 0 to 240.
        Bounds smoothBounds = new Bounds(new Vector3(120, 0, 120), new Vector3(240, 0, 240));
        ModifiedTerrainCam.instance.AddUpdateTerrainBounds(smoothBounds);
        ModifiedTerrainCam.instance.UpdateTerrainAfterRender();
        ModifiedTerrainCam.instance.Render();

        InitialTerrainHeightCam.instance.Render();

        m_removers.gameObject.SetActive(false);

        time = Time.realtimeSinceStartup - time;
        Debug.Log("Hills creation time: " + time + " seconds");
    }


    /// <summary>
    /// Adds the cell to the first region of equal height that already holds one of its neighbours,
    /// or starts a new region. A cell touching two such regions joins only the first, which is why
    /// MerdgeRegions runs afterwards.
    /// </summary>
    void AddCellToHillRegion(MapCell cell)
    {
        bool added = false;
        foreach (var region in m_hillRegions)
        {
            if (region.height == cell.height)
            {
                foreach (var rCell in region.cells)
                {
                    if (rCell.HasNeighbour(cell))
                    {
                        added = true;
                        region.cells.Add(cell);
                        break;
                    }
                }
                if (added)
                {
                    break;
                }
            }
        }

        if (!added)
        {
            var newRegion = new MapHillRegion();
            newRegion.height = cell.height;
            newRegion.cells.Add(cell);
            m_hillRegions.Add(newRegion);
        }
    }

    /// <summary>
    /// Lowers part of each closed region by 2 so that it gains intermediate heights that can yield
    /// smoothable edges. Example: 23 cells at ratio 0.2 give 4 cells; 40% of that is 1 border cell,
    /// and the other 3 are random picks. Lowered cells no longer match the region's height, so the
    /// region is dissolved and its cells re-added, skipping those now at base height. Regions and
    /// edges are then rebuilt.
    /// </summary>
    void FixClosedRegions()
    {
        var closedRegions = new List<MapHillRegion>();

        foreach (var region in m_hillRegions)
        {
            if (region.isClosed)
            {
                closedRegions.Add(region);

                int cellRceserveSize = (int)(region.cells.Count * m_closedRegionFixRatio);
                cellRceserveSize = Mathf.Max(cellRceserveSize, 1);

                int edgeRserveSize = (int)(cellRceserveSize * 0.4f);
                edgeRserveSize = Mathf.Max(edgeRserveSize, 1);

                cellRceserveSize -= edgeRserveSize;

                var regionCellCopy = new List<MapCell>(region.cells);

                for (int i = 0; i < edgeRserveSize; i++)
                {
                    int ind = Random.Range(0, region.borderEdges.Count);
                    // cell1 is the inner cell of the edge. Dropping it from the copy keeps the
                    // interior pass below from picking it, and removing the edge keeps it from
                    // being drawn again.
                    region.borderEdges[ind].cell1.height -= 2;

                    regionCellCopy.Remove(region.borderEdges[ind].cell1);
                    region.borderEdges.RemoveAt(ind);
                }

                for (int i = 0; i < cellRceserveSize; i++)
                {
                    int ind = Random.Range(0, regionCellCopy.Count);
                    regionCellCopy[ind].height -= 2;

                    regionCellCopy.RemoveAt(ind);
                }
            }
        }

        if (closedRegions.Count > 0)
        {
            for (int i = 0; i < closedRegions.Count; i++)
            {
                var closedRegion = closedRegions[i];
                m_hillRegions.Remove(closedRegion);

                foreach (var cell in closedRegion.cells)
                {
                    if (cell.height != m_currentBaseGround)
                        AddCellToHillRegion(cell);
                }
            }

            closedRegions.Clear();

            MerdgeRegions();
            ClearBorderEdges();
            FindBorderEdges();

            Debug.Log("Closed region was fixed");
        }
    }

    void ClearBorderEdges()
    {
        // Needed before FindBorderEdges runs again, because that method only appends.
        m_hillRegions.ForEach(x => x.borderEdges.Clear());
    }

    /// <summary>
    /// Joins any two equal-height regions with neighbouring cells. After a merge the lists have
    /// changed inside the foreach, so the method restarts by recursion and returns at once; it ends
    /// when a full scan finds nothing left to merge.
    /// </summary>
    void MerdgeRegions()
    {
        foreach (var r1 in m_hillRegions)
        {
            foreach (var r2 in m_hillRegions)
            {
                if (r1 == r2)
                    continue;
                if (r1.height == r2.height)
                {
                    foreach (var r1Cell in r1.cells)
                    {
                        foreach (var r2Cell in r2.cells)
                        {
                            if (r1Cell.HasNeighbour(r2Cell))
                            {
                                r1.cells.AddRange(r2.cells);
                                m_hillRegions.Remove(r2);
                                MerdgeRegions();
                                return;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Each neighbour outside the region yields the shared edge, with cell1 set to the inside cell
    /// and cell2 to the outside one. A neighbour that belongs to another region still counts as
    /// outside.
    /// </summary>
    void FindBorderEdges()
    {
        foreach (var region in m_hillRegions)
        {
            foreach (var cell in region.cells)
            {
                var sharedNeighbors = cell.neighbors;
                foreach (var snCell in sharedNeighbors)
                {
                    var c2 = (MapCell)snCell;
                    if (!region.cells.Contains(c2))
                    {
                        var cellsEdge = cell.GetSharedEdge(snCell);

                        if (cellsEdge != null)
                        {
                            float heightDiff = Mathf.Abs(cell.height - c2.height);
                            // Heights step by 2, so a difference of 2 allows a ramp and a
                            // difference of 4 or more does not.
                            cellsEdge.canBeSmoothed = heightDiff < 3;
                            cellsEdge.cell1 = cell;
                            cellsEdge.cell2 = c2;
                            region.borderEdges.Add(cellsEdge);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Tints each region's cells with its colour and draws its border edges 10 units up, white
    /// where smoothable and red where not.
    /// </summary>
    void OnDrawGizmosSelected()
    {
        Vector3 offset = new Vector3(0, 10, 0);
        foreach (var region in m_hillRegions)
        {
            Color color = region.color;
            color.a = 0.25f;
            foreach (var cell in region.cells)
            {
                cell.GizmosDrawInsidePolygon(color);
            }

            Gizmos.color = region.color;
            foreach (var edge in region.borderEdges)
            {
                Gizmos.color = edge.canBeSmoothed ? Color.white : Color.red;
                Gizmos.DrawLine(edge.A.transform.position + offset, edge.B.transform.position + offset);
            }
        }
    }

    /// <summary>
    /// Compares the end objects in both orders, so an edge found by two regions with swapped ends
    /// still matches.
    /// </summary>
    bool HaveSmoothedEdge(CellsEdge edge)
    {
        foreach (var smoothedEdge in m_allSmoothedEdges)
        {
            if ((smoothedEdge.A == edge.A && smoothedEdge.B == edge.B) || (smoothedEdge.A == edge.B && smoothedEdge.B == edge.A))
                return true;
        }

        return false;
    }

    void SmoothEdges()
    {
        m_allSmoothedEdges.Clear();
        foreach (var region in m_hillRegions)
        {
            int smoothCount = 0;

            if (region.height > 6)
            {
                smoothCount = (int)(Random.Range(m_highGroundSmoothEdgeRatio.minValue, m_highGroundSmoothEdgeRatio.maxValue) * region.borderEdges.Count);
            }
            else if (region.height < 6)
            {
                smoothCount = (int)(Random.Range(m_lowGroundSmoothEdgeRatio.minValue, m_lowGroundSmoothEdgeRatio.maxValue) * region.borderEdges.Count);
            }

            var usedIndexis = new List<int>();

            for (int i = 0; i < smoothCount * 2; ++i)
            {
                if (usedIndexis.Count == smoothCount)
                    break;

                int edgeInd = Random.Range(0, region.borderEdges.Count);
                if (usedIndexis.Contains(edgeInd))
                    continue;

                var edge = region.borderEdges[edgeInd];
                if (!edge.canBeSmoothed)
                    continue;

                if (HaveSmoothedEdge(edge))
                    continue;

                m_terrainEditor.SmoothEdge(edge.A, edge.B, m_smoothRadius, m_gridSmoothRadius);
                m_allSmoothedEdges.Add(edge);
                usedIndexis.Add(edgeInd);
            }
        }
    }

    /// <summary>
    /// A region with neighbours both above and below needs two ramps, one each way; any other
    /// region needs one.
    /// </summary>
    int GetMinSmoothEdgesCount(MapHillRegion region)
    {
        if (!region.needLowerEdge || !region.needHigherEdge)
            return 1;

        return 2;
    }

    /// <summary>
    /// Picks which border edges of each region get ramps. The count uses the high-ground ratio
    /// range for regions more than 3 above base and the low-ground range for regions just above
    /// base, then is raised to GetMinSmoothEdgesCount. Example: 30 border edges at a ratio of 0.1
    /// give 3 ramps. The first pick comes from edges to lower neighbours when there are any, the
    /// second from edges to higher ones, and the rest from any smoothable edge.
    /// </summary>
    void SmoothEdges2()
    {
        m_allSmoothedEdges.Clear();
        foreach (var region in m_hillRegions)
        {
            int smoothCount = 0;

            if (region.height > m_currentBaseGround + 3)
            {
                smoothCount = (int)(Random.Range(m_highGroundSmoothEdgeRatio.minValue, m_highGroundSmoothEdgeRatio.maxValue) * region.borderEdges.Count);
            }
            else if (region.height > m_currentBaseGround)
            {
                smoothCount = (int)(Random.Range(m_lowGroundSmoothEdgeRatio.minValue, m_lowGroundSmoothEdgeRatio.maxValue) * region.borderEdges.Count);
            }

            smoothCount = Mathf.Max(smoothCount, GetMinSmoothEdgesCount(region));

            var usedEdges = new List<CellsEdge>();
            var smoothableEdges = new List<CellsEdge>();
            var edges = new List<CellsEdge>();

            bool lowerEdge = region.needLowerEdge;
            bool higherEdge = region.needHigherEdge;

            foreach (var edge in region.borderEdges)
            {
                if (!edge.canBeSmoothed)
                    continue;

                smoothableEdges.Add(edge);
            }

            for (int i = 0; i < smoothCount; ++i)
            {
                if (usedEdges.Count == smoothCount || smoothableEdges.Count == 0)
                    break;

                edges = smoothableEdges;
                if (lowerEdge)
                {
                    lowerEdge = false;
                    edges = smoothableEdges.FindAll(x => x.cell2.height < region.height);
                }
                else if (higherEdge)
                {
                    higherEdge = false;
                    edges = smoothableEdges.FindAll(x => x.cell2.height > region.height);
                }

                int edgeInd = Random.Range(0, edges.Count);
                var edge = edges[edgeInd];
                smoothableEdges.Remove(edge);

                if (HaveSmoothedEdge(edge))
                {
                    // An edge already ramped from the neighbouring region does not count, so this
                    // iteration is repeated; the edge was removed from the pool above, and the
                    // loop stops once the pool is empty.
                    i--;
                    continue;
                }

                // The remover sits at the midpoint of the edge, just above the higher of the two
                // cells.
                Vector3 width = edge.A.transform.position - edge.B.transform.position;
                Vector3 pos = edge.B.transform.position + width / 2;
                pos.y = Mathf.Max(edge.cell1.height, edge.cell2.height) + 0.1f;

                // Vector from cell1 to cell2, flipped when cell1 is lower, so it points from the
                // higher cell to the lower one.
                Vector3 c1_c2 = edge.cell2.position - edge.cell1.position;
                if (edge.cell1.height < edge.cell2.height)
                {
                    c1_c2 *= -1;
                }

                // A horizontal perpendicular to the edge, turned to face the lower cell; the
                // remover is moved 1 unit that way, and its forward axis is set parallel to the
                // edge.
                Vector3 dir = new Vector3(width.z, 0, -width.x).normalized;
                if (Vector3.Dot(dir, c1_c2) < 0)
                {
                    dir *= -1;
                }

                Vector3 aim = new Vector3(dir.z, 0, -dir.x);

                var go = Instantiate(m_terrainEditorHeightRemover_prefab, m_removers);
                go.transform.position = pos + dir * 1;
                go.transform.forward = aim;

                float lengthOffset = Random.Range(0.75f, 1f);
                float heightOffset = Random.Range(1f, 1.25f);
                // The z scale follows the edge length: an 8-unit edge gives 0.8 times 0.75 to 1,
                // so 0.6 to 0.8; the x scale is a random 1 to 1.25.
                go.transform.localScale = new Vector3(heightOffset, 1, width.magnitude / 10f * lengthOffset);

                m_allSmoothedEdges.Add(edge);
                usedEdges.Add(edge);

                {
                    // Each side of the ramp gets a slope resource on its own cell, and both span
                    // the same edge ends.
                    var terrainSlope_1 = ResourcesSpawner.instance.CreateResource(ResourceType.TERRAIN_SLOPE, edge.cell1, edge.cell1.position);
                    var terrainSlope_2 = ResourcesSpawner.instance.CreateResource(ResourceType.TERRAIN_SLOPE, edge.cell2, edge.cell2.position);
                    var terrainComp_1 = terrainSlope_1.GetComponent<TerrainSlope>();
                    var terrainComp_2 = terrainSlope_2.GetComponent<TerrainSlope>();

                    terrainComp_1.InitPoints(edge.A, edge.B);
                    terrainComp_2.InitPoints(edge.A, edge.B);
                }
            }
        }
    }
}
