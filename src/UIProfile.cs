/*
 * One row in the profile list. Build shows the profile's name, save date and coins, and fetches
 * the Animator. Pointer events on the row choose an animator state via SetState, and so do events
 * on its delete control, passed through UIDeleteProfile. The row can make its profile current, or
 * restore or delete it through Profiles and then refresh profilesPanel.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UIProfile : MonoBehaviour, IPointerDownHandler, IPointerExitHandler, IPointerEnterHandler
{
    public Text profileName;
    public Text saveDate;
    public Text coins;
    public Button deleteProfile;
    public Profile profile;
    public UIProfiles profilesPanel;
    public GameObject iCloud;

    private Animator animator;

    /// <summary>
    /// These strings must match trigger parameter names in the Animator, because SetState resets
    /// and sets the triggers by name.
    /// </summary>
    public string normalState = "normal";
    public string highlightedState = "highlighted";
    public string pressedState = "pressed";
    public string deleteHighlightedState = "deleteHighlighted";
    public string deletePressedState = "deletePressed";

    enum ProfileAnimatorState
    {
        NORMAL,
        HIGHLIGHTED,
        PRESSED,
        DELETE_NORMAL,
        DELETE_HIGHLIGHTED,
        DELETE_PRESSED,
    }

    public void Build()
    {
        profileName.text = profile.userName;
        saveDate.text = profile.profileData.saveDate;
        coins.text = profile.profileData.coins.ToString();

        animator = gameObject.GetComponent<Animator>();
        // Build must run before any pointer event, since SetState uses the animator fetched here.
        SetState(ProfileAnimatorState.NORMAL);
    }

    public void SetProfile()
    {
        GameController.getInstance().currentProfile = profile;
    }

    public void RestoreProfile()
    {
        Profiles.GetInstance().RestoreProfile(profile.profileID);
        profilesPanel.RefreshList();
        profilesPanel.restoredPanel.SetActive(true);
    }

    public void DeleteProfile()
    {
        Profiles.GetInstance().DeleteProfile(profile);
        profilesPanel.RefreshList();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        SetState(ProfileAnimatorState.HIGHLIGHTED);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        SetState(ProfileAnimatorState.PRESSED);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        SetState(ProfileAnimatorState.NORMAL);
    }

    public void OnDeleteEnter()
    {
        SetState(ProfileAnimatorState.DELETE_HIGHLIGHTED);
    }

    public void OnDeleteExit()
    {
        // Leaving the delete control returns the row to the highlighted state rather than to
        // normal.
        SetState(ProfileAnimatorState.HIGHLIGHTED);
    }

    public void OnDeletePressed()
    {
        SetState(ProfileAnimatorState.DELETE_PRESSED);
    }

    private void SetState(ProfileAnimatorState state)
    {
        // All triggers are reset first, so a trigger set earlier and not yet consumed cannot fire
        // after the new state. For example, a pending pressed trigger cannot fire after the
        // pointer has left.
        animator.ResetTrigger(normalState);
        animator.ResetTrigger(highlightedState);
        animator.ResetTrigger(pressedState);
        animator.ResetTrigger(deleteHighlightedState);
        animator.ResetTrigger(deletePressedState);

        // DELETE_NORMAL has no case, so passing it only clears the triggers.
        switch (state)
        {
            case ProfileAnimatorState.NORMAL:
                animator.SetTrigger(normalState);
                break;
            case ProfileAnimatorState.HIGHLIGHTED:
                animator.SetTrigger(highlightedState);
                break;
            case ProfileAnimatorState.PRESSED:
                animator.SetTrigger(pressedState);
                break;
            case ProfileAnimatorState.DELETE_HIGHLIGHTED:
                animator.SetTrigger(deleteHighlightedState);
                break;
            case ProfileAnimatorState.DELETE_PRESSED:
                animator.SetTrigger(deletePressedState);
                break;
        }
    }
}
