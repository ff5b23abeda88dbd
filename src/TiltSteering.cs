/*
 * Turns device tilt into a steering value and sends it every frame on the SteeringEvent channel
 * under eventName.
 */
using UnityEngine;

public class TiltSteering : MonoBehaviour
{

    public float iosMinimumSteerValue;
    public float othersMinimumSteerValue;
    [Range(1f,10f)]
    public float androidSensitivity = 3.0f;
    [Range(1f, 10f)]
    public float iosSensitivity = 8.0f;
    private float steerInput;
    public string eventName = "SteerX";

    void Update()
    {
        // Tilt x times androidSensitivity is clamped to -1..1; values inside the dead zone become
        // 0 and the rest are shifted toward 0 by it, e.g. 0.2 at sensitivity 3 is 0.6, which sends
        // 0.5 with a 0.1 dead zone.
        steerInput = Mathf.Clamp(Input.acceleration.x * androidSensitivity, -1.0f, 1.0f);
        if (Mathf.Abs(steerInput) < othersMinimumSteerValue)
            steerInput = 0;
        else
        {
            steerInput -= (othersMinimumSteerValue * (steerInput > 0 ? 1 : (steerInput < 0 ? -1 : 0)));
        }
        MgEvents<MgEventStringFloat>.instance["SteeringEvent"].Run(eventName, steerInput);
    }

    Quaternion ConvertRotation(Quaternion q)
    {
        return new Quaternion(q.x, q.y, -q.z, -q.w);
    }

    Quaternion GetRotFix()
    {
        // Gives a Z rotation that undoes the screen's orientation, with identity for portrait and
        // for any orientation not listed.
        if (Screen.orientation == ScreenOrientation.Portrait)
            return Quaternion.identity;

        if (Screen.orientation == ScreenOrientation.LandscapeLeft || Screen.orientation == ScreenOrientation.Landscape)
            return Quaternion.Euler(0, 0, -90);
        if (Screen.orientation == ScreenOrientation.LandscapeRight)
            return Quaternion.Euler(0, 0, 90);
        if (Screen.orientation == ScreenOrientation.PortraitUpsideDown)
            return Quaternion.Euler(0, 0, 180);
        return Quaternion.identity;
    }
}
