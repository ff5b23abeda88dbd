/*
 * Horizontal layout in which children with zero preferred width share the width left over by the
 * others equally, while the rest keep their preferred width. The vertical axis uses the standard
 * child placement.
 */
using UnityEngine;
using UnityEngine.UI;

public class StretchedHorizontalLayoutGroup : UnityEngine.UI.HorizontalLayoutGroup
{

    protected StretchedHorizontalLayoutGroup() { }
    public override void CalculateLayoutInputHorizontal()
    {
        base.CalculateLayoutInputHorizontal();
        CalcAlongAxis(0, false);

    }

    public override void CalculateLayoutInputVertical()
    {

        CalcAlongAxis(1, false);
    }

    public override void SetLayoutHorizontal()
    {
        StrechChildrenAlongAxis(0, false);
    }

    public override void SetLayoutVertical()
    {
        SetChildrenAlongAxis(1, false);
    }

    protected void StrechChildrenAlongAxis(int axis, bool isVertical)
    {


        // Example: width 300 with preferred widths 100, 0 and 0 gives sum 100, so each zero-width
        // child gets (300 − 100) / 2 = 100; the leftover is the rect width minus that sum, with
        // padding and spacing not taken out.
        float width = rectTransform.rect.size[axis];

        float pos = (axis == 0 ? padding.left : padding.top);
        float sum = 0;
        int countNot = 0;
        for (int i = 0; i < rectChildren.Count; i++)
        {
            RectTransform child = rectChildren[i];
            float childSize = LayoutUtility.GetPreferredSize(child, axis);
            if (childSize > 0)
            {
                countNot++;
                sum += childSize;
            }
        }

        for (int i = 0; i < rectChildren.Count; i++)
        {
            RectTransform child = rectChildren[i];
            float childSize = LayoutUtility.GetPreferredSize(child, axis);
            if (childSize == 0)
            {
                // Reached only when some child has zero preferred size, so the divisor is then at
                // least 1.
                childSize = (width - sum) / (rectChildren.Count - countNot);
            }

            SetChildAlongAxis(child, axis, pos, childSize);
            pos += childSize + spacing;
        }
    }

}
