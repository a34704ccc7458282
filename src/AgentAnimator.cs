/*
 * Drives the GPU-instanced crowd animation of one agent: Init maps the prototype's clips by name
 * into an enum-indexed table, and the Play methods either start a single clip or a blend of up to
 * four clips whose weights come from the shared m_blends vector. A ranged attack runs in two
 * stages: PlayRangedAttackAim starts an aim blend and sets m_needShotArrow, and Update waits for
 * the crowd animator to leave its transition before PlayRangedAttackShot starts the matching shot
 * blend. Update also counts down m_timeToEndAttack and, once it is negative while
 * m_needAutoStopAttack is set, reports the end of the attack to the BaseAgent. m_currentAnim is
 * what lets repeated Play calls be skipped, so ResetAnimator sets it to NONE.
 */
using UnityEngine;
using Drawing;


public class AgentAnimator : MonoBehaviour
{
    /// <summary>
    /// Prototype read once in Init for its clip list.
    /// </summary>
    GPUInstancer.CrowdAnimations.GPUICrowdPrototype m_prototype = null;
    /// <summary>
    /// Set by Init; this instance is the target of every StartAnimation, StartBlend and weight call
    /// in this class.
    /// </summary>
    GPUInstancer.CrowdAnimations.GPUICrowdPrefab m_crowdInstance = null;
    /// <summary>
    /// Taken from the instance in Init; Update and inTransition query its isInTransition flag.
    /// </summary>
    GPUInstancer.CrowdAnimations.GPUICrowdAnimator m_crowdAnimator = null;
    GPUInstancer.CrowdAnimations.GPUICrowdManager m_crowdManager = null;

    /// <summary>
    /// Agent that Update notifies through EndMeleeAttack or EndRangedAttack when an auto-stopped
    /// attack runs out.
    /// </summary>
    BaseAgent m_agent = null;

    /// <summary>
    /// Clip table indexed by (int)AgentAnimationType and filled in Init; slots with no matching
    /// clip stay null, and PlayAnim then only records the type.
    /// </summary>
    private AnimationClip[] m_animationList;


    #region BlendVariables
    /// <summary>
    /// Blend weights for up to four clips; x, y, z and w line up with the four clip arguments of
    /// StartBlend, and UpdateXYBlendValue or UpdateXYZBlendValue set them before a blend starts.
    /// </summary>
    Vector4 m_blends = new Vector4(0.0f, 0.0f, 0.0f, 0.0f);
    /// <summary>
    /// Per-slot start times passed to StartBlend with the weights; ResetBlendStartTimes zeroes
    /// them.
    /// </summary>
    float[] m_blendStartTimes = new float[4];
    /// <summary>
    /// Per-slot playback speeds passed to StartBlend; ResetAnimationSpeeds puts them back to 1.
    /// </summary>
    float[] m_blendAnimSpeeds = new float[] { 1, 1, 1, 1 };
    /// <summary>
    /// Last blend parameter; UpdateXYBlendValue clamps its input to 0–1 and compares it with this
    /// value to report a change.
    /// </summary>
    [Range(0.0f, 1.0f)]
    public float m_blend = 0.5f;


    #endregion
    #region AttackVariables
    /// <summary>
    /// Set when an aim or melee attack starts; while true PlayRangedAttackAim does nothing, and
    /// StopAttack only acts when it is true.
    /// </summary>
    public bool m_inAttack = false;
    /// <summary>
    /// When set, Update hands the attack end to the agent once m_timeToEndAttack drops below zero.
    /// </summary>
    public bool m_needAutoStopAttack = false;
    public CombatType m_attackType;
    public bool m_needEndAttack = false;
    /// <summary>
    /// Pending shot: set by PlayRangedAttackAim and consumed by Update once the aim transition has
    /// finished.
    /// </summary>
    public bool m_needShotArrow = false;   
    /// <summary>
    /// Update adds the frame time to this every frame, and each aim start zeroes it.
    /// </summary>
    public float m_timeSinceAttack = 0f;
    /// <summary>
    /// Countdown set to an attack clip length; Update subtracts the frame time every frame, so it
    /// keeps falling between attacks as well.
    /// </summary>
    public float m_timeToEndAttack = 0f;
    /// <summary>
    /// True from PlayRangedAttackShot until ArrowShot, StopAttack's caller paths or ResetAnimator
    /// clear it.
    /// </summary>
    public bool m_canShotArrow = false;
    /// <summary>
    /// Transition time in seconds used for the aim blend.
    /// </summary>
    public float m_rangedAttackBlendTime = 0.5f;
    #endregion

    #region AnimationClips

    AnimationClip m_standAnim = null;
    AnimationClip m_runAnim = null;
    AnimationClip m_walkAnim = null;

    AnimationClip m_rangedAttack1 = null;
    AnimationClip m_rangedAttack2 = null;
    AnimationClip m_rangedAttack3 = null;
    AnimationClip m_rangedAttack4 = null;
    AnimationClip m_rangedAttack5 = null;

    AnimationClip m_ranged_aim1 = null;
    AnimationClip m_ranged_aim2 = null;
    AnimationClip m_ranged_aim3 = null;
    AnimationClip m_ranged_aim4 = null;
    AnimationClip m_ranged_aim5 = null;


    AnimationClip m_meleeAttack1 = null;
    AnimationClip m_meleeAttack2 = null;
    AnimationClip m_meleeAttack3 = null;

    AnimationClip m_runShild_1 = null;
    AnimationClip m_runShild_2 = null;
    AnimationClip m_runShild_3 = null;

    #endregion


    #region Debug
    public float debugTime = 0;
    #endregion

    #region SimpleAnimationVariables

    /// <summary>
    /// Guards SetAnimationWeights() so it does not touch the instance before Init has run.
    /// </summary>
    bool m_inited = false;
    /// <summary>
    /// Aim parameter from the last PlayRangedAttackAim; PlayRangedAttackShot uses it to pick the
    /// shot clips in the same quarter band.
    /// </summary>
    float m_lastRangedAttackBlend = 0f;


    #endregion

    /// <summary>
    /// Last requested animation type, serialized for the Inspector; the Play methods compare
    /// against it to skip restarting what is already current.
    /// </summary>
    [SerializeField]
    private AgentAnimationType m_currentAnim;


    #region SimpleAnimationMethods
    /// <summary>
    /// Must run before any Play method, since they read the instance and clips stored here. Clips
    /// are matched by exact name: names not listed are ignored, a repeated name overwrites the
    /// earlier slot, and every enum value used as an index must be below 32. Clips used by the
    /// blend methods are also kept in named fields.
    /// </summary>
    public void Init(GPUInstancer.CrowdAnimations.GPUICrowdManager manager, GPUInstancer.CrowdAnimations.GPUICrowdPrototype prototype, GPUInstancer.CrowdAnimations.GPUICrowdPrefab crowdInstance, BaseAgent agent)
    {
        m_inited = true;
        m_blend = 0.5f;
        m_prototype = prototype;
        m_crowdInstance = crowdInstance;
        m_agent = agent;
        m_crowdAnimator = m_crowdInstance.crowdAnimator;
        m_crowdManager = manager;

        m_animationList = new AnimationClip[32];
        foreach (GPUInstancer.CrowdAnimations.GPUIAnimationClipData item in m_prototype.animationData.clipDataList)
        {
            switch (item.animationClip.name)
            {
                case ("stand"):
                    m_animationList[(int)AgentAnimationType.STAND] = item.animationClip;
                    m_standAnim = item.animationClip;
                    break;
                case ("run"):
                    m_animationList[(int)AgentAnimationType.RUN] = item.animationClip;
                    m_runAnim = item.animationClip;
                    break;
                case ("walk"):
                    m_animationList[(int)AgentAnimationType.WALK] = item.animationClip;
                    m_walkAnim = item.animationClip;
                    break;
                case ("combat_stand"):
                    m_animationList[(int)AgentAnimationType.COMBAT_STAND] = item.animationClip;
                    break;
                case ("ranged_attack_1"):
                    m_animationList[(int)AgentAnimationType.RANGED_ATTACK_1] = item.animationClip;
                    m_rangedAttack1 = item.animationClip;
                    break;
                case ("ranged_attack_2"):
                    m_animationList[(int)AgentAnimationType.RANGED_ATTACK_2] = item.animationClip;
                    m_rangedAttack2 = item.animationClip;
                    break;
                case ("ranged_attack_3"):
                    m_animationList[(int)AgentAnimationType.RANGED_ATTACK_3] = item.animationClip;
                    m_rangedAttack3 = item.animationClip;
                    break;
                case ("ranged_attack_4"):
                    m_animationList[(int)AgentAnimationType.RANGED_ATTACK_4] = item.animationClip;
                    m_rangedAttack4 = item.animationClip;
                    break;
                case ("ranged_attack_5"):
                    m_animationList[(int)AgentAnimationType.RANGED_ATTACK_5] = item.animationClip;
                    m_rangedAttack5 = item.animationClip;
                    break;
                case ("ranged_aim_1"):
                    m_animationList[(int)AgentAnimationType.RANGED_AIM_1] = item.animationClip;
                    m_ranged_aim1 = item.animationClip;
                    break;
                case ("ranged_aim_2"):
                    m_animationList[(int)AgentAnimationType.RANGED_AIM_2] = item.animationClip;
                    m_ranged_aim2 = item.animationClip;
                    break;
                case ("ranged_aim_3"):
                    m_animationList[(int)AgentAnimationType.RANGED_AIM_3] = item.animationClip;
                    m_ranged_aim3 = item.animationClip;
                    break;
                case ("ranged_aim_4"):
                    m_animationList[(int)AgentAnimationType.RANGED_AIM_4] = item.animationClip;
                    m_ranged_aim4 = item.animationClip;
                    break;
                case ("ranged_aim_5"):
                    m_animationList[(int)AgentAnimationType.RANGED_AIM_5] = item.animationClip;
                    m_ranged_aim5 = item.animationClip;
                    break;
                case ("move_backwards"):
                    m_animationList[(int)AgentAnimationType.MOVE_BACKWARDS] = item.animationClip;
                    break;
                case ("melee_attack_1"):
                    m_animationList[(int)AgentAnimationType.MELEE_ATTACK_1] = item.animationClip;
                    m_meleeAttack1 = item.animationClip;
                    break;
                case ("melee_attack_2"):
                    m_animationList[(int)AgentAnimationType.MELEE_ATTACK_2] = item.animationClip;
                    m_meleeAttack2 = item.animationClip;
                    break;
                case ("melee_attack_3"):
                    m_animationList[(int)AgentAnimationType.MELEE_ATTACK_3] = item.animationClip;
                    m_meleeAttack3 = item.animationClip;
                    break;
                case ("hit_axe"):
                    m_animationList[(int)AgentAnimationType.MAN_HIT_AXE] = item.animationClip;
                    break;
                case ("hit_pickaxe"):
                    m_animationList[(int)AgentAnimationType.MAN_HIT_PICKAXE] = item.animationClip;
                    break;
                case ("hit_hammer"):
                    m_animationList[(int)AgentAnimationType.MAN_HIT_HAMMER] = item.animationClip;
                    break;
                case ("eat"):
                    m_animationList[(int)AgentAnimationType.EAT] = item.animationClip;
                    break;
                case ("sleep"):
                    m_animationList[(int)AgentAnimationType.SLEEP] = item.animationClip;
                    break;
                case ("go_to_sleep"):
                    m_animationList[(int)AgentAnimationType.GO_TO_SLEEP] = item.animationClip;
                    break;
                case ("take_wheat"):
                    m_animationList[(int)AgentAnimationType.MAN_TAKE_WHEAT] = item.animationClip;
                    break;
                case ("fishing_idle"):
                    m_animationList[(int)AgentAnimationType.MAN_HIT_ROD] = item.animationClip;
                    break;
                case ("healing"):
                    m_animationList[(int)AgentAnimationType.HEALING] = item.animationClip;
                    break;
                case ("run_shield_1"):
                    m_animationList[(int)AgentAnimationType.RUN_SHIELD_1] = item.animationClip;
                    m_runShild_1 = item.animationClip;
                    break;
                case ("run_shield_2"):
                    m_animationList[(int)AgentAnimationType.RUN_SHIELD_2] = item.animationClip;
                    m_runShild_2 = item.animationClip;
                    break;
                case ("run_shield_3"):
                    m_animationList[(int)AgentAnimationType.RUN_SHIELD_3] = item.animationClip;
                    m_runShild_3 = item.animationClip;
                    break;
                case ("worker_all_walk_cart"):
                    m_animationList[(int)AgentAnimationType.WORKER_ALL_WALK_CART] = item.animationClip;
                    break;
            }
        }
        CreateArcherEvents();
    }

    /// <summary>
    /// Returns without restarting when the type matches m_currentAnim; otherwise the type is
    /// recorded before the null check, so a type with no loaded clip is still marked current and a
    /// later request for it is skipped too.
    /// </summary>
    public void PlayAnim(AgentAnimationType animationType, float startTime = -1f, float speed = 1f, float transitionTime = 0f)
    {
        if (animationType == m_currentAnim)
            return;

        m_currentAnim = animationType;
        if (m_animationList[(int)animationType] != null)
        {
            GPUInstancer.CrowdAnimations.GPUICrowdAPI.StartAnimation(m_crowdInstance, m_animationList[(int)animationType], startTime, speed, transitionTime);
        }
    }

    /// <summary>
    /// Replaces the shared weights and pushes them to the instance at once, unlike the
    /// Update*BlendValue methods, which only change the stored vector.
    /// </summary>
    public void SetAnimationWeights(Vector4 weights)
    {
        m_blends = weights;
        m_crowdInstance.SetAnimationWeights(m_blends);
    }

    /// <summary>
    /// Maps one parameter onto three weights summing to 1, crossfading x to y over 0–0.5 and y to z
    /// over 0.5–1; 0.25 gives (0.5, 0.5, 0), 0.5 gives (0, 1, 0) and 0.75 gives (0, 0.5, 0.5).
    /// Nothing clamps here, so inputs outside 0–1 give weights outside 0–1.
    /// </summary>
    public void UpdateXYZBlendValue(float blend)
    {
        m_blend = blend;
        if (m_blend < 0.5f)
        {
            m_blends.z = 0.0f;
            m_blends.y = m_blend / 0.5f;
            m_blends.x = 1.0f - m_blends.y;
        }
        else
        {
            m_blends.x = 0.0f;
            m_blends.z = (m_blend - 0.5f) / 0.5f;
            m_blends.y = 1.0f - m_blends.z;
        }
    }


    /// <summary>
    /// Sets equal stand and run weights, then starts the run blend at speed 1.5.
    /// </summary>
    public void TestPlayRun()
    {
        UpdateXYBlendValue(0.5f);
        PlayRunAnim(1.5f);
    }
    /// <summary>
    /// Clamps to 0–1 and writes a two-way crossfade, x = 1 - blend and y = blend with z zeroed; 0.3
    /// gives (0.7, 0.3, 0). Returns whether the clamped value differs from the stored one, and
    /// leaves w as it was.
    /// </summary>
    public bool UpdateXYBlendValue(float blend)
    {
        if (blend > 1f) blend = 1f;
        if (blend < 0f) blend = 0f;

        bool changed = m_blend != blend;
        m_blend = blend;
        m_blends.y = m_blend;
        m_blends.x = 1.0f - m_blends.y;
        m_blends.z = 0.0f;
        return changed;
    }

    /// <summary>
    /// Pushes the stored weights, for example after an Update*BlendValue call on a running blend;
    /// does nothing before Init.
    /// </summary>
    public void SetAnimationWeights()
    {
        if (m_inited)
            m_crowdInstance.SetAnimationWeights(m_blends);
    }

    #region AgentAttackMethods

    /// <summary>
    /// Starts a three-clip shield blend weighted by UpdateXYZBlendValue, with zeroed start times,
    /// unit speeds and a 0.5 transition. There is no same-animation check, so each call restarts
    /// the blend.
    /// </summary>
    public void PlayShildArrowDeffenceAnim(float blend)
    {
        m_currentAnim = AgentAnimationType.RUN_SHIELD_1;
        UpdateXYZBlendValue(blend);
        ResetBlendStartTimes();
        ResetAnimationSpeeds();
        GPUInstancer.CrowdAnimations.GPUICrowdAPI.StartBlend(m_crowdInstance, m_blends, m_runShild_1, m_runShild_2, m_runShild_3, null, m_blendStartTimes, m_blendAnimSpeeds, 0.5f);

    }
    /// <summary>
    /// Splits the 0–1 aim parameter into four quarter bands, each blending two neighbouring aim
    /// clips; 0.6 falls in 0.5–0.75, picks aim 3 and aim 4 and a local blend of (0.6 - 0.5) / 0.25
    /// = 0.4, giving weights (0.6, 0.4). Setting m_needShotArrow makes Update start the shot once
    /// this blend's transition has finished.
    /// </summary>
    public void PlayRangedAttackAim(float blend)
    {
        if (!m_inAttack)
        {
            AnimationClip clip1 = null;
            AnimationClip clip2 = null;
            m_lastRangedAttackBlend = blend;
            float localBlend = 0f;
            if (blend < 0.25f)
            {
                clip1 = m_ranged_aim1;
                clip2 = m_ranged_aim2;
                localBlend = (blend / 0.25f);
            }else if (blend >= 0.25f && blend < 0.5)
            {
                clip1 = m_ranged_aim2;
                clip2 = m_ranged_aim3;
                localBlend = ((blend - 0.25f) / 0.25f);
            }
            else if (blend >= 0.5f && blend < 0.75)
            {
                clip1 = m_ranged_aim3;
                clip2 = m_ranged_aim4;
                localBlend = ((blend - 0.5f) / 0.25f);
            }           
            else if (blend >= 0.75)
            {
                clip1 = m_ranged_aim4;
                clip2 = m_ranged_aim5;
                localBlend = ((blend - 0.75f) / 0.25f);
            }

            // One marker type is used for every band.
            m_currentAnim = AgentAnimationType.RANGED_AIM_1;

            // A parameter below 0 or above 1 yields a local blend outside 0–1 here;
            // UpdateXYBlendValue clamps it to the band's end clip.
            UpdateXYBlendValue(localBlend);
            ResetBlendStartTimes();
            ResetAnimationSpeeds();
            GPUInstancer.CrowdAnimations.GPUICrowdAPI.StartBlend(m_crowdInstance, m_blends, clip1, clip2, null, null, m_blendStartTimes, m_blendAnimSpeeds, m_rangedAttackBlendTime);
            m_inAttack = true;
            m_needShotArrow = true;
            m_canShotArrow = false;
            m_attackType = CombatType.RANGED;
            m_timeSinceAttack = 0;
        }
    }


    /// <summary>
    /// Random.Range with int arguments excludes the upper bound, so rollKey is 0 or 1 with even
    /// odds. The end timer is the chosen clip's length; if that melee type is already current,
    /// PlayAnim skips the restart but the timer is still reset.
    /// </summary>
    public void PlayMeleeAttackAnim()
    {
        float rollKey = Random.Range(0, 2);
        m_attackType = CombatType.MELEE;
        if (rollKey == 0)
        {
            PlayAnim(AgentAnimationType.MELEE_ATTACK_1, 0, 1, 0.25f);
            m_timeToEndAttack = m_meleeAttack1.length;
        }
        else
        {
            PlayAnim(AgentAnimationType.MELEE_ATTACK_2, 0, 1, 0.25f);
            m_timeToEndAttack = m_meleeAttack2.length;
        }


        m_inAttack = true;
        m_needAutoStopAttack = true;

    }
    #endregion

    /// <summary>
    /// Crossfades stand (slot 0) and run (slot 1) with the weights already in m_blends; random
    /// start times keep many agents out of step. Skipped while RUN is current, so a new speed only
    /// applies after another animation has been played.
    /// </summary>
    public void PlayRunAnim(float animationSpeed)
    {
        if (m_currentAnim == AgentAnimationType.RUN)
            return;
        m_currentAnim = AgentAnimationType.RUN;
        m_blendStartTimes[0] = Random.value;
        m_blendStartTimes[1] = Random.value;
        m_blendAnimSpeeds[0] = animationSpeed;
        m_blendAnimSpeeds[1] = animationSpeed;
        GPUInstancer.CrowdAnimations.GPUICrowdAPI.StartBlend(m_crowdInstance, m_blends, m_standAnim, m_runAnim, null, null, m_blendStartTimes, m_blendAnimSpeeds, 0.25f);
    }


    /// <summary>
    /// Same as PlayRunAnim with the walk clip in slot 1.
    /// </summary>
    public void PlayWalkAnim(float animationSpeed)
    {
        if (m_currentAnim == AgentAnimationType.WALK)
            return;
        m_currentAnim = AgentAnimationType.WALK;
        m_blendStartTimes[0] = Random.value;
        m_blendStartTimes[1] = Random.value;
        m_blendAnimSpeeds[0] = animationSpeed;
        m_blendAnimSpeeds[1] = animationSpeed;
        GPUInstancer.CrowdAnimations.GPUICrowdAPI.StartBlend(m_crowdInstance, m_blends, m_standAnim, m_walkAnim, null, null, m_blendStartTimes, m_blendAnimSpeeds, 0.25f);
    }


    /// <summary>
    /// Reached from Update after the aim transition ends; picks the shot clips in the same quarter
    /// band as the last aim and starts them with zero transition, reusing the weights left by the
    /// aim so the same mix of neighbouring clips carries over. The end timer uses the third shot
    /// clip's length for every band, and m_needAutoStopAttack lets Update end the attack
    /// afterwards.
    /// </summary>
    public void PlayRangedAttackShot()
    {
        m_needAutoStopAttack = true;
        ResetBlendStartTimes();
        m_canShotArrow = true;
        m_currentAnim = AgentAnimationType.RANGED_ATTACK_1;
        m_timeToEndAttack = m_rangedAttack3.length;
        AnimationClip clip1 = null;
        AnimationClip clip2 = null;
        if (m_lastRangedAttackBlend < 0.25f)
        {
            clip1 = m_rangedAttack1;
            clip2 = m_rangedAttack2;
        }
        else if (m_lastRangedAttackBlend >= 0.25f && m_lastRangedAttackBlend < 0.5)
        {
            clip1 = m_rangedAttack2;
            clip2 = m_rangedAttack3;
        }
        else if (m_lastRangedAttackBlend >= 0.5f && m_lastRangedAttackBlend < 0.75)
        {
            clip1 = m_rangedAttack3;
            clip2 = m_rangedAttack4;
        }
        else if (m_lastRangedAttackBlend >= 0.75)
        {
            clip1 = m_rangedAttack4;
            clip2 = m_rangedAttack5;
        }
        GPUInstancer.CrowdAnimations.GPUICrowdAPI.StartBlend(m_crowdInstance, m_blends, clip1, clip2, null, null, m_blendStartTimes, m_blendAnimSpeeds, 0);
    }
    /// <summary>
    /// Zeroes every per-slot start time, undoing the random offsets written by PlayRunAnim and
    /// PlayWalkAnim.
    /// </summary>
    private void ResetBlendStartTimes()
    {
        for (int i = 0; i < m_blendStartTimes.Length; i++)
        {
            m_blendStartTimes[i] = 0f;
        }
    }
    /// <summary>
    /// Sets every slot speed back to 1, undoing the speeds written by PlayRunAnim and PlayWalkAnim.
    /// </summary>
    private void ResetAnimationSpeeds()
    {
        for (int i = 0; i < m_blendAnimSpeeds.Length; i++)
        {
            m_blendAnimSpeeds[i] = 1f;
        }
    }

    /// <summary>
    /// Clears the attack flags, so Update stops reporting the end and a pending shot is dropped,
    /// then crossfades to combat stand over 0.25 seconds; does nothing when no attack is flagged.
    /// </summary>
    public void StopAttack()
    {
        if (m_inAttack)
        {
            m_inAttack = false;
            m_needEndAttack = false;
            m_needAutoStopAttack = false;
            m_needShotArrow = false;
            PlayAnim(AgentAnimationType.COMBAT_STAND, 1, 1, 0.25f);
        }
    }
    /// <summary>
    /// Only raises the flag; StopAttack and ResetAnimator clear it.
    /// </summary>
    public void SetNeedEndAttack()
    {
        m_needEndAttack = true;

    }




    #endregion
    /// <summary>
    /// Both timers run every frame, even outside attacks. Once the countdown is below zero with
    /// auto-stop set, the agent is told on every frame until m_needAutoStopAttack is cleared, for
    /// example by StopAttack.
    /// </summary>
    public void Update()
    {

        m_timeToEndAttack -= Time.deltaTime;
        m_timeSinceAttack += Time.deltaTime;
        if (m_needAutoStopAttack && m_timeToEndAttack < 0)
        {
            if (m_attackType == CombatType.MELEE)
            {
                m_agent.EndMeleeAttack();
            }
            else if (m_attackType == CombatType.RANGED)
            {
                m_agent.EndRangedAttack();
            }

        }

        // The pending shot waits until the animator leaves its transition, so the aim blend has
        // finished crossfading before the shot starts.
        if (m_crowdAnimator != null)
        {
            if (!m_crowdAnimator.isInTransition)
            {
                if (m_needShotArrow)
                {
                    m_needShotArrow = false;
                    PlayRangedAttackShot();
                }
            }
        }
    }
    public void CreateArcherEvents()
    {
    }

    /// <summary>
    /// Closes the window that PlayRangedAttackShot opens.
    /// </summary>
    public void ArrowShot()
    {
        m_canShotArrow = false;
    }

    /// <summary>
    /// Returns animation state to its defaults without touching the clips or the references stored
    /// by Init; NONE as the current type means the next Play call is not skipped. Fresh arrays
    /// replace the start-time and speed buffers.
    /// </summary>
    public void ResetAnimator()
    {
        m_blends = new Vector4(0.0f, 0.0f, 0.0f, 0.0f);
        m_blendStartTimes = new float[4];
        m_blendAnimSpeeds = new float[] { 1, 1, 1, 1 };
        m_blend = 0f;
        m_inAttack = false;
        m_needAutoStopAttack = false;
        m_needEndAttack = false;
        m_needShotArrow = false;
        m_timeSinceAttack = 0f;
        m_timeToEndAttack = 0f;
        m_canShotArrow = false;
        m_currentAnim = AgentAnimationType.NONE;
    }

    /// <summary>
    /// Reads the animator stored by Init, so it is only usable after Init.
    /// </summary>
    public bool inTransition
    {
        get { return m_crowdAnimator.isInTransition; }
    }

    public AgentAnimationType currentAnim
    {
        get { return m_currentAnim; }
    }

}
