/*
 * Shows an enemy spawn effect on this object's MapCell while it is under attack. When the attack
 * starts, it spawns the effect at the cell's mass center and height, then listens for phase
 * changes to hide the core at the first night. When the attack ends, it hides the fog.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class CellUnderAttack : MonoBehaviour
{
	public bool crystalDroped
    {
        get
        {
			// Reads the current effect, so it needs OnUnderAttack(true) to have run first.
			return m_effect.crystalDroped;
        }
    }

	[SerializeField] GameObject m_enemySpawnEffect;
	MapCell m_cell;
	EnemySpawnEffect m_effect;

	void OnEnable()
    {
		m_cell = GetComponent<MapCell>();
		m_cell.onUnderAttack += OnUnderAttack;
    }

	private void OnDestroy()
	{
		m_cell.onUnderAttack -= OnUnderAttack;
	}

	void OnPhaseChanged()
    {
		if (!SunAndMoon.instance.isDay)
		{
			m_effect.HideCore();
			// Unsubscribing here means the core is hidden once per attack.
			Game.instance.onPhaseChanged -= OnPhaseChanged;
		}
	}

	void OnUnderAttack(bool isUnderAttack)
    {
        if (isUnderAttack)
        {
			m_effect = Instantiate(m_enemySpawnEffect).GetComponent<EnemySpawnEffect>();
			Vector3 spawnPos = m_cell.massCenter;
			spawnPos.y = m_cell.height;
			m_effect.transform.position = spawnPos;
			m_effect.Init(m_cell);

			Game.instance.onPhaseChanged += OnPhaseChanged;
		}
		else
        {
			m_effect.HideFog();
        }
    }

	void OnStopped()
    {
		Destroy(m_effect.gameObject);
		m_effect = null;
    }

	void Update()
	{

	}
}
