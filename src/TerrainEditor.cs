/*
 * Edits the terrain heightmap in place by converting world positions to height-array indices
 * through m_ratio (world units per heightmap sample). It offers flattening, lowering around a
 * point, setting a cell's height, and several smoothing passes. Every write marks m_isDataDirty,
 * and callers such as Update, GenerateLandscape and ResourcesSpawner.Spawn then call SaveChanges
 * to apply the edits. Heights are stored as fractions of the terrain's height size, and GetHeight
 * converts world units into that form. The array is indexed [z, x], so Vector2Int.x holds the
 * world-x index and Vector2Int.y the world-z index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Drawing;

public class TerrainEditor : UpdateTerrainFromTexture
{
    private static TerrainEditor m_instance;
    public static TerrainEditor instance => m_instance;
    
    bool m_isDataDirty = false;

    [Space(10)] 
    [SerializeField] float m_dbgCellHeight = 8f;
    [SerializeField] bool m_createHill = false;
    List<Vector2Int> m_indicesInRadius = new List<Vector2Int>();
    List<Vector2Int> m_indicesInHill = new List<Vector2Int>();
    List<Vector2Int> m_indicesSmooth = new List<Vector2Int>();

    List<SphereCollider> m_lakeGrassRemoverColliders = new List<SphereCollider>();
    
    /// <summary>
    /// For example, a terrain 500 units wide with a heightmap resolution of 1000 gives 0.5 units
    /// per sample.
    /// </summary>
    float m_ratio;

    private void OnDrawGizmos()
    {
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        
        // Reassigned on every enable, so instance returns the editor enabled most recently.
        m_instance = this;
        
        m_ratio = m_terrain.terrainData.size.x / m_terrain.terrainData.heightmapResolution;
    }

    private void Update()
    {
        // Debug tool: while m_createHill is on, each left click sets the cell under the mouse to
        // m_dbgCellHeight units and saves.
        if (m_createHill && Input.GetMouseButtonDown(0))
        {
            SetTerrainHeightInCell(Map.instance.GetCell(Map.instance.mousePosition, false), m_dbgCellHeight);
            SaveChanges();
        }
        
    }

    public void ResetTerrain()
    {
        m_isDataDirty = true;
        
        int length = m_heights.GetLength(0);
        int width = m_heights.GetLength(1);

        // Flattens the whole heightmap to 6 world units, converted to the stored fraction.
        float height = GetHeight(6);
        
        for (int z = 0; z < length; z++)
        {
            for (int x = 0; x < width; x++)
            {
                SetHeightsVal(z,x, height);
            }
        }
    }
    
    public void GenerateLandscape()
    {
        // ResetTerrain always sets m_isDataDirty, so SaveChanges always runs here.
        ResetTerrain();

        if (m_isDataDirty)
        {
            m_isDataDirty = false;
            
            SaveChanges();
        }
    }

    /// <summary>
    /// Runs smoothCount passes over the given indices. Each pass averages a point with its
    /// in-bounds four neighbours and moves the point toward that average by smoothLerp: 0 leaves it
    /// unchanged and 1 sets it to the average. A corner point has two neighbours in bounds, so it
    /// averages three values.
    /// </summary>
    public void SmoothIndicess(List<Vector2Int> indices, int smoothCount, float smoothLerp)
    {
        for(int k = 0; k < smoothCount; k++)
        {
            foreach (var index in indices)
            {
                Vector2Int topIndex    = index + new Vector2Int(0, 1);
                Vector2Int bottomIndex = index + new Vector2Int(0, -1);
                Vector2Int leftIndex   = index + new Vector2Int(-1, 0);
                Vector2Int rightIndex  = index + new Vector2Int(1, 0);
                
                // Bounds use the height array size, which is assumed square.
                int outLengthIndex = m_heights.GetLength(0);
                
                float repeats = 1;
                
                float vecH = m_heights[index.y,index.x];
                float sumH = vecH;
                if (topIndex.x >= 0 && topIndex.x < outLengthIndex 
                    && topIndex.y >= 0 && topIndex.y < outLengthIndex)
                {
                    sumH += m_heights[topIndex.y,topIndex.x];
                    repeats++;
                }
                if (bottomIndex.x >= 0 && bottomIndex.x < outLengthIndex 
                    && bottomIndex.y >= 0 && bottomIndex.y < outLengthIndex)
                {
                    sumH += m_heights[bottomIndex.y,bottomIndex.x];
                    repeats++;
                }
                if (leftIndex.x >= 0 && leftIndex.x < outLengthIndex 
                    && leftIndex.y >= 0 && leftIndex.y < outLengthIndex)
                {
                    sumH += m_heights[leftIndex.y,leftIndex.x];
                    repeats++;
                }
                if (rightIndex.x >= 0 && rightIndex.x < outLengthIndex 
                    && rightIndex.y >= 0 && rightIndex.y < outLengthIndex)
                {
                    sumH += m_heights[rightIndex.y,rightIndex.x];                        
                    repeats++;
                }

                var avaragedHeight = sumH / repeats;
                    var posLocal = m_heights[index.y, index.x];
                    SetHeightsVal(index, Mathf.Lerp(posLocal, avaragedHeight, smoothLerp));
            }
        }
    }
    
    /// <summary>
    /// Lowers terrain within radius of position, by 2.5 units at the centre and less with squared
    /// distance. Halfway out, t = 0.25, so the target is height minus 1.875; at the rim it is the
    /// current height. ReduseHeight only ever lowers. Each touched index is added to
    /// affectedIndices once.
    /// </summary>
    public void LowerInRadius(List<Vector2Int> affectedIndices, Vector3 position, float radius)
    {
        m_indicesInRadius = GetIndicesInRadius(position, radius);

        foreach (Vector2Int index in m_indicesInRadius)
        {
            // The sample point takes position's y, so the distance measured is only horizontal.
            Vector3 globalPosInGrid = IndexToGlobalPos(index) + new Vector3(0, position.y, 0);
            
            float distToCell = Vector3.Distance(position, globalPosInGrid);
            float height = m_terrain.SampleHeight(globalPosInGrid);

            if (!affectedIndices.Contains(index))
            {
                affectedIndices.Add(index);
            }
            
            ReduseHeight(index, Mathf.Lerp(height - 2.5f, height, Mathf.Pow(distToCell/radius,2f)));
        }
    }
    
    /// <summary>
    /// Returns the height indices that belong to the cell. It takes a square around the cell's
    /// bounds, grown by 3 units on each side, and keeps the points whose position, shifted up to 1
    /// unit toward cell.massCenter, still falls inside this cell. The shift lets points on the
    /// border count for the cell.
    /// </summary>
    List<Vector2Int> GetCellTerrainPoints(MapCell cell)
    {
        Bounds cellBnds = cell.GetFullBounds();
        cellBnds.max += new Vector3(3f, 0f, 3f);
        cellBnds.min += new Vector3(-3f, 0f, -3f);

        List<Vector2Int> indices = GetIndeicesInBounds(
                GlobalPosToIndex(HandyFunctions.XYtoXYZ(cellBnds.center,0f)), 
                Mathf.RoundToInt(cellBnds.extents.x / m_ratio), 
                Mathf.RoundToInt(cellBnds.extents.y / m_ratio));
        // собираем индексы в квадрате, который описывает ячейку (extent это половина стороны)        
        
        //обрезаны точки квадрата до точек ячейки
        List<Vector2Int> indicesInCell = new List<Vector2Int>();
        Vector3 pointPos = Vector3.zero;
        for (int i = 0; i < indices.Count; i++)
        {
            pointPos = IndexToGlobalPos(indices[i]);

            Vector3 dirVec = (pointPos - cell.massCenter).normalized * 1f;
            // The direction is normalised before y is zeroed, so the horizontal shift can be
            // shorter than 1 unit.
            dirVec.y = 0;
            pointPos -= dirVec;
            
            if (Map.instance.GetCell(pointPos, false) == cell)
            {
                indicesInCell.Add(indices[i]);
            }
        }

        return indicesInCell;
    }
    
    public void SetTerrainHeightInCell(MapCell cell, float height)
    {
        List<Vector2Int> indices = GetCellTerrainPoints(cell);

        foreach (var i in indices)
        {
            // SetHeight takes world units and converts them, so height here is in units, not a
            // fraction.
            SetHeight(i, height);
        }
    }
    
    /// <summary>
    /// Picks a random outside neighbour of cells[0]. Only if cells[0] has none does it look at the
    /// neighbours of every cell in the group. The list must be non-empty and the group must have at
    /// least one outside neighbour, or the final indexing throws.
    /// </summary>
    private MapCell GetRandomNeighborAroundCells(List<MapCell> cells)
    {
        List<MapCell> filteredNeighbourghs = new List<MapCell>();
        foreach (var e in cells[0].edgeNeighbors)
        {
            MapCell cell = (object)e as MapCell;
            if (!cells.Contains(cell) && !filteredNeighbourghs.Contains(cell))
            {
                filteredNeighbourghs.Add(cell);
            }
        }
        
        //если в центральном корне нет соседей (то есть центральный корень находится по середине), то мы проходимся по всем остальным корням
        if (filteredNeighbourghs.Count == 0)
        {
            foreach (var cell in cells)
            {
                foreach (var e in cell.edgeNeighbors)
                {
                    MapCell c = (object)e as MapCell;
                    if (!cells.Contains(c) && !filteredNeighbourghs.Contains(c))
                    {
                        filteredNeighbourghs.Add(c);
                    }
                }
            }   
        }

        return filteredNeighbourghs[UnityEngine.Random.Range(0, filteredNeighbourghs.Count)];
    }
    
    private void OnDestroy()
    {
        StopAllCoroutines();
    }
    /// <summary>
    /// Smooths a strip from A to B by stepping along it every radius/2 and collecting the indices
    /// within radius of each step. For example, a distance of 10 and a radius of 4 give 5 centres,
    /// at 0, 2, 4, 6 and 8 from A. The circles overlap, so shared indices are smoothed more than
    /// once. gridRadius sets the size of the averaging disc for each point.
    /// </summary>
    public void SmoothEdge(GameObject A, GameObject B, float radius, int gridRadius) //узнаем индексы
    {
        Vector3 dirVec = B.transform.position - A.transform.position; // создаем вектор направления
        float dirmag = dirVec.magnitude;
        float miniRadius = radius / 2f;

        int iterReps = Mathf.CeilToInt(dirmag / miniRadius);
        
        List<Vector2Int> indices = new List<Vector2Int>();
        
        Vector3 outPos = Vector3.zero;
        for (int i = 0; i < iterReps; i++)
        {
            outPos = A.gameObject.transform.position + (dirVec.normalized * (miniRadius*i));
            
            var affectedIndices = GetIndicesInRadius(outPos, radius);
            
            indices.AddRange(affectedIndices);
        }

        foreach (var index in indices)
        {
            Smooth(index, gridRadius);
        }
    }

    /// <summary>
    /// Sets the point to the plain mean of all points in its grid disc, itself included.
    /// </summary>
    void Smooth(Vector2Int index, int radius)
    {
        List<Vector2Int> indicesToSmooth = GetIndicesInGridRadius(index, radius);
        
        float sum = 0;
        foreach (var i in indicesToSmooth)
        {
            sum += m_heights[i.y, i.x];
        }
        
        SetHeightsVal(index.y, index.x, sum / indicesToSmooth.Count);
        m_isDataDirty = true;
    }
    
    /// <summary>
    /// Takes a square of indices around the centre and then removes those whose horizontal distance
    /// exceeds radius; i is stepped back after each removal so that no entry is skipped.
    /// </summary>
    List<Vector2Int> GetIndicesInRadius(Vector3 globalPos, float radius)
    {
        Vector2Int centerIndex = GlobalPosToIndex(globalPos);
        
        int octaveRadius = Mathf.RoundToInt(radius / m_ratio);
        
        var inBoundsIndices = GetIndeicesInBounds(centerIndex, octaveRadius, octaveRadius);

        for(int i = 0; i < inBoundsIndices.Count; i++)
        {
            Vector3 octavePos = IndexToGlobalPos(inBoundsIndices[i]);
            octavePos.y = globalPos.y;
            
            if (Vector3.Distance(globalPos, octavePos) > radius)
            {
                inBoundsIndices.RemoveAt(i);
                i--;
            }
        }
        
        return inBoundsIndices;
    }

    /// <summary>
    /// Returns a disc of indices clipped to the array. With radius 1 it gives the centre and its
    /// four direct neighbours, since the diagonals lie about 1.41 away.
    /// </summary>
    List<Vector2Int> GetIndicesInGridRadius(Vector2Int centerIndex, int radius)
    {
        float length = m_heights.GetLength(0);
        
        List<Vector2Int> indices = new List<Vector2Int>();
        for (int x = centerIndex.x - radius; x <= centerIndex.x + radius; x++)
        {
            if (x < 0 || x >= length)
                continue;
                
            for (int y = centerIndex.y - radius; y <= centerIndex.y + radius; y++)
            {
                if (y < 0 || y >= length)
                    continue;
                
                Vector2Int v = new Vector2Int(x, y);
                if (Vector2Int.Distance(v, centerIndex) <= radius)
                {
                    indices.Add(v);
                }
            }
        }
        
        return indices;
    }
    
    /// <summary>
    /// Returns a rectangle of (2 * halfWidth + 1) by (2 * halfHeight + 1) indices, clipped to the
    /// array; for example 25 points for half sizes of 2 when away from the edges.
    /// </summary>
    List<Vector2Int> GetIndeicesInBounds(Vector2Int center, int halfWidth, int halfHeight)
    {
        float length = m_heights.GetLength(0);
        
        List<Vector2Int> indices = new List<Vector2Int>();
        for (int x_i = -halfWidth; x_i <= halfWidth; x_i++)
        {
            if(center.x + x_i < 0 || center.x + x_i >= length)
                continue;
                
            for (int y_i = -halfHeight; y_i <= halfHeight; y_i++)
            {
                if(center.y + y_i < 0 || center.y + y_i >= length)
                    continue;
                
                Vector2Int v = new Vector2Int(center.x + x_i, center.y + y_i);
                indices.Add(v);
            }
        }
        return indices;
    }

    private void SetHeight(Vector3 globalPos, float height)
    {
        Vector2Int index = GlobalPosToIndex(globalPos);
        SetHeight(index, height);
    }

    /// <summary>
    /// Takes height in world units; SetHeightsVal(Vector2Int, float) below takes the stored
    /// fraction directly.
    /// </summary>
    private void SetHeight(Vector2Int index, float height)
    {
        m_isDataDirty = true;
        SetHeightsVal(index.y, index.x, GetHeight(height));
    }
    
    private void SetHeightsVal(Vector2Int index, float height)
    {
        m_isDataDirty = true;
        SetHeightsVal(index.y, index.x, height);
    }

    private void ReduseHeight(Vector2Int index, float height)
    {
        // Compares in stored fractions, so the unit height is converted first; the point changes
        // only if the new value is lower.
        if (GetHeight(height) < m_heights[index.y, index.x])
        {
            SetHeight(index, height);
        }
    }

    Vector2Int GlobalPosToIndex(Vector3 globalPos)
    {
        // Divides by m_ratio and rounds, with no terrain offset. With a ratio of 0.5, the point
        // (10.2, y, 4.7) maps to index (20, 9).
        return new Vector2Int(Mathf.RoundToInt(globalPos.x / m_ratio), Mathf.RoundToInt(globalPos.z / m_ratio));
    }

    Vector3 IndexToGlobalPos(Vector2Int index)
    {
        return new Vector3(index.x * m_ratio, 0f, index.y * m_ratio);
    }

    float GetHeight(float heightInUnits)
    {
        // Converts world units to the stored fraction; for example, 8 units on a terrain 40 units
        // high gives 0.2.
        return heightInUnits / m_terrain.terrainData.size.y;
    }
    
    public RenderTexture GetHeightmapTexture()
    {
        return m_terrain.terrainData.heightmapTexture;
    }
}
