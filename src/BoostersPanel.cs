using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps its booster views in sync by refreshing them whenever the player's boosters change.
/// </summary>
public class BoostersPanel : MonoBehaviour
{
    public List<BoosterView> items;

    void Start()
    {
        // The handler is removed in OnDestroy, so the player keeps no reference to a destroyed panel.
        GameController.instance.player.onBoostersChange += refresh;
        refresh();
    }

    public void refresh()
    {
        items.ForEach(booster => {
            booster.refresh();
        });
    }

    private void Awake()
    {
        
    }

    private void OnEnable()
    {
        
    }

    private void OnDestroy()
    {
        GameController.instance.player.onBoostersChange -= refresh;
    }

    void Update()
    {
        
    }
}
