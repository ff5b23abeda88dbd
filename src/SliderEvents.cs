/*
 * Sends a named float on the SteeringEvent channel, either from a slider or from two keys. When a
 * joystick transform is set, it is tilted to match the slider value.
 */
using UnityEngine;
using UnityEngine.UI;

public class SliderEvents : MonoBehaviour
{

    public string eventName;
    public string keyPositive;
    public string keyNegative;
	public bool isHorizontal;
    public Transform joy;
    Slider slider;
    public bool clamp01OnEnable;
	public float negativeMultiplier = 1;

    void Awake()
    {
        slider = gameObject.GetComponent<Slider>();
    }

    public void ValueChanged(float val)
    {
        // The slider's current value takes precedence over the passed argument.
        if (slider != null)
        {
            val = slider.value;
        }

		if (val < 0) {
			val *= negativeMultiplier;
		}

        MgEvents<MgEventStringFloat>.instance["SteeringEvent"].Run(eventName, val);

        if (joy != null)
        {
            // Maps −1..1 to 35..−35 degrees about X: 0.5 gives t 0.75 and −17.5 degrees, and
            // values beyond the range stop at the ends.
            joy.localEulerAngles = new Vector3(Mathf.Lerp(35, -35, (val + 1) / 2), 0, 0);
        }
    }

    void OnEnable()
    {
        if (slider != null)
        {
            if (clamp01OnEnable)
            {
                slider.value = Mathf.Clamp01(slider.value);
            }

            // Republishes on enable so listeners get the slider's state at once.
            ValueChanged(slider.value);
        }
    }

    void Update()
    {
        // Key presses send fixed values of 1 or −1, and 0 on release, without negativeMultiplier
        // or joystick tilt.
        if (keyPositive != string.Empty)
        {
            if (Input.GetKeyDown(keyPositive))
            {
                MgEvents<MgEventStringFloat>.instance["SteeringEvent"].Run(eventName, 1f);
            }

            if (Input.GetKeyUp(keyPositive))
            {
                MgEvents<MgEventStringFloat>.instance["SteeringEvent"].Run(eventName, 0f);
            }
        }

        if (keyNegative != string.Empty)
        {
            if (Input.GetKeyDown(keyNegative))
            {
                MgEvents<MgEventStringFloat>.instance["SteeringEvent"].Run(eventName, -1f);
            }

            if (Input.GetKeyUp(keyNegative))
            {
                MgEvents<MgEventStringFloat>.instance["SteeringEvent"].Run(eventName, 0);
            }
        }
    }
}
