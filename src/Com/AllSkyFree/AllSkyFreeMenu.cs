/*
 * An empty MonoBehaviour component with no fields or methods.
 */
using UnityEngine;

namespace Com.AllSkyFree
{
    public class AllSkyFreeMenu : MonoBehaviour {

    }
}
