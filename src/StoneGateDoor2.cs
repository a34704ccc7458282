/*
 * Drives the gate door through an Animator "opened" flag and reports it open or closed at once,
 * without waiting for the animation.
 */
using UnityEngine;

public class StoneGateDoor2 : GateDoor
{
    private Animator m_anim;


    void Start()
    {
        m_anim = GetComponent<Animator>();
    }


    public override void OpenDoor()
    {
        base.OpenDoor();
        OnOpened();
        m_anim.SetBool("opened", true);
    }


    public override void CloseDoor()
    {
        base.CloseDoor();
        OnClosed();
        m_anim.SetBool("opened", false);
    }
}
