/*
 * Controls the crystal at an enemy spawn. Init stores the cell and starts the idle animation at a
 * random point. Drop sets a random delay under one second; afterwards FixedUpdate lifts the
 * crystal m_flyHeight above where it started, makes the body non-kinematic and gives it a downward
 * impulse. When it hits a collider tagged ground, or falls below the cell's height, it spawns a
 * burst, stops the sparks trail and deactivates itself, which droped reports.
 */
using UnityEngine;

public class SpawnCrystal : MonoBehaviour
{
    [SerializeField] private GameObject m_destroyParticleSystem;
    [SerializeField] private Animator m_crystalAnim;
    [SerializeField] private EnemySpawnEffect m_enemySpawnEffect;
    
    private float m_flyUpSpeed = 5f;
    private float m_flyHeight = 3f;
    
    private Rigidbody m_rig;
    private MapCell m_cell;

    bool m_updateFlyUp = false;
    float m_startY;
    float m_flyOffset;
    private void Start()
    {
        m_rig = GetComponent<Rigidbody>();
    }

    private void Update()
    {
        if (transform.position.y < m_cell.height)
        {
            Destroy();
        }
    }

    private void FixedUpdate()
    {
        if (m_updateFlyUp)
        {
            // m_flyOffset is a countdown: a value of 0.4 from Drop means about 0.4 s of fixed
            // steps before the crystal rises. Inside FixedUpdate, Time.deltaTime returns the fixed
            // step.
            m_flyOffset -= Time.deltaTime;
            if (m_flyOffset <= 0)
            {
                if (m_crystalAnim.enabled)
                {
                    // The animator is switched off so it no longer drives the transform while the
                    // crystal is moved by code and physics.
                    m_crystalAnim.enabled = false;
                }
                transform.position += Vector3.up * m_flyUpSpeed * Time.deltaTime;
                // At speed 5 and height 3, the rise lasts about 0.6 s.
                if (transform.position.y >= m_startY + m_flyHeight)
                {
                    m_updateFlyUp = false;
                    m_rig.isKinematic = false;
                    // The impulse of -20 on y throws the crystal down once gravity takes over.
                    m_rig.AddForce(new Vector3(0, -20, 0), ForceMode.Impulse);
                }
            }
        }
    }
    public void Init(MapCell cell)
    {
        m_cell = cell;
        // A random normalized start time on layer 0 keeps crystals on different spawns out of
        // step.
        m_crystalAnim.Play(0, -1, Random.value);
    }

    public void Drop()
    {
        m_updateFlyUp = true;
        m_startY = transform.position.y;
        m_flyOffset = Random.value;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "ground")
        {
            Destroy();
        }
    }

    void Destroy()
    {
        GameObject p = Instantiate(m_destroyParticleSystem);
        p.transform.position = transform.position + Vector3.up * 0.1f;
        m_enemySpawnEffect.StopSparksTrail();
        // The object is deactivated rather than destroyed, and droped checks exactly this.
        gameObject.SetActive(false);
    }

    public bool droped => !gameObject.activeSelf; 
}
