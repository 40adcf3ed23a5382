/*
 * Checks the lobby scene: each test acts on the game through direct calls or run scripts, whose
 * lines here name an object, a component type and a method to call, an object to click, or a count
 * of frames, and then asserts on animator states, the lobby state, texts found by path and the
 * audio singletons. The game, novel, find, text, state and run helpers come from SceneTest, and
 * the first test expects the scene to be started before it does anything. Steps within a test
 * depend on the ones before them, as each assertion reads the state that earlier calls left.
 */
using System.Collections.Generic;
using System.Linq;
using Lean.Localization;
using Naninovel;
using SweetSugar.Scripts.Core;
using UnityEngine;
using Xunit;

/// <summary>
/// The start and the lobby's jobs.
/// </summary>
public class LobbyTests : SceneTest
{
    /// <summary>
    /// Coins and language are set before restart and expected back after it, so both outlive the
    /// restart; the volume part multiplies master by each channel: 0.5 times sfx 0.4 gives 0.2 for
    /// sounds, 0.5 times bgm 0.8 gives 0.4 for music, compared to four decimals.
    /// </summary>
    [Fact]
    public void StartWakesTheGameReadsTheSaveAndShowsTheMenu()
    {
        Assert.True(Engine.Initialized);
        Assert.Equal("BackToMenu", state(game.animator));
        Assert.Equal("menu", MusicBase.Instance.playing.name);
        Assert.Equal("en", Engine.GetService<ILocalizationManager>().SelectedLocale);
        Assert.Equal(2, SceneRunner.all<NovelItemView>().Count());

        game.player.coins = 25;
        LeanLocalization.CurrentLanguage = "Russian";
        restart();
        Assert.Equal("25", text("TopPanel/Money"));
        Assert.Equal("ru", Engine.GetService<ILocalizationManager>().SelectedLocale);

        var audio = Engine.GetService<IAudioManager>();
        audio.MasterVolume = 0.5f;
        audio.SfxVolume = 0.4f;
        audio.BgmVolume = 0.8f;
        game.refreshSoundVolumes();
        Assert.Equal(0.2f, SoundBase.Instance.volume, 4);
        Assert.Equal(0.4f, MusicBase.Instance.volume, 4);
    }

    [Fact]
    public void MenuOpensTheStoriesShowsCreditsAndQuits()
    {
        bool quit = false;
        // Kept in a variable so the very same delegate can be removed after the exit call instead
        // of staying on the static quitting event.
        System.Action onQuit = () => quit = true;
        run("call Menu LobbyScreenController menuNewGameHandler");
        Assert.Equal(GameController.LobbyState.NovelsList, game.lobbyState);
        Assert.Equal("NovelsList", state(game.animator));
        run("call Game GameController showCredits");
        Assert.Equal("ToCredits", state(game.animator));
        run("call Game GameController hideCredits");
        Assert.Equal("FromCredits", state(game.animator));
        Application.quitting += onQuit;
        run("call Menu LobbyScreenController exit");
        Application.quitting -= onQuit;
        Assert.True(quit);
    }

    [Fact]
    public void TopPanelShowsCoinsAndTitleAndGoesBack()
    {
        game.player.coins = 12;
        frames(1);
        Assert.Equal("12", text("TopPanel/Money"));
        // Lines of a run script are separated by newlines and run in order, here opening the
        // stories list and then a cloned story item, whose title must reach the top panel.
        run("call Menu LobbyScreenController menuNewGameHandler\ncall NovelItem(Clone) NovelItemView playHandler");
        Assert.Equal("The Lighthouse", text("TopPanel/Title"));
        run("call TopPanel TopUIPanelController backButtonHandler");
        Assert.Equal(GameController.LobbyState.NovelsList, game.lobbyState);
        Assert.Equal("BackToNovelsList", state(game.animator));
        // A second back press, now from the stories list, returns to the menu.
        run("call TopPanel TopUIPanelController backButtonHandler");
        Assert.Equal(GameController.LobbyState.Menu, game.lobbyState);

        // While a novel plays the lobby UI is at alpha 0; going back ends the script and restores
        // a visible, interactable UI in the novel tree state.
        run("call NovelItem(Clone) NovelItemView playHandler\nclick NovelScenePreview(Clone)\nframes 20");
        Assert.Equal(GameController.LobbyState.Novel, game.lobbyState);
        Assert.Equal("Lighthouse_Start", novel.PlayedScript.name);
        Assert.Equal(0, game.UI.alpha);
        run("call TopPanel TopUIPanelController backButtonHandler\nframes 20");
        Assert.Equal(GameController.LobbyState.NovelTree, game.lobbyState);
        Assert.Equal("FromMatch3", state(game.animator));
        Assert.Null(novel.PlayedScript);
        Assert.Equal(1, game.UI.alpha);
        Assert.True(game.UI.interactable);
    }

    [Fact]
    public void SettingsOpenUnderTheDialogsAndVolumesReachTheAudio()
    {
        run("call TopPanel TopUIPanelController settingsButtonHandler");
        Assert.NotNull(find("Dialogs/SettingsDialog(Clone)"));
        run("call Game GameController set_musicVolume 0.3\ncall Game GameController set_soundVolume 0.6");
        Assert.Equal(0.3f, MusicBase.Instance.volume);
        Assert.Equal(0.6f, SoundBase.Instance.volume);
    }

    [Fact]
    public void DevButtonOpensThePanelAndComesBack()
    {
        run("call Game GameController showDevView\nframes 1");
        Assert.NotNull(find("Dialogs/DevPanel(Clone)"));
        Assert.Equal(0, game.devButton.alpha);
        Assert.False(game.devButton.interactable);
        // Closing through the panel removes it and brings the dev button back to alpha 1.
        run("call DevPanel(Clone) DevPanelView close");
        Assert.Null(find("DevPanel(Clone)"));
        Assert.Equal(1, game.devButton.alpha);

        // Hiding the dev button from the panel also removes the panel, and 60 frames later the
        // button's CanvasGroup is still at alpha 0.
        run("call Game GameController showDevView\nframes 1\ncall DevPanel(Clone) DevPanelView hideDevButton\nframes 60");
        Assert.Null(find("DevPanel(Clone)"));
        Assert.Equal(0, find("DevButton").GetComponent<CanvasGroup>().alpha);
    }

    /// <summary>
    /// Two addText calls must leave a single panel under the dialogs layer; the expected text
    /// begins with a newline, so each line comes after a "\n".
    /// </summary>
    [Fact]
    public void DevTextPanelIsMadeOnceAndGathersLines()
    {
        DevTextPanel.addText("one");
        DevTextPanel.addText("two");
        Assert.Single(game.dialogsLayer.GetComponentsInChildren<DevTextPanel>());
        Assert.Equal("\none\ntwo", text("DevTextPanel(Clone)/Text"));
    }

    [Fact]
    public void AlertShowsItsLabelsAndReportsTheButton()
    {
        var answers = new List<bool>();
        // An empty right label leaves no right button at all.
        AlertDialog.showAlert("Title", "Sure?", "Yes", "").setCallback(answers.Add);
        Assert.Equal("Title", text("AlertDialog(Clone)/Title"));
        Assert.Equal("Sure?", text("AlertDialog(Clone)/Description"));
        Assert.Equal("Yes", text("AlertDialog(Clone)/LeftButton/Label"));
        Assert.Null(find("AlertDialog(Clone)/RightButton"));
        // The left button reports true and closes the dialog; the right one reports false, giving
        // the two answers checked below.
        run("click AlertDialog(Clone)/LeftButton");
        Assert.Null(find("AlertDialog(Clone)"));
        AlertDialog.showAlert("", "Again?", "Yes", "No").setCallback(answers.Add);
        run("click AlertDialog(Clone)/RightButton");
        Assert.Equal(new[] { true, false }, answers);
        Assert.Null(find("AlertDialog(Clone)"));
    }

    [Fact]
    public void LanguageChangeTranslatesTheStories()
    {
        // The language is switched through the LeanLocalization setter on the Game object, and
        // both story titles and the description must follow.
        run("call Game LeanLocalization set_CurrentLanguage Russian");
        Assert.Equal(new[] { "Маяк", "Сад" }, SceneRunner.all<NovelItemView>().Select(i => i.descriptionTitle.text));
        Assert.Equal("Верните свет в залив.", text("NovelItem(Clone)/Description"));
    }

    [Fact]
    public void DefineHidderHidesItsObject()
    {
        // Single throws unless exactly one root is named Hidder, and that root must be inactive.
        Assert.False(SceneRunner.roots.Single(r => r.name == "Hidder").activeSelf);
    }
}
