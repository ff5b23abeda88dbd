/*
 * Arrow button that scrolls a ScrollRectTweener horizontally by a quarter of the normalized range
 * on each click.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UIScrollArrow : MonoBehaviour, IPointerClickHandler
{
    public enum UIScrollDirection{LEFT, RIGHT};
    public UIScrollDirection scrollDirection;
    
    public ScrollRectTweener tweener;
    
    public void OnPointerClick (PointerEventData eventData)
    {
        // A left click at or below position 0 does nothing. A right click has no upper check, so
        // 0.9 becomes 1.15.
        if(scrollDirection == UIScrollDirection.LEFT && tweener.GetCurrentPos().x <= 0.0f)
            return;
        
        if(scrollDirection == UIScrollDirection.RIGHT)
            tweener.ScrollHorizontal(tweener.GetCurrentPos().x + 0.25f);
        else
            tweener.ScrollHorizontal(tweener.GetCurrentPos().x - 0.25f);   
    }
}
