/*
 * Shows a shared tooltip when the pointer enters this element, first moving it just right of and
 * below this element.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UIDeliveryPlaceMap : MonoBehaviour, IPointerEnterHandler {
    public UIDeliveryPlaceTooltip mapTooltip;
    public GameObject mapPosition;

    public void OnPointerEnter(PointerEventData eventData){
        // The offsets are added to RectTransform.position, which is in world space rather than
        // local space.
        mapTooltip.GetComponent<RectTransform>().position = new Vector3 (gameObject.GetComponent<RectTransform>().position.x + 3f,gameObject.GetComponent<RectTransform>().position.y - 5f,gameObject.GetComponent<RectTransform>().position.z);
        mapTooltip.gameObject.SetActive(true);
    }
}
