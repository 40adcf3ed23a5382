/*
 * Checks match-3 rounds on top of the SceneTest harness: rounds are started through
 * GameController, either with four scene labels or with none, and then driven by collecting items,
 * clicking goal panels and advancing frames. Assertions read the LevelManager singleton, the
 * TargetsUI goal panels, dialog texts, the OpenLevel preference, the novel's played script and the
 * label it reached. startRound and collect wait fixed numbers of frames after acting, and later
 * steps in a test rely on what the earlier ones leave.
 */
using System.Linq;
using System.Reflection;
using SweetSugar.Scripts.Core;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Match-3 rounds: started by the novel or the developer panel, their goals, win, loss and the way back.
/// </summary>
public class RoundTests : SceneTest
{
    /// <summary>
    /// Read afresh on every use, so it follows whatever LevelManager.THIS holds at that moment.
    /// </summary>
    static LevelManager level => LevelManager.THIS;
    /// <summary>
    /// Looked up on each access through the object named Canvas.
    /// </summary>
    static TargetsUI targets => find("Canvas").GetComponent<TargetsUI>();

    /// <summary>
    /// Deactivates any earlier level first so rounds can start back to back in one test, then opens
    /// the lighthouse story tree and starts the round; 30 frames is the wait after which
    /// TheNovelStartsARound sees the level loaded and playing.
    /// </summary>
    void startRound(int number, bool withScenes = true)
    {
        level.deactivateLevel();
        game.showNovelTree(story("lighthouse"));
        if (withScenes) game.startSweetSugarGame(number, "Lighthouse_Start.start", "Lighthouse_Start.round_won", "Lighthouse_Tower", "Lighthouse_Start.round_lost");
        else game.startSweetSugarGame(number, null, null, null, null);
        frames(30);
    }

    /// <summary>
    /// Two frames pass so the goal panels have updated before the caller reads their texts.
    /// </summary>
    static void collect(string item, int count)
    {
        level.collectItem(item, count);
        frames(2);
    }

    [Fact]
    public void TheNovelStartsARound()
    {
        game.startSweetSugarGame(1, "Lighthouse_Start.start", "Lighthouse_Start.round_won", null, "Lighthouse_Start.round_lost");
        Assert.Equal(GameController.LobbyState.Match3, game.lobbyState);
        Assert.Equal("ToMatch3", state(game.animator));
        Assert.True(novel.BlockSkip);
        Assert.False(novel.SkipActive);
        Assert.False(game.UI.interactable);
        Assert.True(level.Level.activeSelf);
        Assert.Equal("Lighthouse_Start.round_won", level.novelData.winScene);
        // Starting switches the lobby state at once, but loading is only checked after these 30
        // frames.
        frames(30);
        Assert.True(level.levelLoaded);
        Assert.Equal(GameState.Playing, level.gameStatus);
    }

    [Fact]
    public void GoalPanelsFollowTheCollectedItems()
    {
        startRound(1);
        Assert.Equal("Collect the items", targets.target.descriptionText.text);
        Assert.Equal("blueIcon", targets.target.targetImage.sprite.name);
        // Panels count differently: the main goal starts at 2/5 and reaches 5/5 after three blues,
        // while Target/1 starts at 2/2 and drops to 1/2 after one red, so it shows what is left.
        Assert.Equal("2/5", targets.target.progressText.text);
        Assert.Equal("2/2", find("Target/1").GetComponentInChildren<Text>().text);
        Assert.Equal("0/4", targets.targetExtra.progressText.text);
        Assert.True(targets.targetLoose.isComplete);
        Assert.False(targets.target.isComplete);

        collect("red", 1);
        collect("blue", 3);
        Assert.Equal("5/5", targets.target.progressText.text);
        Assert.Equal("1/2", find("Target/1").GetComponentInChildren<Text>().text);
        Assert.True(targets.target.isComplete);
        frames(30);
        Assert.Contains("Active", targets.target.animator.triggers);
        Assert.Equal("active", targets.target.descriptionText.font.name);

        // Reflection removes entry 3 of the main panel's private targetResources list; after that,
        // round 2 must show the yellow goal at 0/5 and hide the extra panel.
        var resources = (System.Collections.IList)typeof(TargetView).GetField("targetResources", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(targets.target);
        resources.RemoveAt(3);
        startRound(2);
        Assert.False(targets.targetExtra.gameObject.activeSelf);
        Assert.Equal("0/5", targets.target.progressText.text);
        Assert.Equal("yellow", targets.target.targetImage.sprite.name);
    }

    [Fact]
    public void WinningThroughAGoalOpensTheDialogAndContinuesTheStory()
    {
        startRound(1);
        collect("blue", 3);
        collect("red", 2);
        collect("green", 4);
        // All three item kinds are collected before the extra panel is clicked; after the 200
        // frames three star sounds in order, Star3 and a score of 90 are expected.
        run("click TargetExtra\nframes 200");
        Assert.Equal("Light the lamp", text("MenuComplete/LeftButton/Label"));
        Assert.Equal("Climb the tower", text("MenuComplete/RightButton/Label"));
        Assert.Equal(new[] { "star1", "star2", "star3" }, SoundBase.Instance.played.Select(c => c.name));
        Assert.NotNull(find("MenuComplete/Star3"));
        Assert.Equal("90", text("MenuComplete/Score"));
        run("click MenuComplete/LeftButton\nframes 1");
        // Winning round 1 opens level 2 and jumps to the win label passed in startRound; later
        // OpenLevel rises to 3 after round 2 and stays 3 after replaying round 1, so it never goes
        // back.
        Assert.Equal(2, PlayerPrefs.GetInt("OpenLevel"));
        Assert.Equal("Lighthouse_Start.round_won", label);
        Assert.Equal(GameController.LobbyState.Novel, game.lobbyState);
        Assert.False(level.Level.activeSelf);

        // Without scene labels the win dialog offers only Next, which returns to the menu with the
        // UI interactable.
        startRound(2, false);
        collect("yellow", 5);
        run("click Target\nframes 120");
        Assert.Equal("Next", text("MenuComplete/LeftButton/Label"));
        Assert.Null(find("MenuComplete/RightButton"));
        run("click MenuComplete/LeftButton");
        Assert.Equal(3, PlayerPrefs.GetInt("OpenLevel"));
        Assert.Equal(GameController.LobbyState.Menu, game.lobbyState);
        Assert.True(game.UI.interactable);

        startRound(1, false);
        collect("blue", 3);
        collect("red", 2);
        run("click Target\nframes 120\nclick MenuComplete/LeftButton");
        Assert.Equal(3, PlayerPrefs.GetInt("OpenLevel"));
    }

    [Fact]
    public void LosingContinuesTheStoryAtTheLoseScene()
    {
        startRound(1);
        // With a lose label, clicking the lose panel skips the alert and jumps straight to that
        // label.
        run("click TargetLoose\nframes 1");
        Assert.Null(find("AlertDialog(Clone)"));
        Assert.Equal("Lighthouse_Start.round_lost", label);
        Assert.Equal(GameController.LobbyState.Novel, game.lobbyState);

        // After the novel is reset, round 2 asks for confirmation: the right button cancels and
        // the round keeps playing with no script, while the back button's alert confirmed on the
        // left reaches the lose label and hides the level.
        game.resetNaninovel();
        startRound(2);
        run("click TargetLoose");
        Assert.Equal("Are you sure you want to quit?", text("AlertDialog(Clone)/Description"));
        run("click AlertDialog(Clone)/RightButton\nframes 1");
        Assert.Equal(GameState.Playing, level.gameStatus);
        Assert.Null(novel.PlayedScript);

        run("call TopPanel TopUIPanelController backButtonHandler\nclick AlertDialog(Clone)/LeftButton\nframes 1");
        Assert.Equal("Lighthouse_Start.round_lost", label);
        Assert.False(level.Level.activeSelf);
    }

    [Fact]
    public void DevPanelPlaysWinsAndLosesRounds()
    {
        // The prefix ends in a space so a panel method name and its arguments can be appended.
        const string panel = "call Game GameController showDevView\nframes 1\ncall DevPanel(Clone) DevPanelView ";
        run(panel + "playLevel\nframes 30");
        Assert.True(game.levelDebugStart);
        Assert.Equal(GameState.Playing, level.gameStatus);
        run(panel + "winLevel 1\nframes 120");
        Assert.Equal(1, level.stars);
        Assert.Equal(1, level.winRate);
        Assert.Equal(GameState.Win, level.gameStatus);
        Assert.Equal("Next", text("MenuComplete/LeftButton/Label"));
        run("click MenuComplete/LeftButton");
        // A round won from the developer panel writes no OpenLevel and clears levelDebugStart on
        // the way back to the menu.
        Assert.False(PlayerPrefs.HasKey("OpenLevel"));
        Assert.Equal(GameController.LobbyState.Menu, game.lobbyState);
        Assert.Null(novel.PlayedScript);
        Assert.False(game.levelDebugStart);

        run(panel + "playLevel\nframes 30\n" + panel + "looseLevel");
        Assert.Equal(GameState.GameOver, level.gameStatus);
        Assert.Equal("Match3WorkingToFinish", state(level.animator));
        // After looseLevel with the true argument, collecting an item must still leave the game
        // over.
        run(panel + "playLevel\nframes 30\n" + panel + "looseLevel true");
        collect("blue", 1);
        Assert.Equal(GameState.GameOver, level.gameStatus);

        // Regenerating closes the panel and keeps the round playing; exitDebugLevel then hides the
        // level and plays the menu animation.
        run(panel + "playLevel\nframes 30\n" + panel + "regenerateLevel");
        Assert.Null(find("DevPanel(Clone)"));
        Assert.Equal(GameState.Playing, level.gameStatus);
        run(panel + "exitDebugLevel");
        Assert.False(level.Level.activeSelf);
        Assert.Equal("BackToMenu", state(game.animator));
    }

    [Fact]
    public void RoundEndBumpsTheCompletedPanelsOrTheLosePanel()
    {
        startRound(1);
        collect("blue", 3);
        collect("red", 2);
        targets.animateRoundComplete();
        frames(60);
        // After 3 blue and 2 red only the main panel bumps while the others show TargetMouseUp; in
        // the next round, with nothing collected, only the lose panel bumps.
        Assert.Equal(new[] { "TargetBump", "TargetMouseUp", "TargetMouseUp" }, new[] { targets.target, targets.targetExtra, targets.targetLoose }.Select(t => state(t.animator, 2)));

        startRound(1);
        targets.animateRoundComplete();
        frames(60);
        Assert.Equal(new[] { "TargetMouseUp", "TargetMouseUp", "TargetBump" }, new[] { targets.target, targets.targetExtra, targets.targetLoose }.Select(t => state(t.animator, 2)));
    }
}
