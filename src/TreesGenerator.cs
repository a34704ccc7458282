/*
 * Scatters GPU-instanced trees over the map from a density texture, filters them by slope and
 * height, then spreads them apart with a Burst job before registering them. Init must run first:
 * it keeps a single instance and builds one PrefabInstancer per prefab. GenerateTrees fills three
 * parallel lists (position, type, scale), relaxes the positions, then adds each tree to its
 * instancer and, when the trees count as a resource, to one Forest per map cell. LoadTreesData
 * rebuilds trees from saved data, and GetTreesInRadius searches the tracked trees.
 */
using System.Collections.Generic;
using UnityEngine;
using GPUInstancer;
using Unity.Mathematics;
using Unity.Jobs;
using Unity.Collections;
using Unity.Burst;

public class TreesGenerator : MonoBehaviour {

	public List<GPUInstancerPrefab> m_prefabs = new List<GPUInstancerPrefab>();
	/// <summary>
	/// There is one instancer per entry of m_prefabs, in the same order, so a tree type is an index
	/// into both lists.
	/// </summary>
	private List<PrefabInstancer> m_instancers = new List<PrefabInstancer> ();

	[SerializeField]
	private GameObject m_forestPrefab;

	[SerializeField]
	private bool m_slopeCheck = true;

	[Range(0f, 90f)]
	[SerializeField]
	private float m_maxSlope = 60f;

	[SerializeField]
	private bool m_useHeightLimit = true;

	[SerializeField]
	private float m_maxHeight = 10f;

	[SerializeField]
	private float m_minHeight = 3.9f;

	/// <summary>
	/// Update overwrites this with WalkableChangerNoMono.CHANGE_TIME every frame, so its inspector
	/// value does not last.
	/// </summary>
	[SerializeField]
	private float m_timeToChangeNodesUnderTrees = 0f;

	public GPUInstancerPrefabManager prefabManager;

	/// <summary>
	/// This is the sampling step in density-map pixels; a value of 2 samples every second pixel on
	/// each axis, a quarter of all pixels.
	/// </summary>
	public float dencityDiv = 2;

	/// <summary>
	/// This is the instance capacity of each instancer and also the cap on how many queued trees
	/// GenerateTrees accepts.
	/// </summary>
	public int bufferSize = 10000;

	public bool doCollisionsCheck = true;

	public int treesGenerated = 0;

	[SerializeField]
	private Texture2D m_grassDensityMap;

	public float sizeIfNoTerrain = 120;

	[Range(-1f, 1f)]
	public float noiseOffset = 0;

	public float randPower = 1;

	/// <summary>
	/// Parallel lists indexed by generation order; GetOriginalTreePos reads positions by that
	/// index.
	/// </summary>
	private List<Vector3> treesPositions = new List<Vector3>();
	private List<int> treesTypes = new List<int> ();
	private List<float> treesScales = new List<float>();
    private List<Tree2> m_generatedTrees = new List<Tree2>();
    private Dictionary<MapCell, Forest> m_forests;

	private static TreesGenerator m_instance;

	public static TreesGenerator instance {
		get {
			return m_instance;
		}
	}

	public void Init() {
		// A second generator destroys its own GameObject and stays unregistered.
		if (m_instance != null) {
			Destroy (gameObject);
			Debug.LogError ("TreesGenerator already exist!");
			return;
		}
		foreach (GPUInstancerPrefab prefab in m_prefabs) {
			m_instancers.Add (new PrefabInstancer (prefabManager, prefab, bufferSize));
		}
		m_instance = this;
	}

	private void Update() {
		m_timeToChangeNodesUnderTrees = WalkableChangerNoMono.CHANGE_TIME;
	}

	private void OnDestroy() {
		m_instance = null;
    }

    public void ClearGeneratedTreesList() {
        m_generatedTrees.Clear();
    }

    public void LoadTreesData(Forest forest, List<TreeSave> trees) {
        foreach (TreeSave t in trees) {
            // A saved tree keeps its stored rotation and scale, and t.type must be a valid prefab
            // index.
            int transform = m_instancers[t.type].AddMatrix4x4ToArray(t.position.V, t.spawnRotation, t.spawnScale);

            Tree2 tree = forest.AddTree(transform, t.type, m_instancers[t.type]);
            // Only trees that the forest accepts are loaded and tracked.
            if (tree != null) {
                tree.Load(t);
                m_generatedTrees.Add(tree);
            }            
        }
    }

	public void GenerateTrees(bool addAsResource, MapCell centerCell = null) {
		var pixels = m_grassDensityMap.GetPixels32 (0);
		// Density-map pixels are converted to world units; for example, 120 / 512 is about 0.23,
		// and a terrain's width replaces sizeIfNoTerrain.
		float scale = sizeIfNoTerrain/m_grassDensityMap.width;
		float y = transform.position.y;
		bool hasTerrain = TerrainEditor.instance.terrain != null;
		Terrain terrain = TerrainEditor.instance.terrain;
		if(hasTerrain) {
			scale = terrain.terrainData.size.x/m_grassDensityMap.width;
		}

		int maxInstanceCount = bufferSize;

		int additionalTreesCount = 0;
		float additionalRandomRange = 9;
		if (Game.TUTORIAL_ENABLED) {
			additionalTreesCount = 17;
		}
		for (float x = 0; x < m_grassDensityMap.width; x+=dencityDiv) {
			for (float z = 0; z < m_grassDensityMap.height; z+=dencityDiv) {
				if (m_slopeCheck) {
					// The map position is normalized by detail resolution minus one and passed as
					// (z, x), matching the axis swap used for p below.
					float px = x * 1f / (terrain.terrainData.detailWidth - 1);
					float pz = z * 1f / (terrain.terrainData.detailHeight - 1);

					float steepness = terrain.terrainData.GetSteepness (pz, px);

					if (steepness > m_maxSlope) {
						continue;
					}
				}

				// The x loop over the map drives world z, and the z loop drives world x.
				Vector3 p = new Vector3(z*scale, y, x*scale);
				bool isAdditional = false;
				// In the tutorial, the first 17 samples that pass the slope check are moved to
				// within 9 units of the centre cell's mass centre. They still face the height
				// limit but always pass the density roll.
				if (additionalTreesCount > 0 && centerCell != null) {
					additionalTreesCount--;
					p.x = centerCell.massCenter.x;
					p.z = centerCell.massCenter.z;
					p += HandyFunctions.XYtoXYZ (Random.insideUnitCircle * additionalRandomRange, 0);
					isAdditional = true;
				}

				float ySample = y;
				if (hasTerrain) {
					ySample = terrain.SampleHeight (p);
					p.y = ySample;
				}

				if (m_useHeightLimit && ((ySample < m_minHeight) || (ySample > m_maxHeight))) {
					continue;
				}
					
				float value = Random.value;
				// Reads the red channel of pixel (x, z), stored row by row with width columns; for
				// example, red 128 with randPower 1 and offset 0 gives a density of 0.5, a 50%
				// chance against Random.value.
				float density = Mathf.Pow(pixels[Mathf.FloorToInt(x) + (int)Mathf.FloorToInt(z) * m_grassDensityMap.width].r/256f, randPower) - noiseOffset;
				if (density > value || isAdditional) {
					if (float.IsNaN (p.x)) {
						continue;
					}
					treesPositions.Add (p);
					treesTypes.Add (Random.Range (0, m_prefabs.Count));
					treesScales.Add (Random.Range (1f, 1.5f));
				}

				// Both breaks stop the scan once the lists hold bufferSize trees.
				if (treesPositions.Count >= maxInstanceCount) {
					break;
				}
			}
			if (treesPositions.Count >= maxInstanceCount) {
				break;
			}
		}

        // Spacing is relaxed before any instance matrix is written, so the instancers receive the
        // final positions.
        PushTreesFromEachOther();

        m_forests = new Dictionary<MapCell, Forest>();
        treesGenerated = treesPositions.Count;

        m_generatedTrees.Clear();

		for (int i = 0; i < treesPositions.Count; i++) {
			Vector3 pos = treesPositions [i];
            int type = treesTypes [i];
			// The returned id is the instance handle that the Forest uses for this tree.
			int transform = m_instancers [type].AddMatrix4x4ToArray (pos, treesScales [i]);

			if (addAsResource) {				
				MapCell cell = Map.instance.GetCell (pos, false);
				Forest forest = null;
				if (m_forests.ContainsKey (cell)) {
					forest = m_forests [cell];
				}
				if (forest == null) {
					forest = Instantiate (m_forestPrefab).GetComponent<Forest> ();
					m_forests.Add (cell, forest);
				}

                Tree2 t = forest.AddTree(transform, type, m_instancers[type]);
                if(t != null)
                    m_generatedTrees.Add(t);
            }
		}

		// Forests are initialised only after all their trees have been added.
		foreach (var p in m_forests) {
			p.Value.Init (p.Key);
		}

		UpdateInstanceCount ();
	}

	public void UpdateTreesY() {
		foreach (var f in m_forests) {
			f.Value.UpdateTreesY ();
		}
	}

	public void UpdateInstanceCount() {
		foreach (PrefabInstancer instancer in m_instancers) {
			instancer.UpdateInstanceCount ();
		}
	}

	public Quaternion GetPrefabRotation(int id, int type) {
		return m_instancers [type].GetInstanceRotation (id);
	}

	public Vector3 GetOriginalTreePos(int id) {
		return treesPositions [id];
	}

    public void PushTreesFromEachOther() {
        // Positions go into a TempJob native array for the job and are copied back afterwards,
        // after which the array is disposed.
        NativeArray<float3> treesPositionsJob = new NativeArray<float3>(treesPositions.Count, Allocator.TempJob);
        for (int i = 0; i < treesPositions.Count; i++) {
            treesPositionsJob[i] = treesPositions[i];
        }

        float time = Time.realtimeSinceStartup;

        float treeRadius = 0.5f;
        float treeDiameter = treeRadius * 2;
        // There are 40 relaxation passes, and each one completes before the next is scheduled, so
        // every pass sees the previous pass's results.
        for (int i = 0; i < 40; i++) {
            PushTreesFromEachOtherJob job = new PushTreesFromEachOtherJob {
                treesPositions = treesPositionsJob,
                treeRadius = treeRadius,
                treeDiameter = treeDiameter,
            };
            // The job is scheduled in batches of 20 indices per worker.
            JobHandle handle = job.Schedule(treesPositions.Count, 20);
            handle.Complete();
        }

        for (int i = 0; i < treesPositions.Count; i++) {
            treesPositions[i] = treesPositionsJob[i];
        }

        treesPositionsJob.Dispose();

        time = Time.realtimeSinceStartup - time;
        Debug.Log("PushTreesFromEachOther in " + (time*1000) + " ms");
    }

    [BurstCompile]
    public struct PushTreesFromEachOtherJob : IJobParallelFor {

        /// <summary>
        /// Each index writes only its own slot but reads other slots that may be moving in the same
        /// pass, which this attribute permits.
        /// </summary>
        [NativeDisableParallelForRestriction]
        public NativeArray<float3> treesPositions;

        [ReadOnly]
        public float treeRadius;

        [ReadOnly]
        public float treeDiameter;

        /// <summary>
        /// Each tree moves away from neighbours along the flat direction by half the gap to
        /// treeDiameter; for example, trees 0.6 apart with diameter 1 each move 0.2.
        /// </summary>
        public void Execute(int index) {
            float3 treePos = treesPositions[index];
            for (int i = 0; i < treesPositions.Length; i++) {
                if (i != index) {
                    float3 dir = treesPositions[i] - treePos;

                    dir.y = 0;

                    // The neighbour test is a square box on the X and Z distances, not a circle.
                    if (math.abs(dir.x) < treeDiameter && math.abs(dir.z) < treeDiameter) {
                        float3 dirNorm = math.normalize(dir);
                        float dist = math.length(dir);

                        float pushDist = (treeDiameter - dist) / 2;

                        treesPositions[index] = treesPositions[index] - dirNorm * pushDist;
                    }
                }
            }
        }
    }

    public void RemoveTrees() {
		treesPositions.Clear ();
		treesTypes.Clear ();
		treesScales.Clear ();

		foreach (PrefabInstancer prefabInstance in m_instancers) {
			// Removes as many instances as each instancer reports holding; the tracked trees are
			// cleared separately by ClearGeneratedTreesList.
			prefabInstance.Remove (prefabInstance.prefabsCount);
		}
	}

    public List<Tree2> GetTreesInRadius(Vector3 pos, bool includeFallen, float radius) {
        List<Tree2> res = new List<Tree2>();

        for (int i = 0; i < m_generatedTrees.Count; i++) {
            Tree2 tree = m_generatedTrees[i];
            // Fallen trees are skipped unless includeFallen is set; the distance is measured in
            // full 3D and must be strictly less than radius.
            if (includeFallen || !tree.fallen) {
                if (Vector3.Distance(pos, tree.position) < radius) {
                    res.Add(tree);
                }
            }
        }

        return res;
    }
}
