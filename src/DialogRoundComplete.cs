/*
 * Runs the dialog shown after a won round. OnEnable hides the stars and sets up both buttons from
 * the level's novel data, and OnFinished animates the stars and the score. Each button plays a
 * click, finishes the level through GameController with a target scene and the win rate, then
 * deactivates the dialog.
 */
using SweetSugar.Scripts;
using SweetSugar.Scripts.Core;
using SweetSugar.Scripts.Localization;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DialogRoundComplete : MonoBehaviour
{
    public GameObject dialog;
    public Button leftButton;
    public Button rightButton;
    public TextMeshProUGUI leftButtonText;
    public TextMeshProUGUI rightButtonText;
    public GameObject[] stars;
    public TextMeshProUGUI scoresText;

    void Start()
    {

    }

    private void OnEnable()
    {
        // Index 0 is left as it is; stars from index 1 upward are hidden so MenuComplete can
        // reveal them.
        for (int i = 1; i < stars.Length; i++)
        {
            stars[i].SetActive(false);
        }

        // The extra-scene button appears only for a positive win rate with a winExtraScene set.
        if(LevelManager.THIS.winRate > 0 && LevelManager.THIS.novelData.winExtraScene != null)
        {
            rightButton.gameObject.SetActive(true);
            // Button label keys take the form "<story id>.ButtonWin.<scene>".
            rightButtonText.text = LocalizationManager.GetText($"{GameController.instance.fStoryModel.id}.ButtonWin.{LevelManager.THIS.novelData.winExtraScene}");
            // OnEnable runs on each activation, so listeners are cleared first; otherwise one
            // click would call finishLevel once per earlier activation.
            rightButton.onClick.RemoveAllListeners();
            rightButton.onClick.AddListener(onRightButtonClick);
        } else
        {
            rightButton.gameObject.SetActive(false);
        }

        leftButton.onClick.RemoveAllListeners();
        leftButton.gameObject.SetActive(true);
        
        if (LevelManager.THIS.novelData.winScene != null) 
        {
            leftButtonText.text = LocalizationManager.GetText($"{GameController.instance.fStoryModel.id}.ButtonWin.{LevelManager.THIS.novelData.winScene}");

            leftButton.onClick.AddListener(onLeftButtonClick);
        } else
        {
            // With no winScene the left button shows the fixed "Next" text and continues to the
            // novel data's gotoLabel.
            leftButtonText.text = "Next";
            leftButton.onClick.AddListener(Next);
        }
    }

    public void OnFinished()
    {
        // Both coroutines run side by side.
        StartCoroutine(MenuComplete());
        StartCoroutine(MenuCompleteScoring());
    }

    IEnumerator MenuComplete()
    {
        // Star i uses stars[i] and sound star[i - 1], and counts past the array are skipped: 3
        // stars with 4 objects show stars[1] to stars[3] half a second apart.
        for (int i = 1; i <= LevelManager.THIS.stars; i++)
        {
            if (i < stars.Length)
            {
                stars[i].SetActive(true);
                SoundBase.Instance.PlayOneShot(SoundBase.Instance.star[i - 1]);
                yield return new WaitForSeconds(0.5f);

            }
        }
    }

    IEnumerator MenuCompleteScoring()
    {
        // Counts up in steps of 500 and then writes the exact score, so 1200 shows 0, 500, 1000
        // and then 1200; the tiny wait lets about one step pass per frame.
        for (int i = 0; i <= LevelManager.Score; i += 500)
        {
            scoresText.text = i + "";
            yield return new WaitForSeconds(0.00001f);
        }
        scoresText.text = LevelManager.Score + "";
    }

    private void onRightButtonClick()
    {
        SoundBase.Instance.PlayOneShot(SoundBase.Instance.click);
        GameController.instance.finishLevel(true, LevelManager.THIS.novelData.winExtraScene, LevelManager.THIS.winRate);
        // Deactivating keeps the object, so a later activation runs OnEnable again.
        gameObject.SetActive(false);
    }

    private void onLeftButtonClick()
    {
        SoundBase.Instance.PlayOneShot(SoundBase.Instance.click);
        GameController.instance.finishLevel(true, LevelManager.THIS.novelData.winScene, LevelManager.THIS.winRate);
        gameObject.SetActive(false);
    }

    public void Next()
    {
        SoundBase.Instance.PlayOneShot(SoundBase.Instance.click);
        GameController.instance.finishLevel(true, LevelManager.THIS.novelData.gotoLabel, LevelManager.THIS.winRate);
        gameObject.SetActive(false);
    }

    void Update()
    {
    }
}
