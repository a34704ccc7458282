/*
 * Runs the in-game tutorial dialogue. While the tutorial is enabled, Update checks game conditions
 * during the day and starts the resurrect, army and magic stages through SetStage. SetStage runs
 * the stage's OnStart, shows the matching adviser and shows the stage's current text.
 * StepTutorialStage advances the held stage on each button press and hides the dialogue once the
 * stage reports completed. The held stage is the shared state: inProgress is true while one is
 * set, so a new stage starts only after the previous one is hidden. SkipTutorial switches the
 * tutorial off, stores that choice and restores the normal game rules.
 */
using UnityEngine;
using TMPro;
using EventSystems = UnityEngine.EventSystems;

public class TutorialGUI : MonoBehaviour
{
    [SerializeField]
    private GameObject m_dialogue;
    [SerializeField]
    private GameObject m_generalAdviser;
    [SerializeField]
    private GameObject m_combatAdviser;
    [SerializeField]
    private GameObject m_magicAdviser;
    [SerializeField]
    private TMP_Text m_dilogueCaption;
    [SerializeField]
    private TMP_Text m_dilogueMsg;
    [SerializeField]
    private GameObject m_skipTutorialButton;
    [SerializeField]
    private GameObject m_nextTutorialStepButton;

    /// <summary>
    /// Null when no stage is shown. ShowDialogue, SetDialogueMsg and StepTutorialStage read it
    /// without a null check, so they need a stage to be set.
    /// </summary>
    private BaseTutorialStage m_currentStage;

    private static TutorialGUI m_instance;

    public static TutorialGUI instance
    {
        get { return m_instance; }
    }

    public void Init()
    {
        // The instance is published here rather than in Awake, so instance stays null until
        // something calls Init.
        m_instance = this;
        gameObject.SetActive(!Game.IN_MAIN_MENU);
        m_skipTutorialButton.SetActive(Game.TUTORIAL_ENABLED);
    }

    private void Update()
    {
        // Stage triggers are checked only during the day.
        if(Game.TUTORIAL_ENABLED && SunAndMoon.instance.isDay)
        {
            // Every trigger also requires !inProgress, and SetStage makes inProgress true, so at
            // most one stage starts per frame. If 10 dead warriors and wave 3 coincide, only the
            // resurrect stage starts; the army stage waits until that dialogue closes.
            if (Game.instance.deadPlayerWariors.Count >= 10 && !TutorialResurrect.STARTED && !inProgress)
                SetStage(new TutorialResurrect());

            if (EnemyManager.instance.wave == 3 && !TutorialArmy.STARTED && !inProgress)
                SetStage(new TutorialArmy());

            // The magic stage follows the army stage on the first daytime frame after
            // TutorialArmy.STARTED is set and no stage is shown.
            if (TutorialArmy.STARTED && !TutorialMagic.STARTED && !inProgress)
                SetStage(new TutorialMagic());
        }

        // The return skips the hide check below for this frame.
        if (Game.TUTORIAL_ENABLED && !m_skipTutorialButton.activeSelf && !MainGUI.instance.isGameOver)
        {
            m_skipTutorialButton.SetActive(true);
            return;
        }

        if ((!Game.TUTORIAL_ENABLED && m_skipTutorialButton.activeSelf) || MainGUI.instance.isGameOver)
            m_skipTutorialButton.SetActive(false);
    }

    public void StepTutorialStage()
    {
        // Deselects the Next button so it does not keep its selected look between steps.
        m_nextTutorialStepButton.GetComponent<UnityEngine.UI.Button>().OnDeselect(null);
        m_currentStage.NextStep();

        // A finished stage hides the dialogue and clears the stage, so its text and button state
        // are not applied.
        if(m_currentStage.completed)
        {
            HideDialogue();
            return;
        }

        SetDialogueMsg(m_currentStage.currentText);
        m_nextTutorialStepButton.SetActive(m_currentStage.needNextStepButton);
    }

    public void ShowDialogue()
    {
        // Exactly one adviser portrait is active, chosen by the stage's adviserType.
        m_generalAdviser.SetActive(m_currentStage.adviserType == TutorialAdviserType.GENERAL);
        m_combatAdviser.SetActive(m_currentStage.adviserType == TutorialAdviserType.COMBAT);
        m_magicAdviser.SetActive(m_currentStage.adviserType == TutorialAdviserType.MAGIC);
        m_dialogue.SetActive(true);
    }

    public void SetDialogueMsg(string textId)
    {
        // An adviser type with no case leaves the previous caption in place.
        switch(m_currentStage.adviserType)
        {
            case TutorialAdviserType.GENERAL:
                m_dilogueCaption.text = Localization.GetText("general_adviser_name", Language.NULL);
                break;
            case TutorialAdviserType.COMBAT:
                m_dilogueCaption.text = Localization.GetText("combat_adviser_name", Language.NULL);
                break;
            case TutorialAdviserType.MAGIC:
                m_dilogueCaption.text = Localization.GetText("magic_adviser", Language.NULL);
                break;
        }

        // textId is a localization key, not display text.
        m_dilogueMsg.text = Localization.GetText(textId, Language.NULL);
    }

    public void HideDialogue()
    {
        m_dialogue.SetActive(false);
        // Clearing the stage makes inProgress false, which lets Update start the next stage.
        m_currentStage = null;
    }

    /// <summary>
    /// Replaces any current stage without hiding it first. OnStart runs before currentText and
    /// needNextStepButton are read, so the dialogue shows the state the stage has after starting.
    /// </summary>
    public void SetStage(BaseTutorialStage newStage)
    {
        m_currentStage = newStage;
        m_currentStage.OnStart();
        ShowDialogue();
        SetDialogueMsg(m_currentStage.currentText);
        m_nextTutorialStepButton.SetActive(m_currentStage.needNextStepButton);
    }

    public void SkipTutorial()
    {
        Game.TUTORIAL_ENABLED = false;
        // Stores 0 under the TUTORIAL_ENABLED key in PlayerPrefs.
        PlayerPrefs.SetInt("TUTORIAL_ENABLED", 0);
        HideDialogue();
        QuestManager.instance.RemoveQuests();
        // Restores the normal rules: cells can be captured, food is spent, buildings can be
        // disassembled and building is no longer free.
        Game.instance.m_canCaptureCells = true;
        Game.instance.spendFood = true;
        Game.instance.m_canDisassembleBuildings = true;
        Game.instance.freeBuilding = false;

        // With no main target placed yet, the castle button is shown so one can be built.
        // Otherwise the castle button is hidden and the categories are reset below.
        if (!Map.instance.GetMainTarget())
            BuildingsGUI.instance.GetBuildingButton(BuildingType.CASTLE).SetActive(true);

        m_skipTutorialButton.SetActive(false);
        BuildingsGUI.instance.ShowAllBuildingButtons();

        if (Map.instance.GetMainTarget())
        {
            BuildingsGUI.instance.HideBuildingButton(BuildingType.CASTLE);
            BuildingsGUI.instance.ShowAllCatergoryButtons();
            BuildingsGUI.instance.HideAllCategories();
            // The main target is treated as a Castle, and its initial units are created only once
            // it is built.
            if(Map.instance.GetMainTarget().isBuild)
                ((Castle)Map.instance.GetMainTarget()).CreateInitialUnits();
        }

        // Grants 250 wood.
        OnTutorialEnded();
    }

    public void OnTutorialEnded()
    {
        ResourceManager.instance.ChangeResource(ResourceType.WOOD, 250f, true);
    }

    /// <summary>
    /// These flags are static, so they outlive any single TutorialGUI and must be cleared
    /// explicitly.
    /// </summary>
    public void ResetTutorialFlags()
    {
        TutorialFood2.COMPLETED = false;
        TutorialAssignWorkers.COMPLETED = false;

        TutorialMood.ACTIVE = false;
        TutorialMood.COMPLETED = false;
        TutorialNight.STARTED = false;
        TutorialResurrect.STARTED = false;
        TutorialArmy.STARTED = false;
        TutorialCombat.STARTED = false;
        TutorialMagic.STARTED = false;
    }

    public bool inProgress { get { return m_currentStage != null; } }
}
