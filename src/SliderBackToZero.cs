/*
 * Lets a slider spring back toward zero after release by shrinking its value each frame until it
 * reaches 0; pressing the slider stops this.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class SliderBackToZero : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{

    bool backActive;
    Slider slider;
    public float spring = 25;

    void Awake()
    {
        slider = gameObject.GetComponent<Slider>();
    }

    void LateUpdate()
    {
        if (backActive)
        {
            // The value drops by spring·dt of itself each frame in unscaled time: value 1, dt 0.02
            // and spring 25 give 0.5, and any negative or near-zero result snaps to 0.
            float t = slider.value - slider.value * Time.unscaledDeltaTime * spring;
            if (t <= 0.0001f)
            {
                t = 0;
            }

            slider.value = t;
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        backActive = false;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        backActive = true;
    }

}
