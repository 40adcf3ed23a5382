/*
 * Fills one shop entry's title, description and price from the booster product registered for its
 * type, and reports clicks through onClick with that type. The product's own name and description
 * strings serve as both translation key and fallback text.
 */
using Lean.Localization;
using SweetSugar.Scripts.GUI.Boost;
using System;
using UnityEngine;
using UnityEngine.UI;

public class BoosterStoreItem : MonoBehaviour
{
    public BoostType type;
    public Image iconImage;
    public TMPro.TextMeshProUGUI titleText;
    public TMPro.TextMeshProUGUI descriptionText;
    public TMPro.TextMeshProUGUI priceText;

    public Action<BoostType> onClick;

    private void Awake()
    {
        BoostProduct boostProduct = GameResourses.instance.getBoosterProduct(type);
        titleText.text = LeanLocalization.GetTranslationText(boostProduct.name, boostProduct.name);
        descriptionText.text = LeanLocalization.GetTranslationText(boostProduct.description, boostProduct.description);
        // A price of 50 shows as "50$".
        priceText.text = boostProduct.GemPrices.ToString() + "$";
    }

    void Start()
    {
        
    }

    void Update()
    {
        
    }

    public void handleClick()
    {
        // Invoking an unsubscribed delegate throws, so the owning dialog must have added a handler
        // before the first click.
        onClick.Invoke(type);
    }
}
