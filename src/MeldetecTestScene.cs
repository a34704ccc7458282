/*
 * Test behaviour that each frame computes an interpolation factor from the space and head-count
 * fields and logs it.
 */
using UnityEngine;

public class MeldetecTestScene : MonoBehaviour
{
    public float enemyDanger = 100f;
    public float playerDanger = 100f;

    public int space = 10;
    public int people = 5;
    public int maxPeopleCanCome = 2;

    public Transform A;
    public Transform B;

    void Start()
    {
        
    }

    void Update()
    {
        Vector3 dir = B.position - A.position;

        float danger_d = enemyDanger * 2f - playerDanger;
        float danger_mult = danger_d / playerDanger;

        int freeSpace = space - (people);
        int peopleOverBorder = Mathf.Max(0, freeSpace - maxPeopleCanCome);

        // With the defaults, freeSpace is 10 − 5 = 5, peopleOverBorder is max(0, 5 − 2) = 3, and
        // lerpT is 1 − 3/2 = −0.5. The value is not clamped to 0..1.
        float lerpT = 1f - ((float)peopleOverBorder / (float)maxPeopleCanCome);

        Debug.Log("lerp: " + lerpT);
    }
}
