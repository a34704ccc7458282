/*
 * Spawns a GPU-instanced crowd model as a child of an AIPath agent and keeps its animation blend
 * matched to the agent's speed. CreateModel takes the prototype at index m_prototypeType from the
 * scene's crowd manager, instantiates its prefab and registers the instance. It then initialises
 * the AgentAnimator, which Start needs ready before the first Update uses it.
 */
using UnityEngine;
using GPUInstancer.CrowdAnimations;
using GPUInstancer;
using Pathfinding;


public class GPUISimpleRunStand : MonoBehaviour
{
    GPUICrowdManager m_gpuiCrowdManager;
    int m_prototypeType;
    AgentAnimator m_animator;
    AIPath m_aiPath;

    // Start is called before the first frame update
    void Start()
    {
        m_aiPath = GetComponent<AIPath>();

        CreateModel();

        m_animator.PlayRunAnim(1f);
    }

    // Update is called once per frame
    void Update()
    {
        // The blend is speed over maxSpeed; for example, speed 1.5 with maxSpeed 3 gives 0.5.
        m_animator.UpdateXYBlendValue(m_aiPath.velocity.magnitude / m_aiPath.maxSpeed);
        m_animator.SetAnimationWeights();
    }

    protected void CreateModel()
    {
        m_gpuiCrowdManager = GameObject.Find("GPUI Crowd Manager").GetComponent<GPUICrowdManager>();

        GameObject prefabObject = m_gpuiCrowdManager.prototypeList[m_prototypeType].prefabObject;

        GPUICrowdPrototype prototype = (GPUICrowdPrototype)m_gpuiCrowdManager.prototypeList[m_prototypeType];


        GameObject model = Instantiate(prefabObject, transform.position, new Quaternion(), transform);

        GPUICrowdPrefab crowdInstance = model.GetComponent<GPUICrowdPrefab>();

        GPUInstancerAPI.AddPrefabInstance(m_gpuiCrowdManager, crowdInstance);

        m_animator = GetComponent<AgentAnimator>();
        m_animator.Init(m_gpuiCrowdManager, prototype, crowdInstance, null);


    }
}
