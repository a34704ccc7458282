/*
 * Scatters grass copies over a square of side m_size centred on this object, optionally on Start,
 * and draws that square as a gizmo when the object is selected.
 */
using UnityEngine;

public class WheetSpawner : MonoBehaviour {
    [SerializeField]
    bool m_spawnAtStart;
    [SerializeField]
    int m_grassDensity = 1;
    [SerializeField]
    float m_size = 100f;
    [SerializeField]
    GameObject m_grassPrefab;

    [SerializeField]
    bool m_ignoreYPos;

	void Start ()
    {
        if(m_spawnAtStart)
            Spawn();
	}

    public void Spawn()
    {
        // The number of attempts scales with area: m_size 100 and density 1 give 100 * 100 * 1 /
        // 100 = 100 attempts. Attempts that fail the height test place nothing.
        int count = (int)(m_size * m_size * m_grassDensity / 100f);
        for (int i = 0; i < count; i++)
        {
            Vector3 pos = new Vector3(Random.Range(-m_size / 2, m_size / 2), 0, Random.Range(-m_size / 2, m_size / 2));
            pos = transform.TransformPoint(pos);
            if (TerrainEditor.instance.terrain)
                pos.y = TerrainEditor.instance.terrain.SampleHeight(pos);

            // Keeps only points whose terrain height lies within 3.8 to 4.2 or 5.8 to 6.2, unless
            // m_ignoreYPos is set. With no terrain, y stays at the transformed local height.
            if ((pos.y > 3.8 && pos.y < 4.2) || (pos.y > 5.8 && pos.y < 6.2) || m_ignoreYPos)
            {
                var grass = Instantiate(m_grassPrefab, transform);
                float scale = Random.Range(0.9f, 1.0f);
                Vector3 scaleVec = new Vector3(scale, 1f, scale);
                float rot = Random.Range(0, 360);
                
                grass.transform.position = pos;
                grass.transform.localScale = scaleVec;
                grass.transform.localEulerAngles = new Vector3(0, rot, 0);
            }
        }
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.DrawWireCube(transform.position, new Vector3(m_size, 0.1f, m_size));
    }
}
