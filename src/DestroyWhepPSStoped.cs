/*
 * Destroys its GameObject on the first frame in which every listed particle system reports
 * stopped; an empty list destroys it on the first Update.
 */
using System.Collections.Generic;
using UnityEngine;

public class DestroyWhepPSStoped : MonoBehaviour
{
    public List<ParticleSystem> m_particles;
    bool canBeDestroyed;

    void Update()
    {
        canBeDestroyed = true;

        foreach (ParticleSystem ps in m_particles)
        { 
            if(!ps.isStopped)
            {
                canBeDestroyed = false;
                break;
            }
        }

        if (canBeDestroyed)
            Destroy(gameObject);
    }
}
