/*
 * A destructible door that belongs to a parent building and opens by reference count. On enable it
 * registers with DoorsManager and with its building, resets to 300 health and repairs itself
 * closed. Open raises the count and sets the animator's open flag, and Close lowers the count and
 * shuts the door when it reaches zero. Dying marks the door opened and deactivates it until Repair
 * brings it back.
 */
using UnityEngine;
using UnityEngine.Serialization;
using Pathfinding;

public class BuildingDoor : AliveObject
{
	public override void OnEnable ()
	{
		base.OnEnable();
		DoorsManager.instance.AddDoor(this) ;

		m_building = this.GetComponentInParent< BaseBuilding >( ) ;
		m_building.AddDoor(this) ;

		// The child is found by path, so the door prefab must hold a door/box_phys child that has
		// a BoxCollider.
		m_boxCollider = transform.Find("door/box_phys").GetComponent< BoxCollider >( ) ;

		SetMaxHealth( 300 );
		HealToMaxHP( );

		Repair( false );
	}

	public override void OnDisable ()
	{
		base.OnDisable();		
		
		if( DoorsManager.instance )
		{
			DoorsManager.instance.RemoveDoor(this) ;
		}
	}

	protected void Update ()
	{
	}


	public bool Open (Vector3 agentPos, Factions faction )
	{
		bool affect = true ;

		ResetCloseTime();

		// The count goes up even when the door is already open, so each Open needs one matching
		// Close.
		m_openCount ++ ;

		if( !m_opened )
		{
			m_opened = true ;

			m_anim.SetBool("open", m_opened);
		}

		return affect ;
	}

	public void ResetCloseTime()
	{
		if (m_needClose)
		{
			m_closeInTime = 1.25f;
		}
	}
	
	public void Close ()
	{
		m_openCount --;
		
		// With two agents passing, two Opens give a count of 2. The first Close leaves 1 and the
		// door stays open; the second reaches 0 and closes it.
		if (m_openCount == 0 && m_opened)
		{
			m_opened = false;
			m_anim.SetBool("open", m_opened);
			m_closeInTime = -1.0f;
		}
	}
	
	public bool IsInPathPart(Vector3 a, Vector3 b)
	{
		return false;
	}

	protected override void Die()
	{
		base.Die();

		m_opened = true ;

		gameObject.SetActive( false );
	}

	
	//
	public bool	opened	{	get { return m_opened; }		}
	public bool	closed	{	get { return !m_opened; }		}
	
	public BaseBuilding building => m_building ;
	
	public void Repair(bool enableGameObject)
	{
		if (dead)
		{
			if (enableGameObject)
				gameObject.SetActive(true);
		
			SetDead(false);
			m_health = maxHealth;
			m_opened = false;
			m_anim.SetBool("open", m_opened);
			m_anim.Play("closed");
			m_openCount = 0;
		}
	}

    public void DontAutoClose()
    {  
        m_needClose = false;
    }
    
    public void AutoClose()
    {
        m_needClose = true;
    }

    public bool needClose
    {
        get { return m_needClose; }
    }

	private float m_closeInTime = -1.0f;
    private bool m_needClose = true;
	//
	[SerializeField] private Animator		m_anim;
	[SerializeField] private GameObject		m_enterArrow;
	//
	private bool        		m_opened ;
	private BaseBuilding		m_building ;
	private BoxCollider 		m_boxCollider ;
	private int         		m_openCount ;
    private GraphNode           m_graphNode;
    private bool m_openedByEnemy;

    public void UpdateGraphNode()
    {
        m_graphNode = HandyFunctions.GetClosestNodeForAgent(position).node;
    }
};
