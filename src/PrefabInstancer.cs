/*
 * Holds the transform matrices for GPU-instanced copies of one prefab in a fixed-size array and
 * sends them to GPUInstancer. Live instances fill slots 0 to _prefabsCount-1. The Add methods
 * append matrices, the Update methods rewrite one slot and upload it at once, and Remove trims
 * instances from the end. Matrices that are appended reach the GPU only when UpdateInstanceCount
 * is called.
 */
using System.Collections.Generic;
using GPUInstancer;
using UnityEngine;

public class PrefabInstancer
{

	GPUInstancerPrefabManager prefabManager;
	GPUInstancerPrefab prefab;
	Matrix4x4[] _matrix4x4Array;
    public int bufferSize = 10000;
    int _prefabsCount;
    Vector3 baseTreeScale = new Vector3(1, 1, 1);
    public float size = 120;

	public PrefabInstancer(GPUInstancerPrefabManager _prefabManager, GPUInstancerPrefab _prefab, int _bufferSize)
	{
        bufferSize = _bufferSize;
        // Sizes below 1000 are raised to 1000. The array is never reallocated afterwards, so this
        // sets the capacity for good.
        if (bufferSize < 1000) bufferSize = 1000;
		prefabManager = _prefabManager;
		prefab = _prefab;

        _matrix4x4Array = new Matrix4x4[bufferSize];
        GPUInstancerAPI.InitializeWithMatrix4x4Array(prefabManager, prefab.prefabPrototype, _matrix4x4Array);
        // _prefabsCount is still 0 here, so nothing is drawn until instances are added and
        // uploaded.
        GPUInstancerAPI.SetInstanceCount(prefabManager, prefab.prefabPrototype, _prefabsCount);
    }


	public void UpdateInstanceCount()
	{
		// Uploads slots 0 to _prefabsCount-1 and then sets the drawn count to match.
		GPUInstancerAPI.UpdateVisibilityBufferWithMatrix4x4Array(prefabManager, prefab.prefabPrototype, _matrix4x4Array, 0, 0, _prefabsCount);
		GPUInstancerAPI.SetInstanceCount(prefabManager, prefab.prefabPrototype, _prefabsCount);

	}

    public int AddMatrix4x4ToArray(Vector3 position, float scale)
    {
        // The yaw is random between 0 and 360 degrees, and the returned index is the slot just
        // written, for use with the Get and Update methods.
        _matrix4x4Array[_prefabsCount] = Matrix4x4.TRS(position, Quaternion.Euler(0, Random.Range(0f, 360f), 0), baseTreeScale * scale);
        _prefabsCount++;

        return _prefabsCount - 1;
    }

    public int AddMatrix4x4ToArray(Vector3 position, float rotation, float scale)
    {
        _matrix4x4Array[_prefabsCount] = Matrix4x4.TRS(position, Quaternion.Euler(0, rotation, 0), baseTreeScale * scale);
        _prefabsCount++;

        return _prefabsCount - 1;
    }

    public void AddMatrix4x4ToArray(List<Vector3> positions)
    {
        var curentPrefabsCount = _prefabsCount;
        // The count is raised first and the slots are filled from the old count onward. For
        // example, with 5 instances and 3 positions, slots 5, 6 and 7 are written and the count
        // becomes 8. Each new instance gets a random yaw and a uniform scale between 1 and 1.5.
        _prefabsCount += positions.Count;

        for (int i = 0; i < positions.Count; i++)
        {
            var pos = positions[i];
            Matrix4x4 matrix4x4 = Matrix4x4.TRS(positions[i], Quaternion.Euler(0, Random.Range(0f, 360f), 0), baseTreeScale * Random.Range(1f, 1.5f));
            var pos2 = matrix4x4.GetColumn(3);

            _matrix4x4Array[curentPrefabsCount + i] = matrix4x4;
        }
    }

    public Vector3 GetInstancePosition(int index)
	{
		// Column 3 of a TRS matrix holds the translation.
		return _matrix4x4Array[index].GetColumn(3);
	}

	public Vector3 GetInstanceScale(int index)
	{
		// Scale and rotation are not stored separately; they are decoded from the matrix.
		return _matrix4x4Array[index].lossyScale;
	}

	public Quaternion GetInstanceRotation(int index)
	{
		return _matrix4x4Array[index].rotation;
	}

	public void UpdateScale(int index, Vector3 scale, Quaternion rotation)
	{
		// An index at or past the instance count is ignored.
		if (_prefabsCount > index)
		{
			var matrix = _matrix4x4Array[index];
			Matrix4x4 newMatrix = new Matrix4x4(matrix.GetColumn(0), matrix.GetColumn(1), matrix.GetColumn(2), matrix.GetColumn(3));
			// Only the position from column 3 is kept, and the rotation and scale are replaced
			// completely.
			newMatrix = Matrix4x4.TRS(matrix.GetColumn(3), rotation, scale);
			
			_matrix4x4Array[index] = newMatrix;
			GPUInstancerAPI.UpdateVisibilityBufferWithMatrix4x4Array(prefabManager, prefab.prefabPrototype, _matrix4x4Array, index, index, 1);
		}
	}

    public void UpdateRotation(int index, Quaternion rotation)
    {
        if (_prefabsCount > index)
        {
            var matrix = _matrix4x4Array[index];
            // Scale and position are read back from the old matrix, so only the rotation changes.
            var scale = matrix.lossyScale;
            var position = (Vector3)matrix.GetColumn(3);

            _matrix4x4Array[index] = Matrix4x4.TRS(position, rotation, scale);
            GPUInstancerAPI.UpdateVisibilityBufferWithMatrix4x4Array(prefabManager, prefab.prefabPrototype, _matrix4x4Array, index, index, 1);
        }
    }

    public void UpdatePosition(int index, Vector3 position)
    {
        if (_prefabsCount > index)
        {
            var matrix = _matrix4x4Array[index];
            // Only the translation column is replaced, so rotation and scale are kept. w is 1, as
            // in any affine matrix.
            matrix.SetColumn(3, new Vector4(position.x,position.y, position.z,1));
            _matrix4x4Array[index] = matrix;
            GPUInstancerAPI.UpdateVisibilityBufferWithMatrix4x4Array(prefabManager, prefab.prefabPrototype, _matrix4x4Array, index, index, 1);
        }
    }

    public void UpdateTRS(int index, Vector3 position, Quaternion rotation, Vector3 scale)
    {
        if (_prefabsCount > index)
        {
            var matrix = _matrix4x4Array[index];
            matrix.SetTRS(position,rotation, scale);
            _matrix4x4Array[index] = matrix;
            GPUInstancerAPI.UpdateVisibilityBufferWithMatrix4x4Array(prefabManager, prefab.prefabPrototype, _matrix4x4Array, index, index, 1);
        }
    }

    public void Remove(int count)
    {
		// Asking to remove more instances than exist removes all of them.
		if (count> _prefabsCount)
		{
			count = _prefabsCount;
		}
		RemoveMatrix4x4FromArray(count);
		// After trimming, the zeroed slots start at the new count, and this uploads those count
		// slots before lowering the drawn count. For example, with 10 instances and a count of 3,
		// slots 7 to 9 are zeroed and uploaded and 7 instances remain.
		GPUInstancerAPI.UpdateVisibilityBufferWithMatrix4x4Array(prefabManager, prefab.prefabPrototype, _matrix4x4Array,_prefabsCount, _prefabsCount, count);
		GPUInstancerAPI.SetInstanceCount(prefabManager, prefab.prefabPrototype, _prefabsCount);
    }

    void RemoveMatrix4x4FromArray(int instanceCount)
    {
		var currentPrefabsCount = _prefabsCount;
		_prefabsCount -= instanceCount;
		// Each cleared slot is set to the zero matrix.
		for (int i = _prefabsCount; i < currentPrefabsCount; i++)
		{
			_matrix4x4Array[i] = Matrix4x4.zero;
		}
	}

	public int prefabsCount => _prefabsCount;
}
