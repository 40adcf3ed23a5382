/*
 * Switches the game between the lobby screens, Naninovel scripts and match-3 levels. Awake
 * publishes the instance and loads the player data. Start begins an async setup that waits for the
 * Naninovel engine, records each script start as progress, applies volumes and menu music, and
 * matches the Naninovel locale to the Lean Localization language. Each screen change sets
 * lobbyState and plays an animator state. Starting a level blocks script skipping, and finishLevel
 * either returns to the menu or resumes the script at a label.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using SweetSugar.Scripts.Core;
using SweetSugar.Scripts.GUI.Boost;
using SweetSugar.Scripts.Level;
using Naninovel;
using Naninovel.Commands;
using UniRx.Async;
using SweetSugar.Scripts;
using Lean.Localization;
using System.Linq;
using System;

public class GameController : MonoBehaviour {
    public enum LobbyState {
        Preloader,
        Menu,
        NovelsList,
        NovelTree,
        Novel,
        Match3
    }
    public static GameController instance;
    public CanvasGroup UI;
    public CanvasGroup Background;
    public CanvasRenderer blurCanvasRenderer;
    public Transform dialogsLayer;

    public CanvasGroup devButton;
    /// <summary>
    /// Set by startSweetSugarGame; when true, finishLevel returns to the menu without saving
    /// progress or resuming a script.
    /// </summary>
    public bool levelDebugStart = false;
    public TopUIPanelController topUIPanelController;
    public LobbyScreenController lobbyScreenController;
    public ScenarioScreenController scenarioScreenController;
    public NovelTreeScreenController novelTreeScreenController;
    public Player player;

    /// <summary>
    /// Read by the top panel's back button to decide which screen to return to.
    /// </summary>
    public LobbyState lobbyState = LobbyState.Menu;
    public FStoryModel fStoryModel;
    public string startNaninovelScenario;
    public Animator animator;
    public GameObject debugRef;

    // Awake is called when the script instance is being loaded.
    void Awake()
    {
        instance = this;
        // Created and loaded in Awake rather than Start, so components whose Start reads the
        // player, such as the story list screen, find it loaded.
        player = new Player();
        player.readData();
    }

    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(asyncInit());
        // A normalized time of 1 jumps straight to the end of the BackToMenu state, so the menu
        // appears without playing the transition.
        animator.Play("BackToMenu", 0, 1f);
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void playScript(FStoryModel fStoryModel, FStorySceneModel fStorySceneModel = null) {
        this.fStoryModel = fStoryModel;
        // A null scene model gives a null label, so the script plays from its start.
        playScript(fStoryModel.naninovelScenario, fStorySceneModel?.id);
    }
    /// <summary>
    /// A one-argument call binds here rather than to the overload with an optional gotoId, because
    /// C# prefers the candidate that needs no default arguments.
    /// </summary>
    public void playScript(string script) {
        if (fStoryModel == null) fStoryModel = new FStoryModel();
        fStoryModel.naninovelScenario = script;
        playScript(script, null);
    }

    public void playScript(string script, string gotoId = null) {
        StartCoroutine(playScriptCoroutine(script, gotoId));
        hideMainUI();
    }

    IEnumerator asyncInit()
    {
        // Waits for Naninovel's runtime initializer, then polls once per frame until the engine
        // reports itself initialized before any service is fetched.
        yield return initNaninovel();
        while (!Engine.Initialized) yield return new WaitForEndOfFrame();
        Debug.Log("Game controller asyncInit");

        // Every script that starts playing is recorded for the current story through
        // savePassedScenarioToPlayer.
        Engine.GetService<IScriptPlayer>().OnPlay += HandleStartScriptPlaying;

        refreshSoundVolumes();
        MusicBase.Instance.playMenuTrack();
        setNaninovelLocale();
    }
    IEnumerator asyncInitSound() {
        yield return new WaitForSeconds(0.05f);
        yield return Engine.GetService<IAudioManager>().InitializeServiceAsync();
        yield return new WaitForSeconds(.3f);
        refreshSoundVolumes();
        MusicBase.Instance.playMenuTrack();
    }

    /// <summary>
    /// Sound and music levels are Naninovel's master volume times the category volume; master 0.8
    /// and SFX 0.5 give a sound volume of 0.4.
    /// </summary>
    public void refreshSoundVolumes() {
        IAudioManager audioManager = Engine.GetService<IAudioManager>();
        SoundBase.Instance.volume = audioManager.MasterVolume * audioManager.SfxVolume;        
        MusicBase.Instance.volume = audioManager.MasterVolume * audioManager.BgmVolume;
    }

    public float musicVolume {
        get { return MusicBase.Instance.volume; } set { MusicBase.Instance.volume = value; }
    }

    public float soundVolume {
        get { return SoundBase.Instance.volume; } set { SoundBase.Instance.volume = value; }
    }

    void HandleStartScriptPlaying(Script script) {
        savePassedScenarioToPlayer(script.name);
    }

    IEnumerator initNaninovel() {
        yield return RuntimeInitializer.InitializeAsync();
    }

    /// <summary>
    /// With resetNaninovel set, the script player is reset and given 0.1 s before the new script
    /// preloads; a null gotoId plays from the start.
    /// </summary>
    IEnumerator playScriptCoroutine(string script, string gotoId = null, bool resetNaninovel = false) {
        var player = Engine.GetService<IScriptPlayer>();
        if (resetNaninovel) {
            player.ResetService();
            yield return new WaitForSeconds(.1f);
        }
        yield return player.PreloadAndPlayAsync(script, gotoId: gotoId);
    }

    /// <summary>
    /// Accepts "Script.Label": "Chapter.end" becomes script Chapter and label end. Only the first
    /// two dot-separated parts are used, and without a dot the label is null.
    /// </summary>
    public async UniTask continueScript(string script) {
        string path = null;
        if (script.Contains(".")) {
            string[] spl = script.Split('.');
            script = spl[0];
            path = spl[1];
        }
        await continueScript(script, path);
    }

    public async UniTask continueScript(string scriptId = null, string scriptTag = null) {
        var player = Engine.GetService<IScriptPlayer>();
        // Skipping was turned off by startSweetSugarGame while a level ran; it is turned back on
        // before the jump.
        player.SetSkipEnabled(true);
        player.BlockSkip = false;

        await new Goto() { Path = new NamedString(scriptId, scriptTag), ResetState = new StringListParameter { [0] = new NullableString { Value = "-" } } }.ExecuteAsync();
    }
    public async UniTask resetNaninovel() {
        await new ResetState().ExecuteAsync();
    }

    public void showMainUIFromNovelScript() {
        showMainUI();
        lobbyState = LobbyState.NovelTree;
        animator.Play("FromMatch3");
    }

    public void showMainUI()
    {
        UI.blocksRaycasts = true;
        UI.interactable = true;
        UI.DOFade(1, 0.3f);
        Background.DOFade(1, 0.8f);
    }

    public void hideMainUI()
    {
        // Input is cut off at once, so nothing can be clicked during the 0.3 s fade-out; the
        // background fades more slowly, over 0.8 s.
        UI.DOFade(0, 0.3f);
        UI.interactable = false;
        UI.blocksRaycasts = false;
        Background.DOFade(0, 0.8f);
    }

    public void tweenHideGameplay() {
    }

    public void startSweetSugarGame(int level, string gotoLabel, string winScene, string winExtraScene, string looseScene, bool isDebugStart = false) {
        // The four descriptive texts are fixed strings here; only the level number and the scene
        // labels come from the caller.
        LevelNovelData data = new LevelNovelData(level, gotoLabel, winScene, "main target text", winExtraScene, "extra target text", looseScene, "loose text", "round text");
        startSweetSugarGame(data, isDebugStart);
    }

    public void startSweetSugarGame(LevelNovelData data, bool isDebugStart = false) {
        var player = Engine.GetService<IScriptPlayer>();
        // Script skipping stays blocked for the length of the level; continueScript turns it back
        // on.
        player.SetSkipEnabled(false);
        player.BlockSkip = true;
        lobbyState = LobbyState.Match3;
        animator.Play("ToMatch3");
        levelDebugStart = isDebugStart;
        hideMainUI();
        LevelManager.THIS.StartLevel(data);
    }

    public void finishLevel(bool win, string gotoLabel = null, int winRate = 0) {
        // A debug start returns straight to the menu and skips both progress saving and the script
        // jump.
        if (levelDebugStart) {
            LevelManager.THIS.finishLevel();
            LevelManager.THIS.gameStatus = GameState.Lobby;
            showMainUI();
            levelDebugStart = false;
            lobbyState = LobbyState.Menu;
            return;
        }
        LevelManager.THIS.finishLevel();
        if (win) {
            // A win unlocks the level after the current one, never relocking a later one; a loss
            // leaves progress unchanged.
            PlayerPrefs.SetInt("OpenLevel", Math.Max(PlayerPrefs.GetInt("OpenLevel"), LevelManager.THIS.currentLevel + 1));
            CrosssceneData.openNextLevel = true;
        }
        // With no label the player goes back to the menu. Otherwise the script resumes at the
        // label, and lobbyState becomes Novel without waiting for the jump to finish.
        if (string.IsNullOrEmpty(gotoLabel)) {
            showMainUI();
            animator.Play("FromMatch3");
            lobbyState = LobbyState.Menu;
            return;
        }
        continueScript(gotoLabel);
        lobbyState = LobbyState.Novel;
    }

    public void backToMenuScreen() { 
        lobbyState = LobbyState.Menu;
        animator.Play("BackToMenu");
    }

    public void showScenariosScreen()
    {
        lobbyState = LobbyState.NovelsList;
        animator.Play("NovelsList");
    }

    public void backToNovelsListScreen()
    {
        lobbyState = LobbyState.NovelsList;
        animator.Play("BackToNovelsList");
    }

    public void showNovelTree(FStoryModel fStoryModel) {
        lobbyState = LobbyState.NovelTree;
        this.fStoryModel = fStoryModel;
        // Remembered for startGame, which plays this story's script from the tree screen.
        startNaninovelScenario = fStoryModel.naninovelScenario;
        topUIPanelController.setTitle(LeanLocalization.GetTranslationText(fStoryModel.title));
        animator.Play("NovelTree");
        novelTreeScreenController.setFStoryModel(fStoryModel);
        MusicBase.Instance.playMusic(fStoryModel.music, fStoryModel.musicVolume);
    }
    public void startGame(bool resetNaninovel = false) {
        // Does nothing until a story with a script has been chosen through showNovelTree.
        if (string.IsNullOrEmpty(startNaninovelScenario)) return;
        lobbyState = LobbyState.Novel;
        StartCoroutine(playScriptCoroutine(startNaninovelScenario, null, resetNaninovel));
        hideMainUI();
        animator.Play("ToNaninovel");
    }

    public BoosterStoreDialog showBoosterStore() {
        // Reuses a store dialog already under the dialog layer, so repeated presses do not stack
        // copies; by default this finds only active ones.
        BoosterStoreDialog inDialogs = dialogsLayer.GetComponentInChildren<BoosterStoreDialog>();
        if (inDialogs == null) {
            inDialogs = Instantiate(GameResourses.instance.BoosterStorePrefab, dialogsLayer).GetComponent<BoosterStoreDialog>();
        }
        return inDialogs;
    }

    public void showBoosterStoreVoid() {
        showBoosterStore();
    }

    public void savePassedScenarioToPlayer(string scenario) {
        // The count rises only the first time a preview scenario other than the story's start
        // script is played. It is written back each time, unchanged on replays.
        int passedScenesCount = player.getPassedScenesCount(fStoryModel.id);
        if (fStoryModel.previewsScenarioIds.Contains(scenario) && fStoryModel.naninovelScenario != scenario && !player.isScenaryOpened(fStoryModel.id, scenario)) passedScenesCount++;
        player.saveScenarioToOpened(fStoryModel.id, scenario, passedScenesCount);
        if (novelTreeScreenController != null) {
            novelTreeScreenController.enableNovelPreview(scenario);
        }
    }

    public bool checkCoins(int price, bool showAlert = false, System.Action callback = null) {
        // The price is inclusive, so 100 coins cover a price of 100. Coins are only checked here,
        // not spent.
        if (player.coins >= price) return true;
        if(showAlert) AlertDialog.showAlert("", "Not enough money", "Ok");
        return false;
    }

    public void buyBooster(BoostType boostType, int price, int count) {
        // A short balance leaves coins and boosters unchanged without any message; checkCoins can
        // show the alert first.
        if (player.coins >= price) {
            player.coins -= price;
            player.changeBooster(boostType, count);
        }
    }

    public void showDevView() {
        devButton.interactable = false;
        devButton.alpha = 0;
        Instantiate(GameResourses.instance.DevPanelPrefab, instance.dialogsLayer);
    }

    public void showDevButton() {
        devButton.interactable = true;
        devButton.alpha = 1;
    }

    public void showSettingsDialog() {
        Instantiate(GameResourses.instance.settingsDialogPrefab, dialogsLayer);
    }

    public void showCredits() {
        animator.Play("ToCredits");
    }

    public void hideCredits() {
        animator.Play("FromCredits");
    }

    #region Naninovel
    /// <summary>
    /// Chooses the Naninovel locale whose id appears in the current Lean language's culture list.
    /// When several match, the last one in Naninovel's order wins, and when none match, the
    /// Naninovel locale is left as it was.
    /// </summary>
    void setNaninovelLocale() {
        Dictionary<string, LeanLanguage> languages = LeanLocalization.CurrentLanguages;
        ILocalizationManager naniLangManager = Engine.GetService<ILocalizationManager>();
        List<string> availableLanguageCodes = naniLangManager.GetAvailableLocales().ToList();
        LeanLanguage currentLeanLanguage;
        languages.TryGetValue(LeanLocalization.CurrentLanguage, out currentLeanLanguage);
        string naniLocaleId = null;
        availableLanguageCodes.ForEach(langId => {
            if (currentLeanLanguage.Cultures.IndexOf(langId) != -1) naniLocaleId = langId;
        });
        if (naniLocaleId != null) naniLangManager.SelectLocaleAsync(naniLocaleId);
    }
    #endregion
}
