/*
 * Checks the model rules with no UI commands: how the scene tree gets its depths, parents and
 * counts, how levels, stories and booster prices are looked up, and how the player's progress is
 * stored. The last test writes through one Player and reads back through a new Player with
 * readData, so its read-back asserts only pass for what was saved, not for state held in memory.
 */
using System.Collections.Generic;
using System.Linq;
using SweetSugar.Scripts.GUI.Boost;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules the jobs rest on: the scene tree's depths, level names, story order, prices and the player's progress.
/// </summary>
public class RuleTests : SceneTest
{
    /// <summary>
    /// Builds a scene item whose children are the given items, in the given order; called with no
    /// arguments it makes a leaf with an empty child list.
    /// </summary>
    static FStorySceneItem node(params FStorySceneItem[] children) => new FStorySceneItem { childrenScene = children.ToList() };

    [Fact]
    public void SceneTreeDepthsAndCount()
    {
        // c is the only child of child, so the tree is root → (a, child, b), with c one level
        // lower under child.
        FStorySceneItem a = node(), b = node(), c = node(), child = node(c);
        var model = new FStoryModel { scenes = node(a, child, b) };
        // Fills in depths, parents and counts over the whole tree; every assert below depends on
        // this call.
        model.handleScenesParents();
        Assert.Equal(0, model.scenes.horisontalDepth);
        // horisontalDepth is the distance from the root: 1 for the three direct children and 2 for
        // c.
        Assert.Equal(new[] { 1, 1, 1, 2 }, new[] { a, child, b, c }.Select(s => s.horisontalDepth));
        // Only a, the first child of the root, gets verticalDepth 1; child, b and c all read -1.
        Assert.Equal(new[] { 1, -1, -1, -1 }, new[] { a, child, b, c }.Select(s => s.verticalDepth));
        Assert.Same(child, c.parentScene);
        // The root is not counted, so four items give 4; scenesDepth is expected to be 1 even
        // though c sits at horizontal depth 2.
        Assert.Equal(4, model.totalScenesCount);
        Assert.Equal(1, model.scenesDepth);
    }

    [Fact]
    public void LevelNamesStoryOrderAndPrices()
    {
        var levels = GameResourses.instance.allLevels;
        Assert.Equal(103, levels.Count);
        // The value for a level key is the number in its name, e.g. "Level 102" → 102, even for a
        // number as large as 6666.
        Assert.Equal(102, levels["Level 102"]);
        Assert.Equal(6666, levels["Level 6666"]);
        Assert.Equal(new[] { "lighthouse", "orchard" }, GameResourses.instance.getAllFStories().Select(s => s.id));

        // The object stays inactive while the component is added, so Unity defers its Awake until
        // fStories and boostProducts have been assigned.
        var go = new GameObject("Resources");
        go.SetActive(false);
        var resources = go.AddComponent<GameResourses>();
        resources.fStories = new List<FStoryModel> { new FStoryModel { id = "b", order = 5 }, new FStoryModel { id = "a", order = -1 } };
        resources.boostProducts = new List<BoostProduct> { new BoostProduct { boostType = BoostType.Bomb, GemPrices = 7 } };
        go.SetActive(true);
        // The lists are given as b (order 5) then a (order -1), and getAllFStories returns them by
        // ascending order, so "ab".
        Assert.Equal("ab", string.Concat(resources.getAllFStories().Select(s => s.id)));
        Assert.Equal(7, resources.getBoosterPrice(BoostType.Bomb));
        // No product is listed for Hand, so its price falls back to 0.
        Assert.Equal(0, resources.getBoosterPrice(BoostType.Hand));
    }

    [Fact]
    public void PlayerProgressAndBoostersAreSavedAndReadBack()
    {
        var player = new Player();
        int changes = 0, boosterChanges = 0;
        player.onNovelPassedScenesCountChange += () => changes++;
        player.onBoostersChange += () => boosterChanges++;
        Assert.Null(player.getNovelData("s"));
        Assert.Equal(0, player.getPassedScenesCount("s"));

        // Scene_A is saved twice but stored once; the null scenario for "t" creates the story data
        // with an empty list.
        player.saveScenarioToOpened("s", "Scene_A", 1);
        player.saveScenarioToOpened("s", "Scene_A", 1);
        player.saveScenarioToOpened("t", null, 2);
        Assert.Equal(new[] { "Scene_A" }, player.getNovelData("s").openedScenaries);
        Assert.True(player.isScenaryOpened("s", "Scene_A"));
        Assert.False(player.isScenaryOpened("s", "Scene_B"));
        Assert.Empty(player.getNovelData("t").openedScenaries);
        Assert.Equal("t", player.getLastOpenedStoryId());
        // All three save calls fire the count-change event, the duplicate included, so changes is
        // 3.
        Assert.Equal(3, changes);

        // Booster changes add up: 2 + 1 gives 3 Hand boosters.
        player.changeBooster(BoostType.Hand, 2);
        player.changeBooster(BoostType.Hand, 1);
        player.coins = 40;
        var readBack = new Player();
        readBack.readData();
        Assert.Equal(1, readBack.getPassedScenesCount("s"));
        Assert.Equal(2, readBack.getPassedScenesCount("t"));
        Assert.Equal(3, readBack.getBooster(BoostType.Hand));
        Assert.Equal(40, readBack.coins);

        // dropData clears novel data and dropBoosters zeroes boosters, while coins stay at 40;
        // boosterChanges is 3, from two changeBooster calls and one drop.
        player.dropData();
        player.dropBoosters();
        Assert.Null(player.getNovelData("s"));
        Assert.Equal(0, player.getBooster(BoostType.Hand));
        Assert.Equal(3, boosterChanges);
        Assert.Equal(40, player.coins);
    }
}
