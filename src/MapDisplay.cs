/*
 * Turns pointer input on a RawImage that displays the map's texture into UIMap commands. A click
 * is converted to texture pixel coordinates and passed to SelectItem. The first pointer pressed is
 * tracked from down to up through touched and pointerID: dragging it with one finger pans the
 * camera. While a second touch exists, drags of the other pointer zoom according to the change in
 * their distance from the tracked pointer's last position.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using HeavyMachinery.Utils;

public class MapDisplay : MonoBehaviour, IPointerDownHandler, IPointerClickHandler, IDragHandler, IPointerUpHandler {
    public UIMap UIMap;

    private Vector2 origin;
    private Vector2 direction;
    private bool touched;
    private int pointerID;

    private Vector2 firstPos;
    public float zoomSensitivity = 3f;
    public float zoomSpeed = 20f;
    private float prevDist;
    private float dist;

    private Texture renderTexture;

    void Awake() {
        // The texture size is read here once; GetLocalCursor divides by it, so the RawImage needs
        // a texture at Awake.
        renderTexture = GetComponent<RawImage>().texture;
    }

    public void OnPointerClick(PointerEventData eventData) {
        var localPosition = GetLocalCursor(eventData);

        UIMap.SelectItem(localPosition);
    }

    public void OnPointerDown(PointerEventData data) {
        // Only the first pointer down is captured, and later pointers are ignored for tracking
        // until that one is released.
        if (!touched) {
            touched = true;
            pointerID = data.pointerId;
            origin = data.position;
        }
    }

    private Vector2 GetLocalCursor(PointerEventData dat)
    {
        Vector2 pos;
        RectTransform rect = GetComponent<RectTransform>();

        
        Vector2 screenp = new Vector2(dat.position.x, dat.position.y);
        if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(rect, screenp,
                                                                     dat.pressEventCamera, out pos))
        {
          // A point that cannot be mapped into the rectangle yields zero, which SelectItem then
          // receives.
          return Vector2.zero;
        }

        // local 0 is on center of transform
        int posX = (int)pos.x + (int)(rect.rect.width / 2);
        // downlooking camera, so "height" on map is same as width
        int posY = (int)pos.y + (int)(rect.rect.width / 2);

        float pixelUWidth = rect.rect.width / renderTexture.width;
        float pixelUHeight = rect.rect.height / renderTexture.height;

        // Both axes use the width ratio; for example, with a rect 400 wide and a texture 800 wide
        // the ratio is 0.5, so local (50, -100) shifts to (250, 100) and returns (500, 200).
        return new Vector2(posX / pixelUWidth, posY / pixelUWidth);
    }

    public void OnDrag(PointerEventData data) {
        if (data.pointerId == pointerID) {
            //One finger 
            if (Input.touchCount > 1) {
                // With two touches down, the tracked pointer only updates the anchor from which
                // the other pointer's distance is measured.
                firstPos = data.position;
            }
            else {
                UIMap.MoveCamera(data.delta);
                // Resetting to -1 makes the first two-finger sample after a pan set a baseline
                // without zooming.
                prevDist = -1;
            }
        }    
        //Two fingers
        else if (Input.touchCount > 1) {

            dist = Vector2.Distance(firstPos, data.position);

            // Zoom happens only when the distance changes by more than zoomSensitivity; with
            // zoomSpeed 20, pinching from 100 to 80 calls Zoom(16), and spreading from 80 to 100
            // calls Zoom(-16).
            if (prevDist != -1 && Mathf.Abs(prevDist - dist) > zoomSensitivity) {
                if (prevDist > dist) UIMap.Zoom(zoomSpeed * (dist / prevDist));
                else UIMap.Zoom(-zoomSpeed * ((dist != 0) ? (prevDist / dist) : 1));
            }            
            prevDist = dist;
        }        
    }

    public void OnPointerUp(PointerEventData data) {
        // Only the tracked pointer's release clears touched, which lets the next press be
        // captured.
        if (data.pointerId == pointerID) {
            direction = Vector2.zero;
            touched = false;
        }
    }
}
