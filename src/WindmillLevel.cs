/*
 * Marks a windmill's building level and exposes its rotor object, assigned in the inspector.
 */
using UnityEngine;

public class WindmillLevel : BuildingLevel
{
    [SerializeField, Space(10f)] GameObject m_rotor;

    public GameObject rotor { get { return m_rotor; } }
}
