/*
 * Relays an AttackEnd animation event to the linked BatteringRam.
 */
using UnityEngine;

public class BatteringRamAnim : MonoBehaviour
{
    public BatteringRam m_ram;

    void Start()
    {

    }

    void Update()
    {

    }

    public void AttackEnd()
    {
        m_ram.AttackEnd();
    }
}
