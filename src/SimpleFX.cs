/*
 * Winds down the effect's child particle systems. Each one stops looping and is detached from the
 * hierarchy, so destroying this object afterwards does not take them with it.
 */
using UnityEngine;

public class SimpleFX : MonoBehaviour
{
    public FX_TYPE m_fxType;

    public void StopAllParticles()
    {
        ParticleSystem[] systems = GetComponentsInChildren<ParticleSystem>();

        foreach (ParticleSystem system in systems)
        {
            ParticleSystem.MainModule settings = system.main;
            settings.loop = false;
            system.transform.parent = null;
        }
    }
}
