/*
 * Builds the story list screen. It creates one item view per story from the game resources and
 * keeps the views in a map by story model, then refreshes which stories can be opened. It also
 * subscribes to the player's passed-scene count changes, so progress and availability refresh as
 * scenes are played.
 */
using System.Collections.Generic;
using SweetSugar.Scripts.GUI.Boost;
using UnityEngine;
using Utils;

public class ScenarioScreenController : MonoBehaviour
{
    public Dictionary<FStoryModel, NovelItemView> itemsByFStoryModel = new Dictionary<FStoryModel, NovelItemView>();
    public GameObject prefabNovelItem;
    public GameObject scrollContentParent;
    public BoostIcon[] boostsToRefresh;

    // Start is called before the first frame update
    void Start()
    {
        // Clears any items already under the list before one view per story is created.
        scrollContentParent.transform.DestroyChildren();
        GameResourses.instance.getAllFStories().ForEach(fStory => {
            var novelItemView = Instantiate(prefabNovelItem, scrollContentParent.transform).GetComponent<NovelItemView>();
            novelItemView.setFstoryModel(fStory);
            itemsByFStoryModel.Add(fStory, novelItemView);
        });
        refreshNovelsPreviewsAvailability();
        // These handlers are removed in OnDestroy, so the player keeps no reference to a destroyed screen.
        GameController.instance.player.onNovelPassedScenesCountChange += refreshNovelsPreviewsProgess;
        GameController.instance.player.onNovelPassedScenesCountChange += refreshNovelsPreviewsAvailability;
    }

    public void refreshNovelsPreviewsAvailability() {
        // Refreshing is skipped while the screen object itself is inactive.
        if (!gameObject.activeSelf) return;
        var player = GameController.instance.player;
        var fStorys = GameResourses.instance.getAllFStories();
        int fStoryCounter = 0;
        bool lastNovelAvailability = false;
        // The first story is always open. A later story opens when its own passed-scene count
        // reaches its threshold, when all scenarios are opened, or when the story just before it
        // met its own condition. So if A meets its threshold and B does not, B is open but C stays
        // locked.
        fStorys.ForEach(fStory => {
            bool available = player.getPassedScenesCount(fStory.id) >= fStory.passedScenesCount || player.allScenariesOpened;
            if (available || fStoryCounter == 0) {
                itemsByFStoryModel[fStory].refreshAvailability(true);
                lastNovelAvailability = available;
            } else if (lastNovelAvailability) {
                itemsByFStoryModel[fStory].refreshAvailability(true);
                lastNovelAvailability = false;
            } else {
                itemsByFStoryModel[fStory].refreshAvailability(false);
            }
            fStoryCounter++;
        });
    }

    public void refreshNovelsPreviewsProgess() {
        var fStorys = GameResourses.instance.getAllFStories();
        fStorys.ForEach(fStory => {
            itemsByFStoryModel[fStory].refreshProgress();
        });
    }

    private void OnDestroy()
    {
        GameController.instance.player.onNovelPassedScenesCountChange -= refreshNovelsPreviewsProgess;
        GameController.instance.player.onNovelPassedScenesCountChange -= refreshNovelsPreviewsAvailability;
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void menuPlayHandler() {
    }

    public void refreshBoostsCount() {
        if (boostsToRefresh == null) return;
        foreach (BoostIcon boost in boostsToRefresh) {
            boost.refreshCount();
        }
    }
}
