/*
 * Loads the GameHUD scene additively on start, then flags the HUD as loaded and initializes
 * GameController.
 */
using UnityEngine;

public class HudLoader  : MonoBehaviour
{
    private void Start()
    {
        Application.LoadLevelAdditive("GameHUD");
        GameController.getInstance().isGUILoaded = true;
        GameController.getInstance().Init();
    }
}
