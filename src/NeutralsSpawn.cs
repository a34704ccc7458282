/*
 * Manages a camp of neutral creatures plus one boss on a map cell. It places itself a few frames
 * after it appears, then each frame refills ordinary neutrals on a timer up to m_maxCount and
 * spawns a boss when the camp thins out. Neutrals report back through RemoveNeutral, AddNeutral
 * and SetBoss, which keep m_neutrals and m_boss current. The boss is held apart from the list, so
 * it never counts toward the neutral limit. Timers go out to saves through ApplySaveData and come
 * back through Load.
 */
using System.Collections.Generic;
using UnityEngine;

public class NeutralsSpawn : BaseBuilding
{
    [Space(10.0f)]
    [SerializeField] private int m_maxCount = 3;
    [SerializeField] private float m_respawnTime = 1.0f;

    [Space(10.0f)]
    [SerializeField] private float m_bossRespawnTime = 50.0f;
    [SerializeField] private float m_bossLeaveTime = 60.0f;

    [Space(10.0f)]
    [SerializeField] private GameObject m_neutralPref;
    [SerializeField] private GameObject m_bossPref;

    [Space(10.0f)]
    [SerializeField] bool m_spawn = false;

    /// <summary>
    /// Holds only ordinary neutrals; SpawnNeutral routes a boss to m_boss instead.
    /// </summary>
    private List<Neutral> m_neutrals = new List<Neutral>();

    private float m_currentRespawnTime = 0.0f;

    private float m_currentBossRespawnTime = 0.0f;
    private Neutral m_boss;
    private bool m_bossKilled = false;

    /// <summary>
    /// Countdown of unplaced frames before Init runs; only the frame on which it reads 0 calls
    /// Init, which is the fifth Update with the default of 4.
    /// </summary>
    private int m_placeDelay = 4;

    public override void OnEnable()
    {
        base.OnEnable();
        // Tells the BaseResource component on this object not to be saved.
        this.GetComponent<BaseResource>().save = false;
    }

    private void Init()
    {
        MapCell cell = GetComponentInParent<MapCell>();
        // Flattening the offset from the cell's mass centre makes the spawner face outward
        // horizontally; SpawnNeutral then turns each creature to -forward, toward the centre.
        Vector3 dp = transform.position - cell.massCenter;
        dp.y = 0;
        transform.forward = dp;
        m_createFX = false;
        Place(cell);
        SetBuildingPercent(1, false, false);

        // Starts full with m_maxCount neutrals, and the boss timer begins complete, so the boss
        // can appear as soon as the count drops.
        CreateInitNeutrals();

        m_currentBossRespawnTime = m_bossRespawnTime;
    }

    protected override void Update()
    {
        if (!isPlaced)
        {
            if (m_placeDelay == 0)
            {
                Init();
            }
            m_placeDelay--;
            return;
        }

        base.Update();

        // Spawning is paused while a save is loading, but the inspector m_spawn toggle below still
        // fires.
        if (!Game.IN_SAVE_LOAD_GAME)
        {
            UpdateBoss();
            UpdateSpawnNeutral();
        }

        if (m_spawn)
        {
            m_spawn = false;
            // One-shot manual boss spawn; the flag clears itself so it spawns only once per
            // toggle.
            SpawnNeutral(m_bossPref, Vector3.zero);
        }
    }

    public override void Place(MapCell cell)
    {
        base.Place(cell);
        cell.occupiedNeutrals = true;
    }

    public void RemoveNeutral(Neutral neutral)
    {
        if (neutral.isBoss)
        {
            m_bossKilled = true;
            // Restarting the timer from 0 drives the respawn countdown in UpdateBoss and the value
            // of bossRespawnPercent.
            m_currentBossRespawnTime = 0;
            m_boss = null;
        }

        m_neutrals.Remove(neutral);
    }

    public void RemoveBoss()
    {
        // Unlike RemoveNeutral, this leaves m_bossKilled false, so UpdateBoss may spawn a new boss
        // at once if the camp is small.
        m_boss.DestroyModel();
        Game.instance.RemoveAgent(m_boss);
        Object.Destroy(m_boss.gameObject);
        m_boss = null;
    }

    protected override void Die()
    {
        base.Die();
        // Destroying the spawner at night releases a boss and its minions.
        if (!SunAndMoon.instance.isDay)
        {
            SpawnBoss();
        }
    }

    private void UpdateSpawnNeutral()
    {
        if (dead) return;

        // The timer runs only while below the limit and is not reset on reaching it, so partial
        // progress carries over. With m_respawnTime 1 and 2 of 3 present, one neutral appears
        // after one second.
        if (m_neutrals.Count < m_maxCount)
        {
            m_currentRespawnTime += Time.deltaTime;
            if (m_currentRespawnTime >= m_respawnTime)
            {
                m_currentRespawnTime = 0;
                SpawnNeutral(m_neutralPref, Vector3.zero);
            }
            MainGUI.instance.UpdateCurrentInfoGUI();
        }
    }

    private void UpdateBoss()
    {
        if (dead) return;

        // This timer keeps counting even while the boss lives; RemoveNeutral zeroes it on a boss
        // kill.
        m_currentBossRespawnTime += Time.deltaTime;
        if (m_bossKilled)
        {
            if (m_currentBossRespawnTime >= m_bossRespawnTime)
            {
                m_bossKilled = false;
            }

            MainGUI.instance.UpdateCurrentInfoGUI();
        }

        // Threshold example: with m_maxCount 3, CeilToInt(1.5) is 2, so the boss spawns once fewer
        // than 2 ordinary neutrals remain.
        if (!m_bossKilled && m_neutrals.Count < Mathf.CeilToInt(m_maxCount / 2.0f))
        {
            SpawnBoss();
        }
    }

    public void SpawnBoss()
    {
        bool spawnMinions = false;
        if (m_boss == null)
        {
            SpawnNeutral(m_bossPref, Vector3.zero);
            spawnMinions = true;
        }
        else
        {
            // A boss heading back to the spawner gets new minions and is called off; a boss
            // without that condition gets nothing.
            if (m_boss.HaveCondition(Conditions.NEUTRAL_RETURN_TO_SPAWNER))
            {
                spawnMinions = true;
            }
            m_boss.RemoveCondition(Conditions.NEUTRAL_RETURN_TO_SPAWNER);
        }

        Vector3 offset = new Vector3(0.5f, 0, 0.5f);
        if (spawnMinions)
        {
            SpawnNeutral(m_neutralPref, offset);
            // The second minion uses the offset turned 90° about up, (0.5, 0, -0.5), so the two
            // minions stand apart.
            SpawnNeutral(m_neutralPref, Quaternion.AngleAxis(90, Vector3.up) * offset);
        }
    }

    protected override void Hided()
    {
        base.Hided();
        // An empty camp tells its cell it has been cleared and destroys the spawner.
        if (m_neutrals.Count == 0)
        {
            m_cell.NeutralsCleared();
            Destroy(gameObject);
        }

        // Surviving neutrals lose their link to this spawner.
        m_neutrals.ForEach(x => x.SetSpawn(null));
        m_cell.RemoveResource(GetComponent<BaseResource>());
    }

    private void SpawnNeutral(GameObject pref, Vector3 posOffset)
    {
        GameObject go = Instantiate(pref, transform.position + posOffset, Quaternion.identity);
        go.transform.forward = -transform.forward;

        Neutral neu = go.GetComponent<Neutral>();
        neu.SetSpawn(this);
        // The boss reference is replaced, not added to the list, so a second boss prefab instance
        // would overwrite the first.
        if (neu.isBoss)
        {
            m_boss = neu;
        } else
        {
            m_neutrals.Add(neu);
        }
    }

    public void AddNeutral(Neutral neutral)
    {
        m_neutrals.Add(neutral);
    }

    public void SetBoss(Neutral neutral)
    {
        m_boss = neutral;
    }

    private void CreateInitNeutrals()
    {
        for (int i = 0; i < m_maxCount; i++)
        {
            SpawnNeutral(m_neutralPref, Vector3.zero);
        }
    }

    public override void ApplySaveData(BuildingSave save)
    {
        base.ApplySaveData(save);

        NeutralsSpawnSave neutralSave = (NeutralsSpawnSave)save;
        // Copies the spawner's live timers and kill flag into the save object; Load reads the same
        // three fields back.
        neutralSave.currentRespawnTime = m_currentRespawnTime;
        neutralSave.currentBossRespawnTime = m_currentBossRespawnTime;
        neutralSave.bossKilled = m_bossKilled;
    }

    public override float buildingTime { get { return 1; } }

    public override void Load(BuildingSave save)
    {
        base.Load(save);

        NeutralsSpawnSave neutralSave = (NeutralsSpawnSave)save;
        m_currentRespawnTime = neutralSave.currentRespawnTime;
        m_currentBossRespawnTime = neutralSave.currentBossRespawnTime;
        m_bossKilled = neutralSave.bossKilled;
    }

    #region info

    public float bossLeaveTime { get { return m_bossLeaveTime; } }
    public int neutralMaxCount { get { return m_maxCount; } }
    public int neutralCount { get { return m_neutrals.Count; } }
    /// <summary>
    /// Fraction of the current respawn wait elapsed, e.g. 0.5 s of a 1 s wait gives 0.5.
    /// </summary>
    public float neutralRespawnPercent { get { return m_currentRespawnTime / m_respawnTime; } }

    public bool bossAlive { get { return !m_bossKilled; } }
    /// <summary>
    /// Can exceed 1 while the boss is alive, since the timer keeps running.
    /// </summary>
    public float bossRespawnPercent { get { return m_currentBossRespawnTime / m_bossRespawnTime; } }

    #endregion
}
