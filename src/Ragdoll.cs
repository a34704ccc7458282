/*
 * Turns an animated character into a physics ragdoll. Init poses it at a chosen animation time
 * with kinematic bodies. Update waits until its second call, then makes the bodies dynamic, pushes
 * them using the stored damage and removes the Animator. A five-second timer starts a dissolve
 * during its last second and, if m_destroyWhenZeroTime is set, destroys the object when it runs
 * out. Init must run before the first Update or FixedUpdate, because both use the arrays it fills.
 */
using System.Collections.Generic;
using UnityEngine;
public class Ragdoll : MonoBehaviour
{
    Animator m_anim;
    float m_time = 5;
    Rigidbody[] m_bodies;
    bool m_enabled;
    /// <summary>
    /// Decremented at the end of each Update. Physics starts once it is at or below 0, which with a
    /// start value of 1 is the second Update.
    /// </summary>
    int frames = 1;

    public bool m_destroyWhenZeroTime = true;
    public DamageData m_damageData;

    SkinnedMeshRenderer[] m_meshes;
    bool disolveStarted;

    /// <summary>
    /// These bodies are detached when physics starts, so they are destroyed separately in OnDestroy
    /// instead of along with this object.
    /// </summary>
    public List<Rigidbody> m_bodiesToResetParrent = new List<Rigidbody>();

    public bool m_useAntiGravity;
    [Range(0, 1)]
    public float m_antiGravity;
    Material m_materialCopy;
    bool m_inited;

    // Start is called before the first frame update
    void Start()
    {
    }

    public void Init(DamageData damageData, string animationName, float time, float scale)
    {
        if (m_inited)
        {
            return;
        }
        transform.localScale = new Vector3(scale, scale, scale);

        m_anim = GetComponent<Animator>();
        // The time is normalized, so 0.5 poses the character halfway through the state.
        m_anim.Play(animationName, 0, time);
        m_damageData = damageData;
        m_bodies = GetComponentsInChildren<Rigidbody>();
        foreach (var item in m_bodies)
        {
            // Kinematic bodies follow the animated bones until physics is switched on.
            item.isKinematic = true;
            item.interpolation = RigidbodyInterpolation.Interpolate;
        }

        m_meshes = GetComponentsInChildren<SkinnedMeshRenderer>();
    }


    private void OnDestroy()
    {
        if (m_materialCopy)
        {
            // The dissolve material is created with new Material, so it has to be destroyed by
            // hand.
            Destroy(m_materialCopy);
        }

        foreach (var body in m_bodiesToResetParrent)
        {
            if (body != null)
            {
                Destroy(body.gameObject);
            }
        }
        m_bodiesToResetParrent.Clear();
    }

    
    private void FixedUpdate()
    {
        if (m_useAntiGravity)
        {
            foreach (var body in m_bodies)
            {
                // A velocity change of minus gravity times m_antiGravity each step cancels that
                // share of gravity regardless of mass. At 1 the bodies float, and at 0.5 they fall
                // at half the rate.
                body.AddForce(-Physics.gravity* m_antiGravity * Time.fixedDeltaTime, ForceMode.VelocityChange);
            }
        }
    }

    void Update()
    {
        m_time -= Time.deltaTime;
        if (m_destroyWhenZeroTime && m_time < 0)
        {
            Destroy(gameObject);
            return;
        }

        if (m_time < 1 && !disolveStarted)
        {
            disolveStarted = true;
            // One copy of the first mesh's material goes into every slot of every mesh, so all
            // parts dissolve from the same start time.
            m_materialCopy = new Material(m_meshes[0].material);
            m_materialCopy.SetFloat("_Hide", 1);
            m_materialCopy.SetFloat("_TimeOffset", Time.timeSinceLevelLoad);
            foreach (var item in m_meshes)
            {
                var arr = new Material[item.sharedMaterials.Length];
                for (int i = 0; i < arr.Length; i++)
                {
                    arr[i] = m_materialCopy;
                }
                item.sharedMaterials = arr;
            }
        }

        if (frames <= 0 && !m_enabled)
        {
            m_enabled = true;
            foreach (var item in m_bodies)
            {
                item.isKinematic = false;
            }

            if (m_damageData != null)
            {
                if (m_damageData.ragdollPushAsExplotion == true)
                {

                    foreach (var body in m_bodies)
                    {
                        // Every body is pushed as if by an explosion at the hit position. In the
                        // other case, only the body nearest the hit gets an impulse.
                        body.AddExplosionForce(m_damageData.ragdollPushForce, m_damageData.position, m_damageData.ragdollExplotionRadius, 1, ForceMode.Impulse);
                    }
                }
                else
                {
                    AddLastHitForce();
                }

                foreach (var item in m_bodiesToResetParrent)
                {
                    // Unparented parts get a small explosion push with a 1.5 unit radius.
                    item.transform.parent = null;
                    item.AddExplosionForce(m_damageData.ragdollPushForce, m_damageData.position, 1.5f, 0.05f, ForceMode.Impulse);
                }
            }
            

            // Removing the Animator stops it from overriding the bones that are now dynamic.
            Destroy(m_anim);
        }

        frames--;
    }

    public void AddLastHitForce()
    {
        var closestBody = GetClosestBody(m_damageData.position);
        if (closestBody != null)
        {
            closestBody.AddForceAtPosition(m_damageData.damageDir * m_damageData.ragdollPushForce, m_damageData.position, ForceMode.Impulse);
        }
    }

    public Rigidbody GetClosestBody(Vector3 position)
    {
        Rigidbody closestRB = null;
        // -1 marks that no body has been measured yet, and with no bodies the result is null.
        float closestDistance = -1;
        foreach (var rb in m_bodies)
        {
            var distance = Vector3.Distance(rb.position, position);
            if (closestDistance == -1 || distance < closestDistance)
            {
                
                closestRB = rb;
                closestDistance = distance;
            }
        }
        return closestRB;
    }
}
