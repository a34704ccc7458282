/*
 * Resolves an arrow's first contact. It applies scaled damage and plays hit effects, then sticks
 * the arrow into the target, a building's current view or a ragdoll bone, or hides it when there
 * is nothing to stick to. Afterwards physics is removed, the trail and fire particles are detached
 * so they can linger, and BaseArrow's delayed destruction starts. FireArrow swaps the plain trail
 * for fire visuals and depends on the child paths it looks up.
 */
using UnityEngine;
using System.Collections.Generic;

public class Arrow : BaseArrow
{
    GameObject m_particles = null;

    /// <summary>
    /// Wall defences this arrow has already slipped past. Touching one of them again lets the arrow
    /// keep flying without registering a hit.
    /// </summary>
    private Dictionary<WallArrowDeffence, bool> m_failedDeffences = new Dictionary<WallArrowDeffence, bool>();

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // The particles are unparented on hit, so they are destroyed explicitly here.
        if(m_particles)
            Object.Destroy(m_particles);
    }

    public void FireArrow()
    {
        m_trail.enabled = false;

        m_particles = transform.Find("arrow_holder/fire").gameObject;
        m_particles.SetActive(true);

        m_trail = transform.Find("arrow_holder/fire_trail").GetComponent<TrailRenderer>();
        m_trail.gameObject.SetActive(true);
        
    }

    void OnTriggerEnter(Collider other)
    {
        OnArrowHit(other.gameObject);
    }

    protected virtual void OnCollisionEnter(Collision collision)
    {
        OnArrowHit(collision.gameObject);
    }

    void OnArrowHit(GameObject targetObject)
    {
        if (!m_dead)
        {
            // Marking the hit first makes later contacts ignored. The wall-defence branches reset
            // the flag so the arrow keeps flying.
            m_dead = true;

            bool needInParent = false;
            bool doDamage = true;

            AliveObject aliveObject = targetObject.GetComponentInParent<AliveObject>();
            bool enemy = false;

            if (targetObject.layer == Consts.LAYER_DEBRIS_INT || targetObject.layer == Consts.LAYER_FLOOR_INT)
                needInParent = true;

            bool inBaseBuilding = false;
            if(aliveObject != null)
            {
                if (FactionsHepler.IsEnemy(aliveObject.faction, m_faction))
                    enemy = true;

                if (aliveObject is SiegeBase)
                    needInParent = true;
                if(aliveObject is BaseBuilding)
                {
                    needInParent = true;
                    inBaseBuilding = true;
                }
            }

            if (targetObject.layer == Consts.LAYER_BUILDINGS_COLLISIONS_INT)
            {
                WallArrowDeffence deffence = targetObject.GetComponent<WallArrowDeffence>();
                if(deffence)
                {
                    if (m_failedDeffences.ContainsKey(deffence))
                    {
                        m_dead = false;
                        return;
                    }

                    // A new wall defence lets the arrow through about half the time. The pass is
                    // remembered, so that defence never stops this arrow later.
                    if(Random.value > 0.5f)
                    {
                        m_dead = false;
                        m_failedDeffences.Add(deffence, true);
                        return;
                    }
                }

                needInParent = true;
                // Hits on a building collider damage only enemies of the arrow's faction.
                doDamage = enemy;
            }
                
            //show hit fx
            if(m_needHitFX)
                FXManager.instance.CreateFX(FX_TYPE.ARROW_STRIKE_ARROW_HIT, transform.TransformPoint(0f, 0.19f, 0f));

            //do damage
            if(doDamage && aliveObject != null)
            {
                // Damage direction is the normalized horizontal velocity; for example, velocity
                // (3, -2, 4) becomes (0.6, 0, 0.8).
                Vector3 arrowDir = m_rigidBody.velocity;
                arrowDir.y = 0f;
                arrowDir.Normalize();
                m_damageData.SetDamageDirrection(arrowDir);
                m_damageData.SetPosition(position);
                aliveObject.TakeDamage(m_damageData);
                m_attacker.OnArrowDoDamage(aliveObject);
            }

            //attach arrow
            bool needDestroyModels = false;
            if (needInParent)
            {
                if (inBaseBuilding)
                {
                    // Building hits parent the arrow under the building's current view rather than
                    // the collider that was hit.
                    transform.parent = (aliveObject as BaseBuilding).currentView.transform;
                }
                else
                {
                    transform.parent = targetObject.transform;
                }

                if (targetObject.layer == Consts.LAYER_FLOOR_INT)
                {
                    AudioEventsManager.instance.arrowHitEarth.Play(m_audioSource);
                }
            }
            else
            {
                // Arrows with nothing to stick to are hidden rather than left floating.
                needDestroyModels = true;
            }

            //if target is an agent(not always the enemy)
            if (targetObject.tag == "enemy" && aliveObject != null && aliveObject.dead)
            {
                //search for rag doll
                Ragdoll ragdoll = ((BaseAgent)aliveObject).ragdoll;
                if (ragdoll)
                {
                    // On a dead enemy agent, the arrow is parented to the nearest ragdoll body and
                    // moved 0.15 units toward it. It then stays visible even if it was going to be
                    // hidden.
                    Rigidbody rigidbody = ragdoll.GetClosestBody(transform.position);
                    if (rigidbody)
                    {
                        needDestroyModels = false;

                        Vector3 dif = rigidbody.transform.position - transform.position;
                        transform.position += dif.normalized * 0.15f;
                        transform.parent = rigidbody.transform;
                    }
                }
            }

            if (needDestroyModels)
            {
                for (int i = 0; i < m_meshes.Length; ++i)
                {
                    m_meshes[i].enabled = false;
                }
            }

            // Removing the Rigidbody and collider freezes the arrow in place and prevents further
            // contacts.
            Destroy(m_rigidBody);
            Destroy(m_collider);

            m_trail.transform.parent = null;
            if(m_particles)
            {
                m_particles.transform.parent = null;
            }

            // Restores the rotation saved in the last FixedUpdate before the hit, undoing any turn
            // from the collision response.
            transform.eulerAngles = m_prevEulers;

            m_trail.emitting = false;
            // Starts BaseArrow's m_life countdown; when it runs out, Update destroys the object.
            m_inDestroy = true;

            Game.instance.RemoveArrow(this);
        }
    }

    public void ArrowStrikeArrow()
    {
        m_needHitFX = true;
    }
}
