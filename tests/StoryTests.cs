/*
 * Covers the default build's story flow: the list with its progress and padlocks, the scene map
 * built for each story, which previews can start a scenario, jumps within scripts and the
 * developer panel's dropdowns. Progress changes made through the player or the story models are
 * expected to show in the list, and saved openings decide which previews start a scenario. Several
 * tests check the game's lobby state and animator state, along with the played script label.
 */
using System.Linq;
using System.Threading.Tasks;
using Naninovel;
using SweetSugar.Scripts.Core;
using UnityEngine;
using UnityEngine.UI;
using Utils;
using Xunit;

/// <summary>
/// The stories list, the scene map, playing scenes, saved progress and the developer panel's jumps.
/// </summary>
public class StoryTests : SceneTest
{
    [Fact]
    public void ListShowsActiveStoriesInOrderWithTheirProgress()
    {
        NovelItemView[] items = SceneRunner.all<NovelItemView>().ToArray();
        Assert.Equal(new[] { "The Lighthouse", "The Orchard" }, items.Select(i => i.descriptionTitle.text));
        Assert.Equal("Bring the light back to the bay.", items[0].descriptionText.text);
        Assert.Equal(2, items[0].previewImage.sprite.texture.width);
        // Each item shows passed against total, starting at 0 for both stories.
        Assert.Equal(new[] { "0/5", "0/6" }, items.Select(i => i.progressText.text));
        Assert.False(items[0].padlockImage.gameObject.activeSelf);

        // Setting the model counts directly only takes effect after the refresh, which then shows
        // the second story's padlock.
        story("lighthouse").passedScenesCount = 2;
        story("orchard").passedScenesCount = 3;
        game.scenarioScreenController.refreshNovelsPreviewsAvailability();
        Assert.True(items[1].padlockImage.gameObject.activeSelf);

        // Saving through the player updates the list with no refresh call: the padlock goes away
        // and the progress reads "2/5".
        game.player.saveScenarioToOpened("lighthouse", "Lighthouse_Shore", 2);
        Assert.False(items[1].padlockImage.gameObject.activeSelf);
        Assert.Equal("2/5", items[0].progressText.text);
        // The bar width is 275 × 2 / 6 ≈ 91.667, compared to 3 decimals; the divisor is 6, not the
        // 5 shown in the text.
        Assert.Equal(275f * 2 / 6, items[0].progressImage.rectTransform.sizeDelta.x, 3);

        // After the list is destroyed, further saves must not reach the old items, so the text
        // stays "2/5".
        Object.Destroy(find("Stories"));
        game.player.saveScenarioToOpened("lighthouse", "Lighthouse_Tower", 3);
        Assert.Equal("2/5", items[0].progressText.text);
    }

    [Fact]
    public void OpeningAStoryBuildsItsMap()
    {
        run("call NovelItem(Clone)#1 NovelItemView playHandler");
        Assert.Equal("The Orchard", text("TopPanel/Title"));
        Assert.Equal(GameController.LobbyState.NovelTree, game.lobbyState);
        Assert.Equal("NovelTree", state(game.animator));
        Assert.Equal(0.6f, MusicBase.Instance.trackVolume);
        NovelScenePreview[] previews = find("Tree/Items").GetComponentsInChildren<NovelScenePreview>();
        Assert.Equal(8, previews.Length);
        Assert.All(previews, p => Assert.NotNull(p.previewImage.sprite));
        float y(string id) => previews.Single(p => p.item.id == id).GetAnchoredPositionY();
        // The four orchard previews are spread evenly from -230 to 230: 460 / 3 ≈ 153.33 apart, so
        // -230, -76.67, 76.67, 230 after rounding to 2 places.
        Assert.Equal(new[] { -230f, -76.67f, 76.67f, 230f }, new[] { "Orchard_Creek", "Orchard_Mill", "Orchard_Barn", "Orchard_Hive" }.Select(id => (float)System.Math.Round(y(id), 2)));
        // The first preview sits at anchored x -300.
        Assert.Equal(-300, previews[0].GetComponent<RectTransform>().anchoredPosition.x);

        run("call TopPanel TopUIPanelController backButtonHandler\ncall NovelItem(Clone) NovelItemView playHandler");
        previews = find("Tree/Items").GetComponentsInChildren<NovelScenePreview>();
        Assert.Equal(7, previews.Length);
        // Lighthouse previews are 157.5 apart: -105, 52.5, 210.
        Assert.Equal(new[] { -105f, 52.5f, 210f }, new[] { "Lighthouse_Lamp", "Lighthouse_Cave", "Lighthouse_Boat" }.Select(y));
    }

    [Fact]
    public void OnlyTheEntryOrAnOpenedScenarioStartsFromTheMap()
    {
        // A preview that is not yet opened starts nothing, and the lobby stays on the tree.
        run("call NovelItem(Clone) NovelItemView playHandler\nclick NovelScenePreview(Clone)#1\nframes 10");
        Assert.Null(novel.PlayedScript);
        Assert.Equal(GameController.LobbyState.NovelTree, game.lobbyState);

        game.player.saveScenarioToOpened("lighthouse", "Lighthouse_Shore", 1);
        // Once Lighthouse_Shore is saved as opened, the same click plays it, switches to the Novel
        // state and makes the UI non-interactable.
        run("click NovelScenePreview(Clone)#1\nframes 10");
        Assert.Equal("Lighthouse_Shore", novel.PlayedScript.name);
        Assert.Equal(GameController.LobbyState.Novel, game.lobbyState);
        Assert.False(game.UI.interactable);
    }

    [Fact]
    public async Task ContinueScriptJumpsKeepingTheStateAndResetClearsIt()
    {
        var variables = Engine.GetService<ICustomVariableManager>();
        game.showNovelTree(story("lighthouse"));
        variables.SetVariableValue("win", "true");
        novel.SetSkipEnabled(false);
        novel.BlockSkip = true;
        // "script.label" jumps to that label; the two-argument form below names the script and the
        // label separately.
        await game.continueScript("Lighthouse_Start.tower");
        Assert.Equal("Lighthouse_Start.tower", label);
        await game.continueScript("Lighthouse_Start", "round_won");
        Assert.Equal("Lighthouse_Start.round_won", label);
        // The custom variable survives the jumps, and the jump also turns skip on and lifts the
        // skip block set above.
        Assert.Equal("true", variables.GetVariableValue("win"));
        Assert.True(novel.SkipActive);
        Assert.False(novel.BlockSkip);

        // resetNaninovel stops the played script and clears the custom variables.
        await game.resetNaninovel();
        Assert.Null(novel.PlayedScript);
        Assert.Null(variables.GetVariableValue("win"));
    }

    [Fact]
    public void DevPanelListsAndStartsStoriesAndScenes()
    {
        run("call Game GameController showDevView\nframes 1");
        string[] options(string dropdown) => find("DevPanel(Clone)/" + dropdown).GetComponent<Dropdown>().options.Select(o => o.text).ToArray();
        // 103 level entries, from "Level 1" to "Level 6666".
        Assert.Equal(103, options("Levels").Length);
        Assert.Equal(new[] { "Level 1", "Level 6666" }, new[] { options("Levels").First(), options("Levels").Last() });
        Assert.Equal(new[] { "Lighthouse_Start", "Orchard_Start" }, options("Stories"));
        // The scene list holds the labels of the selected story's script; choosing story 1
        // replaces it with the orchard labels.
        Assert.Equal(new[] { "start", "shore", "tower", "round_won", "round_lost" }, options("Scenes"));
        run("call DevPanel(Clone)/Stories Dropdown set_value 1");
        Assert.Equal(new[] { "start", "gate", "harvest_won", "harvest_lost" }, options("Scenes"));

        // Starting the selected scene plays Orchard_Start at "gate" and closes the panel.
        run("call DevPanel(Clone)/Scenes Dropdown set_value 1\ncall DevPanel(Clone) DevPanelView startSelectedScene\nframes 2");
        Assert.Equal("Orchard_Start.gate", label);
        Assert.Null(find("DevPanel(Clone)"));
        // stopNaninovel stops the script and sends the animator to BackToMenu.
        run("call Game GameController showDevView\nframes 1\ncall DevPanel(Clone) DevPanelView stopNaninovel");
        Assert.Null(novel.PlayedScript);
        Assert.Equal("BackToMenu", state(game.animator));
        // The reopened panel is a new one whose selection starts from the first story, so this
        // plays Lighthouse_Start from "start".
        run("call DevPanel(Clone) DevPanelView startSelectedFStory\nframes 2");
        Assert.Equal("Lighthouse_Start.start", label);
    }
}
