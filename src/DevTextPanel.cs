/*
 * Keeps one on-screen log: addText writes each message to the console and appends it on a new line
 * to a single panel, creating that panel under the dialogs layer when none exists. After close
 * destroys it, the static instance compares equal to null, so the next call builds a fresh, empty
 * panel.
 */
using TMPro;
using UnityEngine;

public class DevTextPanel : MonoBehaviour
{
    public TextMeshProUGUI descriptionText;

    public static DevTextPanel instance;

    void Start()
    {
    }

    public static DevTextPanel addText(string text, bool show = true)
    {
        Debug.Log($"DevTextPanel > {text}");
        if(instance == null)
        {
            instance = Instantiate(GameResourses.instance.DevTextPanelPrefab, GameController.instance.dialogsLayer).GetComponent<DevTextPanel>();
            instance.descriptionText.text = "";
        }

        instance.descriptionText.text += $"\n{text}";
        return instance;
    }

    void Update()
    {
        
    }

    public void close()
    {
        Destroy(gameObject);
    }
}
