/*
 * Hands a vehicle over to an animation: StartAnimation deactivates it and orbits the camera on
 * cameraPoint, and EndAnimation reactivates it and stops the orbit.
 */
using UnityEngine;

public class StaticVehicleAniamationModel : MonoBehaviour
{
    public Vehicle vehicle;
    public CameraPoint cameraPoint;

    public void StartAnimation()
    {
        vehicle.SetActive(false);
        GameController.getInstance().cameraController.OrbitOnObject(true, cameraPoint.transform);
    }

    public void EndAnimation()
    {
        vehicle.SetActive(true);
        GameController.getInstance().cameraController.OrbitOnObject(false, null);
    }
}
