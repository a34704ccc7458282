/*
 * Debug window for spawning enemies, either as random counts per agent type or as an army built
 * from editable lines. The sliders set the spawn radius and angle, which are mirrored to
 * EnemyManager's direction helper. Create picks the mode by whether the random panel is showing.
 * In line mode, a positive total in the all-danger field replaces the lines and is passed straight
 * to EnemyManager.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CreateEnemyGUI : MonoBehaviour {
	[SerializeField] private MapCell m_fakeCapturedCell;
	[SerializeField] private GameObject m_window;
	[SerializeField] private Slider m_spawnDistanceSlider;
	[SerializeField] private Slider m_spawnAngleSlider;
	[SerializeField] private Text m_spawnRadiusText;
	[SerializeField] private Text m_spawnAngleText;
	[SerializeField] private GameObject m_random;
	[SerializeField] private GameObject m_lines;
	[SerializeField] private GameObject m_linesContaner;
	[SerializeField] private GameObject m_lineTemplate;
	[SerializeField] private Text m_allDangerText;

	/// <summary>
	/// Radius and angle (in degrees) are stored as real values, and the sliders hold them divided
	/// by the MAX values, so radius 5 becomes slider value 0.05.
	/// </summary>
	private float m_spawnRadius = 5;
	private float MAX_SPAWN_DISTANCE_SLIDER_VALUE = 100;
	private float MAX_SPAWN_ANGLE_SLIDER_VALUE = 360;
	private float m_spawnAngle = 0;
	private List<DebugAgentTypeGUI> m_enemyTypes = new List<DebugAgentTypeGUI>();

    private void Start() {
		m_window.SetActive(false);
		m_spawnDistanceSlider.value = m_spawnRadius / MAX_SPAWN_DISTANCE_SLIDER_VALUE;
		m_spawnRadiusText.text = "" + m_spawnRadius;

		m_spawnAngleSlider.value = m_spawnAngle / MAX_SPAWN_ANGLE_SLIDER_VALUE;
		m_spawnAngleText.text = "" + m_spawnAngle;

		ShowRandom();
		m_lineTemplate.SetActive(false);

		// Pushes the starting angle to EnemyManager through SetDirectionAngle.
		OnSpawnAngleSliderChanged();
	}

	private void Update() {
		
	}

	public void Show() {
		m_window.SetActive(!m_window.activeSelf);
	}

	public void ShowRandom() {
		m_random.SetActive(true);
		m_lines.SetActive(false);

		// Re-collected on each call, inactive children included, so CreateRandom reads every count
		// field under this object.
		m_enemyTypes = new List<DebugAgentTypeGUI>(GetComponentsInChildren<DebugAgentTypeGUI>(true));
	}

	public void ShowLines() {
		m_random.SetActive(false);
		m_lines.SetActive(true);
	}

	public void AddLine() {
		GameObject newLine = Instantiate(m_lineTemplate);
		newLine.transform.SetParent(m_linesContaner.transform);
		newLine.SetActive(true);
		// The label index is the new line's position among the container's children.
		newLine.GetComponent<CreateEnemyLineGUI>().SetIndex(m_linesContaner.transform.childCount - 1);
		ResizeLineContaner();
	}

	public void ResizeLineContaner() {
		var rect = m_linesContaner.GetComponent<RectTransform>();
		float h = 0;
		for (int i = 0; i < m_linesContaner.transform.childCount; i++) {
			var item = m_linesContaner.transform.GetChild(i);
			if (item.gameObject != m_lineTemplate) {
				var scr = item.GetComponent<CreateEnemyLineGUI>();
				h += scr.lineHeight;
				if (scr.withAddEnemy) h += scr.lineHeight;
			}
		}

		var s = rect.sizeDelta;
		s.y = h;
		rect.sizeDelta = s;
	}

	public void Create() {
		EnemyManager.ARMY_SPAWN_FINISH_TIME = 1000;
		if(m_random.activeSelf) {
			CreateRandom();
			return;
		}
		CreateLines();
	}

	private void CreateRandom() {
		EnemyManager.instance.radius = m_spawnRadius;

		// Converts degrees to radians and places a point on the circle of the spawn radius around
		// EnemyManager. The point is then lifted to the terrain height there. Angle 90 with radius
		// 5 gives an offset of (0, 0, 5).
		float rad = m_spawnAngle / 180f * Mathf.PI;
		Vector3 spawnPos = new Vector3(Mathf.Cos(rad), 0, Mathf.Sin(rad)) * EnemyManager.instance.radius + EnemyManager.instance.transform.position;
		spawnPos.y = TerrainEditor.instance.terrain.SampleHeight(spawnPos);

		int allDanger = 0;
		foreach (var type in m_enemyTypes) {
			allDanger += type.GetCount();
		}

		// The square root of the total count divided by pi: counts adding up to 314 give about 10.
		float danger = Mathf.Sqrt(allDanger / Mathf.PI);

		foreach (var type in m_enemyTypes) {
			// Types with no prefab in EnemyManager are skipped.
			if(EnemyManager.instance.HaveAgentInPrefab(type.agentType)) {
				EnemyManager.instance.CreateDebugAgent(type.agentType, type.GetCount(), danger, spawnPos);
			}
		}

		EnemyManager.instance.hidenSiegeTowerAgent.TryFindWalls(spawnPos);
		EnemyManager.instance.hidenSiegeLadderAgent.TryFindWalls(spawnPos);
	}

	private void CreateLines() {
		EnemyManager.instance.radius = m_spawnRadius;
		int allDenger = 0;
		// Text that fails to parse, or is not positive, leaves allDenger at 0 and falls through to
		// the per-line army.
		int.TryParse(m_allDangerText.text, out allDenger);
		if(allDenger > 0) {
			EnemyManager.instance.TrySpawnEnemy(allDenger, true);
			return;
		}
		EnemyArmyData army = ScriptableObject.CreateInstance<EnemyArmyData>();
		army.SetDistance(m_spawnRadius);
		army.SetAngle(m_spawnAngle);
		// Lines are added in child order, so each line's distance to the previous line follows the
		// order shown in the list.
		for (int i = 0; i < m_linesContaner.transform.childCount; i++) {
			var item = m_linesContaner.transform.GetChild(i);
			if (item.gameObject != m_lineTemplate) {
				var scr = item.GetComponent<CreateEnemyLineGUI>();
				army.AddLine(scr.mainAgent, scr.addAgent, scr.GetDenger(), scr.GetDist());
			}
		}

		EnemyManager.instance.SpawnEnemies(army);
	}

	public void OnSpawnDistanceSliderChanged() {
		SetDistance(m_spawnDistanceSlider.value * MAX_SPAWN_DISTANCE_SLIDER_VALUE);
		EnemyManager.instance.radius = m_spawnRadius;
	}

	public void OnSpawnAngleSliderChanged() {
		SetDirectionAngle(m_spawnAngleSlider.value * MAX_SPAWN_ANGLE_SLIDER_VALUE);
    }

	public void SetDirectionAngle(float angle) {
		m_spawnAngle = angle;
		m_spawnAngleSlider.value = m_spawnAngle / MAX_SPAWN_ANGLE_SLIDER_VALUE;
		// The label truncates the angle, so 123.7 shows as 123, while the distance label shows the
		// full value.
		m_spawnAngleText.text = "" + (int)(angle);
		EnemyManager.instance?.UpdateEnemyDirrectionHelperAngle(m_spawnAngle);
	}

	public void SetDistance(float dist) {
		m_spawnRadius = dist;
		m_spawnRadiusText.text = "" + m_spawnRadius;
		EnemyManager.instance?.UpdateEnemyDirrectionSize(m_spawnRadius);
    }

	public void KillAllEnemies() {
		Game.instance.KillAllEnemies();
	}

	public void KillAllWorkers() {
		Game.instance.KillAllWorkers();
	}
}
