/*
 * One creature icon in the neutral den panel. Dead state only disables the 3D button's interaction
 * and empties the respawn bar. The bar's fill is its vertical scale from 0 to 1, and m_deadIcon is
 * only ever switched off here.
 */
using UnityEngine;

public class NeutralIconGUI:MonoBehaviour
{
  [SerializeField] private GameObject m_deadIcon;
  [SerializeField] private GameObject m_respawnBar;
  [SerializeField] private Button3D   m_icon;

  public void Show(bool val)
  {
    m_deadIcon.SetActive(false);
    gameObject.SetActive(val);
    
    SetDead(false);
  }

  public void SetNewIcon(IconRendererObject icon)
  {
    // Assignment is skipped when the icon is already set.
    if(m_icon.iconRenderObject!=icon)
    {
      m_icon.iconRenderObject = icon;
    }
  }

  public void SetDead(bool val)
  {
    m_icon.interactable = !val;
    SetRespawnBar(0);
  }

  public void SetRespawnBar(float val)
  {
    m_respawnBar.transform.localScale = new Vector3(1, val, 1);
  }

}
