/*
 * A floating price label for a run of wall segments being placed. It sums their cost in a single
 * resource, sits above their centre, turns red and hides the segment ghosts when the player can't
 * pay, and exposes the result as canBePlaced.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class WallPriceGUI : MonoBehaviour
{
    [SerializeField]
    private TMP_Text m_text;

    private bool m_canBePlaced = true;

    public void Show(List<BaseWallSegment> newWalls)
    {
        float price = 0;
        Vector3 pos = new Vector3();
        // Needs at least one segment, because index 0 is read and Count is the divisor. The first
        // segment's type sets the resource for the whole run.
        BuildingType type = newWalls[0].type;

        foreach (BaseWallSegment wall in newWalls)
        {
            // Stone walls cost stone. Every other type costs wood.
            price += type == BuildingType.STONE_WALL ? wall.price.stone : wall.price.wood;
            pos += wall.position;
        }
        pos /= newWalls.Count;

        // Segments at (0,0,0) and (4,0,2) average to (2,0,1), so the label sits at (2,6,1), or at
        // a height of 4 for a gate fence.
        transform.position = pos + new Vector3(0, type == BuildingType.GATE_FENCE ? 4 : 6, 0);

        gameObject.SetActive(true);
        string icon = "ic_wood";
        if (type == BuildingType.STONE_WALL)
            icon = "ic_stone";

        string color = "ff0000";
        m_canBePlaced = false;

        float resPrice = type == BuildingType.STONE_WALL ? ResourceManager.instance.stone : ResourceManager.instance.wood;

        // Free-building mode makes any run placeable.
        if (Game.instance.freeBuilding || resPrice >= price)
        {
            color = "ffffff";
            m_canBePlaced = true;
        }

        if (!m_canBePlaced)
        {
            foreach (BaseWallSegment wall in newWalls)
            {
                wall.ShowGhost(false);
            }
        }

        // Uses a TextMeshPro sprite tag for the resource icon and a colour tag around the
        // truncated price.
        m_text.text = Localization.GetText("price", Language.NULL) + ": <sprite name=" + icon + "><#" + color + ">" + (int)price + "</color>";
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public Vector3 position
    {
        get { return transform.position; }
        set { transform.position = value; }
    }

    public bool canBePlaced { get { return m_canBePlaced; } }
}
