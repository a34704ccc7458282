/*
 * Spawns a grid of instances for one prototype of a GPU Instancer crowd manager and registers them
 * with it. Start disables the manager and enables runtime add and remove on the selected
 * prototype. It then instantiates a rows-by-columns grid of the prefab, registers the list and
 * re-enables the manager, and builds a text with the prefab name and per-LOD vertex counts.
 * AddInstances grows the grid by two rows and two columns, and SwitchProtoype moves to the next
 * prototype, tears down the spawned objects and reruns Start.
 */
using System.Collections.Generic;
using GPUInstancer;
using GPUInstancer.CrowdAnimations;
using UnityEngine;

public class CrowdTester : MonoBehaviour
{
    public GPUICrowdManager gpuiCrowdManager;
    private Transform _parentTranform;
    private int _selectedPrototypeIndex;
    private int _rowCount = 25;
    private int _collumnCount = 25;
    private float _space = 1.5f;
    private string _prototypeNameText = "";
    private List<GPUInstancerPrototype> _prototypeList;
    void Start()
    {
        if (gpuiCrowdManager == null)
            return;

        // Manager should be disabled before making changes at runtime.
        gpuiCrowdManager.enabled = false;

        // Every instance is parented here so SwitchProtoype can remove them all by destroying this
        // one object; each Start call creates a new parent.
        _parentTranform = new GameObject("Crowd Instances").transform;

        List<GPUInstancerPrefab> prefabList = new List<GPUInstancerPrefab>();

        // The cast assumes the selected entry is a GPUICrowdPrototype; any other prototype type
        // throws InvalidCastException.
        GPUICrowdPrototype proto = (GPUICrowdPrototype)gpuiCrowdManager.prototypeList[_selectedPrototypeIndex];
        proto.enableRuntimeModifications = true;
        proto.addRemoveInstancesAtRuntime = true;
        // Reserves extra buffer space for instances added after registration, which AddInstances
        // relies on.
        proto.extraBufferSize = 1000;
        
        GameObject prefabObject = proto.prefabObject;
        Vector3 position = Vector3.zero;
        Quaternion rotation = Quaternion.Euler(0, 0, 0) * prefabObject.transform.rotation;
        for (int i = 0; i < _rowCount; i++)
        {
            for (int j = 0; j < _collumnCount; j++)
            {
                position.x = _space * i;
                position.z = _space * j;
                // x and z are reassigned every iteration and then shifted so the grid centres on
                // this transform. With 25 rows and spacing 1.5 the shift is -18.75, so x runs from
                // -18.75 to 17.25 relative to the transform. The z shift also uses _rowCount,
                // which matches only while rows equal columns. y keeps accumulating, which is why
                // spawning uses posLine with y fixed at 4.
                position += transform.position + new Vector3(-_rowCount * _space / 2f, 0, -_rowCount * _space / 2f);
                var posLine = position;
                posLine.y = 4;
                GameObject instance = Instantiate(prefabObject, posLine, rotation, _parentTranform);
                prefabList.Add(instance.GetComponent<GPUICrowdPrefab>());
            }
        }

        // Registration happens while the manager is disabled, and the manager is re-enabled only
        // after the whole list is in.
        GPUInstancerAPI.RegisterPrefabInstanceList(gpuiCrowdManager, prefabList);

        gpuiCrowdManager.enabled = true;

        _prototypeNameText = proto.prefabObject.name;
        GPUInstancerRuntimeData runtimeData = gpuiCrowdManager.GetRuntimeData(proto);
        if (runtimeData != null && runtimeData.instanceLODs.Count > 0)
        {
            _prototypeNameText += "\nVertex Counts: ";
            for (int l = 0; l < runtimeData.instanceLODs.Count; l++)
            {
                // Only the mesh of the first renderer in each LOD is counted.
                _prototypeNameText += " LOD" + l + ": " + runtimeData.instanceLODs[l].renderers[0].mesh.vertexCount;
            }
        }
        _prototypeNameText += "\nInstance Count: ";

        _prototypeList = gpuiCrowdManager.prototypeList;
    }
    
    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// Adds an L-shaped band along two sides of the grid. Rows below _rowCount get only columns
    /// _collumnCount and _collumnCount + 1, and the two new rows are filled from column 0. From
    /// 25x25 this adds 2*25 + 2*27 = 104 instances and leaves a 27x27 grid. Positions are plain
    /// multiples of _space without Start's centring shift, rotated 180 degrees about y, and each
    /// instance is added to the manager one at a time.
    /// </summary>
    public void AddInstances()
    {
        if (gpuiCrowdManager == null)
            return;

        // Growth stops once the grid reaches 100 rows.
        if (_rowCount >= 100)
            return;

        GameObject prefabObject = gpuiCrowdManager.prototypeList[_selectedPrototypeIndex].prefabObject;

        Vector3 position = Vector3.zero;
        Quaternion rotation = Quaternion.Euler(0, 180, 0) * prefabObject.transform.rotation;
        for (int i = 0; i < _rowCount + 2; i++)
        {
            for (int j = (i < _rowCount) ? _collumnCount : 0; j < _collumnCount + 2; j++)
            {
                position.x = _space * i;
                position.z = _space * j;
                GPUICrowdPrefab instance = Instantiate(prefabObject, position, rotation, _parentTranform)
                    .GetComponent<GPUICrowdPrefab>();
                GPUInstancerAPI.AddPrefabInstance(gpuiCrowdManager, instance);
            }
        }

        _rowCount += 2;
        _collumnCount += 2;
    }

    /// <summary>
    /// Advances the prototype index, wrapping to 0 after the last one. It then clears the manager's
    /// registered instances, destroys the old grid's parent, resets the size to 25 by 25 and reruns
    /// Start to spawn the new prototype.
    /// </summary>
    public void SwitchProtoype()
    {
        _selectedPrototypeIndex++;
        if (_selectedPrototypeIndex >= gpuiCrowdManager.prototypeList.Count)
            _selectedPrototypeIndex = 0;

        GPUInstancerAPI.ClearRegisteredPrefabInstances(gpuiCrowdManager);
        Destroy(_parentTranform.gameObject);
        _rowCount = 25;
        _collumnCount = 25;

        Start();
    }

    public void SwitchBloom()
    {
        
    }

    public void SwitchAO()
    {
        
    }
    
    
}
