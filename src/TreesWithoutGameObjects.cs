/*
 * Draws trees through GPU Instancer from a matrix array instead of scene objects. Start allocates
 * the array, registers it with the prefab manager, adds one random tree and then places trees from
 * a density map. treesCount marks how many leading entries are live. Every add or remove edits the
 * array, pushes the changed range into the visibility buffer and then sets the instance count.
 * Growing the array replaces it, so EnsureCapacity registers the new array again.
 */
using System;
using System.Collections.Generic;
using GPUInstancer;
using UnityEngine;

public class TreesWithoutGameObjects : MonoBehaviour
{
    public GPUInstancerPrefabManager prefabManager;

    public GPUInstancerPrefab prefab;

    public int bufferSize = 10000;

    [SerializeField]
    private Texture2D m_grassDensityMap;

    /// <summary>
    /// Base scale that each tree's random multiplier of 1 to 1.5 is applied to.
    /// </summary>
    private Vector3 baseTreeScale = new Vector3(0.187f, 0.278f, 0.187f);

    private Matrix4x4[] _matrix4x4Array;

    /// <summary>
    /// Number of leading array entries in use; entries past it are zero matrices.
    /// </summary>
    private int treesCount;

    public float size = 120f;

    public int treeIndexToChangeScale;

    [Range(0f, 1.5f)]
    public float testScale = 1.2f;

    public Transform cube;

    public float randPower = 1f;

    [Range(-1f, 1f)]
    public float noiseOffset;

    private void Start()
    {
        // Start clamps the buffer to at least 1000 entries; adds beyond the current length grow the
        // array and register it again.
        if (bufferSize < 1000)
        {
            bufferSize = 1000;
        }
        _matrix4x4Array = new Matrix4x4[bufferSize];
        GPUInstancerAPI.InitializeWithMatrix4x4Array(prefabManager, prefab.prefabPrototype, _matrix4x4Array);
        GPUInstancerAPI.SetInstanceCount(prefabManager, prefab.prefabPrototype, treesCount);
        AddMatrix4x4ToArray(1);
        GenerateTrees();
    }

    private void Update()
    {
    }

    /// <summary>
    /// Appends instanceCount trees at random points in a size × size square at world y 0, each with
    /// a random yaw and scale.
    /// </summary>
    private void AddMatrix4x4ToArray(int instanceCount)
    {
        EnsureCapacity(treesCount + instanceCount);
        int num = treesCount;
        treesCount += instanceCount;
        for (int i = num; i < treesCount; i++)
        {
            Vector3 pos = new Vector3(UnityEngine.Random.Range(0f, size), 0f, UnityEngine.Random.Range(0f, size));
            _matrix4x4Array[i] = Matrix4x4.TRS(pos, Quaternion.Euler(0f, UnityEngine.Random.Range(0f, 360f), 0f), baseTreeScale * UnityEngine.Random.Range(1f, 1.5f));
        }
    }

    /// <summary>
    /// Appends one tree per given position, keeping the position but randomizing yaw and scale.
    /// </summary>
    private void AddMatrix4x4ToArray(List<Vector3> positions)
    {
        EnsureCapacity(treesCount + positions.Count);
        int num = treesCount;
        treesCount += positions.Count;
        for (int i = 0; i < positions.Count; i++)
        {
            Vector3 pos = positions[i];
            _matrix4x4Array[num + i] = Matrix4x4.TRS(pos, Quaternion.Euler(0f, UnityEngine.Random.Range(0f, 360f), 0f), baseTreeScale * UnityEngine.Random.Range(1f, 1.5f));
        }
    }

    /// <summary>
    /// Zeroes the last instanceCount live entries; callers must not pass more than treesCount.
    /// </summary>
    private void RemoveMatrix4x4FromArray(int instanceCount)
    {
        int num = treesCount;
        treesCount -= instanceCount;
        for (int i = treesCount; i < num; i++)
        {
            _matrix4x4Array[i] = default(Matrix4x4);
        }
    }

    /// <summary>
    /// Doubles the capacity or jumps straight to the required size: 1000 entries needing 1001
    /// become 2000, and needing 5000 become 5000.
    /// </summary>
    private void EnsureCapacity(int required)
    {
        if (required <= _matrix4x4Array.Length)
        {
            return;
        }
        Array.Resize(ref _matrix4x4Array, Mathf.Max(required, _matrix4x4Array.Length * 2));
        // Array.Resize makes a new array, so the manager must be handed that reference again.
        GPUInstancerAPI.InitializeWithMatrix4x4Array(prefabManager, prefab.prefabPrototype, _matrix4x4Array);
    }

    /// <summary>
    /// Resets the count first, then zeroes every entry that was live, from index 0.
    /// </summary>
    private void ClearMatrixArray()
    {
        int num = treesCount;
        treesCount = 0;
        for (int i = treesCount; i < num; i++)
        {
            _matrix4x4Array[i] = default(Matrix4x4);
        }
    }

    public void AddTrees(int count)
    {
        int oldCount = treesCount;
        AddMatrix4x4ToArray(count);
        // Only the newly added range, starting at the old count, is uploaded.
        GPUInstancerAPI.UpdateVisibilityBufferWithMatrix4x4Array(prefabManager, prefab.prefabPrototype, _matrix4x4Array, oldCount, oldCount, count);
        GPUInstancerAPI.SetInstanceCount(prefabManager, prefab.prefabPrototype, treesCount);
    }

    public void RemoveTrees(int count)
    {
        if (count > treesCount)
        {
            count = treesCount;
        }
        RemoveMatrix4x4FromArray(count);
        // After the removal, treesCount is the first zeroed index, so this uploads exactly the
        // cleared range.
        GPUInstancerAPI.UpdateVisibilityBufferWithMatrix4x4Array(prefabManager, prefab.prefabPrototype, _matrix4x4Array, treesCount, treesCount, count);
        GPUInstancerAPI.SetInstanceCount(prefabManager, prefab.prefabPrototype, treesCount);
    }

    public void RebuildTrees()
    {
        RemoveTrees(treesCount);
        GenerateTrees();
    }

    private void OnDrawGizmos()
    {
        Gizmos.DrawWireCube(base.transform.position, new Vector3(size, 10f, size));
    }

    /// <summary>
    /// Rebuilds one matrix from its position (column 3) and its rotation (columns 2 and 1),
    /// replacing its scale with baseTreeScale × scale; indices that are not live trees are ignored.
    /// </summary>
    private void UpdateScale(int index, float scale)
    {
        if (treesCount > index)
        {
            Matrix4x4 matrix4x = _matrix4x4Array[index];
            Vector3 column = matrix4x.GetColumn(3);
            Quaternion rotation = Quaternion.LookRotation(matrix4x.GetColumn(2), matrix4x.GetColumn(1));
            Vector3 s = baseTreeScale * scale;
            _matrix4x4Array[index] = Matrix4x4.TRS(column, rotation, s);
            GPUInstancerAPI.UpdateVisibilityBufferWithMatrix4x4Array(prefabManager, prefab.prefabPrototype, _matrix4x4Array, index, index, 1);
        }
    }

    /// <summary>
    /// Keeps the position and lossyScale but replaces the rotation; ignored when index is not a
    /// live tree.
    /// </summary>
    private void UpdateRotation(int index, Quaternion rotation)
    {
        if (treesCount > index)
        {
            Matrix4x4 matrix4x = _matrix4x4Array[index];
            Vector3 lossyScale = matrix4x.lossyScale;
            Vector3 column = matrix4x.GetColumn(3);
            _matrix4x4Array[index] = Matrix4x4.TRS(column, rotation, lossyScale);
            GPUInstancerAPI.UpdateVisibilityBufferWithMatrix4x4Array(prefabManager, prefab.prefabPrototype, _matrix4x4Array, index, index, 1);
        }
    }

    public void GenerateTrees()
    {
        // GetPixels32 needs a readable texture; pixels run left to right, bottom row first, so
        // index i + j × width is column i, row j.
        Color32[] pixels = m_grassDensityMap.GetPixels32();
        _ = m_grassDensityMap.height;
        List<Vector3> list = new List<Vector3>();
        // World units per pixel: size 120 over a 256-pixel-wide map gives about 0.47.
        float num = size / (float)m_grassDensityMap.width;
        int num2 = 1;
        float y = base.transform.position.y;
        bool flag = TerrainEditor.instance.terrain != null;
        Terrain terrain = TerrainEditor.instance.terrain;
        for (int i = 0; i < m_grassDensityMap.width; i += num2)
        {
            for (int j = 0; j < m_grassDensityMap.height; j += num2)
            {
                float value = UnityEngine.Random.value;
                // Red 128 gives 0.5; randPower 2 turns that into 0.25, and a noiseOffset of -0.1
                // lifts it to 0.35, about a 35% placement chance.
                if (Mathf.Pow((float)(int)pixels[i + j * m_grassDensityMap.width].r / 256f, randPower) - noiseOffset > value)
                {
                    Vector3 vector = new Vector3((float)i * num, y, (float)j * num);
                    bool canPlace = true;
                    // When a terrain is present, points whose sampled height is under 3.9 get no
                    // tree.
                    if (flag && terrain.SampleHeight(vector) < 3.9f)
                    {
                        canPlace = false;
                    }
                    if (canPlace)
                    {
                        list.Add(vector);
                    }
                }
            }
        }
        int oldCount = treesCount;
        AddMatrix4x4ToArray(list);
        GPUInstancerAPI.UpdateVisibilityBufferWithMatrix4x4Array(prefabManager, prefab.prefabPrototype, _matrix4x4Array, oldCount, oldCount, list.Count);
        GPUInstancerAPI.SetInstanceCount(prefabManager, prefab.prefabPrototype, treesCount);
    }
}
