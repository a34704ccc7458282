/*
 * Shows how many workers are free and refreshes the count about once a second. When invoked, it
 * selects a random free worker, and on hover it shows a tooltip and a highlight.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class FreeWorkersGUI : MonoBehaviour
{

    [SerializeField]
    private TMP_Text m_count;

    [SerializeField]
    private Image m_selection;
   

    private RectTransform m_rectTransform;
    /// <summary>
    /// Starts at zero so the first Update refreshes the count at once.
    /// </summary>
    private float secTimer = 0;
    private int freeWorkers = 0;


    void Start ()
    {
        m_rectTransform = GetComponent<RectTransform>();
    }

    void Update ()
    {
        secTimer -= Time.deltaTime;
        if (secTimer < 0)
        {
            UpdateFreeWorkers();
        }
    }

    private void UpdateFreeWorkers()
    {
        // Resets the countdown so Update polls the worker manager again one second later.
        secTimer = 1.0f;
        freeWorkers = WorkerManager.instance.GetFreeWorkers().Count;
        m_count.text = freeWorkers.ToString();
    }

   public void SelectRandomWorker()
    {
        // Refreshes first so the choice uses the current count, not one up to a second old.
        UpdateFreeWorkers();
        if (freeWorkers > 0)
        {
            SelectableObject worker = WorkerManager.instance.GetRandomFreeWorker().GetComponent<SelectableObject>();
            SelectionManager.instance.HighlightObject(worker);
            SelectionManager.instance.SelectObject(worker);
        }
    }

    public void MouseOver()
    {
        Vector2 wPos = m_rectTransform.position;
        wPos.x += m_rectTransform.sizeDelta.x;
        wPos.y += m_rectTransform.sizeDelta.y / 2;
        // Pivot (0, 0.5) puts the tooltip's left-middle point at this element's position offset by
        // its full width and half its height.
        InfoWindow.instance.ShowMenuButtonInfo(InfoWindow.instance.LocalPosition(wPos), new Vector2(0, 0.5f), Localization.GetText("select_free_worker"));
        m_selection.enabled = true;
    }

    public void MouseOut()
    {
        InfoWindow.instance.HideInfo();
        m_selection.enabled = false;
    }
}
