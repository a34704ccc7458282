/*
 * Holds one siege engine under construction in a workshop slot and tracks its build progress and
 * assigned worker. AddSiege parents the engine to the slot and reads its build time, icon and
 * type. UpdateBuildingProgress is then called for each frame of work, and Clear destroys the
 * engine and resets the slot.
 */
using UnityEngine;

public class SiegeBuildPlace : MonoBehaviour
{
	[SerializeField]
	private GameObject m_place;

	private GameObject m_siege;

	private float m_progress;

	private WorkerAgent m_worker;

	private float m_buildingTime;

	private IconRendererObject m_icon;

	private SiegeType m_siegeType;

	private BuildingProcess m_buildingProcess;

	private SiegeWorkshop m_siegeWorkshop;

	public Vector3 placeDirection => m_place.transform.forward;

	public Vector3 position => m_place.transform.position;

	/// <summary>
	/// Busy from AddSiege until progress reaches 1; while busy without a worker it waits for one.
	/// </summary>
	public bool inProgress => m_siege != null && !siegeBuilded;

	public bool waitWorker => inProgress && m_worker == null;

	public bool siegeBuilded => m_progress >= 1f;

	public float progress => m_progress;

	public IconRendererObject icon => m_icon;

	public SiegeType siegeType => m_siegeType;

	public PriceData price => m_siegeWorkshop.GetPrice(siegeType);

	private void Start()
	{
		m_siegeWorkshop = GetComponentInParent<SiegeWorkshop>();
	}

	private void Update()
	{
	}

	/// <summary>
	/// Passing null clears the siege and icon but leaves progress, build time and type unchanged.
	/// </summary>
	public void AddSiege(GameObject siege)
	{
		m_siege = siege;
		m_icon = null;
		if ((bool)m_siege)
		{
			m_siege.transform.SetParent(base.transform);
			m_siege.transform.localPosition = Vector3.zero;
			m_siege.transform.localEulerAngles = Vector3.zero;
			m_progress = 0f;
			m_buildingTime = m_siege.GetComponent<NotBuildedSiege>().buildingTime;
			m_icon = m_siege.GetComponent<NotBuildedSiege>().icon;
			m_siegeType = m_siege.GetComponent<NotBuildedSiege>().type;
			m_buildingProcess = m_siege.GetComponent<BuildingProcess>();
			m_buildingProcess.Init(m_buildingTime);
		}
	}

	public void UpdateBuildingProgress()
	{
		// With a 20-second build time each second adds 0.05, clamped at 1.
		m_progress += Time.deltaTime / m_buildingTime;
		if (m_progress >= 1f)
		{
			m_progress = 1f;
		}
		m_buildingProcess.SetBuildingPercent(m_progress, instaBuild: false);
	}

	public void SetWorker(WorkerAgent worker)
	{
		m_worker = worker;
	}

	public void ResetWorker()
	{
		m_worker = null;
	}

	public bool HaveWorker(WorkerAgent worker)
	{
		return m_worker == worker;
	}

	public void Clear()
	{
		// The worker and siege type are not reset here.
		Object.Destroy(m_siege);
		m_siege = null;
		m_buildingTime = 0f;
		m_icon = null;
		m_buildingProcess = null;
		m_progress = 0f;
	}

	public void Select()
	{
		m_siege.GetComponent<NotBuildedSiege>().Select();
	}

	public void Deselect()
	{
		m_siege.GetComponent<NotBuildedSiege>().Deselect();
	}

	public void LoadSiege(float progress)
	{
		// Needs a prior AddSiege, which sets up the BuildingProcess written here.
		m_progress = progress;
		m_buildingProcess.SetBuildingPercent(m_progress, instaBuild: false);
	}
}
