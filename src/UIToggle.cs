/*
 * A toggle that changes the mouse cursor while it is hovered, according to its configured cursor
 * type, and restores the normal cursor when the pointer leaves. It also plays the shared button
 * sound on click. Each cursor is fetched from CursorsManager the first time it is needed and then
 * cached in its own field.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UIToggle : Toggle, IPointerClickHandler {
	[SerializeField]
	CursorsManager.CursorType m_cursorType = CursorsManager.CursorType.HOVER;
	[SerializeField]
	string m_soundGroupName;
	[SerializeField]
	string m_soundName;

	CursorsManager.CursorData normalCursor;
	CursorsManager.CursorData hoverCursor;
	CursorsManager.CursorData rotateCursor;

	public override void OnPointerEnter(PointerEventData eventData) {
		base.OnPointerEnter(eventData);
		switch(m_cursorType) {
			case CursorsManager.CursorType.HOVER:
				if(hoverCursor == null) {
					hoverCursor = CursorsManager.GetInstance().GetCursorByType(CursorsManager.CursorType.HOVER);
				}
				Cursor.SetCursor(hoverCursor.texture, hoverCursor.hotSpot, hoverCursor.cursorMode);
				break;
			case CursorsManager.CursorType.ROTATE:
				if(rotateCursor == null) {
					rotateCursor = CursorsManager.GetInstance().GetCursorByType(CursorsManager.CursorType.ROTATE);
				}
				Cursor.SetCursor(rotateCursor.texture, rotateCursor.hotSpot, rotateCursor.cursorMode);
				break;
			// Covers NORMAL and any other cursor type.
			default:
				if(normalCursor == null) {
					normalCursor = CursorsManager.GetInstance().GetCursorByType(CursorsManager.CursorType.NORMAL);
				}
				Cursor.SetCursor(normalCursor.texture, normalCursor.hotSpot, normalCursor.cursorMode);
				break;
		}
	}

	public override void OnPointerExit(PointerEventData eventData) {
		base.OnPointerExit(eventData);
		// Exit always restores the normal cursor, regardless of m_cursorType.
		if(normalCursor == null) {
			normalCursor = CursorsManager.GetInstance().GetCursorByType(CursorsManager.CursorType.NORMAL);
		}
		Cursor.SetCursor(normalCursor.texture, normalCursor.hotSpot, normalCursor.cursorMode);
	}

	public override void OnPointerClick(PointerEventData eventData) {
		base.OnPointerClick(eventData);
		AudioManager.GetInstance().PlayButtonSound();
	}
}
