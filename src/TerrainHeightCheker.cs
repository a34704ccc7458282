using UnityEngine;

public class TerrainHeightCheker : MonoBehaviour
{
    public float height;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if (Terrain.activeTerrain)
        {
            // Each frame, the object is snapped to the active terrain's surface height under its
            // XZ position.
            height = Terrain.activeTerrain.SampleHeight(transform.position);
            transform.position = new Vector3(transform.position.x, height, transform.position.z);
        }
    }
}
