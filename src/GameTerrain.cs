/*
 * An empty MonoBehaviour whose Start and Update do nothing.
 */
using Drawing;
using TMPro;
using UnityEngine;
using UnityEngine.LowLevel;

public class GameTerrain : MonoBehaviour
{
    void Start()
    {

    }

    void Update()
    {
    }
}
