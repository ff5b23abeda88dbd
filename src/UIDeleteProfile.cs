/*
 * Forwards pointer down, enter and exit on the delete control to the owning UIProfile, which
 * switches its row animator to the delete states.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UIDeleteProfile : MonoBehaviour, IPointerDownHandler, IPointerExitHandler, IPointerEnterHandler
{
    public UIProfile profile;

    public void OnPointerDown(PointerEventData eventData)
    {
        profile.OnDeletePressed();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        profile.OnDeleteEnter();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        profile.OnDeleteExit();
    }
}
