/*
 * Standalone catapult driven by the left mouse button. A click starts a throw in which the arm
 * eases from 0 to m_maxAngle on z. When the throw ends, a stone is spawned and launched at the
 * map's mouse position, and the arm eases back while it reloads. Throw and reload progress each
 * run from 0 to 1 at their speed per second. The held stone is hidden from the throw until the
 * reload ends.
 */
using UnityEngine;

public class TowerCatapult : MonoBehaviour
{
    [Space(10)]
    [SerializeField]
    float m_maxAngle = 90;
    [SerializeField]
    Easings.Functions m_throwFunc = Easings.Functions.BounceEaseOut;
    [SerializeField]
    float m_throwSpeed = 1;
    [SerializeField]
    Easings.Functions m_reloadFunc = Easings.Functions.BounceEaseOut;
    [SerializeField]
    float m_reloadSpeed = 1;

    [Space(10)]
    [SerializeField]
    float m_time = 2f;
    [SerializeField]
    float m_speed = 10f;

    [SerializeField]
    private GameObject m_stonePref;
    [SerializeField]
    GameObject m_arm;
    [SerializeField]
    GameObject m_stone;

    Vector3 m_targetPos = Vector3.zero;

    /// <summary>
    /// Throw sets m_reloading when a throw finishes, so reloading follows throwing.
    /// </summary>
    bool m_throwing = false;
    bool m_reloading = false;

    float m_throwingTime = 0;
    float m_reloadingTime = 0;

    // Start is called before the first frame update
    void Start(){
        
    }

    private void OnDrawGizmos() {
        // Marks the last aim spot that Throw computed.
        Gizmos.DrawSphere(m_targetPos, 0.2f);
    }

    // Update is called once per frame
    void Update(){
        UpdateThrowing();
        UpdateReloading();
        
        if(Input.GetMouseButtonDown(0)){
            Attack();
        };
    }

    /// <summary>
    /// Both timers are reset; a click during a reload starts a throw while the reload still runs,
    /// and the reload then writes the arm angle last in each frame.
    /// </summary>
    public void Attack(){
        m_throwing = true;

        m_throwingTime = 0;
        m_reloadingTime = 0;
    }

    void UpdateThrowing(){
        if(m_throwing){
            // With m_throwSpeed at 1 the throw lasts one second; at 2 it lasts half a second.
            m_throwingTime += Time.deltaTime * m_throwSpeed;

            float angle = Easings.Interpolate(m_throwingTime, m_throwFunc);

            Vector3 euler = m_arm.transform.eulerAngles;
            euler.z = Mathf.Lerp(0, m_maxAngle, angle);
            m_arm.transform.eulerAngles = euler;

            if(m_throwingTime >= 1f){
                m_throwing = false;
                
                Throw();
            }
        }
    }

    void Throw(){
        m_stone.SetActive(false);

        m_reloading = true;
        // Stone
        GameObject stone = Instantiate(m_stonePref);
        stone.transform.position = m_stone.transform.position;

        Rigidbody rb = stone.GetComponent<Rigidbody>();

        // GetAimSpot returns the aim spot for a target with zero velocity and writes the flight
        // time into m_time.
        Vector3 targetPos = HandyFunctions.GetAimSpot(Map.instance.mousePosition, Vector3.zero, stone.transform.position, m_speed, out m_time);
        m_targetPos = targetPos;

        float dy = Map.instance.mousePosition.y - stone.transform.position.y;
        // force is the vector to use in addforce
        Vector3 force = targetPos - stone.transform.position;

        // Vertical speed that gives a rise of dy after m_time under gravity: vy = g·t/2 + dy/t, so
        // g = 9.81, t = 2 and dy = 0 give 9.81.
        float vy = m_time * -Physics.gravity.y / 2f + dy / m_time;
            
        // Horizontal speed is fixed at m_speed along the flat direction to the aim spot.
        force.y = 0;
        force.Normalize();
        force *= m_speed;

        force.y = vy;

        // The velocity is set directly, so the stone's mass plays no part.
        rb.velocity = force;
    }

    void UpdateReloading(){
        if(m_reloading){
            m_reloadingTime += Time.deltaTime * m_reloadSpeed;

            float angle = Easings.Interpolate(m_reloadingTime, m_reloadFunc);

            Vector3 euler = m_arm.transform.eulerAngles;
            // The arm goes from m_maxAngle back to 0 as the eased value goes from 0 to 1.
            euler.z = m_maxAngle - Mathf.Lerp(0, m_maxAngle, angle);
            m_arm.transform.eulerAngles = euler;

            if(m_reloadingTime >= 1f){
                m_reloading = false;

                m_stone.SetActive(true);
            }
        }
    }
}
