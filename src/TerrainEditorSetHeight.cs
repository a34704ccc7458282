/*
 * An empty component whose OnEnable has no body.
 */
using UnityEngine;

public class TerrainEditorSetHeight : MonoBehaviour
{
    private void OnEnable()
    {
    }
}
