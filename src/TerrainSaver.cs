/*
 * Saves and loads the terrain heightmap as a binary file named from the save name with the
 * ".terrain" ending. Save copies the heights on the main thread and writes them on a background
 * thread. The file holds the row count, the column count, then every height row by row as 32-bit
 * floats. Load reads that layout back and applies it in one SetHeights call.
 */
using System.IO;
using System.Threading;
using UnityEngine;

public class TerrainSaver : MonoBehaviour
{
    private static TerrainSaver m_instance;
    public static TerrainSaver instance => m_instance;
    public const string TERRAIN_SAVE_ENDING = ".terrain";

    private float[,] m_rawHeights;
    private string m_savePath;

    void Start()
    {
        m_instance = this;
    }

    public void Save(string saveName)
    {
        TerrainData data = TerrainEditor.instance.terrain.terrainData;
        // Heights are copied here because Unity's TerrainData may only be used from the main
        // thread; the worker thread only receives the array and the path.
        m_rawHeights = data.GetHeights(0, 0, data.heightmapResolution, data.heightmapResolution);
        m_savePath = HandyFunctions.ShortSavePath(saveName, TERRAIN_SAVE_ENDING);
        new Thread(SaveRawHeights).Start();
    }

    private void SaveRawHeights()
    {
        float[,] rawHeights = m_rawHeights;
        using (BinaryWriter writer = new BinaryWriter(File.Open(m_savePath, FileMode.Create)))
        {
            int rows = rawHeights.GetLength(0);
            int columns = rawHeights.GetLength(1);
            writer.Write(rows);
            writer.Write(columns);
            for (int y = 0; y < rows; y++)
            {
                for (int x = 0; x < columns; x++)
                {
                    writer.Write(rawHeights[y, x]);
                }
            }
        }
    }

    public void Load(string saveName)
    {
        string terrainPath = HandyFunctions.ShortSavePath(saveName, TERRAIN_SAVE_ENDING);

        float[,] rawHeights;
        using (BinaryReader reader = new BinaryReader(File.Open(terrainPath, FileMode.Open)))
        {
            // The stored dimensions size the array, so the file is read back at whatever
            // resolution it was written.
            int rows = reader.ReadInt32();
            int columns = reader.ReadInt32();
            rawHeights = new float[rows, columns];
            for (int y = 0; y < rows; y++)
            {
                for (int x = 0; x < columns; x++)
                {
                    rawHeights[y, x] = reader.ReadSingle();
                }
            }
        }

        Load(rawHeights);
    }
    
    public void Load(float[,] rawHeights)
    {
        Terrain terrain = TerrainEditor.instance.terrain;
        // SetHeights writes from the corner 0,0 with the array's own size. Flush then applies the
        // changed data to the rendered terrain.
        terrain.terrainData.SetHeights(0, 0, rawHeights);
        terrain.Flush();
    }
}
