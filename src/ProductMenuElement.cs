/*
 * One selectable product entry in a special resource market menu. Clicking reports its type to the
 * menu as the selection. The highlight shows on hover but only hides if the menu has not selected
 * this type, while ForceHideSelection clears it regardless.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProductMenuElement : MonoBehaviour
{
    [SerializeField]
    private SpecialResourcesType m_type = SpecialResourcesType.CAVIAR;
    [SerializeField]
    private GameObject m_selection;
    [SerializeField]
    private Image m_icon;
    [SerializeField]
    private SpecialResMarketMenu m_resMenu;

    public SpecialResourcesType type { get { return m_type; } }
    public Image icon { get { return m_icon; } }

    void Start()
    {
        
    }

    public void ShowSelection()
    {
        m_selection.SetActive(true);
    }

    public void HideSelection()
    {
        if(!m_resMenu.IsSelected(type))
            m_selection.SetActive(false);
    }

    public void ForceHideSelection()
    {
        m_selection.SetActive(false);
    }

    public void Click()
    {
        m_resMenu.SetSelectedRes(type);
    }
}
