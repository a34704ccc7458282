/*
 * Base view for wall segments: holds inspector-set references and sizes behind read-only
 * properties, plus the BaseWallSegment passed to SetWall. UpdateSize is empty here; subclasses
 * override it to rebuild geometry from that segment.
 */
using UnityEngine;

public class WallView : MonoBehaviour
{
    [SerializeField] protected Transform m_physics;
    [SerializeField] protected Transform m_wallParts;
    [SerializeField] protected GameObject m_arrowsDeffence1;
    [SerializeField] protected GameObject m_arrowsDeffence2;

    [Space(10)]
    [SerializeField] protected float m_wallWidth = 1f;
    [SerializeField] protected float m_wallHeight = 3f;
    [SerializeField] protected float m_woodWallOffsetX = -0.816f;
    [Space(10)]
    [SerializeField] private GameObject m_graphObstacleCollider;

    protected BaseWallSegment m_wall;
    /// <summary>
    /// Side sign shared with subclasses, which set it to +1 or -1 before placing side pieces.
    /// </summary>
    protected float m_mainMul = 1;

    public Transform physics { get { return m_physics; } }
    public Transform wallParts { get { return m_wallParts; } }
    public GameObject arrowsDeffence1 { get { return m_arrowsDeffence1; } }
    public GameObject arrowsDeffence2 { get { return m_arrowsDeffence2; } }
    public float wallWidth { get { return m_wallWidth; } }
    public float wallHeight { get { return m_wallHeight; } }
    public GameObject graphObstacleCollider { get { return m_graphObstacleCollider; } }

    void Start()
    {
    }

    public virtual void UpdateSize()
    {
    }

    public void SetWall(BaseWallSegment wall)
    {
        m_wall = wall;
    }
}
