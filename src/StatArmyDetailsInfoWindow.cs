/*
 * Army stat popup that shows the size of the game's dead player warriors list as the number that
 * can be resurrected.
 */
using UnityEngine;
using TMPro;

public class StatArmyDetailsInfoWindow : BaseStatDetailsInfoWindow
{
    [SerializeField]
    private TextMeshProUGUI m_canBeResurrectedCount;

    public override void Show()
    {
        base.Show();

        m_canBeResurrectedCount.text = Game.instance.deadPlayerWariors.Count.ToString();
    }
}
