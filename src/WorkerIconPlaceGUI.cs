/*
 * A worker slot in a building's info panel, showing the assigned worker's icon or an empty frame,
 * plus a bar for that worker's work progress. Show binds the slot to a building, an index and a
 * worker. A click through AddRemoveWorker either assigns a random free worker who can reach the
 * building or frees the slot. The click does nothing for military buildings or at night. Hover
 * info depends on the building kind, and for a Market on free special resources; GetPosition and
 * GetPivot are virtual so subclasses can place it.
 */
using UnityEngine;

public class WorkerIconPlaceGUI : MonoBehaviour 
{
    [SerializeField] [Space(10)] private GameObject m_icon, m_empty, m_emptyBorder;
    [SerializeField] private Transform m_progress;
    [SerializeField] private GameObject m_plusSign;// shows sign + for free place

    private BaseBuilding m_building;
    private WorkerAgent m_worker;
    private int m_placeIndex;

    private BuildingInfoGUI m_buildingInfoGUI;

    public void Show(bool val, int index, WorkerAgent worker, BaseBuilding building)
    {
        m_buildingInfoGUI = GetComponentInParent<BuildingInfoGUI>();

        m_worker = worker;
        // The icon is re-rendered only when the worker's icon source differs from the one already
        // set, so repeated Show calls for the same worker skip the render.
        if (m_worker && m_icon.GetComponent<Button3D>().iconRenderObject != m_worker.iconRenderer)
        {
            m_icon.GetComponent<Button3D>().iconRenderObject = m_worker.iconRenderer;
            m_icon.GetComponent<Button3D>().RenderIconNow();
        }

        m_placeIndex = index;

        // Slots beyond the building's capacity are hidden through val.
        this.gameObject.SetActive(val);

        m_building = building;

        HideEmptyBorder();

        if (m_plusSign != null)
        {
            // The plus sign is hidden for military buildings, where AddRemoveWorker ignores
            // clicks.
            m_plusSign.SetActive(!(m_building is MilitaryBuilding));
        }
    }

    public void ShowWorker(bool val)
    {
        m_icon.SetActive(val);
        m_empty.SetActive(!val);

        // Clearing the worker stops Update from driving the bar, and the bar is reset to empty.
        if (!val)
        {
            m_worker = null;
            m_progress.localScale = new Vector3(1f, 0f, 1f);
        }
    }

    public void AddRemoveWorker()
    {
        if(m_building is MilitaryBuilding)
        {
            return;
        }

        if (!SunAndMoon.instance.isDay)
        {
            return;
        }

        // An active empty frame means the slot is free, so the click fills it; otherwise the click
        // frees the current occupant.
        if (m_empty.activeSelf)
        {
            if (WorkerManager.instance.haveFreeWorker)
            {
                var workers = WorkerManager.instance.GetFreeWorkers();

                // Drops free workers for whom the building has no free agent position on the units
                // graph from the worker's current node. Stepping i back keeps the next worker from
                // being skipped.
                for (int i = 0; i < workers.Count; i++)
                {
                    if (m_building.nearBuildingPositionsManager.GetFreeNearBuildingPositions(NearBuildingPositionType.AGENT, GameGraphType.UNITS_GRAPH, workers[i].mainGraphNode) == null)
                    {
                        workers.RemoveAt(i);
						i--;
                    }
                }

                if (workers.Count > 0)
                {
                    WorkerAgent worker = workers[Random.Range(0, workers.Count)];
                    if (worker != null)
                    {
                        // The slot index is handed to WorkingPlace before TryChangeWork so the
                        // worker lands in this slot. The icon switches only when the change
                        // succeeds.
                        m_building.GetComponent<WorkingPlace>().SetNextWorkerPlace(m_placeIndex);

                        if (worker.TryChangeWork(m_building, false))
                        {
                            ShowWorker(true);
                        }
                    }   
                }
            }
        }
        else
        {
            ShowWorker(false);
            // Hides the icon, then frees the place in WorkingPlace.
            m_building.GetComponent<WorkingPlace>().FreeWorkerInPlace(m_placeIndex);
        }
    }

    public void ShowEmptyBorder()
    {
        m_emptyBorder.SetActive(true);
    }

    public void HideEmptyBorder()
    {
        m_emptyBorder.SetActive(false);
    }

    void Update()
    {
        if (m_worker)
        {
            m_progress.localScale = new Vector3(1f, m_worker.GetWorkProgress(), 1f);
        }
    }

    public bool isShowingWorker
    {
        get { return m_icon.activeSelf; }
    }

    public void MouseOut()
    {
            InfoWindow.instance.HideInfo();
    }

    public void MouseOver()
    {
        if (m_building is MilitaryBuilding)
        {
            InfoWindow.instance.ShowMenuButtonInfo(GetPosition(), GetPivot(), Localization.GetText("treaning_place"));
        }
        else if (m_building is Market)
        {
            Market market = m_building as Market;
            // A Market slot shows the normal help when a free special resource exists or the slot
            // already has a worker. Otherwise it explains why the place is not available.
            if (ResourceManager.instance.HaveFreeSpecResource() || market.GetComponent<WorkingPlace>().HaveWorker(m_placeIndex))
            {
                ShowInfoWithButtonsHelp();
            }
            else
            {
                string text = Localization.GetText("working_place_not_available") + " " + 
                              Localization.GetText("ui_text_no_spec_res") + " " +
                              Localization.GetText("spec_res_getting_help");
                InfoWindow.instance.ShowMenuButtonInfo(GetPosition(), GetPivot(), text);
            }
        }
        else
        {
            ShowInfoWithButtonsHelp();
        }
    }

    private void ShowInfoWithButtonsHelp()
    {
        InfoWindow.instance.ShowMenuButtonInfo(GetPosition(), GetPivot(), Localization.GetText("working_place"));
    }

    protected virtual Vector3 GetPosition()
    {
        return m_buildingInfoGUI.GetPosForInfo(this.gameObject);
    }

    protected virtual Vector2 GetPivot()
    {
        return new Vector2(1, 1);
    }
}
