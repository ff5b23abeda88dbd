/*
 * Fires the animator trigger named by activeState when the field is selected and the one named by
 * inactiveState when it is deselected.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UIInputField : MonoBehaviour, IDeselectHandler, ISelectHandler{
    public Animator animator;
    public string inactiveState = "inactive";
    public string activeState = "active";

    public void OnDeselect(BaseEventData eventData){
        animator.SetTrigger(inactiveState);
    }

    public void OnSelect(BaseEventData eventData){
        animator.SetTrigger(activeState);
    }
}
