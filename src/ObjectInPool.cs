/*
 * Remembers its owning Pool so the object can hand itself back; Init must be called before
 * ReturnToPool.
 */
using UnityEngine;

public class ObjectInPool : MonoBehaviour
{
    private Pool m_pool;
    public void Init(Pool pool)
    {
        m_pool = pool;
    }

    public void ReturnToPool()
    {
        m_pool.ReturnToPool(gameObject);
    }
   
}
