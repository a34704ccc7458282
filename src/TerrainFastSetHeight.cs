/*
 * On enable, flattens the whole terrain heightmap to zero. It then raises an sX by sY block,
 * starting at sample (x, y), to full height and flushes the terrain.
 */
using UnityEngine;

public class TerrainFastSetHeight : MonoBehaviour
{
    private Terrain m_terrain;
    public int x = 2;
    public int y = 2;
    public int sX = 3;
    public int sY = 4;

    private void OnEnable()
    {
        m_terrain = GetComponent<Terrain>();
        Reset();

        float[,] arr = new float[sY,sX];

        for (int i = x; i < x+sX; i++)
        {
            for (int j = y; j < y+sY; j++)
            {
                // SetHeights takes arrays indexed [y, x], so each row holds a y offset and each
                // column an x offset from the block's corner.
                arr[j - y, i - x] = 1;
            }
        }

        
        
        m_terrain.terrainData.SetHeights(x, y, arr);
        m_terrain.Flush();

    }

    public void Reset()
    {
        float[,] arr = new float[m_terrain.terrainData.heightmapResolution,m_terrain.terrainData.heightmapResolution];

        for (int i = 0; i < arr.GetLength(0); i++)
        {
            for (int j = 0; j < arr.GetLength(1); j++)
            {
                arr[j, i] = 0;
            }
        }

        m_terrain.terrainData.SetHeights(0, 0, arr);
    }
}
