/*
 * Drives the castle: when placed it points the enemy manager at it, updates the build GUI and
 * creates start workers, and when built it grants starting wood and gold, spawns start units and
 * schedules an autosave. During play, Update advances a spawn timer that adds an idle worker at
 * the castle, with a length scaled by worker count and mood, and counts down frames to the
 * scheduled autosave. Game.IN_SAVE_LOAD_GAME splits these steps into a new-game path and a loading
 * path, so loading skips units, wood, GUI and tutorial changes but still grants gold.
 */
using UnityEngine;
using Pathfinding;

public class Castle : BaseBuilding
{
    /// <summary>
    /// Set in Built and read through the static instance property, so it stays null until a castle
    /// finishes building.
    /// </summary>
    private static Castle m_instance;
    [Space(10)]
    [SerializeField] private Transform m_positionForWorker;
    [SerializeField] private float m_baseTimeToNextWorker = 1f;
    /// <summary>
    /// Added once per existing worker to the base spawn time, see baseTimeToNextWorker.
    /// </summary>
    [SerializeField] private float m_baseNextWorkerTimeIncrease;
    [SerializeField] private GameObject m_startUnit;
    [SerializeField] private int m_startUnitCount = 5;
    [SerializeField] private Transform m_bonfirePosition;
    [SerializeField] private float m_maxBonfireRadius = 5f;
    [SerializeField] private float m_minBonfireRadius = 5f;
    private float m_timeToNextWorker;
    /// <summary>
    /// Extra seconds while mood is negative: half of m_baseTimeToNextWorker, otherwise zero.
    /// </summary>
    private float m_timeToNextWorkerPenalty;
    /// <summary>
    /// Guards CreateInitialUnits so start units spawn at most once; set true on load so a loaded
    /// castle spawns none.
    /// </summary>
    private bool m_initialUnitsCreated;
    private float m_currentTimeToNextWorker;
    /// <summary>
    /// Frames left until Map.AutoSave; zero means no save is pending.
    /// </summary>
    private int m_autoSaveInFrames;
    private GraphNode m_bonfireClosestNode;

    public override void Place(MapCell cell)
    {
        base.Place(cell);

        if (!Game.IN_SAVE_LOAD_GAME)
        {
            EnemyManager.instance.SetPosition(transform.position);

            if (!Game.TUTORIAL_ENABLED)
                BuildingsGUI.instance.OnCastlePlaced();
            else
            {
                BuildingsGUI.instance.HideCastleButton();
                TutorialGUI.instance.HideDialogue();
            }
        }

        if (!Game.IN_SAVE_LOAD_GAME)
        {
            WorkerManager.instance.CreateStartWorkers();
        }

        Game.instance.autoChangeDayNight = true;

        // Nearest-node query limited by graph mask 1 with walkability not constrained, so the
        // bonfire maps to a node even if that node is unwalkable.
        NNConstraint nn = new NNConstraint();
        nn.graphMask = (GraphMask)1;
        nn.constrainWalkability = false;

        m_bonfireClosestNode = AstarPath.active.data.layerGridGraph.GetNearestForce(bonfirePosition, nn).node;
        StatsGUI.instance.UpdateStats(true);
    }

    protected override void Die()
    {
        base.Die();
        TutorialGUI.instance.SetStage(new TutorialGameLost());
        // Zeroing the counter cancels a pending autosave, so Update will not save after the castle
        // falls.
        m_autoSaveInFrames = 0;
    }

    protected override void Update()
    {
        base.Update();
        UpdateCreateWorker();
        // With 60 set in Built, the save fires on the 60th Update, when the counter reaches zero.
        if (m_autoSaveInFrames > 0)
        {
            m_autoSaveInFrames--;
            if (m_autoSaveInFrames == 0)
            {
                Map.instance.AutoSave();
            }
        }
    }

    protected override void OnDrawGizmosSelected()
    {
        base.OnDrawGizmosSelected();
    }

    protected override void Built()
    {
        base.Built();
        m_instance = this;

        if (!Game.IN_SAVE_LOAD_GAME)
        {
            if (!Game.TUTORIAL_ENABLED)
            {
                //creating some warkers
                CreateInitialUnits();
                m_autoSaveInFrames = 60;

                //wood for making first buildings
                ResourceManager.instance.ChangeResource(ResourceType.WOOD, 400);
            }
        }
        else
        {
            // A loaded game already has its units, so this blocks CreateInitialUnits.
            m_initialUnitsCreated = true;
        }

        //golds for making any buildings
        ResourceManager.instance.ChangeResource(ResourceType.GOLD, 1000);

        //first tutorial dialogue
        if (Game.TUTORIAL_ENABLED && !Game.IN_SAVE_LOAD_GAME)
        {
            TutorialGUI.instance.SetStage(new TutorialSawmill());
        }

    }

    public void CreateInitialUnits()
    {
        if (m_initialUnitsCreated)
            return;

        m_initialUnitsCreated = true;
        // All start units share one rotation, looking along m_exitBuildingPosition minus position,
        // and start inside the castle.
        Quaternion agentRotation = Quaternion.LookRotation(m_exitBuildingPosition - position);

        for (int i = 0; i < m_startUnitCount; i++)
        {
            Agent newAgent = GameObject.Instantiate(m_startUnit, position, agentRotation).GetComponent<Agent>();
            newAgent.SetInsideBuilding(this);
        }
    }

    private void UpdateCreateWorker()
    {
        if (Game.IN_MAIN_MENU || Game.IN_SAVE_LOAD_GAME)
            return;

        // The timer advances only while built, while the worker manager accepts a new worker,
        // while mood is at least -5, and by day; the early returns keep the elapsed time, so the
        // countdown pauses instead of resetting.
        if (isBuild && WorkerManager.instance.canAddNewWorker)
        {
            if (workerSpawnStopped)
                return;
            if (!SunAndMoon.instance.isDay)
                return;

            // Example: base 1, increase 0.5 and 4 workers give 3 seconds; mood 5 gives 3 / 1.5 =
            // 2; mood -2 gives 3 / 0.8 = 3.75 plus a 0.5 penalty, so timeToNextWorker is 4.25.
            m_timeToNextWorker = totalTimeToNextWorker;
            if (ResourceManager.instance.mood < 0)
                m_timeToNextWorkerPenalty = m_baseTimeToNextWorker / 2f;
            else
                m_timeToNextWorkerPenalty = 0f;

            m_currentTimeToNextWorker += Time.deltaTime;
            if (m_currentTimeToNextWorker >= timeToNextWorker)
            {
                // Reset to zero, so any time past the threshold is dropped.
                m_currentTimeToNextWorker = 0;
                WorkerAgent w = WorkerManager.instance.CreateWorker(transform.position);
                w.AddCondition(Conditions.WORKER_IDLE);
            }

            DataChanged();
        }
    }

    public float timeToNextWorker { get { return m_timeToNextWorker + m_timeToNextWorkerPenalty; } }
    public float passedTimeToWorker { get { return m_currentTimeToNextWorker; } }
    public override float buildingTime { get { return 10; } }
    public static Castle instance { get { return m_instance; } }
    public float baseTimeToNextWorker { get { return m_baseTimeToNextWorker + m_baseNextWorkerTimeIncrease * WorkerManager.instance.workerCount; } }
    public float totalTimeToNextWorker { get { return baseTimeToNextWorker / (1 + ResourceManager.instance.mood / 10f); } }
    /// <summary>
    /// Below -5 spawning stops, so while spawning the divisor in totalTimeToNextWorker stays at
    /// least 0.5.
    /// </summary>
    public bool workerSpawnStopped { get { return ResourceManager.instance.mood < -5; } }
    public Vector3 bonfirePosition { get { return m_bonfirePosition.position; } }
    public GraphNode bonfireClosestNode { get { return m_bonfireClosestNode; } }
    public float maxBonfireRadius { get { return m_maxBonfireRadius; } }
    public float minBonfireRadius { get { return m_minBonfireRadius; } }
}
