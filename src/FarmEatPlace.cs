/*
 * Marks a feeding spot: its stand position, a unit direction from that spot toward the food
 * object, and a public isFree flag.
 */
using UnityEngine;

public class FarmEatPlace : MonoBehaviour
{
    [SerializeField] private GameObject m_place;
    [SerializeField] private GameObject m_eat;

    public bool isFree = true;

    private void OnDrawGizmos()
    {
    }

    public Vector3 GetPosition()
    {
        return m_place.transform.position;
    }

    public Vector3 GetDirection()
    {
        return (m_eat.transform.position - m_place.transform.position).normalized;
    }
}
