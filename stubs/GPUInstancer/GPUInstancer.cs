// Stand-in for GPUInstancer (GPU Instancer asset): managers, prototypes, prefab instances, GPUInstancerAPI.
// Managers hold their prototypes and registered prefab instances; rendering is not rebuilt, so matrix buffers,
// variation buffers and cameras are not kept. A terrain manager's detail (grass) instances are its terrain's detail layers. The game's own enums and interfaces of
// this namespace are in src/GPUInstancer. Not GPU Instancer's code; written from the game's calls.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GPUInstancer
{
    /// <summary>
    /// Prefab registration and per-prototype instance counts are kept here, but nothing is drawn.
    /// The API methods that feed GPU buffers, variation data or the rendering camera
    /// (UpdateVisibilityBufferWithMatrix4x4Array, DefinePrototypeVariationBuffer, UpdateVariation,
    /// SetCamera) have empty bodies. GPU Instancer uploads that data to the GPU and renders with
    /// it.
    /// </summary>
    public abstract class GPUInstancerPrototype : ScriptableObject
    {
        public GameObject prefabObject;
    }

    public class GPUInstancerPrefabPrototype : GPUInstancerPrototype
    {
        public bool enableRuntimeModifications;
        public bool addRemoveInstancesAtRuntime;
        public int extraBufferSize;
    }

    public class GPUInstancerPrefab : MonoBehaviour
    {
        public GPUInstancerPrefabPrototype prefabPrototype;
        internal GPUInstancerPrefabManager m_manager;
    }

    [Serializable]
    public class GPUInstancerCameraData
    {
        public Camera mainCamera;
    }

    public class GPUInstancerRenderer
    {
        public Mesh mesh;
    }

    public class GPUInstancerPrototypeLOD
    {
        public List<GPUInstancerRenderer> renderers = new List<GPUInstancerRenderer>();
    }

    public class GPUInstancerRuntimeData
    {
        public List<GPUInstancerPrototypeLOD> instanceLODs = new List<GPUInstancerPrototypeLOD>();
        public int instanceCount;
    }

    public class ShaderInstance
    {
    }

    public abstract class GPUInstancerManager : MonoBehaviour
    {
        public List<GPUInstancerPrototype> prototypeList = new List<GPUInstancerPrototype>();
        public GPUInstancerCameraData cameraData = new GPUInstancerCameraData();
        readonly Dictionary<GPUInstancerPrototype, GPUInstancerRuntimeData> m_runtimeData = new Dictionary<GPUInstancerPrototype, GPUInstancerRuntimeData>();

        /// <summary>
        /// logError is ignored here, and a prototype with no entry gets new empty data. In GPU
        /// Instancer the same call gives null for such a prototype, and logs an error when logError
        /// is set.
        /// </summary>
        public GPUInstancerRuntimeData GetRuntimeData(GPUInstancerPrototype prototype, bool logError = false)
        {
            GPUInstancerRuntimeData data;
            if (!m_runtimeData.TryGetValue(prototype, out data))
                m_runtimeData[prototype] = data = new GPUInstancerRuntimeData();
            return data;
        }
    }

    public abstract class GPUInstancerTerrainManager : GPUInstancerManager
    {
        public Terrain terrain;
    }

    public class GPUInstancerDetailManager : GPUInstancerTerrainManager
    {
    }

    public class GPUInstancerPrefabManager : GPUInstancerManager
    {
        internal readonly List<GPUInstancerPrefab> m_instances = new List<GPUInstancerPrefab>();

        internal virtual void AddInstance(GPUInstancerPrefab prefabInstance)
        {
            if (prefabInstance.m_manager == this)
                return;
            prefabInstance.m_manager = this;
            m_instances.Add(prefabInstance);
        }

        internal void RemoveInstance(GPUInstancerPrefab prefabInstance)
        {
            if (m_instances.Remove(prefabInstance))
                prefabInstance.m_manager = null;
        }
    }

    public static class GPUInstancerAPI
    {
        public static void AddPrefabInstance(GPUInstancerPrefabManager manager, GPUInstancerPrefab prefabInstance, bool autoIncreaseBufferSize = false)
        {
            manager.AddInstance(prefabInstance);
        }

        /// <summary>
        /// setRenderersEnabled is ignored here. GPU Instancer uses it to turn the instance's own
        /// renderers back on when the instance leaves the manager.
        /// </summary>
        public static void RemovePrefabInstance(GPUInstancerPrefabManager manager, GPUInstancerPrefab prefabInstance, bool setRenderersEnabled = true)
        {
            manager.RemoveInstance(prefabInstance);
        }

        public static void RegisterPrefabInstanceList(GPUInstancerPrefabManager manager, IEnumerable<GPUInstancerPrefab> prefabInstanceList)
        {
            foreach (GPUInstancerPrefab prefabInstance in prefabInstanceList)
                manager.AddInstance(prefabInstance);
        }

        public static void ClearRegisteredPrefabInstances(GPUInstancerPrefabManager manager)
        {
            foreach (GPUInstancerPrefab prefabInstance in manager.m_instances.ToArray())
                manager.RemoveInstance(prefabInstance);
        }

        public static void InitializeWithMatrix4x4Array(GPUInstancerPrefabManager prefabManager, GPUInstancerPrefabPrototype prototype, Matrix4x4[] matrix4x4Array)
        {
            prefabManager.GetRuntimeData(prototype).instanceCount = matrix4x4Array.Length;
        }

        public static void SetInstanceCount(GPUInstancerManager manager, GPUInstancerPrototype prototype, int instanceCount)
        {
            manager.GetRuntimeData(prototype).instanceCount = instanceCount;
        }

        public static void UpdateVisibilityBufferWithMatrix4x4Array(GPUInstancerPrefabManager prefabManager, GPUInstancerPrefabPrototype prototype, Matrix4x4[] matrix4x4Array, int arrayStartIndex = 0, int bufferStartIndex = 0, int count = 0)
        {
        }

        public static void DefinePrototypeVariationBuffer<T>(GPUInstancerPrefabManager manager, GPUInstancerPrefabPrototype prototype, string bufferName)
        {
        }

        public static void UpdateVariation<T>(GPUInstancerPrefabManager manager, GPUInstancerPrefab prefabInstance, string bufferName, T value)
        {
        }

        // The offset moves the collider's bounds. Grass lies on the terrain, so a detail cell goes when its centre is
        // inside the bounds seen from above (x and z).
        public static void RemoveInstancesInsideCollider(GPUInstancerManager manager, Collider collider, Vector3 offset)
        {
            Terrain terrain = ((GPUInstancerTerrainManager)manager).terrain;
            TerrainData data = terrain.terrainData;
            Bounds bounds = collider.bounds;
            Vector3 min = bounds.min + offset - terrain.transform.position, max = bounds.max + offset - terrain.transform.position;
            float cellX = data.size.x / data.detailWidth, cellZ = data.size.z / data.detailHeight;
            for (int layer = 0; layer < data.detailLayerCount; layer++)
            {
                int[,] details = data.GetDetailLayer(0, 0, data.detailWidth, data.detailHeight, layer);
                for (int z = 0; z < data.detailHeight; z++)
                {
                    for (int x = 0; x < data.detailWidth; x++)
                    {
                        float px = (x + 0.5f) * cellX, pz = (z + 0.5f) * cellZ;
                        if (px >= min.x && px <= max.x && pz >= min.z && pz <= max.z)
                            details[z, x] = 0;
                    }
                }
                data.SetDetailLayer(0, 0, layer, details);
            }
        }

        public static void SetCamera(Camera camera)
        {
        }
    }
}
