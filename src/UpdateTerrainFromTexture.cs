/*
 * Writes terrain heights from a render texture, either in full or for one sub-block. It keeps a
 * cached 2D height array and a flattened (resolution-1)² copy for the instancer. The overloads
 * narrow a world-space bounds or a whole texture down to a pixel block. The block's red channel
 * plus an offset becomes normalized height. These values go into both caches and are then pushed
 * to the TerrainData with SaveChanges.
 */
using UnityEngine;
using UnityEngine.Events;

public class UpdateTerrainFromTexture : MonoBehaviour
{
    [SerializeField] protected RenderTexture m_renderTextureToUpdateFrom;
    [SerializeField] protected float m_heightOffset;

    [SerializeField] protected BoxCollider m_dbgBounds;

    protected Terrain m_terrain;
    protected float[,] m_heights;
    protected float[] m_heights1DForInstancer;

    protected virtual void OnEnable()
    {
        m_terrain = GetComponent<Terrain>();

        m_terrain.terrainData.size = new Vector3(240, 100, 240); // need for fix zero height on terrain on x/z edge

        m_heights = m_terrain.terrainData.GetHeights(0, 0, m_terrain.terrainData.heightmapResolution, m_terrain.terrainData.heightmapResolution);
        // The flat copy drops the last row and column, e.g. a resolution of 513 gives 512 × 512
        // entries.
        m_heights1DForInstancer = new float[(m_terrain.terrainData.heightmapResolution - 1) * (m_terrain.terrainData.heightmapResolution - 1)];

        for (int y = 0; y < m_terrain.terrainData.heightmapResolution - 1; y++)
        {
            for (int x = 0; x < m_terrain.terrainData.heightmapResolution - 1; x++)
            {
                m_heights1DForInstancer[y * (m_terrain.terrainData.heightmapResolution - 1) + x] = m_heights[x, y];
            }
        }
    }

    public void UpdateFromRenderTexture()
    {
        UpdateFromRenderTexture(m_renderTextureToUpdateFrom);
    }

    public void DBGUpdateFromRenderTextureInBounds()
    {
        UpdateFromRenderTexture(m_dbgBounds.bounds);
    }

    public void UpdateFromRenderTexture(Bounds worldBounds)
    {
        // Dividing by 240, the terrain width fixed in OnEnable, turns world units into texture
        // fractions. With a 1024 texture, a min of 60 gives pixel 256, and a size of 30 gives 128
        // pixels.
        Vector2 min = worldBounds.min.XYZtoXY() / 240f;
        Vector2 size = worldBounds.size.XYZtoXY() / 240f;
        Vector2Int blockSize = new Vector2Int((int)(size.x * m_renderTextureToUpdateFrom.width), (int)(size.y * m_renderTextureToUpdateFrom.height));
        Vector2Int latticeSize = new Vector2Int((int)(min.x * m_renderTextureToUpdateFrom.width), (int)(min.y * m_renderTextureToUpdateFrom.height));
        UpdateFromRenderTexture(m_renderTextureToUpdateFrom, latticeSize.x, latticeSize.y, blockSize.x, blockSize.y);
    }

    public void UpdateFromRenderTexture(RenderTexture texture)
    {
        UpdateFromRenderTexture(texture, 0, 0, texture.width, texture.height);
    }

    public void UpdateFromRenderTexture(RenderTexture texture, int x, int y, int blockWidth, int blockHeight)
    {
        // The scratch texture is full size, so the pixels can sit at the same (x, y) they came
        // from.
        Texture2D tempTexture = new Texture2D(texture.width, texture.height, TextureFormat.R16, false);

        RenderTexture.active = texture;
        // The source rectangle's y is counted from the opposite edge, e.g. height 1024, y 256 and
        // block 128 read from source y 640.
        tempTexture.ReadPixels(new Rect(x, texture.height - y - blockHeight, blockWidth, blockHeight), x, y);
        tempTexture.Apply();

        Color[] colors = tempTexture.GetPixels(x, y, blockWidth, blockHeight);
        Destroy(tempTexture);
        float[,] newHeights = new float[blockHeight, blockWidth];

        for (int c = x; c < x + blockWidth; c++)
        {
            for (int r = y; r < y + blockHeight; r++)
            {
                Vector2Int relPosId = new Vector2Int(c - x, r - y);
                float col = colors[relPosId.x + relPosId.y * blockWidth].r;
                // Offset in world units becomes normalized height, e.g. 5 over a terrain height of
                // 100 adds 0.05.
                col += m_heightOffset / m_terrain.terrainData.size.y;
                SetHeightsVal(r, c, col);
                // newHeights is indexed [row, column] to match the layout SetHeights expects for a
                // block written at (x, y).
                newHeights[relPosId.y, relPosId.x] = col;
            }
        }

        SaveChanges(x, y, newHeights);
    }

    protected void SetHeightsVal(int x, int y, float val)
    {
        m_heights[x, y] = val;
        // Writes on the last row or column only touch the 2D cache, since the flat array is one
        // smaller each way.
        if(x < m_terrain.terrainData.heightmapResolution - 1 && y < m_terrain.terrainData.heightmapResolution - 1)
        {
            m_heights1DForInstancer[y * (m_terrain.terrainData.heightmapResolution - 1) + x] = val;
        }
    }

    public void SaveChanges()
    {
        SaveChanges(0, 0, m_heights);
    }

    public void SaveChanges(int x, int y, float[,] heights)
    {
        m_terrain.terrainData.SetHeights(x, y, heights);
        m_terrain.Flush();
        // Re-enables the hill-map camera after each height write.
        TerrainHillMapCam.instance.EnableCam();
    }

    public Terrain terrain { get { return m_terrain; } }
    public float[,] heights { get { return m_heights; } }
    public float[] heights1DForInstancer { get { return m_heights1DForInstancer; } }
}
