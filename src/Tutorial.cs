/*
 * Runs a tutorial as stages that each show a list of localisation text ids one at a time. A
 * stage's OnStart fills that list and reshapes the building menu, the adviser type and game
 * switches. NextStep advances the index, and once it passes the last id the stage marks itself
 * completed and runs OnComplete, which unlocks buttons, adds quests or ends the game. Switches one
 * stage turns off, such as cell capture, disassembly and food spending, are turned back on in
 * other stages' OnComplete. Static STARTED, COMPLETED and ACTIVE flags expose stage progress to
 * other classes.
 */
using System.Collections.Generic;
using UnityEngine;

public class BaseTutorialStage
{
    /// <summary>
    /// Starts empty and is filled by each subclass's OnStart, so currentText must not be read
    /// before OnStart runs.
    /// </summary>
    protected List<string> m_textIds = new List<string>();
    private int m_currentTextID;
    private bool m_completed;

    /// <summary>
    /// Stages that do not assign this in OnStart keep the enum's default value.
    /// </summary>
    protected TutorialAdviserType m_adviserType;

    public virtual void OnStart()
    { }
    public virtual void OnComplete()
    { }

    /// <summary>
    /// With two ids, the first call sets the index to 1 and the second sets it to 2, marks the
    /// stage completed and runs OnComplete. Further calls keep incrementing and run OnComplete
    /// again.
    /// </summary>
    public virtual void NextStep()
    {
        m_currentTextID += 1;

        if (m_currentTextID >= m_textIds.Count)
        {
            m_completed = true;
            OnComplete();
        }
    }

    /// <summary>
    /// Indexes the list directly, so once completed (index equal to the count) reading it throws;
    /// check completed first.
    /// </summary>
    public string currentText => m_textIds[m_currentTextID];
    public bool completed => m_completed;

    /// <summary>
    /// Subclasses override this to hide the advance button for some or all of their texts.
    /// </summary>
    public virtual bool needNextStepButton => true;
    protected int currentTextID => m_currentTextID;
    public TutorialAdviserType adviserType => m_adviserType;
}

public class TutorialArmy : BaseTutorialStage
{
    /// <summary>
    /// Static, so shared by every instance; set when the stage starts and never reset by this code.
    /// </summary>
    public static bool STARTED;

    public override void OnStart()
    {
        m_textIds = new List<string> { "tut_20", "tut_21_2" };

        BuildingsGUI.instance.HideAllCategories();
        BuildingsGUI.instance.HideCategoryButtonsHolder();
        m_adviserType = TutorialAdviserType.COMBAT;
        STARTED = true;
    }

    public override void OnComplete()
    {
        BuildingsGUI.instance.ShowCategoryButtonsHolder();
        QuestManager.instance.AddQuest(new QuestArmy());
        // PlayerPrefs keeps this 0 across sessions.
        PlayerPrefs.SetInt("TUTORIAL_ENABLED", 0);
    }
}

public class TutorialAssignWorkers : BaseTutorialStage
{
    public static bool COMPLETED;

    public override void OnStart()
    {
        m_textIds = new List<string> { "tut_4_2" };

        BuildingsGUI.instance.HideAllCategories();
        BuildingsGUI.instance.HideAllCategoryButtons();
    }

    public override void OnComplete()
    {
        COMPLETED = true;
    }

    /// <summary>
    /// With no advance button, this single-text stage completes only when other code calls
    /// NextStep.
    /// </summary>
    public override bool needNextStepButton => false;
}

public class TutorialBuildCastle : BaseTutorialStage
{
    UnityEngine.Transform m_castleButton;

    public override void OnStart()
    {
        m_textIds = new List<string> { "tut_1", "tut_1_2" };

        // The castle button is raised 160 units on its local y and stays hidden until the second
        // text.
        m_castleButton = BuildingsGUI.instance.GetBuildingButton(BuildingType.CASTLE).transform;
        m_castleButton.localPosition = new Vector3(m_castleButton.localPosition.x, m_castleButton.localPosition.y + 160f, m_castleButton.localPosition.z);
        m_castleButton.gameObject.SetActive(false);

        BuildingsGUI.instance.HideAllCategoryButtons();

        // TutorialFood turns cell capture back on, and TutorialFood2 restores disassembly and food
        // spending.
        Game.instance.m_canDisassembleBuildings = false;
        Game.instance.m_canCaptureCells = false;
        Game.instance.spendFood = false;
    }

    public override void NextStep()
    {
        base.NextStep();

        // base.NextStep has already incremented, so index 1 means the second text, tut_1_2, has
        // just begun and the castle button appears with it.
        if (currentTextID == 1)
        {
            m_castleButton.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Only the first text shows the advance button.
    /// </summary>
    public override bool needNextStepButton => currentTextID == 0;
}

public class TutorialBuildHouses : BaseTutorialStage
{
    public override void OnStart()
    {
        m_textIds = new List<string> { "tut_5" };
    }

    public override void OnComplete()
    {
        // Hiding every building button first leaves the house as the only choice in the general
        // category.
        BuildingsGUI.instance.HideAllBuildingButtons();
        BuildingsGUI.instance.ShowCategory(BuildingCategory.GENERAL);
        BuildingsGUI.instance.ShowCategoryButton(BuildingCategory.GENERAL);
        BuildingsGUI.instance.ShowBuildingButton(BuildingType.HOUSE);


        QuestManager.instance.AddQuest(new QuestPeople());
    }
}

public class TutorialCombat : BaseTutorialStage
{
    public static bool STARTED;

    public override void OnStart()
    {
        m_textIds = new List<string> { "tut_15", "tut_16", "tut_17", "tut_18" };

        BuildingsGUI.instance.HideAllCategories();
        BuildingsGUI.instance.HideCategoryButtonsHolder();
        m_adviserType = TutorialAdviserType.COMBAT;
        STARTED = true;
    }

    public override void OnComplete()
    {
        // Reopens the whole building menu except the castle, then tells TutorialGUI the tutorial
        // has ended.
        BuildingsGUI.instance.ShowAllBuildingButtons();
        BuildingsGUI.instance.HideBuildingButton(BuildingType.CASTLE);
        BuildingsGUI.instance.ShowAllCatergoryButtons();
        BuildingsGUI.instance.ShowCategoryButtonsHolder();
        TutorialGUI.instance.OnTutorialEnded();

        QuestManager.instance.AddQuest(new QuestArchers());
        QuestManager.instance.AddQuest(new QuestWall());
        QuestManager.instance.AddQuest(new QuestTower());
    }
}

public class TutorialFood : BaseTutorialStage
{
    public override void OnStart()
    {
        m_textIds = new List<string> { "tut_6", "tut_7", "tut_7_3" };

        BuildingsGUI.instance.HideAllCategories();
        BuildingsGUI.instance.HideAllCategoryButtons();
    }

    public override void OnComplete()
    {
        // Narrows the resource category to the four food buildings before the food quest is added.
        BuildingsGUI.instance.HideAllBuildingButtons();
        BuildingsGUI.instance.ShowCategory(BuildingCategory.RESOURCES);
        BuildingsGUI.instance.ShowCategoryButton(BuildingCategory.RESOURCES);
        BuildingsGUI.instance.ShowBuildingButton(BuildingType.FARM);
        BuildingsGUI.instance.ShowBuildingButton(BuildingType.FARM_WHEAT);
        BuildingsGUI.instance.ShowBuildingButton(BuildingType.HUNTER_HUT);
        BuildingsGUI.instance.ShowBuildingButton(BuildingType.FISH_HOUSE);

        QuestManager.instance.AddQuest(new QuestFood());

        // Lifts the capture block set in TutorialBuildCastle and grants 150 wood.
        Game.instance.m_canCaptureCells = true;
        ResourceManager.instance.ChangeResource(ResourceType.WOOD, 150f, true);
    }
}

public class TutorialFood2 : BaseTutorialStage
{
    public static bool COMPLETED;

    public override void OnStart()
    {
        m_textIds = new List<string> { "tut_7_2" };

        BuildingsGUI.instance.HideAllCategories();
        BuildingsGUI.instance.HideAllCategoryButtons();
    }

    public override void OnComplete()
    {
        COMPLETED = true;

        // Shows all building buttons but keeps church and castle hidden, and restores the two
        // switches TutorialBuildCastle turned off.
        BuildingsGUI.instance.ShowAllBuildingButtons();
        BuildingsGUI.instance.ShowCategoryButton(BuildingCategory.GENERAL);
        BuildingsGUI.instance.ShowCategoryButton(BuildingCategory.RESOURCES);
        BuildingsGUI.instance.ShowCategoryButton(BuildingCategory.DECORATIONS);
        BuildingsGUI.instance.HideBuildingButton(BuildingType.CHURCH);
        BuildingsGUI.instance.HideBuildingButton(BuildingType.CASTLE);
        Game.instance.m_canDisassembleBuildings = true;
        Game.instance.spendFood = true;
    }
}

public class TutorialGameLost : BaseTutorialStage
{
    public override void OnStart()
    {
        m_textIds = new List<string> { "tut_25" };

        // Freezes selection, the day-night cycle and general input and GUI behind the game over
        // screen; finishing the one text loads the main menu.
        SelectionManager.disabledInput = true;
        m_adviserType = TutorialAdviserType.GENERAL;
        Game.instance.autoChangeDayNight = false;
        Game.instance.disableInputAndGUI = true;

        MainGUI.instance.ShowGameOverGUI(false);
    }

    public override void OnComplete()
    {
        Game.LoadMainMenu();
    }
}

public class TutorialGameWin : BaseTutorialStage
{
    public override void OnStart()
    {
        m_textIds = new List<string> { "tut_24" };

        // Same sequence as TutorialGameLost, except true is passed to ShowGameOverGUI.
        SelectionManager.disabledInput = true;
        m_adviserType = TutorialAdviserType.GENERAL;
        Game.instance.autoChangeDayNight = false;
        Game.instance.disableInputAndGUI = true;

        MainGUI.instance.ShowGameOverGUI(true);
    }

    public override void OnComplete()
    {
        Game.LoadMainMenu();
    }
}

public class TutorialMagic : BaseTutorialStage
{
    public static bool STARTED;

    public override void OnStart()
    {
        m_textIds = new List<string> { "tut_22", "tut_23" };

        BuildingsGUI.instance.HideCategoryButtonsHolder();
        m_adviserType = TutorialAdviserType.MAGIC;
        MagicGUI.instance.ShowSummonSpell(true);
        STARTED = true;
    }

    public override void OnComplete()
    {
        BuildingsGUI.instance.ShowCategoryButtonsHolder();
    }
}

public class TutorialMood : BaseTutorialStage
{
    public static bool COMPLETED;
    /// <summary>
    /// ACTIVE holds only between this stage's OnStart and OnComplete, while COMPLETED stays true
    /// afterwards.
    /// </summary>
    public static bool ACTIVE;

    public override void OnStart()
    {
        m_textIds = new List<string> { "tut_8", "tut_9", "tut_10" };

        BuildingsGUI.instance.HideAllCategories();
        BuildingsGUI.instance.HideCategoryButtonsHolder();
        ACTIVE = true;
    }

    public override void OnComplete()
    {
        BuildingsGUI.instance.ShowCategoryButtonsHolder();
        ACTIVE = false;
        COMPLETED = true;
    }
}

public class TutorialNight : BaseTutorialStage
{
    public static bool STARTED;

    public override void OnStart()
    {
        m_textIds = new List<string> { "tut_11", "tut_12", "tut_13_2", "tut_14_2" };

        BuildingsGUI.instance.HideAllCategories();
        BuildingsGUI.instance.HideAllCategoryButtons();

        // A direct cast, so a main target that is not a Castle throws InvalidCastException here.
        Castle castle = (Castle)Map.instance.GetMainTarget();
        castle.CreateInitialUnits();
        // The camera target sits one unit toward negative z from the castle.
        CameraHolder.instance.GoTo(castle.position - new Vector3(0f, 0f, 1f), 0f);

        m_adviserType = TutorialAdviserType.COMBAT;
        STARTED = true;
    }

    public override void OnComplete()
    {
        BuildingsGUI.instance.ShowCategoryButton(BuildingCategory.GENERAL);
        BuildingsGUI.instance.ShowCategoryButton(BuildingCategory.RESOURCES);
        BuildingsGUI.instance.ShowCategoryButton(BuildingCategory.DECORATIONS);
    }
}

public class TutorialResurrect : BaseTutorialStage
{
    public static bool STARTED;

    public override void OnStart()
    {
        m_textIds = new List<string> { "tut_19" };

        BuildingsGUI.instance.HideAllCategories();
        BuildingsGUI.instance.HideAllCategoryButtons();
        m_adviserType = TutorialAdviserType.COMBAT;
        STARTED = true;
    }

    public override void OnComplete()
    {
        BuildingsGUI.instance.ShowAllCatergoryButtons();
    }
}

public class TutorialSawmill : BaseTutorialStage
{
    public override void OnStart()
    {
        m_textIds = new List<string> { "tut_2", "tut_2_2", "tut_3", "tut_4" };

        // None of these stages turns free building back off.
        Game.instance.freeBuilding = true;
    }

    public override void OnComplete()
    {
        BuildingsGUI.instance.HideAllBuildingButtons();
        BuildingsGUI.instance.ShowCategory(BuildingCategory.RESOURCES);
        BuildingsGUI.instance.ShowCategoryButton(BuildingCategory.RESOURCES);
        // Only the sawmill stays visible in the resource category while the wood quest runs.
        BuildingsGUI.instance.ShowBuildingButton(BuildingType.SAWMILL);
        QuestManager.instance.AddQuest(new QuestWood());
    }
}
