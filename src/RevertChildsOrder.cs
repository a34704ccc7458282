/*
 * Reverses the order of a transform's children. It snapshots them first, because moving siblings
 * shifts GetChild indices, then places child i at index count-1-i.
 */
using System.Collections.Generic;
using UnityEngine;

public class RevertChildsOrder : MonoBehaviour
{
    public void RevertOrder()
    {
        int children = transform.childCount;

        List<Transform> addedTransforms = new List<Transform>();

        for (int i = 0; i < children; ++i)
        {
            addedTransforms.Add(transform.GetChild(i));
        }

        for (int i = 0; i < children; ++i)
        {
            addedTransforms[i].SetSiblingIndex(children - 1 - i);
        }

    }
}
