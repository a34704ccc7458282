using UnityEngine;

public class SquadFiter : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // The mesh is hidden at runtime and serves only as an editor marker.
        GetComponent<MeshRenderer>().enabled = false;
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
