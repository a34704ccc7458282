/*
 * Turns the object upside down about Z at start, and when an animation event calls
 * EnableRigidBodies it hands the listed bodies over to physics.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharacterJointTest : MonoBehaviour
{
    public Animator anim;
    public List<Rigidbody> m_bodies = new List<Rigidbody>();

    void Start()
    {
        transform.localEulerAngles = new Vector3(0, 0, -180);
    }
    
    // Update is called once per frame
    void Update()
    {
        
    }

    public void EnableRigidBodies() //event by animation
    {
        // The Animator is switched off before the bodies become non-kinematic, so it no longer
        // drives the transforms the physics now moves.
        anim.enabled = false;
        foreach(Rigidbody body in m_bodies)
        {
            body.isKinematic = false;
        }
    }
}
