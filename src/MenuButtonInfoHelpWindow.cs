/*
 * Menu-button tooltip with a key-help block: ShowHelp fills the block, and the height adds the
 * block's height plus 5 to the text height.
 */
using UnityEngine;

public class MenuButtonInfoHelpWindow : BaseInfoWindow
{
    [SerializeField]
    private InfoWindowHelpComponent m_help;

    public void ShowHelp(ButtonsHelpData keyData)
    {
        m_help.Show(keyData);
    }

    protected override Vector2 GetSize()
    {
        Vector2 size = base.GetSize();
        size.y += m_help.GetComponent<RectTransform>().sizeDelta.y + 5;
        return size;
    }
}
