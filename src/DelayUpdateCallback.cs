/*
 * Invokes a UnityEvent when a countdown run in Update expires, then either stops or restarts the
 * countdown from maxUpdateTime, depending on updateOnce.
 */
using UnityEngine;
using UnityEngine.Events;

public class DelayUpdateCallback : MonoBehaviour
{
    public bool needUpdate = true;
    public bool updateOnce = false;
    public float maxUpdateTime = 1;
    public float currUpdateTime = 0;
    public UnityEvent callback;
    private void Update()
    {
        if(needUpdate)
        {
            currUpdateTime -= Time.deltaTime;
            // With the default currUpdateTime of 0, this fires on the first frame that has a
            // nonzero deltaTime.
            if(currUpdateTime < 0)
            {
                callback?.Invoke();
                if (updateOnce)
                {
                    needUpdate = false;
                    return;
                }


                StartUpdate();
            }
        }
    }

    /// <summary>
    /// Resets the timer only after it has run out, so a call mid-countdown keeps the remaining
    /// time.
    /// </summary>
    public void StartUpdate()
    {
        if(currUpdateTime < 0)
        {
            currUpdateTime = maxUpdateTime;
        }

        needUpdate = true;
    }
}
