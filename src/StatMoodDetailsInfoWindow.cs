/*
 * Mood detail popup: after the base Show it fills one label per mood source from MoodModifier
 * counts and colors the worker spawn rate as a percentage. Market, homelessness, hunger and tax
 * rows appear only when they apply. Rows are toggled through each label's grandparent, so every
 * such label must sit two levels below its row object.
 */
using UnityEngine;
using TMPro;
using Tools;
using UnityEngine.UI;

public class StatMoodDetailsInfoWindow : BaseStatDetailsInfoWindow
{
    [SerializeField]
    private TextMeshProUGUI m_moodBuildings;

    [SerializeField]
    private TextMeshProUGUI m_moodCellAttraction;

    [SerializeField]
    private TextMeshProUGUI m_moodPeople;

    [SerializeField]
    private TextMeshProUGUI m_moodHungry;

    [SerializeField]
    private TextMeshProUGUI m_workerSpawnRate;

    [SerializeField]
    private TextMeshProUGUI m_moodMarkets;

    [SerializeField]
    private TextMeshProUGUI m_moodTax;

    [SerializeField]
    private TextMeshProUGUI m_moodNoHome;

    public override void Show()
    {
        base.Show();

        // Nothing is refreshed while this window's GameObject is inactive.
        if(!gameObject.activeSelf)
        {
            return;
        }

        m_moodBuildings.text = MoodModifier.GetMoodCount(MoodType.BUILDING).ToString();
        m_moodPeople.text = MoodModifier.GetMoodCount(MoodType.PEOPLE).ToString();

        float m_val = MoodModifier.GetMoodCount(MoodType.MARKET);
        // The market row shows only for a positive value and hides at zero.
        m_moodMarkets.transform.parent.parent.gameObject.SetActive(m_val > 0);
        m_moodMarkets.text = m_val.ToString();

        float t_val = MoodModifier.GetMoodCount(MoodType.TAX);

        float all = MoodModifier.GetAllCount();

        m_moodCellAttraction.text = MoodModifier.GetMoodCount(MoodType.CELL).ToString();

        float nh_val = MoodModifier.GetMoodCount(MoodType.NO_HOME);
        // The no-home row shows only for a negative value.
        m_moodNoHome.transform.parent.parent.gameObject.SetActive(nh_val < 0);
        m_moodNoHome.text = nh_val.ToString();

        float hungry_val = MoodModifier.GetMoodCount(MoodType.HUNGRY);
        // When hunger is not negative the row is hidden, and its text keeps its last value.
        if(hungry_val < 0)
        {
            m_moodHungry.transform.parent.parent.gameObject.SetActive(true);
            m_moodHungry.text = hungry_val.ToString();
        }
        else if(m_moodHungry.transform.parent.parent.gameObject.activeSelf)
        {
            m_moodHungry.transform.parent.parent.gameObject.SetActive(false);
        }

        // The penalty is negated, so a penalty of 3 shows as -3, and a penalty of zero or less
        // hides the row.
        float tax_val = -TaxManager.instance.currentMoodPenalty;
        if(tax_val < 0)
        {
            m_moodTax.transform.parent.parent.gameObject.SetActive(true);
            m_moodTax.text = tax_val.ToString();
        }
        else if(m_moodTax.transform.parent.parent.gameObject.activeSelf)
        {
            m_moodTax.transform.parent.parent.gameObject.SetActive(false);
        }

        int rate = GetSpawnRate();
        // 100 marks equal base and current times; below it the label turns red and above it green.
        if(rate < 100)
        {
            m_workerSpawnRate.color = Color.red;
        }
        else if(rate > 100)
        {
            m_workerSpawnRate.color = Color.green;
        }
        else
        {
            m_workerSpawnRate.color = Color.white;
        }

        m_workerSpawnRate.text = rate.ToString() + "%";
    }

    private int GetSpawnRate()
    {
        // A missing castle or stopped spawning reports 0, which shows in red.
        if(Castle.instance == null || Castle.instance.workerSpawnStopped)
        {
            return 0;
        }

        // Percentage of base time over current time to the next worker; equal times give 100.
        return Mathf.RoundToInt((Castle.instance.baseTimeToNextWorker / Castle.instance.totalTimeToNextWorker) * 100f);
    }
}
