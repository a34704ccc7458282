/*
 * Tags an object with a resource type, set in the inspector and COW by default.
 */
using UnityEngine;

public class ResourceIcon : MonoBehaviour
{
    public ResourceType m_type = ResourceType.COW;

}
