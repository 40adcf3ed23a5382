/*
 * Shows one scene of a story tree as a preview tile. setFStorySceneModel binds a FStorySceneItem,
 * or null for a filler cell, and shows the route lines toward its children. showEnable switches
 * between a clear look and a blurred sepia look. playHandler starts the scene's Naninovel scenario
 * through GameController, but only if it is the story's entry scenario or the player has already
 * opened it.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Coffee.UIEffects;
using DG.Tweening;
using Naninovel;


public class NovelScenePreview : MonoBehaviour
{
    public string naninovelScenario;
    public UnityEngine.UI.Button playButton;

    public UnityEngine.UI.Image previewImage;

    public UnityEngine.UI.Image routUpImage;

    public UnityEngine.UI.Image routDownImage;

    public UnityEngine.UI.Image routStraightImage;

    public FStorySceneItem item;

    /// <summary>
    /// Starts false, so a first call of showEnable(false) returns early and keeps the effect
    /// settings as serialized.
    /// </summary>
    bool scenarioOpened = false;

    [SerializeField]
	private UIEffect uIEffect;

    // Start is called before the first frame update
    void Start()
    {
    }

    public void showEnable(bool passed, bool animate = false)
    {
        // Repeated calls with the same state do nothing.
        if (scenarioOpened == passed) return;

        scenarioOpened = passed;

        // With animate true, only the state flag changes and the visuals stay as they were.
        if (!animate)
        {
            if (passed)
            {
                uIEffect.blurFactor = 0;
                uIEffect.effectMode = EffectMode.None;
                previewImage.color = HexConverter.HexToColor("#FFFFFFFF");
            }
            else
            {
                // Locked look: full detail blur, sepia and a tinted translucent color.
                uIEffect.blurMode = BlurMode.DetailBlur;
                uIEffect.advancedBlur = true;
                uIEffect.blurFactor = 1;
                uIEffect.effectMode = EffectMode.Sepia;
                previewImage.color = HexConverter.HexToColor("#4244D1BC");
            }
        }
    }

    /// <param name="item">null - строка, оканчивающаяся дорожкой</param>
    public void setFStorySceneModel(FStorySceneItem item)
    {
        this.item = item;

        //скрыть все строки
        routStraightImage.gameObject.SetActive(false);
        routUpImage.gameObject.SetActive(false);
        routDownImage.gameObject.SetActive(false);
        
        //если сцена не инициализирована - значит это просто строка, оканчивающаяся дорожкой
        //выводим её и выходим из метода
        if (this.item == null)
        {
            // A filler cell gets Unity's built-in black texture with a centered pivot at 100
            // pixels per unit.
            previewImage.sprite = Sprite.Create(
                Texture2D.blackTexture,
                new Rect(0.0f, 0.0f, Texture2D.blackTexture.width, Texture2D.blackTexture.height),
                new Vector2(0.5f, 0.5f), 100.0f);

            return;
        }

        // One child draws a straight line, two children draw the up and down lines; other counts,
        // a scene with no children among them, show none.
        if(this.item.childrenScene?.Count == 1)
            routStraightImage.gameObject.SetActive(true);

        if (this.item.childrenScene?.Count == 2)
        {
            routUpImage.gameObject.SetActive(true);
            routDownImage.gameObject.SetActive(true);
        }

        // If no texture has been loaded yet, the previous sprite stays.
        // FStoryModel.getScenePreviewTexture is what fills previewTexture.
        if (this.item.previewTexture != null)
        {
            previewImage.sprite = Sprite.Create(this.item.previewTexture,
                new Rect(0.0f, 0.0f, this.item.previewTexture.width, this.item.previewTexture.height),
                new Vector2(0.5f, 0.5f), 100.0f);
        }
    }

    void OnEnable()
    {
    }

    public bool checkIsEmptyTarget(FStoryModel fStoryModel)
    {
        if (fStoryModel == null)
        {
            // Only a null model counts as empty.
            return true;
        }

        return false;

    }

    // Update is called once per frame
    void Update()
    {

    }

    string getNaninovelScenario()
	{
        // Falls back to the scenario set in the inspector when no item is bound or the item's id
        // is empty.
        if (item == null || string.IsNullOrEmpty(item.id))
			return naninovelScenario;
        else
            return item.naninovelScenario;
	}

	public void playHandler()
	{
        var naninovelScenario = getNaninovelScenario();
        Debug.Log("Click on preview: " + naninovelScenario + " " + GameController.instance.player.isScenaryOpened(GameController.instance.fStoryModel.id, naninovelScenario));

        // A scenario that is neither the story's entry point nor opened by the player for this
        // story is ignored.
        if (GameController.instance.fStoryModel.isEntryScenary(naninovelScenario) || GameController.instance.player.isScenaryOpened(GameController.instance.fStoryModel.id, naninovelScenario))
        {
            GameController.instance.startNaninovelScenario = naninovelScenario;
            GameController.instance.startGame(true);
        }
    }
}
