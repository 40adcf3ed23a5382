/*
 * Drives the built scene with scene stories switched on and checks what the player sees: the order
 * of the stories list and the developer dropdown, which tree previews look open, the width of the
 * tree container, progress that lasts through a restart, the music of each story and the store
 * background. Every test starts with a new save folder, so an empty progress state comes from the
 * constructor. openLooks reads each preview's open state from its image alpha and gives the
 * results in hierarchy order under Tree/Items.
 */
using System.Linq;
using System.Threading.Tasks;
using SweetSugar.Scripts.Core;
using UnityEngine;
using UnityEngine.UI;
using Utils;
using Xunit;

/// <summary>
/// The stories set in the scene, as the start sets them with --scene-stories: their order, tree prefab maps,
/// music and store themes.
/// </summary>
public class SceneStoryTests : SceneTest
{
    /// <summary>
    /// Passing true here also applies to every restart, because the base class stores the flag
    /// before it first builds the scene.
    /// </summary>
    public SceneStoryTests() : base(sceneStories: true) { }

    /// <summary>
    /// A preview counts as open only when its image alpha is exactly 1; any other alpha reads as
    /// closed.
    /// </summary>
    static bool[] openLooks() => find("Tree/Items").GetComponentsInChildren<NovelScenePreview>().Select(p => p.previewImage.color.a == 1).ToArray();

    [Fact]
    public void SceneStoriesAreSortedByOrderWhereverTheyAreListed()
    {
        Assert.Equal(new[] { "The Lighthouse", "The Orchard" }, SceneRunner.all<NovelItemView>().Select(i => i.descriptionTitle.text));
        Assert.Equal(3, find("NovelItem(Clone)/Preview").GetComponent<Image>().sprite.texture.width);
        run("call Game GameController showDevView\nframes 1");
        Assert.Equal(new[] { "Lighthouse_Start", "Orchard_Start" }, find("DevPanel(Clone)/Stories").GetComponent<Dropdown>().options.Select(o => o.text));
        // Assert.Same shows that the lookup by id returns the model held at index 1 of fStories,
        // not a different instance.
        Assert.Same(GameResourses.instance.fStories[1], GameResourses.instance.getFStoryModelById("orchard"));
    }

    [Fact]
    public void TreePrefabShowsTheSavedProgressAndKeepsTheCountConsistent()
    {
        // Saved with a count of 0, yet once the tree is shown the asserts expect a count of 1,
        // matching the one opened scenario.
        game.player.saveScenarioToOpened("lighthouse", "Lighthouse_Tower", 0);
        run("call NovelItem(Clone) NovelItemView playHandler");
        Assert.Equal(new[] { true, false, true, false, false, false, false }, openLooks());
        Assert.Equal(1, game.player.getPassedScenesCount("lighthouse"));
        // The container width depends on the story shown: 1920 for the lighthouse map and 2400 for
        // the orchard map.
        Assert.Equal(1920, game.novelTreeScreenController.itemsContainer.GetSizeWidth());
        game.player.saveScenarioToOpened("lighthouse", "Lighthouse_Shore", 1);
        // The model is set again so the previews are redrawn after the second save; the pattern
        // then shows two opened scenarios and a count of 2.
        game.novelTreeScreenController.novelPreviewsController.setFStoryModel(story("lighthouse"));
        Assert.Equal(new[] { true, true, true, false, false, false, false }, openLooks());
        Assert.Equal(2, game.player.getPassedScenesCount("lighthouse"));

        // Back from the lighthouse tree, the second list item opens the orchard, whose map has 8
        // previews.
        run("call TopPanel TopUIPanelController backButtonHandler\ncall NovelItem(Clone)#1 NovelItemView playHandler");
        Assert.Equal(8, openLooks().Length);
        Assert.Equal(2400, game.novelTreeScreenController.itemsContainer.GetSizeWidth());
    }

    [Fact]
    public async Task PlayedScenariosAreSavedAndOpenTheirPreviews()
    {
        // Lighthouse_Shore is not opened yet, so clicking it plays nothing; the entry scenario
        // Lighthouse_Start does play.
        run("call NovelItem(Clone) NovelItemView playHandler\nclick Lighthouse_Shore\nframes 5");
        Assert.Null(novel.PlayedScript);
        run("click Lighthouse_Start\nframes 10");
        // Continuing into Lighthouse_Shore twice still stores it once in openedScenaries, and the
        // progress text stays "1/5".
        await game.continueScript("Lighthouse_Shore");
        await game.continueScript("Lighthouse_Shore");
        await game.continueScript("Lighthouse_Start.tower");
        Assert.Equal(new[] { true, true, false }, openLooks().Take(3));
        Assert.Equal(new[] { "Lighthouse_Start", "Lighthouse_Shore" }, game.player.getNovelData("lighthouse").openedScenaries);
        Assert.Equal("1/5", text("NovelItem(Clone)/Progress/ProgressText"));

        // restart builds the scene again on the same save folder, so the progress and the open
        // previews come back from the saved data, and Lighthouse_Shore can now be played.
        restart();
        Assert.Equal("1/5", text("NovelItem(Clone)/Progress/ProgressText"));
        run("call NovelItem(Clone) NovelItemView playHandler\nclick Lighthouse_Shore\nframes 10");
        Assert.Equal(new[] { true, true, false }, openLooks().Take(3));
        Assert.Equal("Lighthouse_Shore", novel.PlayedScript.name);
    }

    [Fact]
    public void DevPanelRedrawsTheOpenMap()
    {
        // openAllScenaries turns every preview of the shown map to open.
        run("call NovelItem(Clone) NovelItemView playHandler\ncall Game GameController showDevView\nframes 1\ncall DevPanel(Clone) DevPanelView openAllScenaries");
        Assert.All(openLooks(), Assert.True);

        // cleanAllScenaries removes the story's saved data; only the first preview stays open and
        // the progress falls to "0/5".
        run("call DevPanel(Clone) DevPanelView cleanAllScenaries");
        Assert.Equal(new[] { true, false, false, false, false, false, false }, openLooks());
        Assert.Null(game.player.getNovelData("lighthouse"));
        Assert.Equal("0/5", text("NovelItem(Clone)/Progress/ProgressText"));
    }

    [Fact]
    public void OpeningAStoryPlaysItsMusic()
    {
        // Opening the second story plays its theme at a track volume of 0.6.
        run("call NovelItem(Clone)#1 NovelItemView playHandler");
        Assert.Equal("orchardTheme", MusicBase.Instance.playing.name);
        Assert.Equal(0.6f, MusicBase.Instance.trackVolume);
    }

    [Fact]
    public void StoreShowsTheCurrentOrLastOpenedStorysTheme()
    {
        // Before any story is played the store shows its default background "StoreBack".
        Assert.Equal("StoreBack", game.showBoosterStore().backImage.sprite.name);
        run("call BoosterStore(Clone) BoosterStoreDialog close\ncall NovelItem(Clone)#1 NovelItemView playHandler\nclick Orchard_Start\nframes 10");
        // After Orchard_Start is played, the store uses that story's background, seen here by its
        // texture width of 12.
        Assert.Equal(12, game.showBoosterStore().backImage.sprite.texture.width);

        restart();
        // After a restart no story is current, yet the store still shows the theme of the last
        // opened story read from the save.
        Assert.Null(game.fStoryModel);
        Assert.Equal(12, game.showBoosterStore().backImage.sprite.texture.width);
    }
}
