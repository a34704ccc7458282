/*
 * Tags a GUI object with the building category set on it.
 */
using UnityEngine;

public class BuildingCategoryGUI : MonoBehaviour
{
    public BuildingCategory category;
}
