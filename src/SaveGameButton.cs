/*
 * Each time the save button is enabled, it becomes interactable only if the map has a main target
 * and it is daytime.
 */
using UnityEngine;
using UnityEngine.UI;

public class SaveGameButton : MonoBehaviour
{
    private void OnEnable()
    {
        GetComponent<Button>().interactable = Map.instance.GetMainTarget() != null && SunAndMoon.instance.isDay;
    }
}
