/*
 * Stores the map cell at this object's position, refreshed every frame.
 */
using UnityEngine;

public class ClosestCellChecker : MonoBehaviour
{
    public MapCell closestCell;

    void Start()
    {
        
    }

    void Update()
    {
        closestCell = Map.instance.GetCell(transform.position, false); 
    }
}
