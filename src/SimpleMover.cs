/*
 * Moves the object back and forth along world X by distance, easing toward each end and reversing
 * when it is within 0.2 units.
 */
using UnityEngine;

public class SimpleMover : MonoBehaviour
{
    public float distance = 7.0f;
    private Vector3 startPos;
    private Vector3 endPos;
    private bool flag = true;

    void Start()
    {
        startPos = transform.position;
        endPos = startPos + new Vector3(distance, 0.0f, 0.0f);
    }

    // Update is called once per frame
    void Update()
    {
        Vector3 targetRot;
        if (flag)
        {
            targetRot = endPos - transform.position;
        }
        else
        {
            targetRot = startPos - transform.position;
        }

        // Moving by the remaining offset times deltaTime covers a fixed fraction of the gap per
        // second, so speed slows near each end.
        transform.position += targetRot * Time.deltaTime;

        if (targetRot.magnitude < 0.2f)
        {
            // Switches target once within 0.2 units, e.g. at x = 6.85 of 7.
            flag = !flag;
        }
    }
}
