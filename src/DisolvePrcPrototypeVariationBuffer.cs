/*
 * At start, registers a float variation buffer under one shared name for every prefab prototype in
 * the list, but only when the assigned prefab manager exists and is active and enabled.
 */
using GPUInstancer;
using System.Collections.Generic;
using UnityEngine;

public class DisolvePrcPrototypeVariationBuffer : MonoBehaviour {

	public List<GPUInstancerPrefab> prefabList;
	public GPUInstancerPrefabManager prefabManager;

	private string bufferName = "disolvePrcBuffer";

	void Start () {
		if (prefabManager != null && prefabManager.isActiveAndEnabled) {
			foreach (GPUInstancerPrefab prefab in prefabList) {
				GPUInstancerAPI.DefinePrototypeVariationBuffer<float> (prefabManager, prefab.prefabPrototype, bufferName);
			}
		}
	}
}
