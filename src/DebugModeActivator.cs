/*
 * Backs a debug panel: DebugMode shows or hides the buttons container, and each button handler
 * forwards to the GameController, the TutorialManager or the concrete mixer vehicles in the scene.
 */
using UnityEngine;

public class DebugModeActivator : MonoBehaviour {

    public GameObject buttons;
    private GameObject[] cementMixers;
    private bool active;

	// Use this for initialization
	void Awake () {
        // Hides the buttons at load so the panel starts closed and matches active being false.
        buttons.SetActive(false);
    }

    public void DebugMode() {
        if (!active) {
            active = true;
            buttons.SetActive(true);
        } else {
            active = false;
            buttons.SetActive(false);
        }
    }

    public void SkipTask() {
        // Skipping needs a selected construction; with none, the press does nothing.
        if (GameController.getInstance().currentSelectedConsruction != null) {
            GameController.getInstance().currentSelectedConsruction.building.SkipTask(true);
        }
    }

    public void AddMoney() {
        GameController.getInstance().DebugMode();
    }

    public void RestartTutorial() {
        // Resets the index before triggering so the tutorial sequence restarts from its first
        // step.
        TutorialManager.GetInstance().currentTutorial = 0;
        TutorialManager.GetInstance().TriggerTutorial(0, false, false);
    }

    public void NextTutorial() {
        TutorialManager.GetInstance().TriggerTutorial(TutorialManager.GetInstance().currentTutorial, false, false);
    }

    public void Panic() {
        
    }

    public void SaveGame() {
        GameController.getInstance().SaveGame();
    }

    public void AddCement() {
        // Searches by tag on each press; only tagged objects that carry a ConcreteMixer get
        // cement.
        cementMixers = GameObject.FindGameObjectsWithTag("OurVehicle");

        if (cementMixers != null) {
            foreach (GameObject obj in cementMixers) {
                if (obj.GetComponent<ConcreteMixer>() != null) {
                    obj.GetComponent<ConcreteMixer>().AddCementDebugMode();
                }
            }
        }
    }
}
