/*
 * Shared base for moving units. It wires up pathfinding (NavAI, Seeker, RVO), a GPU-instanced
 * crowd model with its animator, a ragdoll on death and condition-driven AI schedules. OnEnable
 * configures navigation on every enable and calls Init only once. Init creates the model when GPUI
 * is used and hooks up path completion. Update runs Think at once when the current schedule has
 * ended, and otherwise on a staggered 0.2 second timer; after that it advances the behavior every
 * frame. Movement requests flip the PATH_FOUND and NEED_MOVE_TO_TARGET conditions that schedules
 * read, and the ISelectable members route highlighting and selection to the GUI.
 */
using Unity.Collections;
using UnityEngine;
using Pathfinding;
using UnityStandardAssets.Water;
using GPUInstancer;
using GPUInstancer.CrowdAnimations;
using NavMeshPlus.Components;
using Pathfinding.RVO;

public class BaseAgent : AliveObject, ISelectable {
    /// <summary>
    /// When false, no crowd model is created. PlayRunAnim and StopRunAnim then drive the Unity
    /// Animator's "run" bool, and the other animation methods return early.
    /// </summary>
    [SerializeField]
    protected bool m_useGPUI = true;

    /// <summary>
    /// Chooses which NavAI node mainGraphNode returns. Any value other than UNITS_GRAPH yields the
    /// terrain node.
    /// </summary>
    [SerializeField]
    public GameGraphType m_mainGraphType;

	/// <summary>
	/// Matched by its enum name against the prefab names in the crowd manager's prototype list in
	/// CreateModel.
	/// </summary>
	[SerializeField]
	protected PrototypeType m_prototypeType;

    [SpaceAttribute]
    [SerializeField]
    protected float m_runAnimSpeedMul = 1.5f;

    /// <summary>
    /// Reference speeds that turn NavAI velocity into the 0..1 run blend. For example, a velocity
    /// of 1.5 while RUN plays gives 1.5 / 3 = 0.5.
    /// </summary>
    [SerializeField]
    protected float m_runAnimMoveSpeed = 3;

    [SerializeField]
    protected float m_walkAnimMoveSpeed = 1.5f;

    /// <summary>
    /// Local Z offset of the model. For orcs it is applied on the first Update after the model
    /// exists.
    /// </summary>
    [SerializeField]
    float m_modelZOffset;

    [SerializeField]
    protected GameObject m_ragdollPrefab;

    [SpaceAttribute]
    [SerializeField]
    protected SurfaceType m_surfaceType;

    [SerializeField]
    protected Animator m_unityAnimator;

    [SerializeField]
    protected IconRendererObject m_iconRenderer;

    [SpaceAttribute(10)]
    [SerializeField]
    protected ScheduleId m_dbgCurrentSchedule;

    [SerializeField]
    protected string m_dbgCurrentTask;

	/// <summary>
	/// Think interval in seconds. Each agent starts at a random phase in 0..0.2, which spreads
	/// thinking across frames.
	/// </summary>
	protected const float MAX_THINK_TIME = 0.2f;

	protected CapsuleCollider m_collider;
	protected Ragdoll m_ragdoll;
	protected NavAI m_navAI;
	protected Seeker m_seeker;

    protected GameObject m_model;
    bool m_modelZInited;

    protected GPUICrowdPrefab m_crowdInstance;

    protected GPUICrowdPrototype m_prototype;
	protected AgentAnimator m_animator;

	/// <summary>
	/// Guards CreateModel and DestroyModel, so the GPUI instance is added and removed at most once
	/// per creation.
	/// </summary>
	bool m_modelCreated = false;

    protected RVOController m_rvo;

    protected BaseAIBehavior m_aiBehavior;
    public float m_thinkTime;

    protected RaycastModifier m_raycastModifier;

    protected SelectableObject m_selectableObject;

    Transform m_selection;

	protected GPUICrowdManager m_gpuiCrowdManager;

    protected bool m_needAutoRepath;

	/// <summary>
	/// Keeps Init to a single call, even though OnEnable runs on every re-enable.
	/// </summary>
	bool m_inited = false;

    /// <summary>
    /// Rolled on each enable to a value between 1 and 1.25.
    /// </summary>
    protected float m_disolveShowPrc;

    protected AudioSource m_audioSource;

    /// <summary>
    /// The current blend eases toward the target at m_runAnimBlendSpeed, scaled by frame time, in
    /// UpdateRunAnimBlend.
    /// </summary>
    float m_targetRunAnimBlend;
    float m_currentRunAnimBlend;
    /// <summary>
    /// Radians per second that RotateTowardsAim may turn, scaled by speedMul.
    /// </summary>
    float m_rotationSpeed = 7.5f;

    float m_runAnimBlendSpeed = 20;

    /// <summary>
    /// Created on the first daytime UpdateHungry and then reused. The asset's damage amount is set
    /// before each hunger hit.
    /// </summary>
    DamageDataSO m_hungryDD;
    DamageData m_hungryDamageData = null;

    public override void OnEnable() {
        base.OnEnable();

        m_navAI = GetComponent<NavAI>();
        // Auto repath starts off. The needAutoRepath setter below pushes the virtual useAutoRepath
        // value into NavAI.
        m_navAI.useAutoRepath = false;
        m_navAI.rvoDensityBehavior.enabled = false;
        m_navAI.pickNextWaypointDist = 0.15f;
        needAutoRepath = false;
        m_seeker = GetComponent<Seeker>();
        // Adds tag indices 4 and 5 (bit values 16 and 32) to the tag mask this seeker may
        // traverse.
        m_seeker.traversableTags |= 16;
        m_seeker.traversableTags |= 32;

        m_rvo = GetComponent<RVOController>();
        m_rvo.maxNeighbours = 6;
		m_rvo.agentTimeHorizon = 1;
        EnableRVO();

        m_thinkTime = Random.Range(0, MAX_THINK_TIME);

        // Starts in the same state StopInPosition leaves behind: no outstanding path request.
        AddCondition(Conditions.PATH_FOUND);

        if (transform.Find("audio_source") != null) {
            m_audioSource = transform.Find("audio_source").GetComponent<AudioSource>();
            // Doppler is switched off, so the pitch of this agent's sounds does not shift with its
            // movement.
            m_audioSource.dopplerLevel = 0;
        }

		// m_seeker must already be fetched at this point, because Init assigns its path callback.
		if (!m_inited) {
            Init();
        }

        m_collider = GetComponent<CapsuleCollider>();
        m_disolveShowPrc = 1f + (Random.value * 0.25f);
    }

	public virtual void Init() {
        m_inited = true;
        m_ragdoll = GetComponent<Ragdoll>();
        m_rvo = GetComponent<RVOController>();

        // These AddComponent calls are one reason Init must run only once: each call adds a new
        // component.
        m_raycastModifier = gameObject.AddComponent<RaycastModifier>();
        m_raycastModifier.useGraphRaycasting = false;
        m_raycastModifier.useGraphRaycasting = true;

        m_selectableObject = gameObject.AddComponent<SelectableObject>();

        // Routes path results through OnPathComplete, which raises PATH_FOUND on success.
        m_seeker.pathCallback = OnPathComplete;

		if (m_useGPUI) {
            CreateModel();
        }

        // The selection marker child is optional; ShowSelection checks that it exists.
        m_selection = transform.Find("agent_selection");
        ShowSelection(false);
    }

    protected virtual void Update() {
        // A completed or failed schedule triggers Think at once instead of waiting for the timer.
        if (m_aiBehavior.currentSchedule != null && ( m_aiBehavior.currentSchedule.completed || m_aiBehavior.currentSchedule.failed)) {
            Think();
        } else {
            m_thinkTime += Time.deltaTime;
            if (m_thinkTime > MAX_THINK_TIME) {
                Think();
                // The modulo keeps the leftover time. For example, 0.25 accumulated becomes 0.05,
                // so the next Think comes after about 0.15 more seconds.
                m_thinkTime %= MAX_THINK_TIME;
            }
        }

        m_aiBehavior.Update();

        UpdateFallUnderTerrain();
		// CreateModel places orc models 20 units down. The first Update after the model exists
		// moves the model to its normal offset.
		if (m_faction == Factions.ORCS && m_useGPUI) {
            if (!m_modelZInited) {
                if (m_model) {
                    m_modelZInited = true;
                    m_model.transform.localPosition = new Vector3(0, 0, m_modelZOffset);
                }
            }
        }
    }

    void UpdateFallUnderTerrain() {
        // An agent that has fallen below y -10 is snapped to the terrain height at its XZ, and
        // NavAI is teleported there so its position matches.
        if (position.y < -10.0f) {
            position = new Vector3(position.x, TerrainEditor.instance.terrain.SampleHeight(position), position.z);
            m_navAI.Teleport(position);
        }
    }

    public void CreateModel() {

        if (m_modelCreated)
            return;
        m_modelCreated = true;

        // The crowd manager is looked up by scene object name each time a model is created.
        m_gpuiCrowdManager = GameObject.Find("GPUI Crowd Manager").GetComponent<GPUICrowdManager>();

		GameObject modelPrefab = null;
        // The first prototype whose prefab name equals m_prototypeType's name supplies both the
        // prototype and the prefab.
        foreach (var gpuiPrototype in m_gpuiCrowdManager.prototypeList) {
			if (gpuiPrototype.prefabObject.name == m_prototypeType.ToString()) {
				m_prototype = (GPUICrowdPrototype)gpuiPrototype;
				modelPrefab = gpuiPrototype.prefabObject;
				break;
            }
        }

        // The model is parented to the agent, so it follows the agent's transform.
        GameObject modelGameObject = Instantiate(modelPrefab, transform.position, new Quaternion(), transform);
        m_model = modelGameObject;

        m_crowdInstance = modelGameObject.GetComponent<GPUICrowdPrefab>();
		GPUInstancerAPI.AddPrefabInstance(m_gpuiCrowdManager, m_crowdInstance);

        // get the animator
        m_animator = GetComponent<AgentAnimator>();
        // The animator needs the manager, prototype and instance set up above, so this call must
        // come after AddPrefabInstance.
        m_animator.Init(m_gpuiCrowdManager, m_prototype, m_crowdInstance, this);

        // Orc models start 20 units below the agent until Update restores them.
        if (m_faction == Factions.ORCS) {
            m_modelZInited = false;
            m_model.transform.localPosition = new Vector3(0, -20f, m_modelZOffset);
        }
    }

    /// <summary>
    /// Unregisters the GPUI instance before destroying its object, then clears the references so
    /// CreateModel can run again.
    /// </summary>
    public void DestroyModel() {
        if (m_modelCreated) {
            GPUInstancerAPI.RemovePrefabInstance(m_gpuiCrowdManager, m_crowdInstance);
            GameObject.Destroy(m_model);
            m_crowdInstance = null;
            m_model = null;
            m_prototype = null;
            m_modelCreated = false;
        }
    }

    public void CreateRagdoll() {
        // Only an agent with a live crowd model gets a ragdoll. The ragdoll is set up from
        // whichever of the four blended clips currently dominates.
        if (m_gpuiCrowdManager != null) {
            if (m_modelCreated) {
                Vector4 currentAnimationClipDataWeights = m_crowdInstance.crowdAnimator.currentAnimationClipDataWeights;

                GPUIAnimationClipData currentClip = m_crowdInstance.crowdAnimator.currentAnimationClipData[0];
                // A clip wins only with the strictly largest weight; otherwise clip 0 is kept. For
                // example, weights (0.2, 0.7, 0.1, 0) pick clip 1, and a tie between y and z keeps
                // clip 0.
                if (currentAnimationClipDataWeights.y > currentAnimationClipDataWeights.x &&
                    currentAnimationClipDataWeights.y > currentAnimationClipDataWeights.z &&
                    currentAnimationClipDataWeights.y > currentAnimationClipDataWeights.w) {
                    currentClip = m_crowdInstance.crowdAnimator.currentAnimationClipData[1];
                }
                else if (currentAnimationClipDataWeights.z > currentAnimationClipDataWeights.x &&
                    currentAnimationClipDataWeights.z > currentAnimationClipDataWeights.y &&
                    currentAnimationClipDataWeights.z > currentAnimationClipDataWeights.w) {
                    currentClip = m_crowdInstance.crowdAnimator.currentAnimationClipData[2];
                }
                else if (currentAnimationClipDataWeights.w > currentAnimationClipDataWeights.x &&
                    currentAnimationClipDataWeights.w > currentAnimationClipDataWeights.y &&
                    currentAnimationClipDataWeights.w > currentAnimationClipDataWeights.z) {
                    currentClip = m_crowdInstance.crowdAnimator.currentAnimationClipData[3];
                }

                // The playback time in the chosen clip is passed to Ragdoll.Init together with the
                // clip name, the last damage data and the model's X scale.
                float currentAnimationTime = GPUICrowdAPI.GetAnimationTime(m_crowdInstance, currentClip.animationClip);

                m_ragdoll = Instantiate(m_ragdollPrefab).GetComponent<Ragdoll>();
                m_ragdoll.transform.position = transform.position;
                m_ragdoll.transform.rotation = transform.rotation;

                m_ragdoll.Init(m_lastDamageData, currentClip.animationClip.name, currentAnimationTime, m_model.transform.localScale.x);

                // The crowd model is removed once the ragdoll takes its place.
                DestroyModel();

            }
        }
    }

    public virtual void EndMeleeAttack() {
    }

    public virtual void EndRangedAttack() {
    }

    public void PlayAnimation(AgentAnimationType animType, float startTime = -1, float speed = 1, float transitionTime = 0) {
		if (!m_useGPUI)
			return;
		m_animator.PlayAnim(animType, startTime, speed, transitionTime);
    }

    public virtual void PlayWalkAnim() {
        if (m_useGPUI) {

            // The first call zeroes the current blend and takes one step. The second runs after
            // the new animation has started, so it uses that animation's reference speed.
            UpdateRunAnimBlend(true);
            m_animator.PlayWalkAnim(m_runAnimSpeedMul);
            UpdateRunAnimBlend(false);
        }
    }

    public virtual void PlayRunAnim() {
		if (m_useGPUI) {
			// Skipped while RUN already plays, so repeated calls do not reset the blend to 0.
			if (m_animator.currentAnim != AgentAnimationType.RUN) {
                UpdateRunAnimBlend(true);
                m_animator.PlayRunAnim(m_runAnimSpeedMul);
                UpdateRunAnimBlend(false);
			}
		} else {
            m_unityAnimator.SetBool("run", true);
        }
    }

    public void PlayStandAnim() {
        PlayAnimation(AgentAnimationType.STAND, 0, 1, 0.25f);
    }

    public virtual void StopRunAnim() {
		if (!m_useGPUI) {
            m_unityAnimator.SetBool("run", false);
        }
	}

    public void UpdateRunAnimBlend(bool onRunStart = false) {
        if (!m_useGPUI)
            return;

        // RUN compares velocity against the run reference speed; any other animation uses the walk
        // reference speed.
        float runAnimMoveSpeed = m_animator.currentAnim == AgentAnimationType.RUN ? m_runAnimMoveSpeed : m_walkAnimMoveSpeed;

        NavAI navAI = m_navAI;
        // Near a siege the velocity comes from the siege's NavAI, reached through the cast to
        // Agent.
        if (HaveCondition(Conditions.NEAR_SIEGE)) {
            navAI = ((Agent)this).siege.navAI;
        }

        if (navAI.canMove) {
            // For example, velocity 2 against a walk speed of 1.5 gives 1.33, which is clamped to
            // 1. A NavAI that cannot move gives 0.
            m_targetRunAnimBlend = navAI.velocity.magnitude / runAnimMoveSpeed;
            if (m_targetRunAnimBlend > 1) {
                m_targetRunAnimBlend = 1;
            }
        }
        else {
            m_targetRunAnimBlend = 0;
        }

        if (onRunStart) {
            m_currentRunAnimBlend = 0;
        }

        // Moves a fraction of the remaining gap each frame. With target 1, current 0, 60 fps and
        // speed 20, one step adds 1 * (1/60) * 20 ≈ 0.33.
        float dif = (m_targetRunAnimBlend - m_currentRunAnimBlend) * Time.deltaTime * m_runAnimBlendSpeed;
        m_currentRunAnimBlend += dif;

        // The blend reaches the animator in RUN or STAND, or whenever no transition is running.
        // Weights are refreshed only when UpdateXYBlendValue returns true.
        if (m_animator.currentAnim == AgentAnimationType.RUN
            || m_animator.currentAnim == AgentAnimationType.STAND
            || !m_animator.inTransition) {
            if (m_animator.UpdateXYBlendValue(m_currentRunAnimBlend)) {
                m_animator.SetAnimationWeights();
            }
        }
    }

    public void RotateTowards(Vector3 position, float speedMul = 1) {
        Vector3 dir = position - transform.position;
        RotateTowardsAim(dir, speedMul);
    }

    public void RotateTowardsAim(Vector3 aim, float speedMul = 1) {

        // Height is dropped so the agent only turns about the vertical axis, by at most
        // m_rotationSpeed * speedMul radians per second.
        Vector3 newAim = new Vector3(aim.x, 0f, aim.z);
        newAim.Normalize();

        Vector3 newForward =
            Vector3.RotateTowards(transform.forward,
             newAim,
             Time.deltaTime * m_rotationSpeed * speedMul, 0.0f);

        transform.rotation = Quaternion.LookRotation(newForward);

    }

    public void RotateToAim(Vector3 aim) {
        // Snaps at once and keeps any pitch in aim, unlike RotateTowardsAim.
        transform.rotation = Quaternion.LookRotation(aim);
    }

    public virtual void DisableRVO(){

        m_rvo.enabled = false;
    }

    public virtual void EnableRVO() {

        m_rvo.enabled = true;

    }

    public virtual void EnableNavAIMovement(bool flag){

        // One switch for movement: RVO, NavAI moving, path searching and rotation all follow flag.
        if (flag){
            EnableRVO();
        }else{
            DisableRVO();
        }
        
        m_navAI.canMove = flag;
        m_navAI.canSearch = flag;
        m_navAI.enableRotation = flag;
    }

    protected void BaseThink() {
        bool hasCurrentSchedule = m_aiBehavior.currentSchedule != null;

        // The interruption check uses the agent's current conditions before deciding whether a new
        // schedule is needed.
        if (hasCurrentSchedule && m_aiBehavior.currentSchedule.Interups(m_conditions)) {
            m_aiBehavior.currentSchedule.SetInterrupted(this);
        }

        // A new schedule is chosen when there is none, or the current one completed, failed or was
        // interrupted.
        if (!hasCurrentSchedule || m_aiBehavior.currentSchedule.completed || m_aiBehavior.currentSchedule.failed || m_aiBehavior.currentSchedule.interrupted) {
            m_aiBehavior.ReseNewScheduleSet();

            // Selection from interruptions is tried only when a schedule existed. If it marks
            // newScheduleSet, the general selection and AfterScheduleSet are skipped.
            if (m_aiBehavior.currentSchedule != null) {
                m_aiBehavior.SelectNewScheduleFromMainInterruptions();
            }

            if (!m_aiBehavior.newScheduleSet) {
                m_aiBehavior.SelectNewSchedule();

                m_aiBehavior.AfterScheduleSet();
            }
            
            // These conditions are cleared only when a reselection happens, so they stay set until
            // then.
            RemoveCondition(Conditions.WORKER_INTERRUPT);
            RemoveCondition(Conditions.ENEMY_BUILDING_CHANGED);
        }
	}

	protected virtual void Think() {
        BaseThink();
	}

    public void ChangeAIBehavior(BaseAIBehavior baseAIBehavior) {
        // The old behavior exits its schedule and is told to exit before the new one is
        // initialized with this agent.
        if (m_aiBehavior != null) {
            m_aiBehavior.ExitCurrentShedule(this);
            m_aiBehavior.OnExit();
        }
        
        m_aiBehavior = baseAIBehavior;
        m_aiBehavior.Init(this);
    }

    protected override void Die() {
        base.Die();
        // Dying ends the current schedule and the behavior, just as a behavior change does.
        m_aiBehavior.ExitCurrentShedule(this);
        m_aiBehavior.OnExit();
    }

    public void DestroyNow() {
        DestroyModel();

        GameObject.Destroy(gameObject);
    }

    public virtual void OnMoveCompleted() {

    }

    public virtual void SetTargetPos(Vector3 pos, bool searchNow = false){
        // Marks that a path is needed. Without searchNow no search starts here, and in both cases
        // the result arrives through OnPathComplete.
        m_navAI.destination = pos;

        RemoveCondition(Conditions.PATH_FOUND);
        AddCondition(Conditions.NEED_MOVE_TO_TARGET);

        if (searchNow){
            SearchPath();
        }
    }

    public void EnableRVODensityBehavior(bool flag, float threshold = 0.5f){
        m_navAI.rvoDensityBehavior.enabled = flag;
        // The threshold and the return-after-push setting are applied only when enabling.
        if (flag){
            m_navAI.rvoDensityBehavior.densityThreshold = threshold;
            m_navAI.rvoDensityBehavior.returnAfterBeingPushedAway = true;
        }
    }


    protected virtual void OnPathComplete( Path newPath ){

        // NavAI receives the path either way, but PATH_FOUND is raised only for a path without
        // error. A failed search leaves the flag as SetTargetPos cleared it.
        if (newPath.error) {
			m_navAI._OnPathComplete(newPath);
		}else{
			m_navAI._OnPathComplete(newPath);
            AddCondition(Conditions.PATH_FOUND);
        }
    }

    public void OnSomeMoveTaskExit(){
        StopInPosition();
    }

    public void SearchPath() {
        m_navAI.SearchPath();
    }

    public void ThinkOnNextFrame() {
        // Pushing the timer past 0.2 makes the next Update call Think; the modulo there brings the
        // timer back into range.
        m_thinkTime = MAX_THINK_TIME + 1;
    }

	public NavAI navAI {
		get {
			return m_navAI;
		}
	}

	public Ragdoll ragdoll {
		get {
			return m_ragdoll;
		}
	}

	public RVOController rvo {
		get {
			return m_rvo;
		}
	}

    public void UpdateUseAutoRepath() {
        m_navAI.useAutoRepath = useAutoRepath;
    }

    public void ShowSelection(bool flag) {
        if (m_selection) {
            m_selection.gameObject.SetActive(flag);
        }
    }

    public override GraphNode unitsGraphNode {
        get {
            return m_navAI.unitsGraphNode;
        }
    }

    public override GraphNode terrainGraphNode
    {
        get
        {
            return m_navAI.terrainGraphNode;
        }
    }

    protected void UpdateHungry() {

        // Hunger acts only by day. Each call deals or heals 0.3% of max health; with 200 max
        // health that is 0.6 HP.
        if (!SunAndMoon.instance.isDay)
            return;


        if (m_hungryDamageData == null) {
            m_hungryDD = ScriptableObject.CreateInstance<DamageDataSO>();
            m_hungryDamageData = new DamageData(null, m_hungryDD);
        }

        if (HaveCondition(Conditions.HUNGRY)) {
            m_hungryDD.SetDamage(0.003f * maxHealth);
            TakeDamage(m_hungryDamageData);
        } else {
            if (!fullHealth) {
                HealHP(0.003f * maxHealth);
            }
        }
    }

    public void HealHP(float val) {
        // Healing is clamped at maxHealth: 95 + 10 with a maximum of 100 gives 100.
        m_health = (m_health + val > maxHealth) ? maxHealth : m_health + val;
        OnHealthChanged();
    }

    public void EnableCollider(bool flag) {
        m_collider.enabled = flag;
    }

    protected override void OnDrawGizmosSelected() {
        base.OnDrawGizmosSelected();
    }

    public void StopInPosition() {
        // Targets the current position, then reverses the flags SetTargetPos set and clears the
        // path, so the agent holds still with no pending search.
        SetTargetPos(position);
        RemoveCondition(Conditions.NEED_MOVE_TO_TARGET);
        m_navAI.SetPath(null);
        AddCondition(Conditions.PATH_FOUND);
    }

    public bool pathFound {
        get {
            return HaveCondition(Conditions.PATH_FOUND);
        }
    }

    public AgentAnimator animator {
        get {
            return m_animator;
        }
    }

    public SurfaceType surfaceType {
        get {
            return m_surfaceType;
        }
    }

    public SelectableObject selectableObject {
        get {
            return m_selectableObject;
        }
    }

    public bool needAutoRepath {
        get {
            return m_needAutoRepath;
        }
        set {
            // Setting the value immediately pushes useAutoRepath to NavAI. A subclass override of
            // useAutoRepath changes what is pushed.
            m_needAutoRepath = value;
            UpdateUseAutoRepath();
        }
    }

    public virtual bool useAutoRepath {
        get {
            return m_needAutoRepath;
        }
    }

    public bool rvoDensityBehaviorEnabled {
        get {
            return m_navAI.rvoDensityBehavior.enabled;
        }
    }

    public virtual IconRendererObject iconRenderer {
        get {
            return m_iconRenderer;
        }
    }

    public GameGraphType mainGraphType {
        get {
            return m_mainGraphType; 
        }
    }

    public GraphNode mainGraphNode {
        get {
            if (m_mainGraphType == GameGraphType.UNITS_GRAPH) {
                return m_navAI.unitsGraphNode;
            } else {
                return m_navAI.terrainGraphNode;
            }
        }
    }

    public GraphNode GetGraphNode(GameGraphType graphType) {
        // Any graph type other than UNITS_GRAPH resolves to the terrain node.
        if (graphType == GameGraphType.UNITS_GRAPH) {
            return m_navAI.unitsGraphNode;
        } else {
            return m_navAI.terrainGraphNode;
        }
    }

    public override float radius {
        get {
            return m_navAI.radius;
        }
    }

    void ISelectable.Highlight(bool val) {
        ShowSelection(val);
    }

    void ISelectable.Select() {
        // Opens the unit info GUI, plays the select sound if one is set, then runs OnSelected.
        MainGUI.instance.ShowUnitInfoGUI(this);
        m_onSelectedSFX?.Play(m_audioSource);
        OnSelected();
    }

    void ISelectable.Deselect() {
        OnDeselected();
    }

    bool ISelectable.DoAction() {
        return false;
    }

    bool ISelectable.IsCanBeSelected() {
        // Workers flagged selectFromWorkingPlace cannot be picked directly; every other agent can.
        if (this is WorkerAgent) {
            return !(this as WorkerAgent).selectFromWorkingPlace;
        }

        return true;
    }
}
