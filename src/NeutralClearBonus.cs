/*
 * Grants a gold bonus as soon as it starts, refreshes the stats display and shows the amount as
 * floating text. Start sets a path beginning startHeight above the sampled terrain and rising by
 * moveHeight. Update moves the object along that path over m_time seconds, then destroys it.
 */
using UnityEngine;
using TMPro;

public class NeutralClearBonus : MonoBehaviour
{
    [SerializeField]
    private int m_bonus = 300;
    [SerializeField]
    private float m_time = 2;

    [SerializeField]
    private TMP_Text m_text;

    [SerializeField]
    private float startHeight = 4;
    [SerializeField]
    private float moveHeight = 3;

    private float m_currTime = 0;
    private Vector3 m_start = Vector3.zero;
    private Vector3 m_end = Vector3.zero;
    // Start is called before the first frame update
    void Start()
    {
        ResourceManager.instance.ChangeResource(ResourceType.GOLD, m_bonus, false);
        StatsGUI.instance.UpdateStats(false);
        m_text.text = "+ <sprite name=ic_gold>" + m_bonus.ToString();
        m_start = new Vector3(transform.position.x, Map.instance.terrain.SampleHeight(transform.position) + startHeight, transform.position.z);
        m_end = m_start + new Vector3(0, moveHeight, 0);
    }

    // Update is called once per frame
    void Update()
    {
        m_currTime += Time.deltaTime;
        // Lerp clamps t to 1, so with m_time 2 the text is halfway up at 1 s and holds at the top
        // until it is destroyed just after 2 s.
        transform.position = Vector3.Lerp(m_start, m_end, m_currTime / m_time);
        if(m_currTime > m_time)
        {
            Destroy(gameObject);
        }
    }
}
