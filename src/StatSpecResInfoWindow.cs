/*
 * Special resource popup. Each Show refreshes every SpecResTypeGUI row below it with the free
 * count over the total from the resource manager and hides rows whose total is zero. It then
 * resizes the window.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class StatSpecResInfoWindow : BaseStatDetailsInfoWindow
{
    private List<SpecResTypeGUI> m_resources = new List<SpecResTypeGUI>();

    public override void Show()
    {
        base.Show();

        // Rows are re-gathered on each call, with inactive children included by
        // GetComponentsInChildren.
        m_resources = new List<SpecResTypeGUI>(GetComponentsInChildren<SpecResTypeGUI>(true));

        foreach(var r in m_resources)
        {
            var data = ResourceManager.instance.GetSpecResData(r.type);
            r.val.text = data.freeCount.ToString() + "/" + data.count.ToString();
            bool isActive = data.count > 0;
            // UpdateSize below counts only active rows when the window's element flag is on.
            r.gameObject.SetActive(isActive);
        }

        UpdateSize();
    }
}
