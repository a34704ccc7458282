/*
 * Serializable save record that adds the two integer fields A and B to ResourceSave.
 */
using System;
using UnityEngine;

[System.Serializable]
public class TerrainSlopeSave : ResourceSave
{    
    public int A, B;
}
