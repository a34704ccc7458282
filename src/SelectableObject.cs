/*
 * Selection and highlight state for one object. It drives the cakeslice Outline components on the
 * object and its children, and forwards highlight and selection to an ISelectable found in the
 * children. Init runs once, from Start or from any earlier caller. If no outlines were assigned,
 * Init gathers all child outlines except the static ones and hides them. Outlines can be
 * regathered at once or on the next Update. Deselect also hides the info GUI when the selection is
 * empty or holds only this object.
 */
using System.Collections.Generic;
using UnityEngine;

public class SelectableObject : MonoBehaviour
{
	public void Start()
	{
		Init( );
	}

	private enum SelectableObjectType
	{
		BUILDING,
		UNIT,
	}

	private bool m_isSelected;
	private bool m_isHighlighted;

	private SelectableObjectType m_objType;
	private BaseBuilding m_building;
	private ISelectable m_selectable;
	/// <summary>
	/// Set only when the ISelectable is an Agent. It is independent of m_objType, which depends on
	/// a BaseBuilding in the children.
	/// </summary>
	private bool m_isUnit;

	[SerializeField] private List<cakeslice.Outline> m_outlines = new List<cakeslice.Outline>( );
	/// <summary>
	/// Outlines removed from every regathered list, so showing, hiding and colour changes leave
	/// them untouched.
	/// </summary>
	[SerializeField] private List<cakeslice.Outline> m_staticOutlines = new List<cakeslice.Outline>( );

	/// <summary>
	/// Remembered so that a deferred regather can reapply the last colour choice.
	/// </summary>
	private bool m_mainOutlineColor = true;

	private void OnDestroy()
	{
		// Unregisters from the SelectionManager so the manager keeps no destroyed entries.
		SelectionManager.instance.RemoveObject( this );
	}

    bool m_needUpdateOutlines;
    bool inited;
	public void Init()
	{
        // This guard lets other code call Init before Start without repeating the setup.
        if (inited)
            return;
        inited = true;
		m_selectable = GetComponentInChildren<ISelectable>();
		if( m_selectable is Agent )
		{
			m_isUnit = true;
		}

		if ( m_outlines.Count == 0 )
		{
            FindObjectsWithOutlines(true);
            
			HideHighlight();
			ShowOutline( false );
		}

		FindType();

	}

	public void Update()
	{
        if (m_needUpdateOutlines)
        {
            m_needUpdateOutlines = false;
            // Deferred regather requested by FindObjectsWithOutlines(false). The colour is
            // reapplied here because the newly found outlines have not been coloured yet.
            m_outlines = new List<cakeslice.Outline>(GetComponentsInChildren<cakeslice.Outline>(true));
            if (m_staticOutlines.Count > 0)
            {
                m_staticOutlines.ForEach(x => m_outlines.Remove(x));
            }
            SetMainColor(m_mainOutlineColor);
            ShowOutline(false);
        }

        
	}

	public void ShowHighlight()
	{
		// A selectable that refuses selection gets no highlight; with no ISelectable at all, only
		// the outline shows.
		if( m_selectable == null || m_selectable.IsCanBeSelected() )
		{
			m_isHighlighted = true;
			ShowOutline( true );

			if( m_selectable != null )
			{
				m_selectable.Highlight( true );
			}
		}
	}

	public void ShowOutline( bool flag )
	{
		for ( int i = 0; i < m_outlines.Count; i++ )
		{
			if ( m_outlines[i] == null )
			{
				// Destroyed outlines are pruned in place, and i-- keeps the following element from
				// being skipped.
				m_outlines.RemoveAt( i );
				i--;
				continue;
			}

			m_outlines[i].enabled = flag;
		}
	}

	public void HideHighlight()
	{
		if( m_selectable == null || m_selectable.IsCanBeSelected() )
		{
			m_isHighlighted = false;

			// A selected object keeps its outline when the highlight is removed.
			if( !m_isSelected )
			{
				ShowOutline( false );

				if( m_selectable != null )
				{
					m_selectable.Highlight( false );
				}
			}
		}
	}

	public void Select()
	{
		if( m_selectable != null )
		{
			m_selectable.Select();
		}
		m_isSelected = true;
	}

	public void Deselect()
	{
		if ( SelectionManager.instance.selectionObjectCount == 0 )
			MainGUI.instance.HideCurrentInfoGUI();
		else if ( SelectionManager.instance.selectionObjectCount == 1 )
			if ( SelectionManager.instance.HaveObjInSelection( this ) )
				MainGUI.instance.HideCurrentInfoGUI();

		// Cleared before HideHighlight so that the outline actually hides.
		m_isSelected = false;
		
		if ( m_selectable != null )
		{
			m_selectable.Deselect();
		}
		HideHighlight();
	}

	private void FindType()
	{
		m_building = GetComponentInChildren<BaseBuilding>();
		if( m_building )
		{
			m_objType = SelectableObjectType.BUILDING;
			return;
		}

		m_objType = SelectableObjectType.UNIT;
	}


    public void FindObjectsWithOutlines (bool instant)
    {
        ShowOutline(false);
        m_outlines.Clear();
        if (instant)
        {
            m_outlines = new List<cakeslice.Outline>(GetComponentsInChildren<cakeslice.Outline>(true));
            if (m_staticOutlines.Count > 0)
            {
                m_staticOutlines.ForEach(x => m_outlines.Remove(x));
                return;
            }
        }
        else
        {
            m_needUpdateOutlines = true;
        }
    }

	public void SetMainColor( bool flag )
	{
		m_mainOutlineColor = flag;
		foreach ( var outline in m_outlines )
		{
			// Colour index 0 is the main colour and 1 is the alternate.
			outline.color = flag ? 0 : 1;
		}
	}

	public bool isUnit 
	{ 
		get
		{
			return m_isUnit;
		} 
	}
}
