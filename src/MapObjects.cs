/*
 * Loads every stone prefab from the "stones" resources folder at start and hands out new random
 * instances through a static instance set in Start.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;
using Random = UnityEngine.Random;

public class MapObjects : MonoBehaviour
{
    static MapObjects m_instance;
    List<GameObject> m_stonesPref = new List<GameObject>();

    void Start()
    {
        // The static instance stays null until this Start has run.
        m_instance = this;
        m_stonesPref = new List<GameObject>(Resources.LoadAll<GameObject>("stones"));
    }

    public GameObject GetRandomStone()
    {
        return Instantiate(m_stonesPref[Random.Range(0, m_stonesPref.Count)]);
    }

    public static MapObjects instance
    {
        get { return m_instance; }
    }
}
