/*
 * Deactivates its object whenever it is enabled outside December, by the local clock.
 */
using System;
using UnityEngine;

public class ChristmasTree : MonoBehaviour
{
    private void OnEnable()
    {
        if (DateTime.Now.Month != 12)
        {
            gameObject.SetActive(false);
        }
    }
}
