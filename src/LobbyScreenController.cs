using UnityEngine;
using UnityEngine.UI;

public class LobbyScreenController : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void menuNewGameHandler() {
        GameController.instance.showScenariosScreen();
    }

    public void exit() {
        // Quit does nothing in the editor; it only closes a built player.
        Application.Quit();
    }
    
}
