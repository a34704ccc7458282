/*
 * Caches transform position and forward once per Game.FRAME, so repeated reads within a frame skip
 * the transform. After OnDestroy, the last cached values keep being returned.
 */
using UnityEngine;

public class CachedMonoBehaviour : MonoBehaviourWithID
{
    /// <summary>
    /// Frame stamp of the last refresh; -1 marks the cache as stale.
    /// </summary>
    private int m_cachedPositionUpdated = -1;

    protected Vector3 m_cachedPosition;

    private int m_cachedForwardUpdated = -1;
    protected Vector3 m_cachedForward;


    protected Vector3 m_cachedRight;

    protected bool m_destoyed = false;

    /// <summary>
    /// Makes the next position read fetch from the transform, even within the same frame.
    /// </summary>
    public void ResetCachedPositionUpdated()
    {
        m_cachedPositionUpdated = -1;
    }

    protected virtual void OnDestroy()
    {
        m_destoyed = true;
    }

    public virtual Vector3 position
    {
        get
        {
            if (m_cachedPositionUpdated != Game.FRAME && !m_destoyed)
            {
                m_cachedPositionUpdated = Game.FRAME;
                m_cachedPosition = transform.position;
            }
            return m_cachedPosition;
        }
        // Writing stamps the current frame, so reads in the same frame return this value without
        // touching the transform.
        set
        {
            m_cachedPositionUpdated = Game.FRAME;
            m_cachedPosition = value;
            transform.position = value;
        }
    }

    public Vector3 forward
    {
        get
        {
            if (m_cachedForwardUpdated != Game.FRAME && !m_destoyed)
            {
                m_cachedForwardUpdated = Game.FRAME;
                m_cachedForward = transform.forward;
            }
            return m_cachedForward;
        }
        set
        {
            m_cachedForward = value;
            transform.forward = m_cachedForward;
        }
    }

    public Vector3 right
    {
        get
        {

            // Not cached per frame: it is read from the transform on every call until destruction.
            if (!m_destoyed)
                m_cachedRight = transform.right;

            return m_cachedRight;
        }
    }

    public bool destoyed
    {
        get
        {
            return m_destoyed;
        }
    }


}
