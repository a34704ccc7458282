using UnityEngine;
using Pathfinding;

public class BlockerTest : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // Blocks the node once at Start; later moves don't update it. Needs a SingleNodeBlocker on
        // this object.
        GetComponent<SingleNodeBlocker>().BlockAtCurrentPosition();
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
