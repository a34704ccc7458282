/*
 * Plays a completion flash on a building: Init spawns the FX and records each child renderer's
 * shared material, and Update raises _BlendIntensity from 0 to 1 over 0.4 seconds, lowers it back,
 * then restores materials and removes this component.
 */
using System.Collections.Generic;
using UnityEngine;

public class BuildingCompleteBlink : MonoBehaviour {
    private const float BLINK_TIME = 0.4f;
    private float time = 0;
    private int state = 0;
    private Dictionary<MeshRenderer, Material> originalMaterials = new Dictionary<MeshRenderer, Material>();

    public void Init(Transform tr) {
        FXManager.instance.CreateBuildingCompletedFX(tr);
        var childs = tr.GetComponentsInChildren<MeshRenderer>();
        foreach (var child in childs) {
            if (child.tag == "character_wall_position") {
                continue;
            }
            // Add throws on a key already present, so a second Init needs ResetElements first.
            originalMaterials.Add(child, child.sharedMaterial);
        }
    }

    void Update() {
        if (state == 0) {
            time += Time.deltaTime;
            if (time > BLINK_TIME) {
                state = 1;
            }
        } else if (state == 1) {
            time -= Time.deltaTime;
            if (time < 0) {
                foreach (var pair in originalMaterials) {
                    if (pair.Key == null) {
                        continue;
                    }
                    // A renderer under a BuildingProcessStep gets that step's original material
                    // instead of the one recorded here.
                    var step = pair.Key.transform.GetComponentInParent<BuildingProcessStep>();
                    if (step != null) {
                        pair.Key.sharedMaterial = step.GetOriginalMaterial(pair.Key);
                    } else {
                        pair.Key.sharedMaterial = pair.Value;
                    }
                }
                Destroy(this);
                return;
            }
        }
        // Clamps so the overshoot past 0.4 never pushes the intensity above 1 or below 0.
        time = (time > BLINK_TIME) ? BLINK_TIME : time;
        time = (time < 0) ? 0 : time;
        foreach (var pair in originalMaterials) {
            if (pair.Key == null) {
                continue;
            }
            // Using material gives each renderer its own copy; for example time 0.2 writes 0.5.
            pair.Key.material.SetFloat("_BlendIntensity", time / BLINK_TIME);
        }
    }

    public void ResetElements() {
        time = 0;
        state = 0;
        originalMaterials.Clear();
    }
}
