/*
 * Raises or lowers the ResourceManager limit for each configured resource by its count times a
 * multiplier. Subclasses decide when, and with which multiplier.
 */
using System.Collections.Generic;
using UnityEngine;

public class MaxResourcesModifier : MonoBehaviour
{
    [SerializeField]
    private List<ResourceData> m_resource = new List<ResourceData>();
    
    protected virtual void OnEnable() {}

    protected virtual void OnDisable() {}

    protected void AddResource(float mult)
    {
        foreach(var resource in m_resource)
        {
            // A count of 50 with multiplier 0.5 raises that limit by 25.
            ResourceManager.instance.AddResourceLimit(resource.type, resource.count * mult);
        }
    }

    protected void RemoveResource(float mult)
    {
        foreach(var resource in m_resource)
        {
            ResourceManager.instance.RemoveResourceLimit(resource.type, resource.count * mult);
        }
    }

    [System.Serializable]
    public class ResourceData
    {
        public ResourceType type;
        public float count;
    }
}
