/*
 * Shows the booster shop, where the player pays coins for a booster, and keeps every booster
 * counter on screen in step. Awake picks a themed background, subscribes buyBooster to each child
 * BoosterStoreItem's onClick and refreshes the listed icons. A click then flows through
 * buyBooster, which charges the player, runs the optional callback set through setCallback and
 * refreshes the booster counts in this dialog, in the level and, when one exists, in the scenario
 * screen. The coin label is rewritten from the player every frame, and close destroys the whole
 * dialog object.
 */
using Lean.Localization;
using SweetSugar.Scripts.Core;
using SweetSugar.Scripts.GUI.Boost;
using UnityEngine;
using UnityEngine.UI;

public class BoosterStoreDialog : MonoBehaviour
{
    public Button backButton;
    System.Action callback;
    public GameObject storeItems;
    public Image backImage;
    public BoostIcon[] boostsToRefresh;

    private void Awake()
    {
        // With no story active, the theme background comes from the last story the player opened;
        // if neither resolves or the story has no theme texture, the default sprite stays.
        FStoryModel fStoryModel = GameController.instance.fStoryModel;
        if (fStoryModel == null || string.IsNullOrEmpty(fStoryModel.id))
        {
            fStoryModel = GameResourses.instance.getFStoryModelById(GameController.instance.player.getLastOpenedStoryId());
        }

        if (fStoryModel != null && fStoryModel.themeBackTexture != null)
        {
            // The sprite spans the whole texture with a centred pivot at 100 pixels per unit, so a
            // 1024x512 texture gives a sprite 10.24 by 5.12 units.
            backImage.sprite = Sprite.Create(fStoryModel.themeBackTexture, new Rect(0, 0, fStoryModel.themeBackTexture.width, fStoryModel.themeBackTexture.height), new Vector2(0.5f, 0.5f), 100.0f);

        }

        // GetComponentsInChildren without arguments skips inactive children, so only items active
        // at Awake get wired to buyBooster.
        BoosterStoreItem[] items = storeItems.GetComponentsInChildren<BoosterStoreItem>();
        
        foreach(BoosterStoreItem item in items)
        {
            item.onClick += buyBooster;
        }

        refreshBoostsCount();
    }

    void Start()
    {
        
    }

    public void setCallback(System.Action callback)
    {
        this.callback = callback;
    }

    public void buyBooster(BoostType boostType)
    {
        int price = GameResourses.instance.getBoosterPrice(boostType);
        // When checkCoins fails nothing happens: no purchase, no callback and no refresh.
        if (GameController.instance.checkCoins(price))
        {
            // Each click buys exactly one booster at the price looked up above.
            GameController.instance.buyBooster(boostType, price, 1);
            callback?.Invoke();

            refreshBoostsCount();
            LevelManager.THIS.refreshBoostsCount();
            if(GameController.instance.scenarioScreenController != null)
            {
                GameController.instance.scenarioScreenController.refreshBoostsCount();
            }
        }
    }

    public void refreshBoostsCount()
    {
        if(boostsToRefresh == null)
        {
            return;
        }
        foreach(BoostIcon icon in boostsToRefresh)
        {
            icon.refreshCount(true);
            icon.isUIBooster = true;
        }
    }

    public TMPro.TextMeshProUGUI moneyLabel;
    private void Update()
    {
        // Because the label is rewritten every frame, coin changes from any source show without an
        // explicit refresh.
        moneyLabel.text = GameController.instance.player.coins.ToString();
    }

    public void close()
    {
        Destroy(gameObject);
    }
}
