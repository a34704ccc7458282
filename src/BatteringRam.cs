/*
 * Starts the ram's attack animation by setting the animator's attack bool; AttackEnd has no body.
 */
using UnityEngine;

public class BatteringRam : MonoBehaviour
{
    public Animator m_anim;

    void Start()
    {

    }

    void Update()
    {

    }

    public void AttackEnd()
    {

    }

    public void StartAttack()
    {
        m_anim.SetBool("attack", true);
    }
}
