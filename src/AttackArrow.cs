/*
 * Shows a scene pointer that turns horizontally toward the enemy start cell's mass center each
 * frame. Show activates it only when EnemyManager and its start cell both exist.
 */
using UnityEngine;

public class AttackArrow : MonoBehaviour
{
    static AttackArrow m_instance;

    void OnEnable()
    {
        m_instance = this;
    }

    void Start()
    {
        
    }

    void Update()
    {
        if (gameObject.activeSelf)
        {
            Vector3 targetPos = EnemyManager.instance.startCell.massCenter;
            // Matching the pointer's own height means it only rotates around Y.
            targetPos.y = transform.position.y;
            transform.LookAt(targetPos);
        }
    }

    public void Show()
    {
        if (EnemyManager.instance != null && EnemyManager.instance.startCell != null)
        {
            gameObject.SetActive(true);
        }
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public static AttackArrow instance
    {
        get
        {
            return m_instance;
        }
    }
}
