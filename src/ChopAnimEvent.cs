/*
 * Sets a flag when the Chop animation event fires; nothing here resets it.
 */
using UnityEngine;

public class ChopAnimEvent : MonoBehaviour
{
    public bool m_chop;

    public void Chop()
    {
        m_chop = true;
    }
}
