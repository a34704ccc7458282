/*
 * Shrinks the object from its scale at Start down to zero as LerpScale's argument goes from 0 to
 * 1.
 */
using UnityEngine;

public class StoneMask : MonoBehaviour
{
    private Vector3 m_originalScale;
    private void Start()
    {
        m_originalScale = transform.localScale;
    }
    public void LerpScale(float l)
    {
        transform.localScale = Vector3.Lerp(m_originalScale, Vector3.zero, l);
    }
}
