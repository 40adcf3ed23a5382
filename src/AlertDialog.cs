/*
 * Shows a text dialog made from a prefab under the game controller's dialog layer, with a title,
 * body text and up to two buttons. showAlert instantiates the prefab inactive. setDialog then
 * fills the texts, hides each button whose label is null or empty, and activates the object. A
 * handler is attached with setCallback after showAlert returns. The left button passes true, the
 * right passes false, and either one destroys the dialog.
 */
using SweetSugar.Scripts.GUI.Boost;
using TMPro;
using UnityEngine;

public class AlertDialog : MonoBehaviour
{
    public TextMeshProUGUI titleText;
    public TextMeshProUGUI descriptionText;
    private System.Action<bool> callback;

    public TextMeshProUGUI leftButtonText;
    public GameObject leftButton;
    
    public TextMeshProUGUI rightButtonText;
    public GameObject rightButton;

    void Awake() {
        
    }

    // Start is called before the first frame update
    void Start()
    {
    }

    public static AlertDialog showAlert(string title, string text, string leftButtonLabel = null, string rightButtonLabel = null) {
        GameObject alertDialogGameobject = Instantiate(GameResourses.instance.alertDialogPrefab, GameController.instance.dialogsLayer);
        alertDialogGameobject.SetActive(false);
        AlertDialog alertDialog = alertDialogGameobject.GetComponent<AlertDialog>();
        // setDialog takes the body text first and the title second, the reverse of showAlert's
        // order.
        alertDialog.setDialog(text, title, leftButtonLabel, rightButtonLabel);
        return alertDialog;
    }

    public void setCallback(System.Action<bool> callback) {
        this.callback = callback;
    }

    public void setDialog(string text, string title = null, string leftButtonLabel = null, string rightButtonLabel = null) {
        if (string.IsNullOrEmpty(leftButtonLabel)) {
            leftButton.SetActive(false);
        } else {
            leftButton.SetActive(true);
            leftButtonText.text = leftButtonLabel;
        }

        if (string.IsNullOrEmpty(rightButtonLabel)) {
            rightButton.SetActive(false);
        } else {
            rightButton.SetActive(true);
            rightButtonText.text = rightButtonLabel;
        }
        titleText.text = title;
        descriptionText.text = text;
        gameObject.SetActive(true);
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void handleLeftButton() {
        // With no callback set, a press only closes the dialog.
        if(callback != null) callback(true);
        close();
    }

    public void handleRightButton() {
        if(callback != null) callback(false);
        close();
    }

    public void close() {
        Destroy(this.gameObject);
    }
}
