/*
 * Treasury building that adds nothing to BaseBuilding's enable, save-apply and load steps; each
 * override only calls the base.
 */
using UnityEngine;

public class Treasury : BaseBuilding
{
    public override void OnEnable()
    {
        base.OnEnable();
    }

    public override void ApplySaveData(BuildingSave save)
    {
        base.ApplySaveData(save);
    }

    public override void Load(BuildingSave save)
    {
        base.Load(save);

    }
}

[System.Serializable]
public class TreasurySave : BuildingSave
{
    public int m_taxType;
}
