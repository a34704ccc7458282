// Stand-in for UnityEngine (Unity terrain module): Terrain and TerrainData, a height map with detail
// layers and alpha maps. Not Unity's code; written from the game's calls and Unity's documentation.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Terrain : Behaviour
    {
        static readonly List<Terrain> s_terrains = new List<Terrain>();

        TerrainData m_terrainData;

        public Terrain()
        {
            s_terrains.Add(this);
        }

        public TerrainData terrainData
        {
            get { return m_terrainData; }
            set { m_terrainData = value; }
        }

        public static Terrain activeTerrain
        {
            get
            {
                s_terrains.RemoveAll(t => t == null);
                return s_terrains.Find(t => t.isActiveAndEnabled);
            }
        }

        // Height of the surface under worldPosition, relative to the terrain's own position.
        public float SampleHeight(Vector3 worldPosition)
        {
            if (m_terrainData == null)
                return 0f;
            Vector3 origin = transform.position;
            return m_terrainData.HeightAt(worldPosition.x - origin.x, worldPosition.z - origin.z);
        }

        /// <summary>
        /// Empty, since nothing is drawn; Unity's Flush makes pending terrain changes take effect
        /// in rendering.
        /// </summary>
        public void Flush()
        {
        }
    }

    public sealed class TerrainData : Object
    {
        int m_resolution = 33;
        float[,] m_heights = new float[33, 33];
        Vector3 m_size = new Vector3(1000f, 600f, 1000f);
        int m_detailResolution = 1024;
        readonly List<int[,]> m_details = new List<int[,]>();
        int m_alphamapResolution = 512;
        float[,,] m_alphamaps;

        public int heightmapResolution
        {
            get { return m_resolution; }
            set
            {
                int res = 33;
                while (res < 4097 && res < value)
                    res = (res - 1) * 2 + 1;
                m_resolution = res;
                m_heights = new float[res, res];
            }
        }

        public Vector3 size
        {
            get { return m_size; }
            set { m_size = value; }
        }

        internal Vector2 CellSize
        {
            get { return new Vector2(m_size.x / (m_resolution - 1), m_size.z / (m_resolution - 1)); }
        }

        // Bilinear height in world units at a point given relative to the terrain origin, clamped to its edges.
        internal float HeightAt(float x, float z)
        {
            int last = m_resolution - 1;
            float fx = Mathf.Clamp(m_size.x > 0f ? x / m_size.x : 0f, 0f, 1f) * last;
            float fz = Mathf.Clamp(m_size.z > 0f ? z / m_size.z : 0f, 0f, 1f) * last;
            int x0 = Mathf.Min((int)fx, last - 1), z0 = Mathf.Min((int)fz, last - 1);
            float tx = fx - x0, tz = fz - z0;
            float h0 = Mathf.Lerp(m_heights[z0, x0], m_heights[z0, x0 + 1], tx);
            float h1 = Mathf.Lerp(m_heights[z0 + 1, x0], m_heights[z0 + 1, x0 + 1], tx);
            return Mathf.Lerp(h0, h1, tz) * m_size.y;
        }

        public float[,] GetHeights(int xBase, int yBase, int width, int height)
        {
            float[,] result = new float[height, width];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                    result[y, x] = m_heights[yBase + y, xBase + x];
            return result;
        }

        public void SetHeights(int xBase, int yBase, float[,] heights)
        {
            for (int y = 0; y < heights.GetLength(0); y++)
                for (int x = 0; x < heights.GetLength(1); x++)
                    m_heights[yBase + y, xBase + x] = Mathf.Clamp01(heights[y, x]);
        }

        public float GetHeight(int x, int y)
        {
            int last = m_resolution - 1;
            return m_heights[Mathf.Clamp(y, 0, last), Mathf.Clamp(x, 0, last)] * m_size.y;
        }

        // Slope in degrees at normalised coordinates.
        public float GetSteepness(float x, float y)
        {
            Vector2 cell = CellSize;
            float px = x * m_size.x, pz = y * m_size.z;
            float gx = (HeightAt(px + cell.x, pz) - HeightAt(px - cell.x, pz)) / (2f * cell.x);
            float gz = (HeightAt(px, pz + cell.y) - HeightAt(px, pz - cell.y)) / (2f * cell.y);
            return Mathf.Atan2(Mathf.Sqrt(gx * gx + gz * gz), 1f) * Mathf.Rad2Deg;
        }

        /// <summary>
        /// Builds a new texture on every read, with each stored height in the red channel; Unity
        /// returns the terrain's own heightmap texture.
        /// </summary>
        public RenderTexture heightmapTexture
        {
            get
            {
                RenderTexture texture = new RenderTexture(m_resolution, m_resolution, 0);
                for (int y = 0; y < m_resolution; y++)
                    for (int x = 0; x < m_resolution; x++)
                        texture.SetPixelAt(x, y, new Color(m_heights[y, x], 0f, 0f, 1f));
                return texture;
            }
        }

        public int detailWidth
        {
            get { return m_detailResolution; }
        }

        public int detailHeight
        {
            get { return m_detailResolution; }
        }

        /// <summary>
        /// resolutionPerPatch is ignored and all detail layers are cleared; Unity uses
        /// resolutionPerPatch to size its detail patches.
        /// </summary>
        public void SetDetailResolution(int detailResolution, int resolutionPerPatch)
        {
            m_detailResolution = detailResolution;
            m_details.Clear();
        }

        // The layers written so far (for the GPU Instancer stand-in's detail manager).
        internal int detailLayerCount
        {
            get { return m_details.Count; }
        }

        int[,] DetailLayer(int layer)
        {
            while (m_details.Count <= layer)
                m_details.Add(new int[m_detailResolution, m_detailResolution]);
            return m_details[layer];
        }

        public int[,] GetDetailLayer(int xBase, int yBase, int width, int height, int layer)
        {
            int[,] source = DetailLayer(layer);
            int[,] result = new int[height, width];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                    result[y, x] = source[yBase + y, xBase + x];
            return result;
        }

        public void SetDetailLayer(int xBase, int yBase, int layer, int[,] details)
        {
            int[,] target = DetailLayer(layer);
            for (int y = 0; y < details.GetLength(0); y++)
                for (int x = 0; x < details.GetLength(1); x++)
                    target[yBase + y, xBase + x] = details[y, x];
        }

        public int alphamapResolution
        {
            get { return m_alphamapResolution; }
            set
            {
                m_alphamapResolution = value;
                m_alphamaps = null;
            }
        }

        public int alphamapWidth
        {
            get { return m_alphamapResolution; }
        }

        public int alphamapHeight
        {
            get { return m_alphamapResolution; }
        }

        // One layer, fully weighted, until the game writes more.
        float[,,] Alphamaps(int layers)
        {
            if (m_alphamaps == null || m_alphamaps.GetLength(2) < layers)
            {
                int res = m_alphamapResolution;
                float[,,] grown = new float[res, res, Mathf.Max(layers, 1)];
                for (int y = 0; y < res; y++)
                    for (int x = 0; x < res; x++)
                        for (int l = 0; l < grown.GetLength(2); l++)
                            grown[y, x, l] = m_alphamaps != null && l < m_alphamaps.GetLength(2) ? m_alphamaps[y, x, l] : l == 0 ? 1f : 0f;
                m_alphamaps = grown;
            }
            return m_alphamaps;
        }

        public float[,,] GetAlphamaps(int x, int y, int width, int height)
        {
            float[,,] source = Alphamaps(1);
            int layers = source.GetLength(2);
            float[,,] result = new float[height, width, layers];
            for (int j = 0; j < height; j++)
                for (int i = 0; i < width; i++)
                    for (int l = 0; l < layers; l++)
                        result[j, i, l] = source[y + j, x + i, l];
            return result;
        }

        public void SetAlphamaps(int x, int y, float[,,] map)
        {
            float[,,] target = Alphamaps(map.GetLength(2));
            for (int j = 0; j < map.GetLength(0); j++)
                for (int i = 0; i < map.GetLength(1); i++)
                    for (int l = 0; l < map.GetLength(2); l++)
                        target[y + j, x + i, l] = map[j, i, l];
        }
    }
}
