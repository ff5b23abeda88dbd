/*
 * Hides its own game object as soon as the pointer leaves it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UiToolTip : MonoBehaviour, IPointerExitHandler {
	public RectTransform touchable;

	public void OnPointerExit(PointerEventData eventData) {
		gameObject.SetActive(false);
	}
}
