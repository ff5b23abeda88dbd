/*
 * Shows the assigned tooltip object while the pointer is over this element and hides it again when
 * the pointer leaves.
 */
using UnityEngine;
using UnityEngine.EventSystems;


public class UIToolTipActivator : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {
	public GameObject tooltip;

	public void OnPointerEnter(PointerEventData eventData) {
		tooltip.SetActive(true);
	}
	public void OnPointerExit(PointerEventData eventData) {
		tooltip.SetActive(false);
	}
}
