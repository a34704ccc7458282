/*
 * Shows a neutral spawner's creatures as icons: one boss icon plus one regular icon per slot, up
 * to the spawner's maximum. Show binds the spawner and picks images by its type. UpdateInfo must
 * come after Show, because it reads the stored spawner to mark icons dead and fill respawn bars.
 * Only NEUTRAL_EASY has images; other types get null.
 */
using UnityEngine;
using System;//Action
using System.Collections.Generic;

public class NeutralDenGUI:MonoBehaviour
{
  private List<NeutralIconGUI>  m_regularIcons = new List<NeutralIconGUI>();
  [SerializeField] private GameObject m_button3DPref;
  [Space(10)][SerializeField] private IconRendererObject m_wolfBoss;
  [SerializeField] private IconRendererObject m_wolfRegular;
  
  [Space(10)][SerializeField]private NeutralIconGUI  m_bossIcon;
  [SerializeField]private  GameObject m_regularContaner;
  private NeutralsSpawn m_spawner;

  private void OnEnable() 
  {
    // Show indexes this list up to neutralMaxCount - 1, so the container must hold at least that
    // many icons.
    m_regularIcons = new List<NeutralIconGUI>(m_regularContaner.GetComponentsInChildren<NeutralIconGUI>());
  }

  public void Show(NeutralsSpawn spawner)
  {
    m_spawner = spawner;
    
    m_bossIcon.Show(true);
    m_bossIcon.SetNewIcon(GetBossIcon());
    
    m_regularIcons.ForEach(x => x.Show(false));
    var regularIcon = GetRegularIcon();
    for(int i=0;i<m_spawner.neutralMaxCount;i++)
    {
      m_regularIcons[i].Show(true);
      m_regularIcons[i].SetNewIcon(regularIcon);
      // Slots from neutralCount upward start dead. For example, max 4 with count 2 marks slots 2
      // and 3.
      if(m_spawner.neutralCount <= i)
      {
        m_regularIcons[i].SetDead(true);
      }
    }
  }

  public void UpdateInfo()
  {
    if(m_spawner.neutralCount < m_spawner.neutralMaxCount)
    {
      for(int i=0;i<m_spawner.neutralMaxCount;i++)
      {
        m_regularIcons[i].SetDead(i>=m_spawner.neutralCount);
      }
      // The bar goes on the first empty slot, which is in range because count < max here; count 2
      // of 4 fills slot 2. SetDead just zeroed every bar, so only this one shows progress.
      m_regularIcons[m_spawner.neutralCount].SetRespawnBar(m_spawner.neutralRespawnPercent);
    }
    else
    {
      for(int i=0;i<m_spawner.neutralMaxCount;i++)
      {
        m_regularIcons.ForEach(x => x.SetDead(false));
      }
    }
    if(m_spawner.bossAlive)
    {
      m_bossIcon.SetDead(false);
    }
    else
    {
      m_bossIcon.SetDead(true);
      // Set after SetDead, which zeroes the bar.
      m_bossIcon.SetRespawnBar(m_spawner.bossRespawnPercent);
    }
  }

  private IconRendererObject GetBossIcon()
  {
    if(m_spawner.type == BuildingType.NEUTRAL_EASY)
      return m_wolfBoss;
    return null;
  }

  private IconRendererObject GetRegularIcon()
  {
    if(m_spawner.type == BuildingType.NEUTRAL_EASY)
      return m_wolfRegular;
    return null;
  }
}
