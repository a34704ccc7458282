/*
 * Removes GPU-instanced grass inside the listed colliders after a few frames' wait. The colliders
 * get time to reach their final physics state. The grass manager is, in order of preference, the
 * game's detail manager, the serialized one, or an object found by name. After the removal runs
 * once, the component, or its whole object, can remove itself.
 */
using GPUInstancer;
using System.Collections.Generic;
using UnityEngine;

public class GrassRemover : MonoBehaviour
{
    [SerializeField]
    protected List<Collider> m_grassRemovers = new List<Collider>();
    [SerializeField]
    private bool m_autoDestroy = true;
    [SerializeField]
    private bool m_destroyGameObject = false;

    [SerializeField]
    private int m_waitFrames = 3; // for physics update

    [SerializeField]
    private bool m_grassRemoved = false;

    [SerializeField]
    private GPUInstancerManager manager;


    public void Update()
    {
        if (!m_grassRemoved)
        {
            // Example: a value of 3 counts down to 2, 1 and 0, so removal happens in the fourth
            // Update.
            m_waitFrames--;
            if (m_waitFrames < 0)
            {
                // Set first, so removal runs only once even when auto-destroy is off.
                m_grassRemoved = true;

                // This local shadows the field, which is read below as this.manager.
                GPUInstancerManager manager;
                if (Game.instance)
                {
                    manager = Game.instance.detailManager;
                }
                else if (this.manager)
                {
                    manager = this.manager;

                }
                else
                {
                    manager = GameObject.Find("GPUI Detail Manager").GetComponent<GPUInstancerManager>();
                }
                foreach (Collider col in m_grassRemovers)
                {
                    GPUInstancerAPI.RemoveInstancesInsideCollider(manager, col, Consts.GRASS_REMOVE_OFFSET);
                }

                if (m_autoDestroy)
                {
                    if (m_destroyGameObject)
                    {
                        Destroy(gameObject);
                    }
                    else
                    {
                        // Only this component is removed, and the GameObject stays.
                        Destroy(this);
                    }
                }
            }
        }
    }
}
