using UnityEngine;

public class RandomScale : MonoBehaviour
{
    public float scaleMin = 0.9f;
    public float scaleMax = 1.1f;
    // Start is called before the first frame update
    void Start()
    {
        // Multiplies the current scale, so a prefab at 2 becomes 1.8 to 2.2 with the default
        // range.
        float scale = Random.Range(scaleMin, scaleMax);
        transform.localScale *= scale;
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
