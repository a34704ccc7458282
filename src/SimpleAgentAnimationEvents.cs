/*
 * Receives animation events on a model child and forwards them to the Agent on its parent. A debug
 * toggle can force the animator's shield_blend value on every frame.
 */
using UnityEngine;

public class SimpleAgentAnimationEvents : MonoBehaviour
{
    public bool m_fakeShieldBlend = false;
    [Range(0, 1)]
    public float m_fakeBlend = 0;

    Agent m_agent;

    Animator m_anim;

    // Start is called before the first frame update
    void Start(){
        if(transform.parent){
            m_agent = transform.parent.GetComponent<Agent>();
        }

        m_anim = GetComponent<Animator>();
    }

    public void EndMeleeAttack(){
        // When the object has no parent, m_agent stays null and these events do nothing.
        m_agent?.StopAttack();
    }

    public void DoMeleeDamage(){
        m_agent?.DoMeleeDamage();
    }

    public void CreateRagdollParts(){
    }

    public void EndRangeAttack(){
        m_agent?.StopAttack();
    }

    // animaiton event
    public void DoRangeAttack(){
        m_agent?.DoRangeAttack();
    }

    private void Update() {
        if(m_fakeShieldBlend){
            m_anim?.SetFloat("shield_blend", m_fakeBlend);
        }
    }
}
