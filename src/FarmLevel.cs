/*
 * Marks a farm's building level and exposes two references set in the inspector: the farm's
 * Animator and its gate object.
 */
using UnityEngine;

public class FarmLevel : BuildingLevel
{
    [SerializeField, Space(10f)] Animator m_anim;
    [SerializeField] private GameObject m_gate;


    public Animator anim { get { return m_anim; } }
    public GameObject gate { get { return m_gate; } }
}
