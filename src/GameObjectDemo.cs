/*
 * Keeps exactly one randomly chosen child active at a time: on start, on each Space press, and
 * every maxTime seconds when changeByTime is on.
 */
using UnityEngine;

public class GameObjectDemo : MonoBehaviour
{
    private float currentTime = 1;
    public float maxTime = 1;

    public bool changeByTime = false;

    // Start is called before the first frame update
    void Start()
    {
        ShowRandomElement();
    }

    private void ShowRandomElement()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(false) ;
        }

        // Integer Random.Range excludes its maximum, so the index falls between 0 and childCount -
        // 1.
        int choosenChild = Random.Range(0, transform.childCount);
        transform.GetChild(choosenChild).gameObject.SetActive(true);
    }

    // Update is called once per frame
    void Update()
    {
        if(Input.GetKeyDown(KeyCode.Space))
        {
            ShowRandomElement();
        }

        if(changeByTime)
        {
            currentTime -= Time.deltaTime;

            if (currentTime < 0)
            {
                ShowRandomElement();
                // The countdown restarts after each switch. Because currentTime starts at 1, the
                // first timed change comes after one second whatever maxTime is.
                currentTime = maxTime;
            }
        }
       

    }
}
