/*
 * List entry for the map holding a name label, an icon and its paired marker; clicks do nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UIMapItem : MonoBehaviour, IPointerClickHandler
{
    [Header("Data")]
    public RectTransform itemMapObject;
    [Header("Fields")]
    public Text itemName;
    public Image itemIcon;

    public void OnPointerClick(PointerEventData eventData)
    {

    }


}
