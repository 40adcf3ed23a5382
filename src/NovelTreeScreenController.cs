/*
 * Lays out the scene tree of one story on the tree screen. setFStoryModel either instantiates the
 * story's own tree prefab and hands it the model, or builds the tree in code. In the built tree,
 * each scene gets a preview placed on a grid by its horizontal and vertical depth, with pooled
 * previews reused before new ones are created. Previews are also grouped by column, so columns of
 * three or four can be re-spaced after the walk. enableNovelPreview forwards a played scenario to
 * the previews controller.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using Utils;

public class NovelTreeScreenController : MonoBehaviour
{
    public GameObject previewNovelScenePrefab;
    public int horisontalDistance = 300;
    public int verticalDistance = 105;
    public Transform itemsContainer;
    /// <summary>
    /// Pool of preview objects; novelPreviewIndex is the cursor to the next one handed out during a
    /// build.
    /// </summary>
    private List<NovelScenePreview> novelPreviews = new List<NovelScenePreview>();
    public TextMeshProUGUI titleText;
    private FStoryModel fStoryModel;
    private float startX;
    private float startY;
    private int novelPreviewIndex;
    public NovelPreviewsController novelPreviewsController;

    /// <summary>
    /// Maps a horizontal depth to the previews placed in that column; it is rebuilt on every
    /// setFStoryModel.
    /// </summary>
    Dictionary<int, List<NovelScenePreview>> horisontalDepthChildrenHelper = new Dictionary<int, List<NovelScenePreview>>();

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void setFStoryModel(FStoryModel fStoryModel) {
        this.fStoryModel = fStoryModel;
        horisontalDepthChildrenHelper = new Dictionary<int, List<NovelScenePreview>>();
        if (fStoryModel.previewsTreePrefab != null)
        {
            setPreviewsTreePrefab();
            return;
        }
        buildPreviewsTree();
    }
    public void enableNovelPreview(string scenario) {
        novelPreviewsController.enablePreview(scenario);
    }

    void setPreviewsTreePrefab()
    {
        itemsContainer.DestroyChildren();
        var go = Instantiate(fStoryModel.previewsTreePrefab, itemsContainer.transform);
        novelPreviewsController = go.GetComponent<NovelPreviewsController>();
        novelPreviewsController.setFStoryModel(fStoryModel);
        // The container is made at least 1920 units wide, and a wider tree prefab widens it to
        // fit.
        if (go.transform.GetSizeWidth() > 1920)
        {
            itemsContainer.transform.SetSizeWidth(go.transform.GetSizeWidth());
        }
        else
        {
            itemsContainer.transform.SetSizeWidth(1920);
        }
    }

    void buildPreviewsTree()
    {
        itemsContainer.DestroyChildren();

        // Centers the grid horizontally: with scenesDepth 4 and a distance of 300, columns start
        // at -600.
        startX = -fStoryModel.scenesDepth * horisontalDistance / 2;
        startY = 0;
        novelPreviewIndex = 0;

        // Refills the pool list with the preview components currently under the container; the
        // list is cleared first.
        itemsContainer.GetComponentsInChildren<NovelScenePreview>(novelPreviews);

        if (fStoryModel.scenes != null)
        {
            recoursiveHandleScenesParents(fStoryModel.scenes, fStoryModel.scenes.childrenScene);
        }

        // Hides the pooled previews that the walk did not use.
        while (novelPreviewIndex < novelPreviews.Count)
        {
            novelPreviews[novelPreviewIndex].gameObject.SetActive(false);
            novelPreviewIndex++;
        }

        List<NovelScenePreview> horisontalCollumn = new List<NovelScenePreview>();
        // Visits keys 0 through Count-1; a key missing from that range yields null and is skipped.
        for (int i = 0; i < horisontalDepthChildrenHelper.Count; i++)
        {
            horisontalDepthChildrenHelper.TryGetValue(i, out horisontalCollumn);
            if (horisontalCollumn != null && horisontalCollumn.Count >= 3)
            {
                // Orders a column by ascending vertical depth, breaking ties by the parent's
                // vertical depth.
                horisontalCollumn.Sort((a, b) =>
                {
                    if (a.item.verticalDepth < b.item.verticalDepth)
                    {
                        return -1;
                    }
                    if (a.item.verticalDepth > b.item.verticalDepth)
                    {
                        return 1;
                    }
                    if (a.item.parentScene.verticalDepth < b.item.parentScene.verticalDepth)
                    {
                        return -1;
                    }
                    return 1;
                });

                if (horisontalCollumn.Count == 3)
                {
                    // With three previews, the middle one is centered between the outer two: outer
                    // y 0 and 210 put it at 105.
                    float middleHeight = horisontalCollumn[0].GetComponent<RectTransform>().anchoredPosition.y + ((horisontalCollumn[2].GetComponent<RectTransform>().anchoredPosition.y - horisontalCollumn[0].GetComponent<RectTransform>().anchoredPosition.y) / 2);
                    horisontalCollumn[1].GetComponent<RectTransform>().SetAnchoredPositionY(middleHeight);
                }

                if (horisontalCollumn.Count == 4)
                {
                    // With four, the outer two move 20 units further apart and the inner two split
                    // the gap into thirds. For example, 0 and 315 become -20 and 335, giving a
                    // step of 118.33 and inner positions of 98.33 and 216.67.
                    horisontalCollumn[0].transform.SetAnchoredPositionY(horisontalCollumn[0].GetAnchoredPositionY() - 20);
                    horisontalCollumn[3].transform.SetAnchoredPositionY(horisontalCollumn[3].GetAnchoredPositionY() + 20);
                    var step = (horisontalCollumn[3].GetAnchoredPositionY() - horisontalCollumn[0].GetAnchoredPositionY()) / 3;
                    horisontalCollumn[1].transform.SetAnchoredPositionY(horisontalCollumn[0].GetAnchoredPositionY() + step);
                    horisontalCollumn[2].transform.SetAnchoredPositionY(horisontalCollumn[0].GetAnchoredPositionY() + 2 * step);
                }
            }
        }
    }

    /// <summary>
    /// Walks the tree depth first, parent before children, giving each scene the next pooled
    /// preview. The preview is placed at startX plus horizontal depth times 300 and startY plus
    /// vertical depth times 105, with the default distances. Horizontal depth 2 and vertical depth
    /// -1 with startX -600 give (0, -105).
    /// </summary>
    public void recoursiveHandleScenesParents(FStorySceneItem parentScene, List<FStorySceneItem> childrenScenes)
    {
        // Loads the scene's preview texture once and keeps it on the scene.
        fStoryModel.getScenePreviewTexture(parentScene);
        NovelScenePreview novelScenePreview;
        if (novelPreviewIndex >= novelPreviews.Count)
        {
            novelScenePreview = Instantiate(previewNovelScenePrefab, itemsContainer.transform).GetComponent<NovelScenePreview>();
            novelPreviews.Add(novelScenePreview);
        }
        else
        {
            novelScenePreview = novelPreviews[novelPreviewIndex];
            novelScenePreview.gameObject.SetActive(true);
        }
        novelPreviewIndex++;
        novelScenePreview.setFStorySceneModel(parentScene);
        novelScenePreview.GetComponent<RectTransform>().SetAnchoredPosition(startX + (parentScene.horisontalDepth * horisontalDistance), startY + (parentScene.verticalDepth * verticalDistance));

        List<NovelScenePreview> horisontalCollumn = new List<NovelScenePreview>();
        if (horisontalDepthChildrenHelper.ContainsKey(parentScene.horisontalDepth))
        {
            horisontalDepthChildrenHelper.TryGetValue(parentScene.horisontalDepth, out horisontalCollumn);
        }
        else
        {
            horisontalCollumn = new List<NovelScenePreview>();
            horisontalDepthChildrenHelper.Add(parentScene.horisontalDepth, horisontalCollumn);
        }
        horisontalCollumn.Add(novelScenePreview);

        if (childrenScenes == null || childrenScenes.Count == 0) return;

        childrenScenes.ForEach(fStorySceneItem => {
            recoursiveHandleScenesParents(fStorySceneItem, fStorySceneItem.childrenScene);
        });

        return;
    }
}
