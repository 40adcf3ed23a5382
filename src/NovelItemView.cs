/*
 * Renders one story card: preview image, localized title and description, progress text and bar,
 * and a padlock when locked. setFstoryModel binds the story and fills the card,
 * refreshAvailability switches between locked and unlocked, and playHandler opens the story's
 * novel tree unless the card is locked. Texts follow language changes only while the card is
 * enabled, through the handler added in OnEnable and removed in OnDisable.
 */
using Lean.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Utils;

public class NovelItemView : MonoBehaviour
{
    public Button playButton;
    public TextMeshProUGUI playButtonText;
    public Image padlockImage;
    public Image previewImage;
    public TextMeshProUGUI descriptionTitle;
    public TextMeshProUGUI descriptionText;
    public RectTransform progress;
    public TextMeshProUGUI progressTextGlow;
    public TextMeshProUGUI progressText;
    public Image progressImage;
    private FStoryModel fStoryModel;

    private float oldTargetCount = -1;
    bool isEmptyTarget = true;
    private bool isLocked = false;

    void Start()
    {
        
    }

    public void setFstoryModel(FStoryModel fStoryModel)
    {
        this.fStoryModel = fStoryModel;
        // Reset before the null check, so a card rebound to no story keeps no fill from the
        // previous one.
        progressImage.fillAmount = 0;
        oldTargetCount = -1;
        
        if (checkIsEmptyTarget(this.fStoryModel))
        {
            // A null story leaves an empty card: no progress text, no preview, and no localization
            // or progress refresh.
            setProgressText("");
            previewImage.gameObject.SetActive(false);
            isEmptyTarget = true;

            return;
        }
        isEmptyTarget = false;

        previewImage.gameObject.SetActive(true);
        // Needs a non-null previewTexture; the sprite spans the whole texture with a centred
        // pivot.
        previewImage.sprite = Sprite.Create(fStoryModel.previewTexture, new Rect(0, 0, fStoryModel.previewTexture.width, fStoryModel.previewTexture.height), new Vector2(0.5f, 0.5f), 100.0f);

        UpdateLocalization();

        refreshProgress();
    }

    public void refreshAvailability(bool value)
    {
        // Locking hides the progress texts and unlocking shows them again.
        isLocked = !value;
        if(value)
        {
            padlockImage.gameObject.SetActive(false);
            progressText.gameObject.SetActive(true);
            progressTextGlow.gameObject.SetActive(true);
            playButton.enabled = true;
            playButtonText.alpha = 1.0f;
        } else
        {
            padlockImage.gameObject.SetActive(true);
            progressText.gameObject.SetActive(false);
            progressTextGlow.gameObject.SetActive(false);
            playButton.enabled = false;
            playButtonText.alpha = 0.0f;
        }
    }

    public void refreshProgress()
    {
        int passedStoryCount = GameController.instance.player.getPassedScenesCount(fStoryModel.id);
        setProgressText(passedStoryCount + "/" + (fStoryModel.totalScenesCount - 1).ToString());
        // The text shows passed scenes out of one less than the total, while the bar divides by
        // the full total over a 275-unit width: 2 passed of 5 gives "2/4" and a width of 110.
        progressImage.rectTransform.SetSizeWidth(275f * passedStoryCount / fStoryModel.totalScenesCount);
    }

    private void OnEnable()
    {
        LeanLocalization.OnLocalizationChanged += UpdateLocalization;
        // Runs on each enable so the texts match the current language even if it changed while the
        // card was disabled.
        UpdateLocalization();
    }

    private void OnDisable()
    {
        LeanLocalization.OnLocalizationChanged -= UpdateLocalization;
    }

    public void UpdateLocalization()
    {
        // OnEnable can fire before any story is bound, hence the null guard.
        if (fStoryModel != null)
        {
            descriptionTitle.text = LeanLocalization.GetTranslationText(fStoryModel.title, fStoryModel.title);
            descriptionText.text = LeanLocalization.GetTranslationText(fStoryModel.description, fStoryModel.description);
        }
    }

    public bool checkIsEmptyTarget(FStoryModel fStoryModel)
    {
        if(fStoryModel == null)
        {
            return true;
        }
        return false;
    }

    void Update()
    {
    }

    public void playHandler()
    {
        // A locked card ignores the play action.
        if (isLocked)
            return;
        GameController.instance.showNovelTree(fStoryModel);
    }

    private void setProgressText(string text)
    {
        progressText.text = text;
        progressTextGlow.text = text;
    }
}
