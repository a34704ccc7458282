/*
 * Scales the local position of each direct child by val: with val 2, a child at (1, 0, 3) moves to
 * (2, 0, 6).
 */
using System.Collections.Generic;
using UnityEngine;

public class MultiplyChildPos : MonoBehaviour
{
    public float val = 1;
    public void MulPos()
    {
        int cnt = transform.childCount;
        List<Transform> children = new List<Transform>();
        for(int i = 0; i < cnt; i++)
        {
            var child = transform.GetChild(i);
            child.localPosition = new Vector3(child.localPosition.x * val, child.localPosition.y * val, child.localPosition.z * val);
        }
    }
}
