/*
 * Extends the UI Button to swap the system cursor on hover. Entering an interactable button sets
 * the cursor chosen by m_cursorType. Entering a non-interactable button, or leaving any button,
 * sets the normal cursor. Cursor data comes from the CursorsManager singleton the first time each
 * kind is needed and is then cached on this button.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UIButton : Button, IPointerClickHandler, IPointerExitHandler, IPointerEnterHandler
{
    /// <summary>
    /// HOVER and ROTATE have their own cases on enter. Any other value falls back to the NORMAL
    /// cursor.
    /// </summary>
    [SerializeField]
    private CursorsManager.CursorType m_cursorType = CursorsManager.CursorType.HOVER;
    
    [SerializeField]
    private string m_soundGroupName;
    [SerializeField]
    private string m_soundName;

    /// <summary>
    /// These are lazily filled caches; null means that cursor has not been requested yet.
    /// </summary>
    private CursorsManager.CursorData normalCursor;
    private CursorsManager.CursorData hoverCursor;
    private CursorsManager.CursorData rotateCursor;

    public override void OnPointerEnter(PointerEventData eventData)
    {
        base.OnPointerEnter(eventData);
        // Interactability is checked on every enter, so a button disabled since the last hover
        // shows the normal cursor.
        if(IsInteractable())
        {
            switch(m_cursorType)
            {
                case CursorsManager.CursorType.HOVER:
                    if(hoverCursor == null)
                    {
                        hoverCursor = CursorsManager.GetInstance().GetCursorByType(CursorsManager.CursorType.HOVER);

                    }
                    
                    Cursor.SetCursor(hoverCursor.texture, hoverCursor.hotSpot, hoverCursor.cursorMode);

                break;
                case CursorsManager.CursorType.ROTATE:
                    if(rotateCursor == null)
                    {
                        rotateCursor = CursorsManager.GetInstance().GetCursorByType(CursorsManager.CursorType.ROTATE);
                    }
                    Cursor.SetCursor(rotateCursor.texture, rotateCursor.hotSpot, rotateCursor.cursorMode);

                break;
                default:
                    if(normalCursor == null)
                    {
                        normalCursor = CursorsManager.GetInstance().GetCursorByType(CursorsManager.CursorType.NORMAL);
                    }
                    Cursor.SetCursor(normalCursor.texture, normalCursor.hotSpot, normalCursor.cursorMode);

                break;
            }
        }
        else
        {
            // Non-interactable buttons still set the normal cursor explicitly, replacing whatever
            // cursor an earlier hover left.
            if(normalCursor == null)
            {
                normalCursor = CursorsManager.GetInstance().GetCursorByType(CursorsManager.CursorType.NORMAL);
            }
            Cursor.SetCursor(normalCursor.texture, normalCursor.hotSpot, normalCursor.cursorMode);
        }
        
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        base.OnPointerExit(eventData);
        // Leaving restores the normal cursor whatever m_cursorType is.
        if(normalCursor == null)
        {
            normalCursor = CursorsManager.GetInstance().GetCursorByType(CursorsManager.CursorType.NORMAL);
        }
        Cursor.SetCursor(normalCursor.texture, normalCursor.hotSpot, normalCursor.cursorMode);
    }

    public override void OnPointerClick(PointerEventData eventData)
    {
        base.OnPointerClick(eventData);
    }
}
