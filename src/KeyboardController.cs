/*
 * Checks the left Control and Shift keys each frame. When the local debugKeysEnabled flag is on,
 * Control+Shift with D, W, M, J or K acts as a debug shortcut: restoring or slowing time, jumping
 * to a script label, setting the Naninovel win variables, or starting level 1 as a debug start.
 */
using Naninovel;
using SweetSugar.Scripts.Core;
using SweetSugar.Scripts.GUI.Boost;
using UnityEngine;
using UnityEngine.UI;

public class KeyboardController : MonoBehaviour {
    
    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        bool debugKeysEnabled = false;
        bool alt = Input.GetKey(KeyCode.LeftAlt);
        bool ctrl = Input.GetKey(KeyCode.LeftControl);
        bool shift = Input.GetKey(KeyCode.LeftShift);

        if (debugKeysEnabled && ctrl && shift) {
            if (Input.GetKeyDown(KeyCode.D)) {
                Time.timeScale = 1;
            }
            if (Input.GetKeyDown(KeyCode.W)) {
                // W slows time to 0.6% of normal and turns off the level canvas raycaster so the
                // board ignores clicks; D sets the time scale back to 1 but leaves the raycaster
                // off.
                Time.timeScale = 0.006f;
                LevelManager.THIS.Level.transform.Find("Canvas").GetComponent<GraphicRaycaster>().enabled = false;
            }

            if (Input.GetKeyDown(KeyCode.M)) {
                GameController.instance.continueScript("Alvin_lawyer", "level_result_1");
            }

            if (Input.GetKeyDown(KeyCode.J)) {
                Debug.Log("KeyCode.J");
                ICustomVariableManager variableManager = Naninovel.Engine.GetService<ICustomVariableManager>();
                variableManager.SetVariableValue("win", "false");
                variableManager.SetVariableValue("winRate", "1");
            }

            if (Input.GetKeyDown(KeyCode.K)) {
                Debug.Log("DDDDDDDDDDDDDDDDDDDD ");
                GameController.instance.startSweetSugarGame(1, null, null, null, null, true);
            }
        }
    }
}
