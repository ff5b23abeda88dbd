/*
 * A tooltip panel that starts hidden and hides itself again whenever the pointer leaves it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UIDeliveryPlaceTooltip : MonoBehaviour, IPointerExitHandler
{
    public GameObject mapTooltip;
    public GameObject mapPosition;

    void Awake()
    {
        gameObject.SetActive(false);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        gameObject.SetActive(false);
    }
}
