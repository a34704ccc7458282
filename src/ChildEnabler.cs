/*
 * Activates each inactive direct child after a delay, then removes itself. With waitFrames 2, the
 * decrement reaches -1 on the third Update.
 */
using UnityEngine;

public class ChildEnabler : MonoBehaviour
{
    public int waitFrames = 2;

    void Start()
    {
        
    }

    void Update()
    {
        waitFrames--;
        if (waitFrames < 0)
        {
            EnableChilds();
            Destroy(this);
        }
    }

    private void EnableChilds()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform t = transform.GetChild(i);
            if (!t.gameObject.activeSelf)
            {
                t.gameObject.SetActive(true);
            }
        }
    }
}
