/*
 * Holds a quality level number that defaults to 3 and can be set in the Inspector.
 */
using UnityEngine;

public class QualitySetting : MonoBehaviour
{
    public int level = 3;

    void Start()
    {

    }


}
