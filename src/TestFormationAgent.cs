/*
 * Spawns a GPU-instanced crowd model, drives its animation from NavAI speed, and keeps the agent
 * in a slot of the scene's "Formation" object. With no slot, it polls the formation every frame
 * for the first free one and claims it. Once it has a slot, it steers toward it every frame: at
 * catchUpSpeed when far away, and at formationSpeed when close.
 */
using UnityEngine;
using GPUInstancer.CrowdAnimations;
using GPUInstancer;
using Pathfinding;


public class TestFormationAgent : MonoBehaviour
{
    public int m_foramationId = -1;
    public float formationSpeed = 3;
    public float catchUpSpeedDistance = 3;
    public float catchUpSpeed = 4.5f;

    private GPUICrowdManager m_gpuiCrowdManager;
    private bool m_modelCreated = false;
    private GPUICrowdPrototype m_prototype;
    private GameObject m_model;
    private GPUICrowdPrefab m_crowdInstance;
    private AgentAnimator m_animator;
    private NavAI m_navAI;
    public int prototypeId;
    private TestFormation m_formation;

    // Start is called before the first frame update
    void Start()
    {
        m_navAI = GetComponent<NavAI>();

        CreateModel();

        m_animator.PlayRunAnim(1f);

        m_formation = GameObject.Find("Formation").GetComponent<TestFormation>();
    }

    // Update is called once per frame
    void Update()
    {
        // The animator calls rely on the model and AgentAnimator that CreateModel sets up.
        if(m_modelCreated)
        {
            m_animator.UpdateXYBlendValue(m_navAI.velocity.magnitude / m_navAI.maxSpeed);
            m_animator.SetAnimationWeights();
        }

        // -1 means no slot. GetFreeOccupation returns -1 when every slot is taken, so the agent
        // keeps retrying on later frames.
        if(m_foramationId==-1)
        {
            int potentionalId = m_formation.GetFreeOccupation();

            if(potentionalId!=-1)
            {
                m_foramationId = potentionalId;
                m_formation.OccupyPosition(m_foramationId);
            }
        }
        else
        {
            m_navAI.destination = m_formation.GetPosition(m_foramationId);

            // The distance uses the XYZtoXY projection of the offset. For example, with
            // catchUpSpeedDistance 3, an agent 4 units from its slot runs at 4.5 until it is
            // within 3.
            if (HandyFunctions.XYZtoXY(transform.position - m_navAI.destination).magnitude > catchUpSpeedDistance)
            {
                m_navAI.maxSpeed = catchUpSpeed;
            }
            else
            {
                m_navAI.maxSpeed = formationSpeed;
            }
        }
    }

    protected void CreateModel()
    {
        if (m_modelCreated==true)
            return;

        m_modelCreated = true;

        m_gpuiCrowdManager = GameObject.Find("GPUI Crowd Manager").GetComponent<GPUICrowdManager>();

        GameObject prefabObject = null;
        m_prototype = (GPUICrowdPrototype)m_gpuiCrowdManager.prototypeList[prototypeId];
        prefabObject = m_prototype.prefabObject;
        
        m_model = Instantiate(prefabObject, transform.position, new Quaternion(), transform);

        m_crowdInstance = m_model.GetComponent<GPUICrowdPrefab>();

        GPUInstancerAPI.AddPrefabInstance(m_gpuiCrowdManager, m_crowdInstance);

        m_animator = GetComponent<AgentAnimator>();
        m_animator.Init(m_gpuiCrowdManager, m_prototype, m_crowdInstance, null);


    }
}
