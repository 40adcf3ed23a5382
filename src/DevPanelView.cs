/*
 * Drives a developer panel that jumps between levels, stories and story scenes and forces level
 * outcomes. Start fills the level dropdown with the keys of GameResourses.allLevels and the story
 * dropdown with one CommonOptionData per story, then builds the scene dropdown for the selected
 * story. refreshScenesDropDown has to run again whenever the story selection changes. Every action
 * calls into GameController or LevelManager, and many end with close, which destroys the dialog
 * and shows the dev button again.
 */
using DG.Tweening;
using SweetSugar.Scripts.Core;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DevPanelView : MonoBehaviour
{
    public GameObject dialog;
    public Dropdown levelsDropdown;
    public Dropdown fStoriesDropdown;
    public Dropdown scenesDropdown;
    public CanvasGroup devButton;

    void Start()
    {
        FStoryModel fstory = new FStoryModel();
        fstory.description = "sad";
        fstory.scenes = new FStorySceneItem();
        fstory.scenes.description = "saaaa";

        FStorySceneItem child1 = new FStorySceneItem();
        child1.description = "s11fa";

        fstory.scenes.childrenScene = new List<FStorySceneItem>();
        fstory.scenes.childrenScene.Add(child1);
        child1 = new FStorySceneItem();
        child1.description = "s22fa";
        fstory.scenes.childrenScene.Add(child1);
        
        string dataParsString = JsonUtility.ToJson(fstory);

        levelsDropdown.ClearOptions();

        List<string> data = new List<string>();
        foreach (string key in GameResourses.instance.allLevels.Keys)
        {
            data.Add(key);
        }

        // Option texts are the allLevels keys, so playLevel can map the chosen text straight back
        // to a level number, such as "Level 7" to 7.
        levelsDropdown.AddOptions(data);
        
        List<FStoryModel> allFstories = GameResourses.instance.getAllFStories();

        fStoriesDropdown.ClearOptions();
        List<Dropdown.OptionData> fStoriesOptions = new List<Dropdown.OptionData>();
        allFstories.ForEach(fStory => {
            CommonOptionData commonOptionData = new CommonOptionData();
            commonOptionData.fStory = fStory;
            // Each story option is labelled with its naninovelScenario and carries the model
            // itself, so selection code reads the story from the option instead of matching on
            // text.
            commonOptionData.text = fStory.naninovelScenario;
            
            fStoriesOptions.Add(commonOptionData);
        });

        fStoriesDropdown.AddOptions(fStoriesOptions);

        refreshScenesDropDown();
    }

    public void refreshScenesDropDown()
    {
        scenesDropdown.ClearOptions();
        
        // The cast relies on every story option having been added as CommonOptionData in Start;
        // with no stories the options list is empty and indexing it throws.
        FStoryModel selectedStory = ((CommonOptionData)fStoriesDropdown.options[fStoriesDropdown.value]).fStory;
        List<Dropdown.OptionData> scenesOptions = new List<Dropdown.OptionData>();

        selectedStory.devScenes.ForEach(scene => {
            CommonOptionData commonOptionData = new CommonOptionData();
            commonOptionData.text = scene.id;
            commonOptionData.fStory = selectedStory;
            // Scene options carry both the story and the scene, so startSelectedScene can pass the
            // pair without another lookup.
            commonOptionData.FStoryScene = scene;

            scenesOptions.Add(commonOptionData);
        });

        scenesDropdown.AddOptions(scenesOptions);
    }

    public void stopNaninovel()
    {
        GameController.instance.resetNaninovel();
        GameController.instance.showMainUI();
        GameController.instance.backToMenuScreen();
    }

    public void playLevel()
    {
        // A level still in play is deactivated before the new one is started.
        if (LevelManager.THIS.isInGameStatus())
            LevelManager.THIS.deactivateLevel();
        GameController.instance.hideMainUI();
        GameController.instance.animator.SetTrigger("ToMatch3");
        GameController.instance.startSweetSugarGame(GameResourses.instance.allLevels[levelsDropdown.options[levelsDropdown.value].text], null, null, null, null, true);
        close();
    }

    public void winLevel(int winRate = 0) {
        LevelManager.THIS.tutorialManager.DisableTutorial();
        // Raises the star count to at least 1 before the win: 0 becomes 1 and 3 stays 3.
        LevelManager.THIS.stars = Mathf.Clamp(LevelManager.THIS.stars, 1, LevelManager.THIS.stars);
        LevelManager.THIS.winRate = winRate;
        // The win is triggered only through this state change; no win method is called directly.
        LevelManager.THIS.gameStatus = GameState.PreWinAnimations;

        close();
    }

    public void looseLevel(bool keepLastMove = false)
    {
        LevelManager.THIS.tutorialManager.DisableTutorial();
        // With keepLastMove the move limit becomes 1, leaving one move to play; otherwise the
        // limit drops to 0 and CheckWinLose is called at once.
        if (keepLastMove)
        {
            LevelManager.THIS.levelData.limit = 1;
        }
        else
        {
            LevelManager.THIS.levelData.limit = 0;
            LevelManager.THIS.CheckWinLose();
        }
        close();
    }

    public void regenerateLevel()
    {
        LevelManager.THIS.tutorialManager.DisableTutorial();
        LevelManager.THIS.NoMatches();
        close();
    }

    public void restartLevel()
    {
        close();
    }

    public void addCoins(int value)
    {
        // Coins change directly on the player with no check, so a negative value removes coins.
        GameController.instance.player.coins += value;
    }

    public void startSelectedFStory()
    {
        FStoryModel fStory = ((CommonOptionData)fStoriesDropdown.options[fStoriesDropdown.value]).fStory;

        GameController.instance.playScript(fStory);
        close();
    }

    public void startSelectedScene()
    {
        CommonOptionData commonOptionData = ((CommonOptionData)scenesDropdown.options[scenesDropdown.value]);

        GameController.instance.playScript(commonOptionData.fStory, commonOptionData.FStoryScene);
        close();
    }

    public void hideDevButton()
    {
        // The button is looked up by the name "DevButton"; if no such object exists nothing
        // changes and the panel stays open.
        GameObject devButtonObj = GameObject.Find("DevButton");
        if(devButtonObj != null)
        {
            devButton = devButtonObj.GetComponent<CanvasGroup>();
            devButton.alpha = 0.0f;
            devButton.DOFade(0.0f, 1.0f);

            devButton = devButtonObj.GetComponentInChildren<CanvasGroup>();
            devButton.alpha = 0.0f;

            close();
        }
    }

    public void exitDebugLevel()
    {
        LevelManager.THIS.tutorialManager.DisableTutorial();
        GameController.instance.finishLevel(false);
        GameController.instance.backToMenuScreen();
    }

    public void openAllScenaries()
    {
        GameController.instance.player.allScenariesOpened = true;
        // enableAllPreviews reads the controller's current story, so a story must already have
        // been shown in the novel tree.
        GameController.instance.novelTreeScreenController.novelPreviewsController.enableAllPreviews(true);
    }

    public void cleanAllScenaries()
    {
        GameController.instance.player.allScenariesOpened = false;
        // Clearing also calls dropData on the player, and afterwards the previews stay enabled
        // only for the current story's own scenario.
        GameController.instance.player.dropData();
        GameController.instance.novelTreeScreenController.novelPreviewsController.enableAllPreviews(false);
    }

    public void dropBoosters()
    {
        GameController.instance.player.dropBoosters();
        // After the drop, counters are refreshed in the level and, when present, in the scenario
        // screen, as buyBooster does in the shop dialog.
        LevelManager.THIS.refreshBoostsCount();
        if (GameController.instance.scenarioScreenController != null)
        {
            GameController.instance.scenarioScreenController.refreshBoostsCount();
        }
    }

    void Update()
    {
        
    }

    /// <summary>
    /// Destroys the dialog object and brings the dev button back; many actions above finish here.
    /// </summary>
    public void close()
    {
        Destroy(dialog);
        GameController.instance.showDevButton();
    }
}

/// <summary>
/// Dropdown option that also carries the story and, for scene entries, the scene, so handlers
/// recover models from the selected option.
/// </summary>
class CommonOptionData : Dropdown.OptionData
{
    public FStoryModel fStory;
    public FStorySceneModel FStoryScene;
}
