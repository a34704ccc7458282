/*
 * Drag-selection helper that turns a left-mouse drag into a screen rectangle and draws it as a
 * translucent white box through OnGUI. UpdateSelection starts a drag once the cursor moves more
 * than one pixel from the press point and ends it on release. FindScreenRectangle converts the two
 * points into GUI coordinates. The singleton instance is assigned in Start, so it is null before
 * then.
 */
using UnityEngine;

public class GroupSelection : MonoBehaviour
{
    static GroupSelection m_instance;

    public static GroupSelection instance { get { return m_instance; } }

    Vector2 m_startPoint;
    Vector2 m_currentPoint;
    bool m_drag = false;
    bool m_clicked = false;

    Texture2D m_selectionTexture;
    Rect m_screenRectangle;

    void Start()
    {
        m_instance = this;
        CreateTexture();
    }

    void Update()
    {
    }

    void OnGUI()
    {
        if (m_drag)
            DrawScreenRect(m_screenRectangle, new Color(1f, 1f, 1f, 0.25f));
    }

    public void ClearSelection()
    {

    }

    void UpdateSelection()
    {
        if (Input.GetMouseButtonDown(0))
        {
            m_clicked = true;
            // A press only arms the drag; a plain click never sets m_drag.
            m_startPoint = Input.mousePosition;
        }

        if (Input.GetMouseButton(0))
        {
            if (m_clicked && Vector2.Distance(m_startPoint, Input.mousePosition) > 1.0f)
            {
                m_clicked = false;
                m_drag = true;
            }

            if (m_drag)
            {
                m_currentPoint = Input.mousePosition;
                FindScreenRectangle();
                FindUnitsInSelectionRectangle();
            }
        }

        if (Input.GetMouseButtonUp(0))
        {
            m_drag = false;
            m_clicked = false;
        }
    }

    void FindScreenRectangle()
    {
        Vector2 p1 = m_startPoint;
        Vector2 p2 = m_currentPoint;

        // Input coordinates start at the bottom-left and GUI coordinates at the top-left, so y is
        // flipped, e.g. y 100 on a 1080-pixel screen becomes 980.
        p1.y = Screen.height - p1.y;
        p2.y = Screen.height - p2.y;

        // Taking the min and max makes the rectangle valid whichever way the drag goes.
        m_screenRectangle.min = Vector2.Min(p1, p2);
        m_screenRectangle.max = Vector2.Max(p1, p2);
    }

    void FindUnitsInSelectionRectangle()
    {
        ClearSelection();

        var box = new Rect(m_screenRectangle);
    }

    void CreateTexture()
    {
        // A single white pixel is stretched over the rectangle, and GUI.color tints it.
        m_selectionTexture = new Texture2D(1, 1);
        m_selectionTexture.SetPixel(0, 0, Color.white);
        m_selectionTexture.Apply();
    }

    void DrawScreenRect(Rect rect, Color color)
    {
        GUI.color = color;
        GUI.DrawTexture(rect, m_selectionTexture);
        // The colour is reset so later GUI drawing is not tinted.
        GUI.color = Color.white;
    }
}
