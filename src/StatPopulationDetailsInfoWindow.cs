/*
 * Population stat popup that writes the resource manager's worker places count into one label
 * after the base Show.
 */
using UnityEngine;
using TMPro;

public class StatPopulationDetailsInfoWindow : BaseStatDetailsInfoWindow
{
    [SerializeField]
    private TextMeshProUGUI m_populationCount;

    public override void Show()
    {
        base.Show();

        m_populationCount.text = ResourceManager.instance.workerPlaces.ToString();
    }
}
