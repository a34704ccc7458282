/*
 * Trebuchet projectile. If its first trigger contact is an enemy or ground object, it damages
 * player agents in radius, with damage falling off linearly with distance. Any contact that gets
 * past the guard spawns a hit effect, destroys the shell, plays a sound and destroys nearby trees.
 */
using System.Collections.Generic;
using UnityEngine;

public class TrebuchetShell : Shell
{
    [SerializeField]
    float m_damageRadius = 3;
    [SerializeField]
    SimpleAudioEvent m_hitSFX;

    bool m_doDamage = false;

    private void OnTriggerEnter(Collider other){
        // Destroy is deferred, so more triggers can arrive first; the flag stops a second damage
        // pass.
        if(m_doDamage){
            return;
        }

        if(other.gameObject.CompareTag("enemy") || other.gameObject.CompareTag("ground")){
            m_doDamage = true;

            List<Agent> agents = Game.instance.GetAgentsInRadius2(transform.position, m_damageRadius, Factions.PLAYER, true, true, false);

            foreach(Agent agent in agents){
                float dist = Vector3.Distance(transform.position, agent.position);

                DamageData damage = new DamageData(null, m_damageDataSO);
                // Full damage at the centre, half at half the radius, none at the edge.
                damage.SetDamageModifier(1 - dist / m_damageRadius);

                agent.TakeDamage(damage);
            }
        }

        FXManager.instance.CreateFX(FX_TYPE.TROLL_HIT, transform.position);
        Destroy(gameObject);

        AudioEventsManager.instance.PlaySFXInWorld(transform.position, m_hitSFX);

        DestroyTrees(transform.position, m_damageRadius);
    }
}
