/*
 * Runs the visuals of an enemy spawn point on a map cell. Init makes the sparkle and fog particles
 * emit from the cell's outside mesh and passes the cell to the crystal. HideCore drops the
 * crystal. HideFog stops every particle system and sets m_hiding, and Update then destroys the
 * object once the sparkle and fog systems have stopped.
 */
using UnityEngine;

public class EnemySpawnEffect : MonoBehaviour
{
    [SerializeField] private SpawnCrystal m_core;
    [SerializeField] private ParticleSystem m_sparklings;
    [SerializeField] private ParticleSystem m_sparklings2;
    [SerializeField] private ParticleSystem m_fog;

    bool m_hiding = false;

    private void Update()
    {
        // destroy this spawn
        if (m_hiding && m_sparklings.isStopped && m_fog.isStopped)
        {
            // Destroy takes effect at the end of the frame, so resetting m_hiding keeps later
            // Updates in this frame from calling it again.
            Destroy(this.gameObject);
            m_hiding = false;
        }
    }

    public void Init(MapCell cell)
    {
        // ShapeModule is a struct view onto the particle system, so assigning its mesh changes the
        // system itself.
        ParticleSystem.ShapeModule shape = this.m_sparklings.shape;
        shape.mesh = cell.outsideMesh;
        shape = this.m_fog.shape;
        shape.mesh = cell.outsideMesh;
        m_core.Init(cell);
    }

    public void HideCore()
    {
        m_core.Drop();
    }

    public void HideFog()
    {
        m_hiding = true; 
        m_sparklings.Stop(true);
        m_fog.Stop();
        m_sparklings2.Stop();
    }

    public void StopSparksTrail()
    {
        m_sparklings2.Stop();
    }

    public bool crystalDroped => m_core.droped;
}
