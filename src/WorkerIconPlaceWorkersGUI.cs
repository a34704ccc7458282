/*
 * Places the worker slot's info window to the right of a parent rect. The x position is the
 * parent's position, converted by InfoWindow.LocalPosition, plus half the parent's width plus 20.
 * The y position is the slot's converted position plus half its height. A (0, 1) pivot anchors the
 * window's top-left corner at that point.
 */
using UnityEngine;

public class WorkerIconPlaceWorkersGUI : WorkerIconPlaceGUI
{
    [SerializeField] private RectTransform m_parentRect;

    protected override Vector3 GetPosition()
    {
        Vector3 pos = InfoWindow.instance.LocalPosition(m_parentRect.position);
        pos.x += m_parentRect.rect.width / 2f + 20f;


        RectTransform rt = this.gameObject.GetComponent<RectTransform>();
        pos.y = InfoWindow.instance.LocalPosition(rt.position).y + rt.rect.height/2f;

        return pos;
    }

    protected override Vector2 GetPivot()
    {
        return new Vector2(0, 1);
    }
}
