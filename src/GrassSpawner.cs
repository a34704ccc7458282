/*
 * Fills terrain detail layers with grass. Each detail cell on a gentle slope within a height band
 * gets grass at random. The chance comes from a density-map noise, an optional mask and the
 * quality amount. The result is written back to the terrain. Generating disables the GPU instancer
 * detail manager, and RegenerateGrassRuntime turns it back on. SetGrassQuality saves the quality
 * under "GAME_QUALITY_GRASS" and sets the amount. ApplyGrassQuality then regenerates the default
 * layer. Start sets the static instance and loads the saved quality, but generates nothing.
 */
using UnityEngine;

public class GrassSpawner : MonoBehaviour
{
    [SerializeField]
    private GameObject m_grassPrefab;
    [SerializeField]
    private Terrain m_terrain;
    [SerializeField]
    private bool m_ignoreYPos = false;

    [SerializeField]
    private bool m_generateGrass = true;

    [Range(0, 1f)]
    [SerializeField]
    private float m_grassAmmount = 1f;

    [SerializeField]
    private Texture2D m_grassDensityMap;
    [SerializeField]
    private RenderTexture m_buildingsStoneMask;

    private GrassSettings m_quality = GrassSettings.LOW;

    private static GrassSpawner m_instance;
    public static GrassSpawner instance { get => m_instance; }

    void Start()
    {
        m_instance = this;
        SetGrassQuality((GrassSettings)PlayerPrefs.GetInt("GAME_QUALITY_GRASS", 1));
    }


    [SerializeField]
    private GPUInstancer.GPUInstancerDetailManager m_detailmanager;
    public int detailLayerId = 0;

    public void GenerateGrass()
    {
        // Default layer, full noise weight, no mask.
        GenerateGrass(GrassType.DEFAULT, 1f, null, 0f);
    }

    public void GenerateGrass(GrassType grassType, float noiseWeight, Texture2D mask, float maskMul)
    {
        GenerateGrass((int)grassType, noiseWeight, mask, maskMul);
    }

    public void GenerateGrass(int layerId, float noiseWeight, Texture2D mask, float maskMul)
    {
        if (m_generateGrass == false)
        {
            return;
        }

        // The manager stays disabled until RegenerateGrassRuntime enables it again, as
        // ApplyGrassQuality does.
        m_detailmanager.enabled = false;


        Color32[] grassDensity = m_grassDensityMap.GetPixels32(0);
        bool haveMask = mask != null;
        Color32[] maskPixels = null;
        if (haveMask)
        {
            maskPixels = mask.GetPixels32(0);
        }

        // Maps detail cells to density-map pixels. Example: a 512-pixel map over 1024 detail cells
        // gives 0.5.
        float terrainGrassRatio = (float)m_grassDensityMap.width / m_terrain.terrainData.detailWidth;

        // Maps detail cells to heightmap samples. Example: resolution 513 over 1024 cells gives
        // 0.5, so cell 100 reads height sample 50.
        float grassTerrainRatio = (float)(m_terrain.terrainData.heightmapResolution - 1) / m_terrain.terrainData.detailHeight;

        // The density map's height serves as the row stride. Mask pixels use the same index, so a
        // mask must match the density map's size.
        int grassDensityMapWidth = m_grassDensityMap.height;

        // The current layer is fetched, and each visited cell is then overwritten.
        int[,] newDetailLayer = m_terrain.terrainData.GetDetailLayer(0, 0, m_terrain.terrainData.detailWidth, m_terrain.terrainData.detailHeight, layerId);

        for (int y = 0; y < m_terrain.terrainData.detailHeight; y++)
        {
            for (int x = 0; x < m_terrain.terrainData.detailHeight; x++)
            {
                float terrainHeight = m_terrain.terrainData.GetHeight((int)(x * grassTerrainRatio), (int)(y * grassTerrainRatio));

                float xPos = y * 1f / (m_terrain.terrainData.detailWidth - 1);
                float zPos = x * 1f / (m_terrain.terrainData.detailHeight - 1);

                // Steepness is in degrees. Grass is allowed only below 22 degrees and at heights
                // strictly between 3.98 and 10.2.
                if (m_terrain.terrainData.GetSteepness(zPos, xPos) < 22f && terrainHeight > 3.98f && terrainHeight < 10.2f)
                {
                    int index = Mathf.FloorToInt(x * terrainGrassRatio) + Mathf.FloorToInt(y * terrainGrassRatio) * grassDensityMapWidth;

                    float randVal = UnityEngine.Random.value;

                    float genVal = 1f;

                    {
                        float grassAmmount = this.m_grassAmmount;
                        if (noiseWeight > 0f)
                        {
                            // Example: r=128 gives 0.5, squared 0.25, minus 0.2 is 0.05. With
                            // noiseWeight 0.5, genVal is 0.525. Pixels with r below about 115 give
                            // negative noise.
                            float noise = grassDensity[index].r / 256f;
                            noise *= noise;
                            noise -= 0.2f;
                            genVal = noiseWeight * noise + (1f - noiseWeight);
                        }

                        if (haveMask)
                        {
                            // A black mask pixel or a maskMul of 0 removes grass from the cell.
                            genVal *= (maskPixels[index].r / 256f) * maskMul;
                        }

                        if (layerId != 0)
                        {
                            // Non-default layers get at least 0.5. So LOW (0.25) and NONE (0)
                            // still give those layers grass.
                            grassAmmount = Mathf.Max(0.5f, this.m_grassAmmount);
                        }

                        genVal *= grassAmmount;

                        // The threshold is between 0 and 0.125. A genVal of 0.125 or more always
                        // places grass. Example: 0.05 places grass when the random value is below
                        // 0.4.
                        newDetailLayer[y, x] = genVal > randVal / 8f ? 1 : 0;
                    }
                }
                else
                {
                    newDetailLayer[y, x] = 0;
                }
            }
        }

        m_terrain.terrainData.SetDetailLayer(0, 0, layerId, newDetailLayer);

        // Pushes the changed detail data to the terrain.
        m_terrain.Flush();
    }

    /// <summary>
    /// Clears only the detailLayerId layer, and does not Flush the terrain.
    /// </summary>
    public void EraseGrass()
    {
        int[,] newDetailLayer = m_terrain.terrainData.GetDetailLayer(0, 0, m_terrain.terrainData.detailWidth, m_terrain.terrainData.detailHeight, detailLayerId);
        for (int y = 0; y < m_terrain.terrainData.detailHeight; y++)
        {
            for (int x = 0; x < m_terrain.terrainData.detailHeight; x++)
            {
                newDetailLayer[y, x] = 0;
            }
        }
        m_terrain.terrainData.SetDetailLayer(0, 0, detailLayerId, newDetailLayer);
    }

    public void RegenerateGrassRuntime()
    {
        m_detailmanager.enabled = false;
        // Disabled and re-enabled in one call, so the manager's OnDisable and OnEnable run again.
        m_detailmanager.enabled = true;
    }

    /// <summary>
    /// Lowers the first alphamap layer of every cell by a random amount up to noiseScale. The other
    /// layers are left unchanged.
    /// </summary>
    private void AddAlphaNoise(Terrain t, float noiseScale)
    {
        float[,,] alphaMap = t.terrainData.GetAlphamaps(0, 0, t.terrainData.alphamapWidth, t.terrainData.alphamapHeight);


        for (int y = 0; y < t.terrainData.alphamapHeight; y++)
        {
            for (int x = 0; x < t.terrainData.alphamapWidth; x++)
            {
                float val = alphaMap[x, y, 0];
                val -= UnityEngine.Random.value * noiseScale;
                alphaMap[x, y, 0] = val;
            }
        }
        t.terrainData.SetAlphamaps(0, 0, alphaMap);
    }

    void Update()
    {

    }

    public void SetGrassQuality(GrassSettings quality)
    {
        switch (quality)
        {
            // All three cases leave m_generateGrass true. Only the amount changes, and NONE gives
            // the default layer no grass.
            case GrassSettings.NONE:
                m_generateGrass = true;
                m_grassAmmount = 0f;
                break;
            case GrassSettings.LOW:
                m_generateGrass = true;
                m_grassAmmount = 0.25f;
                break;
            case GrassSettings.FULL:
                m_generateGrass = true;
                m_grassAmmount = 1f;
                break;
        }
        m_quality = quality;
        // Saved at once, but the terrain changes only when ApplyGrassQuality runs.
        PlayerPrefs.SetInt("GAME_QUALITY_GRASS", (int)m_quality);
    }

    public void ApplyGrassQuality()
    {
        if (m_generateGrass == false)
        {
            EraseGrass();
            RegenerateGrassRuntime();
        }
        else
        {
            GenerateGrass();
            RegenerateGrassRuntime();
        }
    }



    public GrassSettings grassQuality { get => m_quality; }
}
