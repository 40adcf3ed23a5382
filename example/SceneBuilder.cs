using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Coffee.UIEffects;
using Lean.Localization;
using Naninovel;
using SweetSugar.Scripts.Core;
using SweetSugar.Scripts.GUI.Boost;
using SweetSugar.Scripts.Integrations;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the game's scene as the designer's scene and prefabs would, with each inspector reference set, then
/// wakes it. Prefabs are templates under the inactive "Prefabs" object.
/// </summary>
public static class SceneBuilder
{
    /// <summary>
    /// Enum order sets the order of every booster row and icon, and the store prices.
    /// </summary>
    static readonly BoostType[] boostTypes = (BoostType[])System.Enum.GetValues(typeof(BoostType));

    /// <param name="sceneStories">fill GameResourses.fStories as the designer fills it in the scene, with tree prefabs,
    /// themes and music; otherwise the stories are read from the data folder</param>
    public static void Build(string dataPath, string saveFolder, bool sceneStories = false)
    {
        SceneRunner.Clear();
        Engine.Destroy();
        // The full path is taken now, so a relative data folder is not read again against a later
        // current folder.
        Application.dataPath = Path.GetFullPath(dataPath);
        PlayerPrefs.folder = saveFolder;

        // Templates are active themselves but sit under the inactive "Prefabs", so they never
        // wake, while their copies under an active parent do.
        Transform prefabs = obj("Prefabs", null, false).transform;
        // The three roots stay inactive until every reference is set; at the end they are
        // activated Game first, then Match3, then Hidder.
        GameObject game = obj("Game", null, false);
        GameObject match3 = obj("Match3", null, false);
        GameObject hidder = obj("Hidder", null, false);
        hidder.AddComponent<DefineHidder>();
        // The camera is made active at once, outside the three roots.
        obj("Main Camera", null).AddComponent<Camera>();

        var gc = game.AddComponent<GameController>();
        var res = game.AddComponent<GameResourses>();
        game.AddComponent<KeyboardController>();
        gc.animator = game.AddComponent<Animator>();
        var lean = game.AddComponent<LeanLocalization>();
        lean.DefaultLanguage = "English";
        // Each language name is listed with the culture codes that select it.
        lean.AddLanguage("English", new[] { "en", "en-US", "en-GB" });
        lean.AddLanguage("Russian", new[] { "ru", "ru-RU" });

        // Named as the designer's objects, so "show" and Find paths read the same as in the game.
        gc.UI = add<CanvasGroup>("UI", game.transform);
        Transform ui = gc.UI.transform;
        gc.Background = add<CanvasGroup>("Background", ui);
        gc.blurCanvasRenderer = add<CanvasRenderer>("Blur", ui);
        gc.dialogsLayer = obj("Dialogs", game.transform).transform;

        var top = gc.topUIPanelController = add<TopUIPanelController>("TopPanel", ui);
        top.title = add<TextMeshProUGUI>("Title", top.transform);
        top.moneyText = add<TextMeshProUGUI>("Money", top.transform);
        top.moneyIcon = add<Image>("MoneyIcon", top.transform);

        gc.lobbyScreenController = add<LobbyScreenController>("Menu", ui);

        var stories = gc.scenarioScreenController = add<ScenarioScreenController>("Stories", ui);
        stories.scrollContentParent = obj("Content", stories.transform);
        stories.boostsToRefresh = boostIcons(stories.transform);
        var item = add<NovelItemView>("NovelItem", prefabs);
        stories.prefabNovelItem = item.gameObject;
        item.playButton = add<Button>("PlayButton", item.transform);
        item.playButton.onClick.AddListener(item.playHandler);
        item.playButtonText = add<TextMeshProUGUI>("Label", item.playButton.transform);
        item.playButtonText.text = "Play";
        item.padlockImage = add<Image>("Padlock", item.transform);
        item.previewImage = add<Image>("Preview", item.transform);
        item.descriptionTitle = add<TextMeshProUGUI>("Title", item.transform);
        item.descriptionText = add<TextMeshProUGUI>("Description", item.transform);
        item.progress = add<RectTransform>("Progress", item.transform);
        item.progressText = add<TextMeshProUGUI>("ProgressText", item.progress);
        item.progressTextGlow = add<TextMeshProUGUI>("ProgressGlow", item.progress);
        item.progressImage = add<Image>("Bar", item.progress);

        var panel = add<BoostersPanel>("BoostersPanel", ui);
        panel.items = boostTypes.Select(t =>
        {
            var view = add<BoosterView>("Booster" + t, panel.transform);
            view.type = t;
            view.boostCount = add<TextMeshProUGUI>("Count", view.transform);
            return view;
        }).ToList();

        var tree = gc.novelTreeScreenController = add<NovelTreeScreenController>("Tree", ui);
        tree.titleText = add<TextMeshProUGUI>("TreeTitle", tree.transform);
        tree.itemsContainer = obj("Items", tree.transform).transform;
        tree.novelPreviewsController = add<NovelPreviewsController>("Previews", tree.transform);
        var preview = add<NovelScenePreview>("NovelScenePreview", prefabs);
        tree.previewNovelScenePrefab = preview.gameObject;
        // The button sits on the preview object itself, so the whole tile takes the click.
        preview.playButton = preview.gameObject.AddComponent<Button>();
        preview.playButton.onClick.AddListener(preview.playHandler);
        preview.previewImage = add<Image>("Preview", preview.transform);
        preview.routUpImage = add<Image>("RouteUp", preview.transform);
        preview.routDownImage = add<Image>("RouteDown", preview.transform);
        preview.routStraightImage = add<Image>("RouteStraight", preview.transform);
        var effect = preview.previewImage.gameObject.AddComponent<UIEffect>();
        // The field is private and set by reflection; a renamed field makes setPrivate fail with a
        // null reference.
        setPrivate(preview, "uIEffect", effect);
        // A preview starts locked, and looks it.
        effect.effectMode = EffectMode.Sepia;
        effect.blurMode = BlurMode.DetailBlur;
        effect.blurFactor = 1;
        effect.advancedBlur = true;
        preview.previewImage.color = HexConverter.HexToColor("#4244D1BC");

        gc.devButton = add<CanvasGroup>("DevButton", ui);

        // Listed out of order, as Awake sorts them; ids, scenarios and keys as in the data folder, so progress and
        // translations carry over.
        if (sceneStories)
            res.fStories = new List<FStoryModel>
            {
                sceneStory("Orchard", 2, 0.6f, 7, new Texture2D(5, 4), new Texture2D(12, 8), treePrefab(prefabs, preview.gameObject, "Orchard", 2400,
                    ("Start", 0, 0), ("Gate", 600, 150), ("Well", 600, -150), ("Hive", 1200, 225), ("Barn", 1200, 75), ("Mill", 1200, -75), ("Creek", 1200, -225), ("Harvest", 1800, 225))),
                sceneStory("Lighthouse", 1, 0.8f, 6, new Texture2D(3, 2), new Texture2D(16, 9), treePrefab(prefabs, preview.gameObject, "Lighthouse", 1600,
                    ("Start", 0, 0), ("Shore", 400, 150), ("Tower", 400, -150), ("Boat", 800, 225), ("Cave", 800, 75), ("Lamp", 800, -150), ("Storm", 1200, 75))),
            };

        // The price rises with enum order: the first booster costs 10 gems, the second 20. Names
        // and descriptions are translation keys.
        res.boostProducts = boostTypes.Select((t, i) => new BoostProduct { boostType = t, name = "boost." + t, description = $"boost.{t}.description", GemPrices = 10 * (i + 1), icon = sprite(t + "Icon", 64, 48) }).ToList();
        res.settingsDialogPrefab = obj("SettingsDialog", prefabs);
        res.DevTextPanelPrefab = obj("DevTextPanel", prefabs);
        res.DevTextPanelPrefab.AddComponent<DevTextPanel>().descriptionText = add<TextMeshProUGUI>("Text", res.DevTextPanelPrefab.transform);

        var dev = add<DevPanelView>("DevPanel", prefabs);
        // The dev panel is both the dialog and its own prefab.
        res.DevPanelPrefab = dev.dialog = dev.gameObject;
        dev.levelsDropdown = add<Dropdown>("Levels", dev.transform);
        dev.fStoriesDropdown = add<Dropdown>("Stories", dev.transform);
        dev.fStoriesDropdown.onValueChanged.AddVoidPersistentListener(dev.refreshScenesDropDown);
        dev.scenesDropdown = add<Dropdown>("Scenes", dev.transform);

        var store = add<BoosterStoreDialog>("BoosterStore", prefabs);
        res.BoosterStorePrefab = store.gameObject;
        store.backButton = add<Button>("BackButton", store.transform);
        store.backButton.onClick.AddListener(store.close);
        store.backImage = add<Image>("Back", store.transform);
        store.backImage.sprite = sprite("StoreBack", 1920, 1080);
        store.storeItems = obj("Items", store.transform);
        foreach (BoostProduct product in res.boostProducts)
        {
            var row = add<BoosterStoreItem>("Item" + product.boostType, store.storeItems.transform);
            row.type = product.boostType;
            row.iconImage = add<Image>("Icon", row.transform);
            row.iconImage.sprite = product.icon;
            row.titleText = add<TextMeshProUGUI>("Title", row.transform);
            row.descriptionText = add<TextMeshProUGUI>("Description", row.transform);
            row.priceText = add<TextMeshProUGUI>("Price", row.transform);
        }
        store.boostsToRefresh = boostIcons(store.transform);
        store.moneyLabel = add<TextMeshProUGUI>("Money", store.transform);

        var alert = add<AlertDialog>("AlertDialog", prefabs);
        res.alertDialogPrefab = alert.gameObject;
        alert.titleText = add<TextMeshProUGUI>("Title", alert.transform);
        alert.descriptionText = add<TextMeshProUGUI>("Description", alert.transform);
        var left = add<Button>("LeftButton", alert.transform);
        left.onClick.AddListener(alert.handleLeftButton);
        alert.leftButton = left.gameObject;
        alert.leftButtonText = add<TextMeshProUGUI>("Label", left.transform);
        var right = add<Button>("RightButton", alert.transform);
        right.onClick.AddListener(alert.handleRightButton);
        alert.rightButton = right.gameObject;
        alert.rightButtonText = add<TextMeshProUGUI>("Label", right.transform);

        var levelManager = add<LevelManager>("LevelManager", match3.transform);
        var sound = levelManager.gameObject.AddComponent<SoundBase>();
        sound.click = new AudioClip { name = "click" };
        // Three star clips, named star1 to star3.
        sound.star = Enumerable.Range(1, 3).Select(i => new AudioClip { name = "star" + i }).ToArray();
        levelManager.gameObject.AddComponent<MusicBase>().menuTrack = new AudioClip { name = "menu" };
        levelManager.Level = obj("Level", match3.transform, false);
        levelManager.Level.AddComponent<CanvasGroup>();
        Transform canvas = obj("Canvas", levelManager.Level.transform).transform;
        canvas.gameObject.AddComponent<GraphicRaycaster>();
        levelManager.animator = canvas.gameObject.AddComponent<Animator>();
        var targets = canvas.gameObject.AddComponent<TargetsUI>();
        // A template under "Prefabs", shared by all three target views.
        GameObject debugTarget = obj("DebugTarget", prefabs);
        debugTarget.AddComponent<Image>();
        add<Text>("Count", debugTarget.transform);
        // Index 0 is the inactive look and index 1 the active one, for both fonts and materials;
        // all three views share them.
        var fonts = new[] { new TMP_FontAsset { name = "inactive" }, new TMP_FontAsset { name = "active" } };
        var materials = new[] { new Material { name = "inactive" }, new Material { name = "active" } };
        var resources = new[] { "blue", "red", "green", "yellow" }.Select(id => new TargetResource { id = id, icon = sprite(id + "Icon", 32, 32) }).ToList();
        TargetView targetView(string name)
        {
            var view = add<TargetView>(name, canvas);
            view.animator = view.gameObject.AddComponent<Animator>();
            view.button = view.gameObject.AddComponent<Button>();
            view.targetImage = add<Image>("Icon", view.transform);
            view.descriptionText = add<TextMeshProUGUI>("Description", view.transform);
            view.inactiveFontTMP = fonts[0];
            view.activeFontTMP = fonts[1];
            view.inactiveFontMaterial = materials[0];
            view.activeFontMaterial = materials[1];
            view.debugTartgetPrefab = debugTarget;
            view.progress = add<RectTransform>("Progress", view.transform);
            view.progressText = add<TextMeshProUGUI>("ProgressText", view.progress);
            view.progressTextGlow = add<TextMeshProUGUI>("ProgressGlow", view.progress);
            view.progressImage = add<Image>("Bar", view.progress);
            // Private field set by reflection; the three views share one list.
            setPrivate(view, "targetResources", resources);
            return view;
        }
        targets.target = targetView("Target");
        targets.target.button.onClick.AddListener(targets.handleTargetClick);
        targets.targetExtra = targetView("TargetExtra");
        targets.targetExtra.button.onClick.AddListener(targets.handleTargetExtraClick);
        targets.targetLoose = targetView("TargetLoose");
        targets.targetLoose.button.onClick.AddListener(targets.handleTargetLooseClick);

        var complete = add<DialogRoundComplete>("MenuComplete", canvas);
        levelManager.menuComplete = complete.dialog = complete.gameObject;
        complete.leftButton = add<Button>("LeftButton", complete.transform);
        complete.leftButtonText = add<TextMeshProUGUI>("Label", complete.leftButton.transform);
        complete.rightButton = add<Button>("RightButton", complete.transform);
        complete.rightButtonText = add<TextMeshProUGUI>("Label", complete.rightButton.transform);
        // Four star objects, Star0 to Star3.
        complete.stars = Enumerable.Range(0, 4).Select(i => obj("Star" + i, complete.transform)).ToArray();
        complete.scoresText = add<TextMeshProUGUI>("Score", complete.transform);
        // Made inactive here, so the dialog does not wake when Match3 is activated.
        complete.gameObject.SetActive(false);
        levelManager.boostIcons = boostIcons(canvas);
        var drag = add<BoosterDragView>("BoosterDrag", canvas);
        drag.icon = add<Image>("Icon", drag.transform);
        drag.animator = drag.gameObject.AddComponent<Animator>();

        game.SetActive(true);
        match3.SetActive(true);
        hidder.SetActive(true);
    }

    static FStoryModel sceneStory(string name, int order, float musicVolume, int totalScenesCount, Texture2D previewTexture, Texture2D themeBackTexture, GameObject tree)
    {
        // The lowercased name gives the id and the key prefix: "Orchard" gives "orchard.title",
        // and the first scenario "Orchard_Start".
        string id = name.ToLowerInvariant();
        return new FStoryModel
        {
            id = id, order = order, naninovelScenario = name + "_Start", title = id + ".title", description = id + ".description", totalScenesCount = totalScenesCount,
            previewTexture = previewTexture, themeBackTexture = themeBackTexture, music = new AudioClip { name = id + "Theme" }, musicVolume = musicVolume, previewsTreePrefab = tree,
        };
    }

    /// <summary>
    /// A story's map as the designer lays it out: a preview a scenario, named by it, at its place; the map draws no
    /// route lines.
    /// </summary>
    static GameObject treePrefab(Transform prefabs, GameObject preview, string story, float width, params (string scene, float x, float y)[] tiles)
    {
        var tree = add<NovelPreviewsController>(story + "Tree", prefabs);
        // The map is 600 high. The scene stories give a width of columns times their step: four
        // columns 600 apart make 2400.
        tree.GetComponent<RectTransform>().sizeDelta = new Vector2(width, 600);
        foreach (var tile in tiles)
        {
            // The copy is active under the active-self map, unlike its template under the inactive
            // "Prefabs".
            var tilePreview = Object.Instantiate(preview, tree.transform).GetComponent<NovelScenePreview>();
            // Named after the scenario, for example "Orchard_Gate", so a tile can be found by it
            // and the "Start" tile matches the story's first scenario.
            tilePreview.name = tilePreview.naninovelScenario = story + "_" + tile.scene;
            tilePreview.GetComponent<RectTransform>().anchoredPosition = new Vector2(tile.x, tile.y);
            foreach (Image route in new[] { tilePreview.routUpImage, tilePreview.routDownImage, tilePreview.routStraightImage })
                route.gameObject.SetActive(false);
        }
        return tree.gameObject;
    }

    static GameObject obj(string name, Transform parent, bool active = true)
    {
        var go = new GameObject(name);
        // A null parent leaves the object a root.
        go.transform.SetParent(parent);
        go.SetActive(active);
        return go;
    }

    static T add<T>(string name, Transform parent) where T : Component
    {
        // No RectTransform is added; the object's own transform is cast instead, and the cast
        // throws if that transform is not a RectTransform.
        return typeof(T) == typeof(RectTransform) ? (T)(Component)obj(name, parent).transform : obj(name, parent).AddComponent<T>();
    }

    static BoostIcon[] boostIcons(Transform parent)
    {
        return boostTypes.Select(t =>
        {
            // Every call makes a new set of icons, one per booster type, named "Boost" plus the
            // type.
            var icon = add<BoostIcon>("Boost" + t, parent);
            icon.type = t;
            icon.countText = add<Text>("Count", icon.transform);
            return icon;
        }).ToArray();
    }

    static Sprite sprite(string name, int width, int height)
    {
        // The sprite covers the whole texture, with its pivot at the centre and 100 pixels per
        // unit.
        Sprite sprite = Sprite.Create(new Texture2D(width, height), new Rect(0, 0, width, height), new Vector2(0.5f, 0.5f), 100);
        sprite.name = name;
        return sprite;
    }

    static void setPrivate(object target, string field, object value)
    {
        // GetField gives null for an unknown name, so a wrong field name fails here with a null
        // reference.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }
}
