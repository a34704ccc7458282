/*
 * Gives this agent a GPU-instanced crowd model and animates it from its pathfinding movement.
 * Start creates the model, starts a run animation and points the destination setter at the scene
 * object named "Target". CreateModel finds the crowd manager by object name and picks the
 * prototype whose prefab name matches m_prototypeType. It instantiates that prefab as a child,
 * registers it with GPU Instancer and initialises the AgentAnimator.
 */
using UnityEngine;
using GPUInstancer.CrowdAnimations;
using Pathfinding;

public class TestAgent : MonoBehaviour
{
    [SerializeField] protected PrototypeType m_prototypeType;

    private GPUICrowdManager m_gpuiCrowdManager;
    private bool m_modelCreated;
    private GPUICrowdPrototype m_prototype;
    private GameObject m_model;
    private GPUICrowdPrefab m_crowdInstance;
    private AgentAnimator m_animator;
    private NavAI m_navAI;


    // Start is called before the first frame update
    void Start()
    {
        m_navAI = GetComponent<NavAI>();

        CreateModel();
        m_animator.PlayRunAnim(1);
        GetComponent<AIDestinationSetter>().target = GameObject.Find("Target").transform;
    }

    // Update is called once per frame
    void Update()
    {
        if (m_modelCreated)
        {
            // The blend value is speed as a fraction of max speed; moving at 1.5 with a max of 3
            // gives 0.5.
            m_animator.UpdateXYBlendValue(m_navAI.velocity.magnitude / m_navAI.maxSpeed);
            m_animator.SetAnimationWeights();
        }

    }

    protected void CreateModel()
    {
        // This guard makes the model be created at most once per agent.
        if (m_modelCreated)
            return;

        m_modelCreated = true;

        m_gpuiCrowdManager = GameObject.Find("GPUI Crowd Manager").GetComponent<GPUICrowdManager>();
        GameObject proto = null;
        foreach (var b in m_gpuiCrowdManager.prototypeList)
        {
            // Matching is by the enum member's name, so prefab names must equal the PrototypeType
            // names.
            if (b.prefabObject.name == m_prototypeType.ToString())
            {
                m_prototype = (GPUICrowdPrototype)b;
                proto = b.prefabObject;
                break;
            }
        }

        m_model = Instantiate(proto, transform.position, new Quaternion(), transform);
        m_crowdInstance = m_model.GetComponent<GPUICrowdPrefab>();
        GPUInstancer.GPUInstancerAPI.AddPrefabInstance(m_gpuiCrowdManager, m_crowdInstance);
        m_animator = GetComponent<AgentAnimator>();
        m_animator.Init(m_gpuiCrowdManager, m_prototype, m_crowdInstance, null);
    }
}
