/*
 * Zooms a ScrollRect's content between a fitted minimum and maxScale from the Scroll input axis,
 * and keeps the content covering the viewport. Recalculate fits the minimum, clamps the scale,
 * applies it and then re-aligns the content. Zoom repeats the clamp and scale for each input step.
 * Alignment compares two pairs of corner transforms, so those markers must sit at the content and
 * viewport corners.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(ScrollRect))]
public class ScrollRectZoom : MonoBehaviour
{
    public RectTransform toCompare;
    public Transform contentUpRight;
    public Transform contentDownLeft;
    public Transform scrollRectUpRight;
    public Transform scrollRectDownLeft;
    public Transform objectToScale;
    private float minScale = 1;
    public float currentScale = 1.0f;
    public float maxScale = 1.0f;
    public float zoomSpeed = 0.1f;
    public float factor = 1.0f;
    public int framesPerZoomRefresh = 1;

    void OnEnable()
    {
        Recalculate();
    }

    void Update()
    {
        // framesPerZoomRefresh must be at least 1 because the integer modulo throws on zero; a
        // value of 3 polls input on every third frame.
        if (Time.frameCount % framesPerZoomRefresh == 0)
        {
            Zoom(MGInputManager.GetInstance().GetAxis("Scroll") * zoomSpeed);
        }
    }

    public void Recalculate()
    {
        var widthProportion = GetComponent<ScrollRect>().content.GetSize().x;
        var heightProportion = GetComponent<ScrollRect>().content.GetSize().y;

        var scaleW = toCompare.GetSize().x / widthProportion;
        var scaleH = toCompare.GetSize().y / heightProportion;
        // Uses the larger ratio so the content fills toCompare on both axes: toCompare 800x600
        // over 2048x2048 content gives 0.39 and 0.29, so minScale is 0.39 times factor.
        minScale = (scaleW < scaleH ? scaleH : scaleW) * factor;
        keepCurrentScaleAtBounds();
        scale();
        SetCorrectPosition();
    }

    void scale()
    {
        // Reparenting with world position kept makes the content scale about objectToScale's
        // pivot, then returns it to its parent at the new world scale.
        var originalParent = GetComponent<ScrollRect>().content.parent;
        GetComponent<ScrollRect>().content.SetParent(objectToScale);
        objectToScale.localScale = Vector3.one * currentScale;
        GetComponent<ScrollRect>().content.SetParent(originalParent);
    }

    void keepCurrentScaleAtBounds()
    {
        // A value at or above maxScale always ends at maxScale, even if minScale is larger.
        if (currentScale >= maxScale)
            currentScale = maxScale;
        else if (currentScale <= minScale)
            currentScale = minScale;
    }

    public void LookAt(Transform p)
    {
        if (this.enabled)
        {
            if (p.IsChildOf(GetComponent<ScrollRect>().content))
            {

                // Shifts the content by the offset between p and this object, so p lands on this
                // object's position before the edges are corrected.
                GetComponent<ScrollRect>().content.position = GetComponent<ScrollRect>().content.position - (p.position - transform.position);
                SetCorrectPosition();
            }
        }
    }

    void SetCorrectPosition()
    {
        float left = 0;

        // Each negative left or down, and each positive right or top, is a gap the content leaves
        // inside the viewport: viewport left at 0 and content left at 10 gives left -10, moving
        // the content 10 units left.
        if (scrollRectDownLeft.position.x < contentDownLeft.position.x)
        {
            left = scrollRectDownLeft.position.x - contentDownLeft.position.x;
        }
        float right = 0;

        if (scrollRectUpRight.position.x > contentUpRight.position.x)
        {
            right = scrollRectUpRight.position.x - contentUpRight.position.x;
        }
        float down = 0;

        if (scrollRectDownLeft.position.y < contentDownLeft.position.y)
        {
            down = scrollRectDownLeft.position.y - contentDownLeft.position.y;
        }
        float top = 0;

        if (scrollRectUpRight.position.y > contentUpRight.position.y)
        {
            top = scrollRectUpRight.position.y - contentUpRight.position.y;
        }

        GetComponent<ScrollRect>().content.position = GetComponent<ScrollRect>().content.position + new Vector3(left + right, down + top, 0);
    }

    void Zoom(float increment)
    {
        var oldScale = currentScale;
        currentScale += increment;
        keepCurrentScaleAtBounds();
        if (currentScale != oldScale)
        {
            scale();

            // Re-alignment runs only when the scale shrank; a larger scale keeps the current
            // position.
            if (oldScale > currentScale)
            {
                SetCorrectPosition();
            }
        }
    }
}
