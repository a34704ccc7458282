/*
 * Turns on automatic repathing for this object's NavAI whenever it is enabled.
 */
using UnityEngine;

public class EnableNavAIAutoRepath : MonoBehaviour {

    void OnEnable() {
        GetComponent<Pathfinding.NavAI>().useAutoRepath = true;
    }
}
