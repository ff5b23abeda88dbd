/*
 * Links a cement pump vehicle to a concrete mixer while the mixer's outlet trigger overlaps this
 * object. On entry it moves the mixer's CementDropper under targetToDir at a zeroed local pose and
 * points the dropper and the pump at each other. It then switches the mixer to work steering,
 * sends a connection notification and raises the cargo-quantity event. On exit it puts the dropper
 * back under its recorded parent and pose, clears the pump's mixer link and sends a disconnection
 * notification. The saved parent, position and rotations are shared fields, so each exit restores
 * what the latest entry recorded.
 */
using UnityEngine;

public class CementPompActivator : MonoBehaviour {
    public bool changeTargetForCement;
	public GameObject targetToDir;
	public CementDropper dirObject;
	Vector3 oldDirPosition;
    Transform oldDirParent;

    /// <summary>
    /// Local pose of the dropper and of its CementParticles child, kept on entry; exit restores the
    /// dropper rotation and the particle pose from them.
    /// </summary>
    Vector3 tmpDirPosition;
    Quaternion tmpDirRotation;
    Vector3 tmpDirPositionParticle;
    Quaternion tmpDirRotationParticle;

	public Vehicle motherVehicle;

    MgEventVehicleFloat cargoEventInstance;

    void Start()
    {
        motherVehicle = GetComponentInParent<Vehicle>();

        if (MgEventSystem.instance != null)
        {
            // Left null when no event system exists; the trigger code then skips raising the cargo
            // event.
            cargoEventInstance = MgEvents<MgEventVehicleFloat>.instance["ChangedCargoQuantity"];
        }
    }

    void Update()
    {
    }

    private void OnTriggerEnter(Collider col)
    {
        if (col == null)
            return;
        changeTargetForCement = true;
        if (col.CompareTag("CementMixerOut"))
        {
            dirObject = col.gameObject.GetComponentInChildren<CementDropper>();
            if (dirObject == null)
                return;
            dirObject.connectedVehicle = motherVehicle;

            //to remove cement from mother car
            oldDirParent = dirObject.dirParent;
            oldDirPosition = dirObject.dirPosition;
            // The local rotation is read before reparenting, because assigning transform.parent
            // keeps the world pose and so changes localRotation.
            tmpDirRotation = dirObject.gameObject.transform.localRotation;

            dirObject.gameObject.transform.parent = targetToDir.transform;
            tmpDirPosition = dirObject.gameObject.transform.localPosition;

            ConcreteMixer mixer = col.gameObject.GetComponentInParent<ConcreteMixer>();
            // Without a ConcreteMixer above the collider the method ends here: the dropper stays
            // under targetToDir at its kept world pose, linked to this vehicle, and no
            // notification is sent.
            if (mixer == null)
                return;
            //*** ustaw cementownie w pojezdzie matce.
            (motherVehicle as CementPomp).connectedCementMixer = mixer;

            // Zeroing the local pose snaps the dropper onto targetToDir's origin and axes.
            dirObject.gameObject.transform.localPosition = new Vector3(0, 0, 0);
            dirObject.gameObject.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));

            Transform tmpp = dirObject.gameObject.transform.FindChild("CementParticles");
            if (tmpp != null)
            {
                // The particle child's pose is kept so that exit can put it back after it is
                // zeroed here.
                tmpDirPositionParticle = tmpp.localPosition;
                tmpDirRotationParticle = tmpp.localRotation;

                tmpp.localPosition = new Vector3(0, 0, 0);
                tmpp.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
            }

            MGNotifications2.GetInstance().SendNotification(MGNotifications2.NotificationTypes.CEMENT_POMP_CONECTED, null);

            if (mixer != null)
            {
                mixer.ChangeSteeringToWorkMode();
            }

            if (MgEventSystem.instance != null && cargoEventInstance != null)
            {
                // Reports the mixer's cargo percentage on the ChangedCargoQuantity event fetched
                // in Start.
                cargoEventInstance.Run(mixer, mixer.GetCargoPercentage());
            }

        }
    }

    private void OnTriggerExit(Collider col)
    {
        if (col == null)
            return;
        changeTargetForCement = false;
        if (col.CompareTag("CementMixerOut"))
        {
            if (motherVehicle != null && motherVehicle is CementPomp)
            { 
                motherVehicle.GetComponent<CementPomp>().connectedCementMixer = null;
            }

            if (dirObject != null)
            {
                // Parent and local position come from the dropper's recorded dirParent and
                // dirPosition, while the rotation below is the one captured on entry before
                // reparenting.
                dirObject.gameObject.transform.parent = oldDirParent;
                dirObject.gameObject.transform.localPosition = oldDirPosition;

                // The dropper feeds its own vehicle again, back at its own pose on the mixer.
                dirObject.connectedVehicle = dirObject.motherVehicle;
                dirObject.gameObject.transform.localRotation = tmpDirRotation;

                Transform tmpp = dirObject.gameObject.transform.FindChild("CementParticles");
                if (tmpp != null)
                {
                    tmpp.transform.localPosition = tmpDirPositionParticle;
                    tmpp.transform.localRotation = tmpDirRotationParticle;
                }
            }

            // Sent for every exit of a CementMixerOut collider, even when no dropper was linked.
            MGNotifications2.GetInstance().SendNotification(MGNotifications2.NotificationTypes.CEMENT_POMP_DISCONECTED, null);
        }
    }
}
