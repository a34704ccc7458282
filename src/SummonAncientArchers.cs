using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The summon spell, switched on by SummonSpellGUI.CastSpell. It follows the ground under the
/// mouse; a left click (not on the GUI) calls the archers there and starts the button's cooldown,
/// a right click or Escape cancels the spell without a cooldown.
/// </summary>
public class SummonAncientArchers : MonoBehaviour
{
    [SerializeField] private GameObject m_archerPrefab;
    [SerializeField] private int m_archersCount = 5;
    [SerializeField] private float m_summonRadius = 2f;
    [SerializeField] private GameObject m_summonFX;

    [HideInInspector] public SummonSpellGUI spellGUI;

    void Update()
    {
        transform.position = Map.instance.mousePosition;

        if (Input.GetMouseButtonDown(0) && !EventSystem.current.IsPointerOverGameObject())
        {
            Summon();
        }
        else if (Input.GetMouseButtonDown(1) || Input.GetKeyDown(KeyCode.Escape))
        {
            gameObject.SetActive(false);
        }
    }

    private void Summon()
    {
        Vector3 center = transform.position;
        for (int i = 0; i < m_archersCount; i++)
        {
            Instantiate(m_archerPrefab, center + HandyFunctions.RandomPosInCircleXZ(m_summonRadius), Quaternion.identity);
        }

        if (m_summonFX != null)
        {
            Instantiate(m_summonFX, center, Quaternion.identity);
        }

        spellGUI.StartCooldown();
        gameObject.SetActive(false);
    }
}
