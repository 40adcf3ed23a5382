/*
 * Shows the screen title and the player's coin count, rewritten every frame, and routes the back
 * button by GameController's lobbyState. The story list goes back to the menu, and the tree goes
 * back to the story list. A running novel is reset and the tree shown again, while a match-3 level
 * asks for confirmation first.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TopUIPanelController : MonoBehaviour
{
    public TextMeshProUGUI title;
    public TextMeshProUGUI moneyText;
    public Image moneyIcon;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        moneyText.text = GameController.instance.player.coins.ToString();
    }

    public void backButtonHandler() {
        if (GameController.instance.lobbyState == GameController.LobbyState.NovelsList) {
            GameController.instance.backToMenuScreen();
            return;
        }
        if (GameController.instance.lobbyState == GameController.LobbyState.NovelTree) {
            GameController.instance.backToNovelsListScreen();
            return;
        }
        if (GameController.instance.lobbyState == GameController.LobbyState.Novel) {
            GameController.instance.showMainUI();
            // The reset is not awaited, so the state and animation change straight away.
            GameController.instance.resetNaninovel();
            GameController.instance.lobbyState = GameController.LobbyState.NovelTree;
            GameController.instance.animator.Play("FromMatch3");
            return;
        }
        if (GameController.instance.lobbyState == GameController.LobbyState.Match3) {
            // Yes is the left button, so the callback gets true and the level ends as a loss that
            // jumps to its loose scene; No only closes the dialog.
            AlertDialog.showAlert("", "Are you sure you want to quit?", "Yes", "No").setCallback(value => {
                if (value) {
                    SweetSugar.Scripts.Core.LevelManager.THIS.tutorialManager.DisableTutorial();
                    GameController.instance.finishLevel(false, SweetSugar.Scripts.Core.LevelManager.THIS.novelData.looseScene, SweetSugar.Scripts.Core.LevelManager.THIS.winRate);
                }
            });
        }
    }

    public void settingsButtonHandler() {
        GameController.instance.showSettingsDialog();
    }

    public void setTitle(string value) {
        title.text = value;
    }
}
