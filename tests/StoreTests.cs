/*
 * Covers coins and boosters through the scene: opening the store, buying a booster, the dev
 * panel's coin and booster commands, and the drag view. A purchase is expected to take the price
 * from the player's coins, run the store callback and update every place that shows the bomb
 * count. After a restart, coins and counts come back from the save folder.
 */
using SweetSugar.Scripts.Core;
using SweetSugar.Scripts.GUI.Boost;
using UnityEngine;
using Xunit;

/// <summary>
/// Coins and boosters: the store, buying, the counts on screen and the drag view.
/// </summary>
public class StoreTests : SceneTest
{
    /// <summary>
    /// The bomb count is shown in three places: the boosters panel, the stories screen icon and the
    /// LevelManager icons indexed by the enum value.
    /// </summary>
    static string[] bombCounts() => new[]
    {
        text("BoostersPanel/BoosterBomb/Count"),
        find("Stories/BoostBomb").GetComponent<BoostIcon>().countText.text,
        LevelManager.THIS.boostIcons[(int)BoostType.Bomb].countText.text,
    };

    [Fact]
    public void StoreOpensOnceWithItsRowsAndBackground()
    {
        // A second call returns the same dialog, so the store is only opened once, and it sits
        // under the dialogs layer.
        BoosterStoreDialog store = game.showBoosterStore();
        Assert.Same(store, game.showBoosterStore());
        Assert.Same(game.dialogsLayer, store.transform.parent);
        Assert.Equal("StoreBack", store.backImage.sprite.name);
        Assert.Equal("Clears the items around it.", text("BoosterStore(Clone)/Items/ItemBomb/Description"));
        Assert.Equal("20$", text("ItemBomb/Price"));
        Assert.Equal("40$", text("ItemFreeMove/Price"));
        store.close();

        // With the lighthouse tree shown, the store background is still expected to be
        // "StoreBack".
        game.showNovelTree(story("lighthouse"));
        game.player.coins = 20;
        Assert.Equal("StoreBack", game.showBoosterStore().backImage.sprite.name);
        // Exactly 20 coins buy the 20$ bomb, leaving 0, so a price equal to the coins is enough.
        run("call ItemBomb BoosterStoreItem handleClick");
        Assert.Equal(0, game.player.coins);
    }

    [Fact]
    public void BuyingTakesTheCoinsAndRefreshesEveryCount()
    {
        game.player.coins = 25;
        BoosterStoreDialog store = game.showBoosterStore();
        int bought = 0;
        store.setCallback(() => bought++);
        run("call ItemBomb BoosterStoreItem handleClick\nframes 1");
        // 25 coins minus the 20$ price leaves 5; the callback runs once and all counts show 1.
        Assert.Equal(5, game.player.coins);
        Assert.Equal(1, bought);
        Assert.Equal("5", text("BoosterStore(Clone)/Money"));
        Assert.Equal("1", store.boostsToRefresh[(int)BoostType.Bomb].countText.text);
        Assert.Equal(new[] { "1", "1", "1" }, bombCounts());

        // 5 coins are short of 20, so the second click buys nothing and the callback does not run
        // again.
        run("call ItemBomb BoosterStoreItem handleClick");
        Assert.Equal(5, game.player.coins);
        Assert.Equal(1, bought);
        // After the rebuild, coins (5) and the bomb count (1) are read back from the saved data.
        restart();
        Assert.Equal(5, game.player.coins);
        Assert.Equal("1", text("BoostersPanel/BoosterBomb/Count"));
    }

    [Fact]
    public void CheckCoinsAlertsWhenCoinsAreShort()
    {
        game.player.coins = 5;
        // Coins equal to the amount pass with no alert; one coin more (6 against 5) fails and
        // opens the alert dialog.
        Assert.True(game.checkCoins(5, true));
        Assert.Null(find("AlertDialog(Clone)"));
        Assert.False(game.checkCoins(6, true));
        Assert.Equal("Not enough money", text("AlertDialog(Clone)/Description"));
    }

    [Fact]
    public void DevPanelAddsCoinsAndDropsBoosters()
    {
        game.player.changeBooster(BoostType.Bomb, 2);
        game.showBoosterStore();
        // Starting from 0 coins, adding 50 updates both the top panel and the open store.
        run("call Game GameController showDevView\nframes 1\ncall DevPanel(Clone) DevPanelView addCoins 50\nframes 1");
        Assert.Equal("50", text("TopPanel/Money"));
        Assert.Equal("50", text("BoosterStore(Clone)/Money"));
        // dropBoosters sets the bomb count to 0 in all three places.
        run("call DevPanel(Clone) DevPanelView dropBoosters");
        Assert.Equal(new[] { "0", "0", "0" }, bombCounts());

        // The text is held before its panel is destroyed; later booster changes must neither throw
        // nor change it, so it still reads "0".
        var count = find("BoostersPanel/BoosterBomb/Count").GetComponent<TMPro.TextMeshProUGUI>();
        Object.Destroy(find("BoostersPanel"));
        game.player.changeBooster(BoostType.Bomb, 1);
        Assert.Equal("0", count.text);
    }

    [Fact]
    public void DragViewShowsTheBoosterAndFollowsTheCursor()
    {
        LevelManager.THIS.Level.SetActive(true);
        var drag = find("BoosterDrag").GetComponent<BoosterDragView>();
        // FreeMove selects the move animation state, and Bomb selects the common one.
        drag.setBooster(BoostType.FreeMove);
        Assert.Equal("FreeMoveIcon", drag.icon.sprite.name);
        Assert.Equal(48, drag.icon.rectTransform.sizeDelta.y);
        Assert.Equal("BoosterDragViewMove", state(drag.animator));
        drag.setBooster(BoostType.Bomb);
        Assert.Equal("BoosterDragViewCommon", state(drag.animator));
        // An unknown value such as 99 is ignored: the type and icon stay those of the last valid
        // booster.
        drag.setBooster((BoostType)99);
        Assert.Equal(BoostType.Bomb, drag.type);
        Assert.Equal("BombIcon", drag.icon.sprite.name);

        // After one frame the drag view sits at the cursor position, x 300 and y 200.
        run("mouse 300 200\nframes 1");
        Assert.Equal(new[] { 300f, 200f }, new[] { drag.transform.position.x, drag.transform.position.y });
    }
}
