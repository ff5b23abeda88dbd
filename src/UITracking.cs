/*
 * Brings the given panel to the front and makes only the button with the same index
 * non-interactable, so buttons[i] pairs with panels[i]. A transform that is not in panels changes
 * nothing.
 */
using UnityEngine;

public class UITracking : MonoBehaviour {
	public Transform[] panels;
	public UIButton[] buttons;

	public void SetActive(Transform t) {
        for (int i = 0; i < panels.Length; i++) {
            if (panels[i] == t) {
                t.SetAsLastSibling();
                for (int j = 0; j < buttons.Length; j++) {
                    buttons[j].interactable = j != i;
                }
            }
        }
    }

}
