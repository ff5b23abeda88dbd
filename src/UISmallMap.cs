/*
 * Minimap that keeps normalMap's render-texture camera above the current vehicle at
 * mapCameraHeight and turned with the vehicle's heading. It rotates the north marker by the same
 * yaw. The "ChangedVehicle" event refreshes which vehicle is followed.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISmallMap : MonoBehaviour
{
    public UIMap normalMap;
    public RectTransform north;

    private Transform playerTransform;
    private Transform renderTextureTransform;
    private MgEventVehicle eventInst;


    private void Awake()
    {
        renderTextureTransform = normalMap.renderTextureCam.GetComponent<Transform>();
    }

    private void OnEnable()
    {
        if (MgEventSystem.instance != null)
        {
            // Subscribes only when the event system exists. Without it, playerTransform is still
            // read once below and never refreshed.
            eventInst = MgEvents<MgEventVehicle>.instance["ChangedVehicle"];
            if (eventInst != null)
                eventInst += OnVehicleChange;
        }

        playerTransform = GameController.getInstance().currentVehicle.GetComponent<Transform>();
        // The orthographic size is reset to 75 on each enable, overriding any zoom the full map
        // left on the shared camera.
        normalMap.renderTextureCam.GetComponent<Camera>().orthographicSize = 75.0f;
    }

    private void OnDisable()
    {
        if (eventInst != null)
            eventInst -= OnVehicleChange;
    }

    void LateUpdate()
    {
        renderTextureTransform.position = new Vector3(playerTransform.position.x, normalMap.mapCameraHeight, playerTransform.position.z);
        // A pitch of 90 looks straight down, and a yaw equal to the vehicle's keeps the map
        // heading-up.
        renderTextureTransform.eulerAngles = new Vector3(90, playerTransform.eulerAngles.y, 0);
        north.eulerAngles = new Vector3(0, 0, playerTransform.eulerAngles.y);
    }

    private void OnVehicleChange(Vehicle newVeh)
    {
        playerTransform = GameController.getInstance().currentVehicle.GetComponent<Transform>();
    }
}
