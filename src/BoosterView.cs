/*
 * Shows the player's current count for one booster type; refresh rewrites the label when a caller
 * such as BoostersPanel asks.
 */
using SweetSugar.Scripts.GUI.Boost;
using UnityEngine;

public class BoosterView : MonoBehaviour
{
    public TMPro.TextMeshProUGUI boostCount;
    public BoostType type;
    private bool isLocked = false;

    void Start()
    {
        
    }

    public void refresh()
    {
        boostCount.text = GameController.instance.player.getBooster(type).ToString();
    }

    private void OnEnable()
    {
    }

    void Update()
    {
        
    }
}
