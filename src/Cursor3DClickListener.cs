/*
 * Turns a right-click move into player core movement. LaunchRaycast casts from the mouse against
 * visitable objects and maps the hit Visitable's nav node to the matching player node. It then
 * checks visibility from the player's current node. If visible, the core moves to the exact hit
 * point when the node is the same, or else to the clicked node. If not, the last core found in
 * that direction is sent toward the clicked node through SetDestinationLine. Start registers the
 * component as the static Instance.
 */
using UnityEngine;
using GalaxyCSharp;
using System;
using Pathfinding;

public class Cursor3DClickListener : MonoBehaviour
{
    public LayerMask maskVisitable;
    public LayerMask maskSelected;
    public GameObject cell;
    public float raycastLength = 2;
    public float distFactor = 10;
    public float speed = 3;
    public static Cursor3DClickListener Instance;
    public Vector3 mousePos;
    public ClickListener cl;

    [Range(0, 30)]
    public int detectShieldsAddition = 30;

    [Range(0, 15)]
    public int wallsAddition = 15;

    CollisionRaycasts collRay;

    public Quaternion originalRot;

    public Vector3 newPos;
    public Quaternion targetDir;
    public LayerMask isVisitableMask;
    public LayerMask isSelectableMask;
    CollisionRaycasts mouseRay;

    // Use this for initialization
    void Start()
    {
        Cursor3DClickListener.Instance = this;
        collRay = GetComponent<CollisionRaycasts>();
    }

    public void LaunchRaycast()
    {
        if (Camera.main == null)
            return;
        RaycastHit _mousePos;

        // Acts only while the game is playing and the click listener is in right-click move mode;
        // in any other state nothing happens.
        if (GameplayManager.Instance.gameState == GameState.gamePlaying && cl.clickInfo == ClickInfo.rightClickMove)
        {
            Visitable lastCoreInDir;
            bool lastGroundInDir;
            NavNode playerNavNodeAtPlayerPos = GameplayManager.Instance.currentPlayerNode;

            if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out _mousePos, Mathf.Infinity, isVisitableMask, QueryTriggerInteraction.Ignore))
            {
                NavNode nodeInClicked = _mousePos.transform.GetComponent<Visitable>().isOnNavNode;
                NavNode playerNavNodeAtTarget = nodeInClicked.GetCorrespondingPlayerNode(GameplayManager.Instance.player.identifier);

                if(playerNavNodeAtTarget==null)
                {
                    Debug.Log("Couldn't find player node");
                    return;
                }

                if (HandyFunctions.CheckNodeVisibility(GameplayManager.Instance.currentPlayerNode, playerNavNodeAtTarget,out lastCoreInDir,out lastGroundInDir))
                {
                    // A click inside the node the player already occupies moves to the precise
                    // point rather than to the node.
                    if(playerNavNodeAtPlayerPos==playerNavNodeAtTarget)
                        PlayerCore3DController.Instance.MoveCore(_mousePos.point);
                    else PlayerCore3DController.Instance.MoveCore(nodeInClicked);
                }
                else
                {
                    // Skips the redirect when the clicked node already equals what
                    // GetCorrespondingTargetNode returns for the last entry of that core's current
                    // path, so repeat clicks do not reissue the same destination.
                    if (nodeInClicked != HandyFunctions.GetCorrespondingTargetNode(lastCoreInDir.GetComponent<MINaviMind1>().curPath[lastCoreInDir.GetComponent<MINaviMind1>().curPath.Count - 1], lastGroundInDir))
                        SetDestinationLine(lastCoreInDir.transform, lastGroundInDir,nodeInClicked);
                }

            }
            
        }
    }

    private void OnMouseOver()
    {
    }


    void OnMouseUp()
    {
    }

    private void SetDestinationLine(Transform transformTarget,bool groundTarget,NavNode target)
    {
        if(transformTarget == null)
        {
            Debug.Log("Target is null");
            return;
        }

        PlayerCoreExit playerCoreExit = transformTarget.GetComponent<PlayerCoreExit>();
        Interactive playerCoreInteractive = transformTarget.GetComponent<Interactive>();
        MINaviMind1 playerCoreNav = transformTarget.GetComponent<MINaviMind1>();

        // The exit destination is set first, then the core's AICanBreath flag and its
        // interactivity are turned off before the controller takes it over.
        playerCoreExit.DestinationH(target);
        playerCoreNav.AICanBreath = false;
        playerCoreInteractive.DisableInteractivity();

        PlayerCore3DController.Instance.SetDestinationCore(playerCoreExit, playerCoreInteractive, playerCoreNav,groundTarget);
    }

   
}
