using UnityEngine;

/// <summary>
/// Scene holder of materials shared by many objects: the see-through material of a building
/// under construction and the placement ghost.
/// </summary>
public class MaterialManager : MonoBehaviour
{
    [SerializeField] private Material m_buildingProcessStep;
    [SerializeField] private Material m_ghost;

    private static MaterialManager m_instance;
    public static MaterialManager instance { get { return m_instance; } }

    public Material buildingProcessStep { get { return m_buildingProcessStep; } }
    public Material ghost { get { return m_ghost; } }

    private void Awake()
    {
        m_instance = this;
    }
}
