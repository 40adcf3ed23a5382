/*
 * Shows which scene previews of a story are open and keeps the player's saved count of passed
 * scenes in step with them. setFStoryModel maps each child NovelScenePreview by its scenario and
 * enables it when all scenarios are opened, when it is the story's own scenario or when the saved
 * novel data lists it, then saves the count. enablePreview and enableAllPreviews later change one
 * preview or all of them.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class NovelPreviewsController : MonoBehaviour
{
    public List<NovelScenePreview> items;
    private FStoryModel fStoryModel;
    public Dictionary<string, NovelScenePreview> itemsByScenario = new Dictionary<string, NovelScenePreview>();

    public void setFStoryModel(FStoryModel fStoryModel)
    {
        this.fStoryModel = fStoryModel;
        NovelData novelData = GameController.instance.player.getNovelData(fStoryModel.id);

        if(items.Count == 0)
        {
            // Previews are collected from the children only when the inspector list is empty;
            // Start does the same.
            items = GetComponentsInChildren<NovelScenePreview>().ToList();
        }
        int passedPreviewsCount = 0;
        items.ForEach(novelScenePreview => {
            // Set, not added, so calling this a second time on the same object refreshes it.
            itemsByScenario[novelScenePreview.naninovelScenario] = novelScenePreview;
            if(GameController.instance.player.allScenariesOpened || fStoryModel.naninovelScenario == novelScenePreview.naninovelScenario)
            {
                novelScenePreview.showEnable(true);
                passedPreviewsCount++;
                return;
            }
            if (novelData != null && novelData.openedScenaries.Contains(novelScenePreview.naninovelScenario))
            {
                passedPreviewsCount++;
                novelScenePreview.showEnable(true);
                return;
            } 

            novelScenePreview.showEnable(false);
        });

        // The story receives the ids of every preview in this controller, open or not.
        fStoryModel.previewsScenarioIds = itemsByScenario.Keys.ToList();

        // The saved count is the number of enabled previews minus one, so 4 enabled gives
        // passedScenesCount 3. The else branch also runs when saved data exists and already
        // matches, so with more than one enabled preview saveScenarioToOpened is still called with
        // that count.
        if(novelData != null && novelData.passedScenesCount != passedPreviewsCount - 1)
        {
            novelData.passedScenesCount = passedPreviewsCount - 1;
            GameController.instance.player.saveNovelsData();

        } else if(passedPreviewsCount > 1)
        {
            GameController.instance.player.saveScenarioToOpened(fStoryModel.id, null, passedPreviewsCount - 1);
        }
    }

    public void enablePreview(string scenario)
    {
        // Unknown scenarios are ignored.
        if (itemsByScenario.ContainsKey(scenario))
        {
            itemsByScenario[scenario].showEnable(true);
        }
    }

    void Start()
    {
        if (items.Count == 0)
        {
            items = GetComponentsInChildren<NovelScenePreview>().ToList();
        }
    }

    public void enableAllPreviews(bool value)
    {
        items.ForEach(novelScenePreview => {
            // The story's own scenario stays enabled whatever value is given; fStoryModel is read
            // here, so setFStoryModel must have run first.
            if (fStoryModel.naninovelScenario == novelScenePreview.naninovelScenario)
            {
                novelScenePreview.showEnable(true);
            } else
            {
                novelScenePreview.showEnable(value);
            }
        });
    }

    private void Awake()
    {
        
    }

    private void OnEnable()
    {
        
    }

    void Update()
    {
        
    }
}
