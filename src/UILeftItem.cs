/*
 * Drives a left-side list item's Animator from a selected flag. SetStatus writes the flag and the
 * Toggle, then CheckState fires the Pressed trigger when on and the Normal trigger when off. Awake
 * caches the Toggle and Animator that both methods use, so they must not run before it.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Animator))]
public class UILeftItem : MonoBehaviour {

    [Header("Animator settings")]
    public string normalTrigger = "Normal";
    public string highlightedTrigger = "Highlighted";
    public string pressedTrigger = "Pressed";
    public string disabledTrigger = "Disabled";

    private Toggle toggleButton;
    private Animator animator;

    private bool isOn = false;

    void Awake () {
        toggleButton = GetComponent<Toggle>();
        animator = GetComponent<Animator>();
    }
	
    public void ToggleChanged()
    {
    }

    public void SetStatus(bool value)
    {
        toggleButton.isOn = value;
        isOn = value;
        CheckState();
    }

    public void CheckState()
    {
        if(!isOn)
        {
            animator.SetTrigger(normalTrigger);
        }
        else
        {
            animator.SetTrigger(pressedTrigger);
        }
    }
}
