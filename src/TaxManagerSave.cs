/*
 * Serializable save record holding a single tax type as an integer.
 */
using UnityEngine;
using System;

[Serializable]
public class TaxManagerSave
{
    public int m_taxType;
}
