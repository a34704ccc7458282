/*
 * Drives the build menu, which has panels of building buttons grouped by category, a row of
 * category buttons and a separate castle button. Start publishes the instance, hides every
 * category panel, shows the castle button and caches all child BuildingButtonGUI components. The
 * later show, hide and lookup calls by BuildingType all go through that cache. Once the castle is
 * placed, the castle button goes away, the category buttons appear, and CheckFoodResource hides
 * buttons for buildings whose food resource was never spawned. Clicking a category toggles it: the
 * open one closes, and any other replaces it.
 */
using System.Collections.Generic;
using UnityEngine;

public class BuildingsGUI : MonoBehaviour
{
    /// <summary>
    /// Assigned in Start, so the instance property returns null to callers that run before this
    /// object's Start.
    /// </summary>
    private static BuildingsGUI m_instance;

    [SerializeField] private List<BuildingCategoryGUI> m_categories;
    [SerializeField] private List<BuildingCategoryGUI> m_categoryButtons;
    [SerializeField] private GameObject m_categoryButtonsHolder;
    [SerializeField] private GameObject m_castleButton;

    void Start()
    {
        m_instance = this;

        HideAllCategories();

        m_castleButton.SetActive(true);
        m_castleButton.GetComponent<Button3D>().MouseOver();

        // Passing true includes inactive children; without it, buttons hidden at this moment would
        // be missing from every later lookup.
        m_buildingButtons = GetComponentsInChildren<BuildingButtonGUI>(true);
    }

    BuildingButtonGUI[] m_buildingButtons;

    public static BuildingsGUI instance
    {
        get { return m_instance; }
    }

    public void OnCastlePlaced()
    {
        m_castleButton.SetActive(false);
        HideAllCategories();
        ShowAllCatergoryButtons();
        CheckFoodResource();
    }

    public void HideCastleButton()
    {
        m_castleButton.SetActive(false);
    }

    public void ShowGeneral()
    {
        ShowCategory(BuildingCategory.GENERAL);
    }

    public void ShowMilitary()
    {
        ShowCategory(BuildingCategory.MILITARY);
    }

    public void ShowDecorations()
    {
        ShowCategory(BuildingCategory.DECORATIONS);
    }

    public void ShowResources()
    {
        ShowCategory(BuildingCategory.RESOURCES);
    }

    /// <summary>
    /// Works as a toggle. If the category is already shown, all panels are hidden; otherwise only
    /// the panels with the matching category are activated, the rest are deactivated, and a click
    /// sound plays.
    /// </summary>
    public void ShowCategory(BuildingCategory category)
    {
        if (IsCategoryShown(category))
        {
            HideAllCategories();
        }
        else
        {
            m_categories.ForEach(x => x.gameObject.SetActive(x.category == category));
            MainGUI.instance.PlayClickSFX();
        }
    }

    public void HideAllCategories()
    {
        m_categories.ForEach(x => x.gameObject.SetActive(false));
    }

    public void HideAllCategoryButtons()
    {
        m_categoryButtons.ForEach(x => x.gameObject.SetActive(false));
    }

    public void ShowAllCatergoryButtons()
    {
        m_categoryButtons.ForEach(x => x.gameObject.SetActive(true));
    }

    public void HideAllBuildingButtons()
    {
        foreach (var button in m_buildingButtons)
        {
            button.gameObject.SetActive(false);
        }
    }

    public void ShowAllBuildingButtons()
    {
        foreach (var button in m_buildingButtons)
        {
            button.gameObject.SetActive(true);
        }
        // Re-applies the food checks after showing everything, so buildings whose resources are
        // absent stay hidden.
        CheckFoodResource();
    }

    /// <summary>
    /// Every cached button with the matching type is affected, not just the first.
    /// </summary>
    public void ShowBuildingButton(BuildingType type)
    {
        foreach (var button in m_buildingButtons)
        {
            if (button.type == type)
            {
                button.gameObject.SetActive(true);
            }
        }
    }

    public void HideBuildingButton(BuildingType type)
    {
        foreach (var button in m_buildingButtons)
        {
            if (button.type == type)
            {
                button.gameObject.SetActive(false);
            }
        }
    }

    public void HideCategoryButtonsHolder()
    {
        m_categoryButtonsHolder.SetActive(false);
    }

    public void ShowCategoryButtonsHolder()
    {
        m_categoryButtonsHolder.SetActive(true);
    }

    /// <summary>
    /// Returns the first cached button of that type, or null when none matches.
    /// </summary>
    public GameObject GetBuildingButton(BuildingType type)
    {
        foreach (var button in m_buildingButtons)
        {
            if (button.type == type)
            {
                return button.gameObject;
            }
        }

        return null;
    }

    public void ShowCategoryButton(BuildingCategory category)
    {
        // Find returns null when no category button matches, so the category must have a button in
        // the list.
        m_categoryButtons.Find(x => x.category == category).gameObject.SetActive(true);
    }

    public void Show(bool flag)
    {
        this.gameObject.SetActive(flag);
    }

    /// <summary>
    /// Only the first panel with the category is checked. It counts as shown when its own active
    /// flag is set, whatever the state of its parents.
    /// </summary>
    public bool IsCategoryShown(BuildingCategory category)
    {
        foreach (var c in m_categories)
        {
            if (c.category == category)
            {
                if (c.gameObject.activeSelf)
                    return true;
                else
                    return false;
            }
        }

        return false;
    }

    #region checks visible resource and hide corresponding buildings 
    /// <summary>
    /// Hides buttons for buildings whose source resource was not created. The hunter hut needs boar
    /// or deer, and the farm needs cow or sheep. The wheat farm and windmill need wheat, and the
    /// fish house needs fish. This method only hides buttons and never shows them.
    /// </summary>
    private void CheckFoodResource()
    {
        if (!ResourcesSpawner.instance.IsResourceCreated(ResourceType.BOAR) && !ResourcesSpawner.instance.IsResourceCreated(ResourceType.DEER))
        {
            HideBuildingButton(BuildingType.HUNTER_HUT);
        }

        if (!ResourcesSpawner.instance.IsResourceCreated(ResourceType.COW) && !ResourcesSpawner.instance.IsResourceCreated(ResourceType.SHEEP))
        {
            HideBuildingButton(BuildingType.FARM);
        }

        if (!ResourcesSpawner.instance.IsResourceCreated(ResourceType.WHEAT))
        {
            HideBuildingButton(BuildingType.FARM_WHEAT);
            HideBuildingButton(BuildingType.WINDMILL);
        }

        if (!ResourcesSpawner.instance.IsResourceCreated(ResourceType.FISH))
        {
            HideBuildingButton(BuildingType.FISH_HOUSE);
        }
    }
    #endregion
}
