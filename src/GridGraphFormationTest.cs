using UnityEngine;

public class GridGraphFormationTest : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // R restores normal speed and T halves it, slowing everything driven by Time.deltaTime.
        if(Input.GetKeyDown(KeyCode.R))
        {
            Time.timeScale = 1;
        }

        if (Input.GetKeyDown(KeyCode.T))
        {
            Time.timeScale = 0.5f;
        }
    }
}
