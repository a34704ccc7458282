/*
 * An agent tied to one map cell and, optionally, to a spawn building. On each think it heals while
 * no enemy is listed, rebuilds its enemy list from its cell, refreshes its conditions and runs a
 * boss's return-to-spawner timer before the base logic. When it dies, it unregisters from its
 * spawn and from the game, and a neutral without a spawn marks the cell cleared if no neutrals
 * remain there. Save and load store and restore its spawn, cell and boss timer.
 */
using System;
using UnityEngine;

public class Neutral : Agent
{
    [SerializeField] [Space(10)] private bool m_isBoss;
    NeutralsSpawn m_spawn;
    /// <summary>
    /// Seconds a boss has gone without an enemy; this is compared with spawner.bossLeaveTime.
    /// </summary>
    float m_currentBossLeaveTime = 0;
    /// <summary>
    /// Update adds each frame's time and Think resets it, so ThinkReturnToSpawner sees the time
    /// between two thinks.
    /// </summary>
    float m_timeFromPrevThink = 0;
    public override void Init()
    {
        base.Init();
        // The cell comes from the current position; Load later replaces it with the saved cell.
        m_cell = Map.instance.GetCell(this.position);
        AddCondition(Conditions.NEUTRAL_GO_TO_RANDOM_POINT);
    }
    protected override void InitAIBehaviour()
    {
        ChangeAIBehavior(new NeutralAgentBehavior());
    }
    public override void OnEnable()
    {
        base.OnEnable();
        // A neutral keeps its assigned cell instead of following the cell underfoot, and it does
        // not use on-wall paths.
        RemoveCondition(Conditions.UPDATE_CELL_UNDER_AGENT);
        m_useOnWallPath = false;
        Game.instance.AddNeutral(this);
    }
    public override void OnDisable()
    {
        base.OnDisable();
    }
    protected override void Update()
    {
        base.Update();
        m_timeFromPrevThink += Time.deltaTime;
    }
    public void SetSpawn(NeutralsSpawn spawn)
    {
        m_spawn = spawn;
    }
    protected override void Think()
    {
        UpdateHealing();
        FindEnemies();
        UpdateReleaseCombatLock();
        UpdateResetTakeDamageCondition();
        UpdateSurfaceType();
        // This must run before the reset below, because it adds m_timeFromPrevThink to the boss
        // timer.
        ThinkReturnToSpawner();
        m_timeFromPrevThink = 0;
        BaseThink();
    }

    protected override void Die()
    {
        base.Die();
        m_spawn?.RemoveNeutral(this);
        Game.instance.RemoveNeutral(this);
        // Only a neutral without a spawn can clear the cell, and only when no other neutral
        // remains in it.
        if (Game.instance.HaveNeutralsInCell(m_cell) == false && m_spawn == null)
        {
            m_cell.NeutralsCleared();
        }
    }

    public override void OnMoveCompleted()
    {
        base.OnMoveCompleted();
    }
    void ThinkReturnToSpawner()
    {
        if (!spawner)
        {
            return;
        }
        if (isBoss)
        {
            // The timer runs only while the boss has no enemy and is not already returning;
            // otherwise it resets to 0. With bossLeaveTime 10 and thinks 0.5 s apart, the
            // condition is added after 20 enemy-free thinks.
            if (!haveEnemy && !HaveCondition(Conditions.NEUTRAL_RETURN_TO_SPAWNER))
            {
                m_currentBossLeaveTime += m_timeFromPrevThink;
                if (m_currentBossLeaveTime >= spawner.bossLeaveTime)
                {
                    AddCondition(Conditions.NEUTRAL_RETURN_TO_SPAWNER);
                    return;
                }
            }
            else
            {
                m_currentBossLeaveTime = 0;
            }
        }
    }
    void UpdateHealing()
    {
        // Heals 0.3% of maxHealth per think; with 1000 max health, that is 3 HP per think.
        if (fullHealth == false && m_enemies.Count == 0)
        {
            HealHP(0.003f*maxHealth);
        }
    }
    void FindEnemies()
    {
        if (Game.IN_SAVE_LOAD_GAME)
        {
            return;
        }
        m_updateClosestEnemiesWaitThinks++;
        // While enemies are already listed, the list is rebuilt only on every fifth think; with no
        // enemies it is searched on every think.
        if (m_updateClosestEnemiesWaitThinks < 5 && m_enemies.Count > 0)
        {
            return;
        }
        m_updateClosestEnemiesWaitThinks = 0;
        m_enemies.Clear();
        m_reachEnemies.Clear();
        Game.instance.GetEnemiesInCell(this, m_cell, m_reachEnemies);
        // Only enemies on terrain count, sorted nearest first, so m_enemies[0] is always the
        // closest.
        m_reachEnemies.RemoveAll((x) => x.agent.surfaceType != SurfaceType.TERRAIN);
        m_reachEnemies.Sort((a, b) => a.distance.CompareTo(b.distance));
        foreach(ReachableAgentStruct enemy in m_reachEnemies)
        {
            m_enemies.Add(enemy.agent);
        }
        UpdateHaveEnemyCondition();
        CheckEnemy();
    }
    protected override void UpdateHaveEnemyCondition()
    {
        RemoveCondition(Conditions.HAVE_ENEMIES_IN_ATTACK_RADIUS);
        if (m_enemies.Count > 0)
        {
            float d = Vector3.Distance(this.position, m_enemies[0].position);
            AddCondition(Conditions.HAVE_ENEMIES_IN_AGRO_RADIUS);
            // The attack condition depends on the nearest enemy only; with attackRadius 2, an
            // enemy 1.5 away adds it.
            if (d < attackRadius)
            {
                AddCondition(Conditions.HAVE_ENEMIES_IN_ATTACK_RADIUS);
                return;
            }
        }
        else
        {
            RemoveCondition(Conditions.HAVE_ENEMIES_IN_AGRO_RADIUS);
        }

    }
    void CheckEnemy()
    {
        RemoveCondition(Conditions.NEUTRAL_ENEMY_OUT_OF_CELL);
        // An agent enemy in another cell sets NEUTRAL_ENEMY_OUT_OF_CELL, and with no enemies left
        // in this cell the neutral also goes back to wandering.
        if (enemy != null && enemy is Agent)
        {
            Agent agent = (Agent)enemy;
            if (m_cell != agent.cell)
            {
                AddCondition(Conditions.NEUTRAL_ENEMY_OUT_OF_CELL);
                if (m_enemies.Count == 0)
                {
                    AddCondition(Conditions.NEUTRAL_GO_TO_RANDOM_POINT);
                }
            }

        }
    }
    public override void ApplySaveData(AgentSave save)
    {
        base.ApplySaveData(save);
        NeutralSave data = (NeutralSave)save;
        // Writes into the save object; -1 marks a neutral without a spawn.
        data.spawnID = m_spawn != null ? m_spawn.id : -1;
        data.cellID = m_cell.id;
        data.currentBossLeaveTime = m_currentBossLeaveTime;
    }
    public override void Load(AgentSave save)
    {
        NeutralSave data = (NeutralSave)save;
        if (data.spawnID != -1)
        {
            // Re-registers with its spawn, and as that spawn's boss if m_isBoss is set; the cell
            // is restored before base.Load runs.
            m_spawn = Map.instance.GetBuildingWithID(data.spawnID).GetComponent<NeutralsSpawn>();
            m_spawn.AddNeutral(this);
            m_currentBossLeaveTime = data.currentBossLeaveTime;
            if (m_isBoss)
            {
                m_spawn.SetBoss(this);
            }
        }
        m_cell = Map.instance.GetCell(data.cellID);
        base.Load(save);
    }
    public void GoToRandomPoint()
    {
        // The random point is relative to the cell, so the cell position is added; y is then
        // snapped to the terrain height.
        Vector3 newPoint = m_cell.position + m_cell.GetRandomPoint(false, MapCell.CellAreaType.INSIDE_ROUNDED);
        newPoint.y = TerrainEditor.instance.terrain.SampleHeight(newPoint);
        SetTargetPos(newPoint, true);
    }

    public bool isBoss => m_isBoss;
    public NeutralsSpawn spawner => m_spawn;
    /// <summary>
    /// True while the GameObject is active.
    /// </summary>
    public bool save => gameObject.activeSelf; 
}
