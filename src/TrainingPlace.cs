/*
 * Holds training spot data read from the object's transform: a serialized combat type and target,
 * plus a free flag that starts true and is set by callers.
 */
using UnityEngine;

public class TrainingPlace : MonoBehaviour
{
    [SerializeField]
    private CombatType m_placeType;

    [SerializeField]
    private TrainingTarget m_target;



    private void OnDrawGizmos()
    {
    }

    public bool free
    {
        get
        {
            return m_free;
        }
        set
        {
            m_free = value;
        }
    }

    private bool m_free = true;

    public CombatType type
    {
        get
        {
            return m_placeType;
        }
    }

    public Vector3 position
    {
        get
        {
            return transform.position;
        }
    }

    public Vector3 direction
    {
        get
        {
            return transform.forward;
        }
    }

    public AliveObject trainingTarget
    {
        get
        {
            // Returns the serialized TrainingTarget through the AliveObject type.
            return m_target;
        }
    }
}
