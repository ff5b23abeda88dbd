/*
 * At Start, compares the layout group's width with the background image's width once. A wider
 * layout enables the layout group and stretches the image. Otherwise the layout group is disabled
 * and the image keeps its aspect.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIBackgroundCheck : MonoBehaviour {

    public Image backgroundImage;
    public VerticalLayoutGroup layoutGroup;
    public int marginValue;

    private void Start()
    {
        if(layoutGroup.GetComponent<RectTransform>().rect.width > backgroundImage.GetComponent<RectTransform>().rect.width)
        {
            layoutGroup.enabled = true;
            backgroundImage.preserveAspect = false;
        }
        else
        {
            layoutGroup.enabled = false;
            backgroundImage.preserveAspect = true;
        }
    }
}
