/*
 * Turns mouse, Shift and Ctrl input into selection of units, workers, buildings and map cells, and
 * into move or attack orders carried out through formations. Update runs a fixed chain each frame:
 * keeping the Shift lock list, the double-click timer, drawing the drag rectangle, collecting what
 * lies inside it, handling clicks, raycasting for the hovered object, setting the cursor, then
 * finding the hovered cell. The selection lives in m_selectedObjects with the agents and workers
 * of that selection kept beside it in m_agents and m_workers. A right press builds pending
 * formations in m_newFormations through GetNewFormations. They are committed at once by
 * CompleteInput, or aimed while the button is held and rebuilt and committed on release.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SelectionManager : MonoBehaviour
{
	[SerializeField]
	private RectTransform m_selectionSquare;

	[SerializeField]
	private RectTransform m_selectionSquareImage;

	[SerializeField]
	private CanvasScaler m_canvasScaler;

	[SerializeField]
	private GameObject m_fxTargetPoint_prefab;

	/// <summary>
	/// Screen pixels the mouse must travel with the left button held before a press becomes a
	/// rectangle drag. The test is a strict greater-than, so with 10 a move of exactly 10 pixels
	/// stays a click.
	/// </summary>
	[SerializeField]
	private int m_pixelToDrag = 10;

	/// <summary>
	/// Seconds allowed between two left presses on the same object for them to count as a double
	/// click. It is compared with m_currentDoubleClickTime, which grows every frame and is zeroed
	/// on each left press.
	/// </summary>
	[SerializeField]
	private float m_doubleClickTime = 1f;

	[SerializeField]
	private float m_distanceBetweenSquads = 5f;

	/// <summary>
	/// Set only by a left press outside the GUI and cleared on release. A drag can start only while
	/// it is set, so a press that began over the GUI never opens a rectangle.
	/// </summary>
	private bool m_clicked;

	private bool m_drag;

	/// <summary>
	/// Screen position of the last left press and the fixed corner of the selection rectangle.
	/// </summary>
	private Vector3 m_startPoint = Vector3.zero;

	private Map m_map;

	/// <summary>
	/// The single selected object as it was just before the latest left press, or null when zero or
	/// several objects were selected; the double-click test compares it with the hovered object.
	/// </summary>
	private SelectableObject m_prevSelectedObject;

	/// <summary>
	/// Object currently under the mouse, found by raycast, or null. It keeps its highlight until
	/// another object replaces it or nothing is hit.
	/// </summary>
	private SelectableObject m_highlightedObject;

	private List<SelectableObject> m_highlightedObjects = new List<SelectableObject>();

	/// <summary>
	/// Building and agent hovered at the moment of the last right press. Release handling and
	/// CompleteInput read these, so the order keeps its press-time target even if the mouse has
	/// moved since.
	/// </summary>
	private BaseBuilding m_highlightedBuildingForInput;

	private Agent m_highlightedAgentForInput;

	/// <summary>
	/// Hovered cell, or null when that cell is blocked or neither explorable nor explored while a
	/// start cell exists.
	/// </summary>
	private MapCell m_currentCell;

	private MapCell m_selectedCell;

	/// <summary>
	/// Snapshot of the selection taken while Shift is held. During a drag it is merged into each
	/// frame's rectangle result, so a Shift-drag adds to the selection instead of replacing it.
	/// </summary>
	private List<SelectableObject> m_lockSelectedObjects = new List<SelectableObject>();

	private List<SelectableObject> m_selectedObjects = new List<SelectableObject>();

	private List<Vector3> m_positionForUnits = new List<Vector3>();

	/// <summary>
	/// Non-worker agents of the current selection, kept beside m_selectedObjects. A right press
	/// sorts it by agent type before formations are built.
	/// </summary>
	private List<Agent> m_agents = new List<Agent>();

	private List<WorkerAgent> m_workers = new List<WorkerAgent>();

	/// <summary>
	/// Formations made by the latest right press, each paired with the agents meant for it, not yet
	/// handed over. DestroyNewFormations discards them; CompleteInput commits them.
	/// </summary>
	private Dictionary<Formation, List<Agent>> m_newFormations = new Dictionary<Formation, List<Agent>>();

	/// <summary>
	/// World point under the mouse at the last right press that went down the formation path;
	/// reused when the formation is rebuilt on release.
	/// </summary>
	private Vector3 m_formationTarget = Vector3.zero;

	/// <summary>
	/// Screen position at which the pending formation was last aimed; aim is recomputed only after
	/// the mouse moves more than 1 pixel from it.
	/// </summary>
	private Vector3 m_lastMousePosForFormationAim = Vector3.zero;

	/// <summary>
	/// Horizontal facing given to every committed formation as aimDirection.
	/// </summary>
	private Vector3 m_formationAim = Vector3.forward;

	/// <summary>
	/// Mouse position at the last refresh of the wall position preview; a move of 1 pixel or more
	/// from it triggers the next refresh.
	/// </summary>
	private Vector3 prevMousePos;

	private static SelectionManager m_instance;

	private Vector3 m_centerPoint = Vector3.zero;

	private Vector3 m_movingAim = Vector3.zero;

	private float m_currentDoubleClickTime;

	/// <summary>
	/// Static switch that stops all per-frame processing while true. Start sets it back to false.
	/// </summary>
	public static bool disabledInput;

	/// <summary>
	/// Recomputed only on left release, as whether anything is selected. UpdateLockObjects does
	/// nothing while it is false.
	/// </summary>
	private bool m_selectedSomeObjects;

	/// <summary>
	/// Set when the hovered object changes, so the wall position preview refreshes on the next
	/// frame even without mouse movement.
	/// </summary>
	private bool m_needUpdateInput;

	private bool m_isWallStructure;

	private bool m_clickOnEnemy;

	/// <summary>
	/// True when the pending order waits for right-button release so the player can drag to aim the
	/// formation.
	/// </summary>
	private bool m_completeInputWithMouseUp;

	/// <summary>
	/// True only between crossing the drag threshold and releasing the left button.
	/// </summary>
	public bool isSelecting => m_drag;

	/// <summary>
	/// Returns the hovered cell (m_currentCell), not m_selectedCell.
	/// </summary>
	public MapCell selectedCell => m_currentCell;

	public int selectionObjectCount => m_selectedObjects.Count;

	public List<Agent> agents => m_agents;

	public static SelectionManager instance => m_instance;

	/// <summary>
	/// Scene view debug drawing: a small cube and a 5-unit line along m_movingAim from
	/// m_centerPoint, plus a cube at each stored unit position.
	/// </summary>
	private void OnDrawGizmos()
	{
		Gizmos.color = Color.red;
		Gizmos.DrawCube(m_centerPoint, Vector3.one * 0.2f);
		Gizmos.DrawLine(m_centerPoint, m_centerPoint + m_movingAim * 5f);
		foreach (Vector3 positionForUnit in m_positionForUnits)
		{
			Gizmos.color = Color.red;
			Gizmos.DrawCube(positionForUnit, Vector3.one * 0.2f);
		}
	}

	/// <summary>
	/// Both rectangle graphics start hidden and appear only once a press passes the drag threshold.
	/// </summary>
	private void Start()
	{
		m_instance = this;
		disabledInput = false;
		m_selectionSquare.gameObject.SetActive(value: false);
		m_selectionSquareImage.gameObject.SetActive(value: false);
		m_map = Map.instance;
	}

	/// <summary>
	/// Order matters: DrawScreenRectangle sizes the square before FindObjectsInSelectionRectangle
	/// reads it, and UpdateInput works with the hovered object found on the previous frame, since
	/// hover is refreshed after input. Nothing runs while the in-game menu shows or either disable
	/// flag is set.
	/// </summary>
	private void Update()
	{
		if (!MainGUI.instance.ingameMenuShowing)
		{
			if (disabledInput)
			{
				return;
			}
			if (Game.instance.disableInputAndGUI)
			{
				return;
			}
			UpdateLockObjects();
			UpdateDoubleClick();
			DrawScreenRectangle();
			FindObjectsInSelectionRectangle();
			UpdateInput();
			UpdateFindSelectableObject();
			UpdateCursor();
			UpdateFindCurrentCell();
		}
	}

	/// <summary>
	/// With Shift held and a selection present, the snapshot is taken only when the lock list is
	/// empty, so it is not refreshed mid-drag. Releasing Shift clears it unless a drag is running,
	/// so locked objects survive until that drag ends.
	/// </summary>
	private void UpdateLockObjects()
	{
		if (!m_selectedSomeObjects)
		{
			return;
		}
		if (Input.GetKey(KeyCode.LeftShift))
		{
			if (m_lockSelectedObjects.Count == 0)
			{
				m_lockSelectedObjects = new List<SelectableObject>(m_selectedObjects);
			}
		}
		else if (!m_drag)
		{
			m_lockSelectedObjects.Clear();
		}
	}

	private void UpdateDoubleClick()
	{
		m_currentDoubleClickTime += Time.deltaTime;
	}

	/// <summary>
	/// Rebuilds a bottom-left-origin screen Rect from the pivot-anchored square. Example: pivot
	/// (1,1), position (300,200), size (100,50) gives x 200, y 150, width 100, height 50. Only the
	/// four corner pivots are handled, which are the only ones DrawScreenRectangle sets.
	/// </summary>
	private void FindObjectsInSelectionRectangle()
	{
		if (!m_drag)
		{
			return;
		}
		Rect rect = new Rect();
		Vector2 sizeDelta = m_selectionSquare.sizeDelta;
		Vector2 pivot = m_selectionSquare.pivot;
		if (pivot.x == 0f && pivot.y == 0f)
		{
			rect.x = m_selectionSquare.position.x;
			rect.y = m_selectionSquare.position.y;
		}
		if (pivot.x == 0f && pivot.y == 1f)
		{
			rect.x = m_selectionSquare.position.x;
			rect.y = m_selectionSquare.position.y - sizeDelta.y;
		}
		if (pivot.x == 1f && pivot.y == 0f)
		{
			rect.x = m_selectionSquare.position.x - sizeDelta.x;
			rect.y = m_selectionSquare.position.y;
		}
		if (pivot.x == 1f && pivot.y == 1f)
		{
			rect.x = m_selectionSquare.position.x - sizeDelta.x;
			rect.y = m_selectionSquare.position.y - sizeDelta.y;
		}
		rect.width = sizeDelta.x;
		rect.height = sizeDelta.y;
		List<Agent> agentsInRect = Game.instance.GetAgentsInRect(rect);
		List<SelectableObject> objectsToSelect = new List<SelectableObject>();
		// When any player agent is inside the rectangle, orc-faction agents are dropped; with no
		// player agent present, other factions stay selectable.
		if (agentsInRect.Find((Agent x) => x.faction == Factions.PLAYER) != null)
		{
			agentsInRect.RemoveAll((Agent x) => x.faction == Factions.ORCS);
		}
		for (int i = 0; i < agentsInRect.Count; i++)
		{
			SelectableObject selectableObject = agentsInRect[i].selectableObject;
			if (!objectsToSelect.Contains(selectableObject))
			{
				objectsToSelect.Add(selectableObject);
			}
		}
		List<WorkerAgent> agentsInScreenRect = WorkerManager.instance.GetAgentsInScreenRect(rect);
		foreach (WorkerAgent worker in agentsInScreenRect)
		{
			SelectableObject workerSelectable = worker.selectableObject;
			if (!objectsToSelect.Contains(workerSelectable))
			{
				objectsToSelect.Add(workerSelectable);
			}
		}
		// Buildings count only when no unit or worker was caught. With an empty selection the
		// first building found replaces the selection. If the first selected object is a building,
		// it is kept. If it is a unit, nothing is added here.
		if (objectsToSelect.Count == 0)
		{
			List<BaseBuilding> buildingsInScreenRect = Map.instance.GetBuildingsInScreenRect(rect);
			if (buildingsInScreenRect.Count > 0)
			{
				if (m_selectedObjects.Count == 0)
				{
					ResetCellSelection();
					ResetObjectSelection();
					objectsToSelect.Add(buildingsInScreenRect[0].GetComponent<SelectableObject>());
				}
				else if (!m_selectedObjects[0].isUnit)
				{
					objectsToSelect.Add(m_selectedObjects[0]);
				}
			}
		}
		// Locked objects are merged back, and their agents go into the matching worker or agent
		// list so those lists stay in step with the selected objects.
		foreach (SelectableObject lockSelectedObject in m_lockSelectedObjects)
		{
			if (lockSelectedObject != null && !objectsToSelect.Contains(lockSelectedObject))
			{
				objectsToSelect.Add(lockSelectedObject);
				Agent lockedAgent = lockSelectedObject.GetComponent<Agent>();
				if (lockedAgent != null && lockedAgent.isWorker && !agentsInScreenRect.Contains((WorkerAgent)lockedAgent))
				{
					agentsInScreenRect.Add((WorkerAgent)lockedAgent);
				}
				else if (lockedAgent != null && !lockedAgent.isWorker && !agentsInRect.Contains(lockedAgent))
				{
					agentsInRect.Add(lockedAgent);
				}
			}
		}
		UpdateAgentsAndWorkerSelection(objectsToSelect, agentsInScreenRect, agentsInRect);
	}

	/// <summary>
	/// Diffs the wanted set against the current selection, so only objects that change get
	/// Select/Deselect calls and objects that stay selected are not re-selected every drag frame.
	/// m_workers takes the passed list itself; m_agents gets a copy, so later sorting or removal
	/// does not touch the caller's list.
	/// </summary>
	private void UpdateAgentsAndWorkerSelection(List<SelectableObject> objects, List<WorkerAgent> workers, List<Agent> agents)
	{
		List<SelectableObject> objectsToAdd = new List<SelectableObject>();
		List<SelectableObject> objectsToRemove = new List<SelectableObject>();
		foreach (SelectableObject @object in objects)
		{
			if (!m_selectedObjects.Contains(@object))
			{
				objectsToAdd.Add(@object);
			}
		}
		foreach (SelectableObject selectedObject in m_selectedObjects)
		{
			if (!objects.Contains(selectedObject))
			{
				objectsToRemove.Add(selectedObject);
			}
		}
		foreach (SelectableObject addedObject in objectsToAdd)
		{
			addedObject.ShowHighlight();
			addedObject.Select();
			m_selectedObjects.Add(addedObject);
		}
		foreach (SelectableObject removedObject in objectsToRemove)
		{
			removedObject.HideHighlight();
			removedObject.Deselect();
			m_selectedObjects.Remove(removedObject);
		}
		m_workers = workers;
		m_agents = new List<Agent>(agents);
		ShowUnitsGUI();
	}

	/// <summary>
	/// Also drops the object from the lock list so a later Shift-drag does not bring it back. The
	/// agent lists change only if the object was actually selected.
	/// </summary>
	public void RemoveAgentFromSelection(SelectableObject obj, Agent agent)
	{
		m_lockSelectedObjects.Remove(obj);
		if (m_selectedObjects.Remove(obj))
		{
			if (agent.isWorker)
			{
				m_workers.Remove((WorkerAgent)agent);
			}
			obj.HideHighlight();
			obj.Deselect();
			m_agents.Remove(agent);
		}
	}

	/// <summary>
	/// A single selected building leaves the GUI as it is. With several objects, soldiers take
	/// priority over workers. An empty selection shows and hides nothing.
	/// </summary>
	private void ShowUnitsGUI()
	{
		if (m_selectedObjects.Count == 1)
		{
			if (!m_selectedObjects[0].isUnit)
			{
				return;
			}
			if (m_agents.Count == 1)
			{
				MainGUI.instance.ShowUnitInfoGUI(m_agents[0]);
			}
			else if (m_workers.Count == 1)
			{
				MainGUI.instance.ShowUnitInfoGUI(m_workers[0]);
			}
		}
		else if (m_selectedObjects.Count > 1)
		{
			if (m_agents.Count > 0)
			{
				MainGUI.instance.ShowMultiplyUnitsInfoGUI(m_agents.ToArray());
			}
			else if (m_workers.Count > 0)
			{
				MainGUI.instance.ShowMultiplyUnitsInfoGUI(m_workers.ToArray());
			}
		}
	}

	/// <summary>
	/// ResetObjectSelection is a no-op while Shift is held, but the diff below still deselects
	/// anything not in the given agents. The worker list is always left empty.
	/// </summary>
	public void SelectUnits(List<Agent> agents)
	{
		ResetObjectSelection();
		List<SelectableObject> objectsToSelect = new List<SelectableObject>();
		foreach (Agent agent in agents)
		{
			objectsToSelect.Add(agent.selectableObject);
		}
		UpdateAgentsAndWorkerSelection(objectsToSelect, new List<WorkerAgent>(), agents);
	}

	/// <summary>
	/// Handles right-button orders, then left-button selection. Each part reads state set by the
	/// others across frames, so the blocks depend on their order.
	/// </summary>
	private void UpdateInput()
	{
		// Refreshes the on-wall position preview when the mouse moves at least 1 pixel or the
		// hovered object changed.
		if (Vector3.Distance(Input.mousePosition, prevMousePos) >= 1f || m_needUpdateInput)
		{
			m_needUpdateInput = false;
			UpdateShowOnWallPositions();
		}
		// While the right button is held with exactly one pending formation, it is turned to face
		// the mouse point on the ground, ignoring height.
		if (Input.GetMouseButton(1) && m_newFormations.Count == 1 && Vector3.Distance(m_lastMousePosForFormationAim, Input.mousePosition) > 1f)
		{
			Formation formation = null;
			foreach (KeyValuePair<Formation, List<Agent>> newFormation in m_newFormations)
			{
				formation = newFormation.Key;
				break;
			}
			if ((bool)formation)
			{
				Vector3 aim = m_map.mousePositionForAgents - formation.position;
				aim.y = 0f;
				formation.forward = aim;
				m_formationAim = aim;
				formation.ShowAgentsPosition();
			}
			m_lastMousePosForFormationAim = Input.mousePosition;
		}
		// On a deferred release the preview formation is discarded and rebuilt with reuse allowed
		// and the final step enabled, which resets final targets and makes agents think. It is
		// committed only when exactly one formation results, keeping the aim set by the drag.
		if (Input.GetMouseButtonUp(1) && m_completeInputWithMouseUp)
		{
			DestroyNewFormations();
			m_newFormations = GetNewFormations(m_formationTarget, m_isWallStructure, m_clickOnEnemy, m_highlightedAgentForInput, onlyNewFormation: false, completeInputWithMouseUp: false);
			if (m_newFormations.Count == 1)
			{
				CompleteInput();
				CreateTargetPointFX(m_formationTarget);
			}
		}
		// A right press with a building selected goes to that building; with only units selected
		// it becomes a move or attack order.
		if (Input.GetMouseButtonDown(1) && !MainGUI.instance.IsOverGUI())
		{
			if (!OnlyUnitsInSelectedObjects())
			{
				if (m_selectedObjects.Count == 1)
				{
					BaseBuilding selectedBuilding = m_selectedObjects[0].GetComponent<BaseBuilding>();
					if ((bool)selectedBuilding)
					{
						selectedBuilding.OnActionClick(m_map.mousePosition);
					}
				}
			}
			else
			{
				// Orders are refused when any selected agent is not of the player faction, unless
				// enemy control is enabled.
				if ((bool)m_agents.Find((Agent x) => x.faction != Factions.PLAYER) && !Game.instance.controllEnemyUnits)
				{
					return;
				}
				// Agents are ordered by type before formations receive them.
				SortSelectedUnitsByAgentType();
				m_highlightedBuildingForInput = ((!(m_highlightedObject != null)) ? null : m_highlightedObject.GetComponent<BaseBuilding>());
				m_highlightedAgentForInput = ((!(m_highlightedObject != null)) ? null : m_highlightedObject.GetComponent<Agent>());
				m_isWallStructure = (m_highlightedBuildingForInput is Tower || m_highlightedBuildingForInput is BaseWallSegment);
				m_clickOnEnemy = false;
				m_completeInputWithMouseUp = false;
				if (m_agents.Count > 0)
				{
					// A right click on a dead or unfinished building does nothing.
					if (m_highlightedBuildingForInput != null && (m_highlightedBuildingForInput.dead || !m_highlightedBuildingForInput.builded))
					{
						return;
					}
					// Clicking an enemy agent tells every selected agent about it and commits the
					// order at once. Any other target defers it to mouse-up so the player can drag
					// to aim. A wall target always commits at once.
					if (m_highlightedAgentForInput != null && FactionsHepler.IsEnemy(m_agents[0].faction, m_highlightedAgentForInput.faction))
					{
						m_agents.ForEach(delegate(Agent x)
						{
							x.SetUserSelectedEnemy(m_highlightedAgentForInput);
						});
						m_clickOnEnemy = true;
					}
					else
					{
						m_completeInputWithMouseUp = true;
					}
					if (m_isWallStructure)
					{
						m_completeInputWithMouseUp = false;
					}
					// Formations are built only with no building hovered, a building hostile to
					// the player, an enemy agent, or a wall target. A friendly building that is
					// not a wall leaves the soldiers without an order.
					if (m_highlightedBuildingForInput == null || FactionsHepler.IsEnemy(m_highlightedBuildingForInput.faction, Factions.PLAYER) || m_clickOnEnemy || m_isWallStructure)
					{
						m_formationTarget = m_map.mousePositionForAgents;
						DestroyNewFormations();
						// A single agent is never deferred. With one agent the non-wall path of
						// GetNewFormations yields fewer than two agents to order and so no
						// formation, and the block below moves the agent directly.
						if (m_agents.Count == 1)
						{
							m_completeInputWithMouseUp = false;
						}
						m_newFormations = GetNewFormations(m_formationTarget, m_isWallStructure, m_clickOnEnemy, m_highlightedAgentForInput, onlyNewFormation: true, m_completeInputWithMouseUp);
						if (m_agents.Count == 1)
						{
							Agent agent = m_agents[0];
							agent.PlayStartMoveSFX();
							agent.ResetFormation();
							if (agent.onWallPath.pathSet)
							{
								agent.onWallPath.needUpdate = true;
							}
							if (!m_clickOnEnemy)
							{
								// The ground target is set only when the agent has no final wall
								// position, so a wall target stays in place.
								agent.AddCondition(Conditions.NEED_MOVE_TO_INPUT_POSITION);
								if (agent.finalTargetWallPosition == null)
								{
									agent.SetTargetPos(m_map.mousePosition);
								}
							}
							agent.RemoveCondition(Conditions.OUT_OF_STAND_POSITION);
							if (m_highlightedAgentForInput == null)
							{
								CreateTargetPointFX(m_map.mousePosition);
							}
						}
						// Deferred case: the pending formation shows agent selection markers now.
						// The mouse position is recorded so aiming starts only after the mouse
						// moves.
						if (m_completeInputWithMouseUp)
						{
							Formation formation = null;
							foreach (KeyValuePair<Formation, List<Agent>> newFormation in m_newFormations)
							{
								formation = newFormation.Key;
							}
							formation.CreateAgentsSelections();
							m_lastMousePosForFormationAim = Input.mousePosition;
						}
						else if (!m_completeInputWithMouseUp)
						{
							// Immediate case: the formation faces from the group's average
							// position to the target. Example: agents at (0,0,0) and (2,0,4)
							// average to (1,0,2); a target at (5,1,2) gives aim (4,0,0).
							if (m_newFormations.Count == 1)
							{
								Formation formation2 = null;
								Vector3 middle = Vector3.zero;
								foreach (KeyValuePair<Formation, List<Agent>> newFormation2 in m_newFormations)
								{
									formation2 = newFormation2.Key;
									// The formation gets its agents only in CompleteInput, so the
									// middle is taken from the agents handed to it.
									newFormation2.Value.ForEach(delegate(Agent x) { middle += x.position; });
									middle /= newFormation2.Value.Count;
								}
								Vector3 aim = m_formationTarget - middle;
								aim.y = 0f;
								formation2.forward = aim;
								m_formationAim = aim;
							}
							CompleteInput();
						}
					}
				}
				else if (SunAndMoon.instance.isDay && m_workers.Count > 0)
				{
					CreateTargetPointFX(m_map.mousePosition);
					m_workers[0].PlayStartMoveSFX();
					for (int i = 0; i < m_workers.Count; i++)
					{
						m_workers[i].TryChangeWork(m_highlightedBuildingForInput);
					}
				}
			}
		}
		// SelectObjectUnderMouse stores the previous single selection before the double-click
		// check reads it. The timer is zeroed on every press, and any pending formation preview is
		// discarded.
		if (Input.GetMouseButtonDown(0) && !MainGUI.instance.IsOverGUI())
		{
			m_startPoint = Input.mousePosition;
			m_clicked = true;
			if (m_map.notPlacedBuilding == null)
			{
				SelectObjectUnderMouse();
			}
			if (m_prevSelectedObject == m_highlightedObject && m_currentDoubleClickTime <= m_doubleClickTime)
			{
				SelectUnitsInScreen();
			}
			m_currentDoubleClickTime = 0f;
			DestroyNewFormations();
		}
		if (Input.GetMouseButton(0) && m_clicked && !m_drag && Vector3.Distance(m_startPoint, Input.mousePosition) > (float)m_pixelToDrag)
		{
			m_drag = true;
			m_selectionSquare.gameObject.SetActive(value: true);
			m_selectionSquareImage.gameObject.SetActive(value: true);
		}
		// On release the rectangle graphics are hidden and parked at x -1000. With Shift held, the
		// final selection becomes the new lock snapshot.
		if (Input.GetMouseButtonUp(0))
		{
			m_clicked = false;
			m_drag = false;
			m_selectionSquare.gameObject.SetActive(value: false);
			m_selectionSquare.transform.position = Vector3.left * 1000f;
			m_selectionSquareImage.gameObject.SetActive(value: false);
			m_selectionSquareImage.transform.position = Vector3.left * 1000f;
			m_selectedSomeObjects = (m_selectedObjects.Count != 0);
			if (Input.GetKey(KeyCode.LeftShift))
			{
				m_lockSelectedObjects = new List<SelectableObject>(m_selectedObjects);
			}
		}
	}

	/// <summary>
	/// Ctrl held at the moment of commit decides attack-while-moving for every agent. Each pending
	/// formation then receives its agents, the reach condition and m_formationAim. The dictionary
	/// is cleared without destroying them, so they stay in use.
	/// </summary>
	private void CompleteInput()
	{
		bool attackWhileMoving = Input.GetKey(KeyCode.LeftControl);
		foreach (Agent agent in m_agents)
		{
			if (agent.onWallPath.pathSet)
			{
				agent.onWallPath.needUpdate = true;
			}
			// No hovered building clears the user-chosen building. A hostile one becomes the
			// target. A friendly one leaves the agent's current building target as it is.
			if (!(m_highlightedBuildingForInput != null))
			{
				agent.ResetUserSelectedBuidling();
			}
			else if (FactionsHepler.IsEnemy(m_agents[0].faction, m_highlightedBuildingForInput.faction))
			{
				agent.SetUserSelectedBuilding(m_highlightedBuildingForInput);
			}
			if (!(m_highlightedAgentForInput != null))
			{
				agent.ResetUserSelectedEnemy();
			}
			if (m_highlightedAgentForInput == null && m_highlightedBuildingForInput == null)
			{
				agent.ResetEnemyObject();
			}
			agent.SetCondition(Conditions.CAN_ATTACK_WHILE_MOVING, attackWhileMoving);
		}
		foreach (KeyValuePair<Formation, List<Agent>> newFormation in m_newFormations)
		{
			Formation formation = newFormation.Key;
			formation.InitAgents(newFormation.Value);
			formation.AddNeedReachFormationCondition();
			formation.aimDirection = m_formationAim;
		}
		m_newFormations.Clear();
		m_completeInputWithMouseUp = false;
	}

	/// <summary>
	/// Destroys the formations that were never committed; committed ones have already been removed
	/// from the dictionary by CompleteInput.
	/// </summary>
	private void DestroyNewFormations()
	{
		foreach (KeyValuePair<Formation, List<Agent>> newFormation in m_newFormations)
		{
			newFormation.Key.DestroyNow();
		}
		m_newFormations.Clear();
	}

	/// <summary>
	/// Returns formations paired with their agents. It is empty when a wall target has no path or
	/// no room (a notification points at the first agent) or fewer than two agents are to be
	/// ordered. With completeInputWithMouseUp true it only previews: final targets stay, wall
	/// positions are not assigned and agents are not told to think.
	/// </summary>
	private Dictionary<Formation, List<Agent>> GetNewFormations(Vector3 target, bool isWallStructure, bool clickOnEnemy, Agent selectedAgent, bool onlyNewFormation, bool completeInputWithMouseUp)
	{
		Dictionary<Formation, List<Agent>> newFormations = new Dictionary<Formation, List<Agent>>();
		List<Agent> agentsToOrder = new List<Agent>();
		if (isWallStructure)
		{
			if (!OnWallPositionsManager.instance.pathPossible)
			{
				if ((bool)NotificationsGUI.instance)
				{
					NotificationsGUI.instance.AddTargetsToNotification(NotificationType.SQUAD_CANT_REACH_DESTINATION, new List<GameObject> { m_agents[0].gameObject });
				}
				return newFormations;
			}
			if (!OnWallPositionsManager.instance.haveSpace)
			{
				if ((bool)NotificationsGUI.instance)
				{
					NotificationsGUI.instance.AddTargetsToNotification(NotificationType.NOT_ENOUGHT_SPACE_FOR_SQUAD_ON_WALL, new List<GameObject> { m_agents[0].gameObject });
				}
				return newFormations;
			}
			if (!completeInputWithMouseUp)
			{
				agentsToOrder = OnWallPositionsManager.instance.AssignPositions(m_agents);
			}
		}
		else
		{
			foreach (Agent agent in m_agents)
			{
				// When an enemy was clicked, agents already standing on a wall position are left
				// out of the order.
				if (agent.onWallPosition == null || !clickOnEnemy)
				{
					if (!completeInputWithMouseUp)
					{
						agent.SetFinalTargetPosition(null);
					}
					agentsToOrder.Add(agent);
				}
			}
		}
		if (agentsToOrder.Count > 1)
		{
			// firstAgentOnWall comes only from the first agent: it is true when that agent has a wall
			// position.
			bool firstAgentOnWall = true;
			foreach (Agent firstAgent in agentsToOrder)
			{
				if (firstAgent.haveOnWallPosition)
				{
					break;
				}
				firstAgentOnWall = false;
				break;
			}
			// Zone -1 gathers agents without a wall position. Example: A and B off the wall and C
			// in zone 3 give two keys; on a ground target this is case 3, one new formation
			// holding all three.
			Dictionary<int, List<Agent>> agentsByWallZone = new Dictionary<int, List<Agent>>();
			foreach (Agent zoneAgent in agentsToOrder)
			{
				int wallZoneId = -1;
				if (zoneAgent.haveOnWallPosition)
				{
					wallZoneId = zoneAgent.onWallPosition.wallZoneID;
				}
				if (!agentsByWallZone.ContainsKey(wallZoneId))
				{
					agentsByWallZone.Add(wallZoneId, new List<Agent>());
				}
				agentsByWallZone[wallZoneId].Add(zoneAgent);
			}
			// Case 1 is one group going to the ground with the first agent off the wall and allows
			// reuse. Case 2 is a wall target with one group. Case 3 is a ground target with the
			// first agent on a wall or several zones. Case 4 is a wall target across zones, with
			// one formation per zone.
			int formationCase = -1;
			if (agentsByWallZone.Count == 1)
			{
				if (!isWallStructure && !firstAgentOnWall)
				{
					formationCase = 1;
				}
				else if (isWallStructure)
				{
					formationCase = 2;
				}
				else if (!isWallStructure && firstAgentOnWall)
				{
					formationCase = 3;
				}
			}
			else if (isWallStructure)
			{
				formationCase = 4;
			}
			else
			{
				formationCase = 3;
			}
			if (isWallStructure)
			{
				// A wall target is snapped to the nearest selected wall position.
				target = OnWallPositionsManager.instance.GetClosestSelectedPosition(target).position;
			}
			Agent targetEnemy = null;
			if (selectedAgent != null && FactionsHepler.IsEnemy(m_agents[0].faction, selectedAgent.faction))
			{
				targetEnemy = selectedAgent;
				target = selectedAgent.position;
			}
			Formation formation;
			switch (formationCase)
			{
			case 1:
				formation = GetFormation(agentsToOrder, target, onlyNewFormation);
				newFormations.Add(formation, agentsToOrder);
				break;
			case 2:
				formation = GetFormation(agentsToOrder, target, useNewFormation: true);
				formation.trySplitWhenAllAgentsHaveOnWallPath = true;
				newFormations.Add(formation, agentsToOrder);
				break;
			case 3:
				formation = GetFormation(agentsToOrder, target, useNewFormation: true);
				newFormations.Add(formation, agentsToOrder);
				break;
			case 4:
				foreach (KeyValuePair<int, List<Agent>> wallZoneAgents in agentsByWallZone)
				{
					formation = GetFormation(wallZoneAgents.Value, target, useNewFormation: true);
					formation.trySplitWhenAllAgentsHaveOnWallPath = true;
					newFormations.Add(formation, wallZoneAgents.Value);
				}
				break;
			}
			foreach (KeyValuePair<Formation, List<Agent>> newFormation in newFormations)
			{
				newFormation.Key.SetTarget(targetEnemy, target);
			}
			if (!completeInputWithMouseUp)
			{
				m_agents.ForEach(delegate(Agent x)
				{
					x.ThinkOnNextFrame();
				});
			}
		}
		return newFormations;
	}

	/// <summary>
	/// Shows the attack cursor only when the first selected agent belongs to the player and the
	/// hovered building or unit is hostile. When another manager has set any cursor other than the
	/// three used here, it is left untouched.
	/// </summary>
	private void UpdateCursor()
	{
		CursorManager.CursorType cursorType = CursorManager.CursorType.DEFAULT;
		if (m_highlightedObject != null)
		{
			cursorType = CursorManager.CursorType.SELECT;
		}
		if (m_agents.Count > 0 && m_agents[0].faction == Factions.PLAYER)
		{
			BaseBuilding baseBuilding = ((!(m_highlightedObject != null)) ? null : m_highlightedObject.GetComponent<BaseBuilding>());
			if (baseBuilding != null && FactionsHepler.IsEnemy(m_agents[0].faction, baseBuilding.faction))
			{
				cursorType = CursorManager.CursorType.ATTACK;
			}
			else if (m_highlightedObject != null && m_highlightedObject.isUnit)
			{
				Agent agent = m_highlightedObject.GetComponent<Agent>();
				if (FactionsHepler.IsEnemy(m_agents[0].faction, agent.faction))
				{
					cursorType = CursorManager.CursorType.ATTACK;
				}
			}
		}
		CursorManager.CursorType currentCursor = CursorManager.instance.currentCursor;
		if (currentCursor == cursorType)
		{
			return;
		}
		if (currentCursor != CursorManager.CursorType.DEFAULT && currentCursor != CursorManager.CursorType.SELECT && currentCursor != CursorManager.CursorType.ATTACK)
		{
			return;
		}
		if (cursorType == CursorManager.CursorType.DEFAULT)
		{
			CursorManager.instance.ResetCursor();
		}
		else
		{
			CursorManager.instance.SetCursor(cursorType);
		}
	}

	/// <summary>
	/// Public and also resets prevMousePos, so an outside call also delays the next
	/// movement-triggered refresh. Hovering finished, visible stairs redirects to the first other
	/// building connected to their last wall position.
	/// </summary>
	public void UpdateShowOnWallPositions()
	{
		prevMousePos = Input.mousePosition;
		BaseBuilding baseBuilding = ((!(m_highlightedObject != null)) ? null : m_highlightedObject.GetComponent<BaseBuilding>());
		if (baseBuilding != null && baseBuilding.isBuild && baseBuilding.isStairs && !baseBuilding.needHide)
		{
			foreach (CharacterWallPosition connection in baseBuilding.onWallPositionsList[baseBuilding.onWallPositionsList.Count - 1].connections)
			{
				if (!(connection.building == baseBuilding))
				{
					baseBuilding = connection.building;
					break;
				}
			}
		}
		// The preview appears only with soldiers selected and a living tower or wall segment
		// hovered. It includes the wall positions agents are already heading to.
		if (m_agents.Count <= 0 || (!(baseBuilding is Tower) && !(baseBuilding is BaseWallSegment)) || !baseBuilding.alive)
		{
			return;
		}
		List<CharacterWallPosition> targetWallPositions = new List<CharacterWallPosition>();
		foreach (Agent agent in m_agents)
		{
			if (agent.HaveCondition(Conditions.HAVE_FINAL_TARGET_ON_WALL_POSITION))
			{
				targetWallPositions.Add(agent.finalTargetWallPosition);
			}
		}
		OnWallPositionsManager.instance.UpdatePositionForShowWallPositions(baseBuilding);
		OnWallPositionsManager.instance.ShowAllOnWallPositions(targetWallPositions, m_agents);
	}

	/// <summary>
	/// Reuses the first agent's formation only when a new one is not forced, the formation exists,
	/// its agentsCount equals the list size and every agent shares it. Example: three agents in
	/// formation F with agentsCount 3 reuse F; with agentsCount 4 a new three-slot formation is
	/// created at the target.
	/// </summary>
	private Formation GetFormation(List<Agent> agentsThatNeedFormation, Vector3 target, bool useNewFormation = false)
	{
		bool canReuseFormation = true;
		Formation formation = agentsThatNeedFormation[0].formation;
		if (useNewFormation)
		{
			canReuseFormation = false;
		}
		else if (formation == null || formation.agentsCount != agentsThatNeedFormation.Count)
		{
			canReuseFormation = false;
		}
		else
		{
			for (int i = 1; i < agentsThatNeedFormation.Count; i++)
			{
				if (agentsThatNeedFormation[i].formation != formation)
				{
					canReuseFormation = false;
					break;
				}
			}
		}
		if (canReuseFormation)
		{
			return formation;
		}
		return FormationManager.instance.CreateFormation(agentsThatNeedFormation.Count, target);
	}

	/// <summary>
	/// Double-click action, run only when exactly one object is selected and the hovered object is
	/// a unit. Soldiers select every agent on screen with the same agentType. Workers query those
	/// on screen, passing the clicked worker's currentWork.
	/// </summary>
	private void SelectUnitsInScreen()
	{
		if (!(m_highlightedObject == null) && m_selectedObjects.Count == 1 && m_highlightedObject.isUnit)
		{
			Agent agent = m_highlightedObject.GetComponent<Agent>();
			List<SelectableObject> selObjects = new List<SelectableObject>();
			List<Agent> agentsToSelect = new List<Agent>();
			List<WorkerAgent> workersToSelect = new List<WorkerAgent>();
			if (!agent.isWorker)
			{
				List<Agent> sameTypeAgents = new List<Agent>();
				agentsToSelect = Game.instance.GetAgentsInRect(new Rect(Vector2.zero, new Vector2(Screen.width, Screen.height)));
				foreach (Agent screenAgent in agentsToSelect)
				{
					if (screenAgent.agentType == agent.agentType)
					{
						selObjects.Add(screenAgent.selectableObject);
						sameTypeAgents.Add(screenAgent);
					}
				}
				agentsToSelect = sameTypeAgents;
			}
			else
			{
				WorkerAgent workerAgent = agent as WorkerAgent;
				workersToSelect = WorkerManager.instance.GetAgentsInScreenRect(new Rect(Vector2.zero, new Vector2(Screen.width, Screen.height)), workerAgent.currentWork);
				workersToSelect.ForEach(delegate(WorkerAgent x)
				{
					selObjects.Add(x.GetComponent<SelectableObject>());
				});
			}
			if (selObjects.Count > 0)
			{
				ResetCellSelection();
				ResetObjectSelection();
				UpdateAgentsAndWorkerSelection(selObjects, workersToSelect, agentsToSelect);
			}
		}
	}

	/// <summary>
	/// Types not in the list get index -1 and sort first. List.Sort is not stable, so agents of
	/// equal type may change places.
	/// </summary>
	private void SortSelectedUnitsByAgentType()
	{
		List<AgentType> types = new List<AgentType>
		{
			AgentType.KNIGHT_SHIELD,
			AgentType.KNIGHT,
			AgentType.KNIGTS2H,
			AgentType.SPEARMAN,
			AgentType.ARCHER
		};
		m_agents.Sort(delegate(Agent x, Agent y)
		{
			int xTypeIndex = types.IndexOf(x.agentType);
			int yTypeIndex = types.IndexOf(y.agentType);
			return xTypeIndex.CompareTo(yTypeIndex);
		});
	}

	/// <summary>
	/// False for an empty selection or when any selected object is not a unit.
	/// </summary>
	private bool OnlyUnitsInSelectedObjects()
	{
		foreach (SelectableObject selectedObject in m_selectedObjects)
		{
			if (!selectedObject.isUnit)
			{
				return false;
			}
		}
		if (m_selectedObjects.Count == 0)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// A hovered object replaces the selection. Clicking empty ground without Shift clears it and,
	/// when capturing is allowed, selects the cell. With Shift, clicking empty ground keeps
	/// everything.
	/// </summary>
	private void SelectObjectUnderMouse()
	{
		m_prevSelectedObject = ((m_selectedObjects.Count != 1) ? null : m_selectedObjects[0]);
		if ((bool)m_highlightedObject)
		{
			SelectObject(m_highlightedObject);
			return;
		}
		if (!Input.GetKey(KeyCode.LeftShift))
		{
			ResetObjectSelection();
			if (Game.instance.m_canCaptureCells)
			{
				SelectCell();
			}
		}
	}

	/// <summary>
	/// The pivot is set to the corner at the press point so the square grows toward the mouse with
	/// a positive size. Example: start (400,300), mouse (250,350) gives delta (-150,50), pivot
	/// (1,0), size (150,50). The square keeps screen-pixel size for the Rect math; the image's size
	/// is converted into its parent's local units.
	/// </summary>
	private void DrawScreenRectangle()
	{
		if (!m_drag)
		{
			return;
		}
		Vector2 startPoint = m_startPoint;
		Vector2 dragDelta = (Vector2)Input.mousePosition - startPoint;
		if (dragDelta.x < 0f)
		{
			if (dragDelta.y >= 0f)
			{
				m_selectionSquare.pivot = new Vector2(1f, 0f);
			}
			else
			{
				m_selectionSquare.pivot = new Vector2(1f, 1f);
			}
		}
		else if (dragDelta.y >= 0f)
		{
			m_selectionSquare.pivot = new Vector2(0f, 0f);
		}
		else
		{
			m_selectionSquare.pivot = new Vector2(0f, 1f);
		}
		m_selectionSquare.position = startPoint;
		m_selectionSquare.sizeDelta = new Vector2(Mathf.Abs(dragDelta.x), Mathf.Abs(dragDelta.y));
		m_selectionSquareImage.pivot = m_selectionSquare.pivot;
		m_selectionSquareImage.position = startPoint;
		m_selectionSquareImage.sizeDelta = m_selectionSquare.transform.parent.InverseTransformVector(new Vector2(Mathf.Abs(dragDelta.x), Mathf.Abs(dragDelta.y)));
	}

	/// <summary>
	/// Skipped while a building awaits placement or a drag runs, so the hover stays frozen then.
	/// GetFirstObject scans every hit, so the loop returns on its first pass whenever any hit has a
	/// SelectableObject.
	/// </summary>
	private void UpdateFindSelectableObject()
	{
		if (m_map.notPlacedBuilding != null)
		{
			return;
		}
		if (m_drag)
		{
			return;
		}
		Ray ray = MyCamera.instance.camera.ScreenPointToRay(Input.mousePosition);
		Debug.DrawRay(ray.origin, ray.direction * 150f);
		int mask = LayerMask.GetMask("player", "enemy", "buildings_collision", "SelectableObject");
		RaycastHit[] hits = Physics.RaycastAll(ray, float.PositiveInfinity, mask);
		for (int i = 0; i < hits.Length; i++)
		{
			SelectableObject firstObject = GetFirstObject(hits);
			if (firstObject != null)
			{
				if (m_highlightedObject != firstObject)
				{
					HighlightObject(firstObject);
					ShowCurrentCellSelection(val: false);
					m_needUpdateInput = true;
				}
				return;
			}
		}
		// Nothing hovered: the cell highlight comes back before the reference is cleared, since
		// ShowHighlightedHpBar reads m_highlightedObject.
		if ((bool)m_highlightedObject)
		{
			ShowCurrentCellSelection(val: true);
			m_highlightedObject.HideHighlight();
			ShowHighlightedHpBar(val: false);
			m_highlightedObject = null;
		}
	}

	/// <summary>
	/// The old object's highlight and HP bar are hidden before reassignment, because
	/// ShowHighlightedHpBar works on m_highlightedObject.
	/// </summary>
	public void HighlightObject(SelectableObject obj)
	{
		if (m_highlightedObject != null)
		{
			m_highlightedObject.HideHighlight();
			ShowHighlightedHpBar(val: false);
		}
		m_highlightedObject = obj;
		m_highlightedObject.ShowHighlight();
		ShowHighlightedHpBar(val: true);
	}

	/// <summary>
	/// Toggles the HP bar for units and placed buildings; a building not yet placed gets none.
	/// </summary>
	private void ShowHighlightedHpBar(bool val)
	{
		BaseBuilding highlightedBuilding = m_highlightedObject.GetComponent<BaseBuilding>();
		if (!(highlightedBuilding != null) || highlightedBuilding.isPlaced)
		{
			if ((bool)m_highlightedObject.GetComponent<AliveObject>())
			{
				m_highlightedObject.GetComponent<AliveObject>().ShowHpBar(val);
			}
		}
	}

	/// <summary>
	/// Each hit maps to its nearest SelectableObject parent, without duplicates, and units sort
	/// ahead of everything else. The first entry is returned, or null when nothing selectable was
	/// hit.
	/// </summary>
	private SelectableObject GetFirstObject(RaycastHit[] hits)
	{
		List<SelectableObject> hitObjects = new List<SelectableObject>();
		for (int i = 0; i < hits.Length; i++)
		{
			SelectableObject componentInParent = hits[i].transform.GetComponentInParent<SelectableObject>();
			if (componentInParent != null && !hitObjects.Contains(componentInParent))
			{
				hitObjects.Add(componentInParent);
			}
		}
		hitObjects.Sort((SelectableObject x, SelectableObject y) => x.isUnit ? ((!y.isUnit) ? (-1) : 0) : (y.isUnit ? 1 : 0));
		foreach (SelectableObject hitObject in hitObjects)
		{
			return hitObject;
		}
		return null;
	}

	/// <summary>
	/// A cell marked as selected keeps its highlight whatever val is.
	/// </summary>
	private void ShowCurrentCellSelection(bool val)
	{
		if (m_currentCell != null && !m_currentCell.selected)
		{
			m_currentCell.ShowSelection(val);
		}
	}

	/// <summary>
	/// Acts only when the hovered cell changes. The map is told of every change, including a change
	/// to null.
	/// </summary>
	private void UpdateFindCurrentCell()
	{
		MapCell cell = m_map.GetCell(m_map.mousePosition);
		if (cell != m_currentCell)
		{
			if (m_currentCell != null && !m_currentCell.selected)
			{
				m_currentCell.ShowSelection(val: false);
			}
			// The new cell is highlighted only with nothing hovered, or while a building or
			// tower/gate is being placed.
			if (cell != null && (cell.canBeExplored || cell.explored || Map.instance.startCell == null) && !cell.blocked)
			{
				m_currentCell = cell;
				if ((m_highlightedObject == null || m_map.notPlacedBuilding != null || m_map.newTowerOrGate != null) && m_currentCell != null)
				{
					m_currentCell.ShowSelection(val: true);
				}
			}
			else
			{
				m_currentCell = null;
			}
			m_map.SetCurrentCell(m_currentCell);
		}
	}

	private void SelectCell()
	{
		if (m_currentCell == null)
		{
			ResetCellSelection();
			return;
		}
		if (m_selectedCell != null)
		{
			m_selectedCell.SetSelected(val: false);
		}
		m_selectedCell = m_currentCell;
		if (m_selectedCell != null)
		{
			m_selectedCell.SetSelected(val: true);
		}
		m_map.SetSelectedCell(m_selectedCell);
	}

	/// <summary>
	/// Clears objects when any are selected and otherwise the cell, so clearing both takes two
	/// calls.
	/// </summary>
	public void ResetSelection()
	{
		if (m_selectedObjects.Count > 0)
		{
			ResetObjectSelection();
		}
		else
		{
			ResetCellSelection();
		}
	}

	/// <summary>
	/// Returns early when obj is already the only selected object. Selecting a unit rebuilds the
	/// agent and worker lists to hold only that unit. A building leaves them as
	/// ResetObjectSelection left them.
	/// </summary>
	public void SelectObject(SelectableObject obj)
	{
		if (m_selectedObjects.Count <= 1 && m_selectedObjects.Contains(obj))
		{
			return;
		}
		ResetCellSelection();
		ResetObjectSelection();
		m_selectedObjects.Add(obj);
		HighlightObject(obj);
		obj.Select();
		if (obj.isUnit)
		{
			Agent agent = obj.GetComponent<Agent>();
			if (agent.isWorker)
			{
				m_agents = new List<Agent>();
				m_workers = new List<WorkerAgent>();
				m_workers.Add((WorkerAgent)agent);
			}
			else
			{
				m_workers = new List<WorkerAgent>();
				m_agents = new List<Agent>();
				m_agents.Add(agent);
			}
		}
	}

	/// <summary>
	/// Removes the building without calling Deselect or touching its highlight.
	/// </summary>
	public void RemoveBuildingFromSelection(BaseBuilding baseBuilding)
	{
		m_selectedObjects.Remove(baseBuilding.GetComponent<SelectableObject>());
	}

	public void RemoveObject(SelectableObject obj)
	{
		if (m_selectedObjects.Remove(obj))
		{
			obj.Deselect();
		}
	}

	/// <summary>
	/// Unmarks the selected cell, then points m_selectedCell at the hovered cell without marking it
	/// selected, only showing its hover highlight. It also hides the info GUI.
	/// </summary>
	private void ResetCellSelection()
	{
		if (m_selectedCell != null)
		{
			m_selectedCell.SetSelected(val: false);
		}
		m_selectedCell = m_currentCell;
		if (m_highlightedObject == null && m_selectedCell != null)
		{
			m_selectedCell.ShowSelection(val: true);
		}
		MainGUI.instance.HideCurrentInfoGUI();
	}

	/// <summary>
	/// Drops both cell references without changing any cell's visuals.
	/// </summary>
	public void ResetCellPointers()
	{
		m_selectedCell = null;
		m_currentCell = null;
	}

	/// <summary>
	/// Does nothing while LeftShift is held, which is what makes Shift-clicks and Shift-drags add
	/// to the selection.
	/// </summary>
	public void ResetObjectSelection()
	{
		if (!Input.GetKey(KeyCode.LeftShift))
		{
			m_selectedObjects.ForEach(delegate(SelectableObject x)
			{
				x.Deselect();
			});
			m_selectedObjects.Clear();
			m_agents.Clear();
			m_workers.Clear();
		}
	}

	public bool HaveObjInSelection(SelectableObject obj)
	{
		return m_selectedObjects.Contains(obj);
	}

	/// <summary>
	/// Spawns a new marker on each call, lifted 0.05 units above the point; this class keeps no
	/// reference to it.
	/// </summary>
	public void CreateTargetPointFX(Vector3 position)
	{
		UnityEngine.Object.Instantiate(m_fxTargetPoint_prefab).transform.position = position + Vector3.up * 0.05f;
	}
}
