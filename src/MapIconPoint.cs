/*
 * Controls one map icon linked to a plot, special building, vehicle, draggable object or other
 * transform. Refresh chooses its material or mesh from type and from ownership data in the
 * GameController profile. Handlers subscribed in OnEnable, and removed in OnDisable, toggle two
 * highlight renderers: currentTargetRend for the tracked project and currentTaskRenderer for the
 * selected target. ShowPulse and HidePulse drive the Animator's IsActive flag, and LateUpdate
 * turns rotator to the player vehicle's heading, or back to zero while the map is open.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MapIconPoint : MonoBehaviour
{
    public enum MapIconType
    {
        STORE,
        PLOT,
        VEHICLE,
        CONTRACT,
        BASE,
        PRODUCT,
        SNAPPABLE,
        OTHER
    }

    public MapIconType type = MapIconType.PLOT;

    public Plot plot;
    public SpecialBuilding specialBuilding;
    public Vehicle vehicle;
    public MainBase mainBase;
    public Place store;
    public Mesh mesh;
    public Mesh iconProduct;
    public Transform other;
    public DragableObject dragableObject;
    public GameObject container;
    public int priority;
    public bool ignoreItem;
    private Transform playerTransform;
    public MeshRenderer icon;
    public GameObject currentTarget;
    public GameObject curretnTask;
    public Material ownedItem;
    public Material availableItem;
    private bool animate = true;
    private float actualScale = 1;
    private int scaleTimer = 1;
    public bool refreshOnStart;
    private Transform vehicleTransform;
    private Transform gameObjectTransform;
    private bool scalling = false;

    /// <summary>
    /// Scale reapplied in Awake and by ResetScale.
    /// </summary>
    private Vector3 newLocalScale = new Vector3(16.1236f, 16.1236f, 16.1236f);
    public RectTransform listItem;

    /// <summary>
    /// Whether this icon is the selected target; it starts true, before any selection arrives.
    /// </summary>
    private bool isCurrentTarget = true;
    public Transform rotator;

    private MeshRenderer currentTaskRenderer;
    public MeshRenderer currentTargetRend;

    /// <summary>
    /// Held so OnDisable unsubscribes from the same event instance it subscribed to.
    /// </summary>
    private MgEventVehicle eventInst;
    public bool enableActive = false;

    public bool mapIsOn = false;

    /// <summary>
    /// Pending TurnAnimatorOff run, kept so a new pulse or hide can cancel it.
    /// </summary>
    private Coroutine turnAnimatorOffRoutine;

    private void Awake()
    {
        // The pulse Animator stays off until ShowPulse.
        GetComponent<Animator>().enabled = false;
        if (refreshOnStart)
        {
            Refresh();
        }

        transform.localScale = newLocalScale;
        if (currentTarget != null)
        {
            currentTargetRend = currentTarget.GetComponent<MeshRenderer>();
        }
        if (curretnTask != null)
        {
            currentTaskRenderer = curretnTask.GetComponent<MeshRenderer>();
        }

        // The tracked construction is compared with plot, or with specialBuilding when plot is
        // null, to decide whether the target marker starts visible.
        OnMapArea clicked;
        if (plot != null)
        {
            clicked = plot;
        }
        else
        {
            clicked = specialBuilding;
        }

        if (currentTargetRend != null)
        {
            if (GameController.getInstance().currentSelectedConsruction != null &&
                GameController.getInstance().currentSelectedConsruction == clicked)
            {
                currentTargetRend.enabled = true;
            }
            else
            {
                currentTargetRend.enabled = false;
            }
        }
    }

    public void ResetScale()
    {
        this.transform.localScale = newLocalScale;
    }

    /// <summary>
    /// Only PLOT, CONTRACT, VEHICLE, PRODUCT and SNAPPABLE change anything; STORE, BASE and OTHER
    /// leave the icon as it is.
    /// </summary>
    public void Refresh()
    {
        switch (type)
        {
            case MapIconType.PLOT:
                bool owned = false;
                PlotData currentPlotData = null;

                // Without a loaded profile ownership is unknown, so the icon keeps its current
                // material.
                if (GameController.getInstance().currentProfile == null)
                {
                    return;
                }
                if (plot != null)
                {
                    // There is no break, so if several entries share plot.plotObj the last one
                    // decides ownership; with no match the icon shows availableItem.
                    for (int i = 0; i < GameController.getInstance().currentProfile.plots.Count; i++)
                    {
                        if (GameController.getInstance().currentProfile.plots[i].plotObject == plot.plotObj)
                        {
                            owned = GameController.getInstance().currentProfile.plots[i].owned;
                            currentPlotData = GameController.getInstance().currentProfile.plots[i];
                        }
                    }


                    if (owned)
                    {
                        icon.material = ownedItem;
                    }
                    else
                    {
                        icon.material = availableItem;
                    }
                }
                break;
            case MapIconType.CONTRACT:
                // specialBuilding must be set for CONTRACT icons, because it is read without a
                // null check.
                if (specialBuilding.owned)
                {
                    icon.material = ownedItem;
                }
                else
                {
                    icon.material = availableItem;
                }
                break;
            case MapIconType.VEHICLE:
                icon.GetComponent<MeshFilter>().mesh = mesh;
                break;
            case MapIconType.PRODUCT:
                icon.GetComponent<MeshFilter>().mesh = mesh;
                // Product and snappable meshes set the icon object to 0.25 local scale.
                icon.transform.localScale = new Vector3(.25f, .25f, .25f);
                break;
            case MapIconType.SNAPPABLE:
                icon.GetComponent<MeshFilter>().mesh = mesh;
                icon.transform.localScale = new Vector3(.25f, .25f, .25f);

                break;
        }

    }

    private void OnEnable()
    {
        EventsManager.OnMapEnableAction += MapIsOn;
        EventsManager.OnSelectedTargetMapIconPoint += OnTargetSelected;
        EventsManager.OnProjectFinished += ProjectFinished;
        UIMapEvents.OnTrackingProjectChange += ProjectChanged;
        enableActive = true;
        // The vehicle-change event is hooked only when MgEventSystem.instance exists.
        if (MgEventSystem.instance != null)
        {
            eventInst = MgEvents<MgEventVehicle>.instance["ChangedVehicle"];
            if (eventInst != null)
            {
                eventInst += VehicleChanged;
            }
        }
        // currentTaskRenderer is used without a check, so curretnTask needs a MeshRenderer; Awake,
        // which runs before OnEnable, fills it in.
        currentTaskRenderer.enabled = false;
        if (currentTargetRend != null)
        {
            currentTargetRend.enabled = false;
        }
        // Applies the current tracked construction right away, since tracking changes are not
        // received while the icon is disabled.
        ProjectChanged(GameController.getInstance().currentSelectedConsruction, true);

        CheckTransform();
    }

    /// <summary>
    /// Shows the target marker only when p is one of this icon's linked objects, and hides it
    /// otherwise.
    /// </summary>
    private void ProjectChanged(OnMapArea p, bool refresh)
    {
        if (p != null && IsPointingAt(p.transform))
        {
            if (currentTargetRend != null)
            {
                currentTargetRend.enabled = true;
            }
        }
        else
        {
            if (currentTargetRend != null)
            {
                currentTargetRend.enabled = false;
            }
        }
    }

    private void OnDisable()
    {
        EventsManager.OnMapEnableAction -= MapIsOn;
        EventsManager.OnSelectedTargetMapIconPoint -= OnTargetSelected;
        EventsManager.OnProjectFinished -= ProjectFinished;
        UIMapEvents.OnTrackingProjectChange -= ProjectChanged;
        enableActive = false;
        if (eventInst != null)
        {
            eventInst -= VehicleChanged;
        }
    }

    /// <summary>
    /// Hides the marker when the finished project is linked to this icon; any other finish leaves
    /// it as it is.
    /// </summary>
    void ProjectFinished(OnMapArea area)
    {
        if (area != null && IsPointingAt(area.transform))
        {
            if (currentTargetRend != null)
            {
                currentTargetRend.enabled = false;
            }
        }
    }

    /// <summary>
    /// True when any linked object is target; an icon with no links matches nothing.
    /// </summary>
    bool IsPointingAt(Transform target)
    {
        if (plot != null && plot.transform == target)
        {
            return true;
        }
        if (specialBuilding != null && specialBuilding.transform == target)
        {
            return true;
        }
        if (dragableObject != null && dragableObject.transform == target)
        {
            return true;
        }
        if (vehicle != null && vehicle.transform == target)
        {
            return true;
        }
        if (other != null && other == target)
        {
            return true;
        }

        return false;
    }

    void OnTargetSelected(Transform target)
    {
        Refresh();

        if (IsPointingAt(target))
        {
            if (!isCurrentTarget)
            {

                isCurrentTarget = true;
                currentTaskRenderer.enabled = true;
            }
        }
        else
        {
            // Also checks the renderer itself, so it is hidden even when isCurrentTarget is
            // already false.
            if ((isCurrentTarget) || currentTaskRenderer.enabled)
            {
                isCurrentTarget = false;
                currentTaskRenderer.enabled = false;
            }
        }
    }

    void VehicleChanged(Vehicle newVeh)
    {
        CheckTransform();
    }

    public void ShowPulse()
    {
        // Cancels a pending TurnAnimatorOff so it cannot switch the Animator off after this pulse
        // starts.
        if (gameObject.activeInHierarchy && turnAnimatorOffRoutine != null)
        {
            StopCoroutine(turnAnimatorOffRoutine);
        }
        turnAnimatorOffRoutine = null;
        Animator animator = GetComponent<Animator>();
        if (animator != null)
        {
            animator.enabled = true;
            animator.SetBool("IsActive", true);
        }
    }

    public void HidePulse()
    {
        if (GetComponent<Animator>() != null)
        {
            GetComponent<Animator>().SetBool("IsActive", false);
        }
        // Coroutines cannot start on an inactive GameObject, so in that case the Animator is left
        // enabled with IsActive false.
        if (gameObject.activeInHierarchy)
        {
            if (turnAnimatorOffRoutine != null)
            {
                StopCoroutine(turnAnimatorOffRoutine);
            }
            turnAnimatorOffRoutine = StartCoroutine(TurnAnimatorOff());
        }
    }

    /// <summary>
    /// Disables the Animator one second after IsActive went false, letting it keep running for that
    /// time.
    /// </summary>
    IEnumerator TurnAnimatorOff()
    {
        yield return new WaitForSeconds(1);
        if (GetComponent<Animator>() != null)
        {
            GetComponent<Animator>().enabled = false;
        }
    }

    /// <summary>
    /// Keeps the previous player transform when no vehicle is current.
    /// </summary>
    private void CheckTransform()
    {
        if (GameController.getInstance().currentVehicle != null)
        {
            playerTransform = GameController.getInstance().currentVehicle.GetComponent<Transform>();
        }
    }

    void LateUpdate()
    {
        if (animate)
        {
            if (playerTransform == null)
            {
                return;
            }
            if (mapIsOn)
            {
                if (rotator.eulerAngles.y != 0)
                {
                    rotator.eulerAngles = new Vector3(0, 0, 0);
                }
            }
            else
            {
                // Uses the 2D distance between the VectorUtils.xz values of rotator and player;
                // beyond 200 the rotator keeps its last heading.
                float distance = Vector2.Distance(VectorUtils.xz(rotator.position), VectorUtils.xz(playerTransform.position));
                if (distance < 200)
                {
                    // Writes only when the difference is more than 1 degree: 90 vs 90.5 is skipped
                    // and 90 vs 92 sets 92. 359 vs 0.5 counts as 358.5 and is also written.
                    if (Mathf.Abs(rotator.eulerAngles.y - playerTransform.eulerAngles.y) > 1)
                    {
                        rotator.eulerAngles = new Vector3(0, playerTransform.eulerAngles.y, 0);
                    }
                }
            }
        }
        else if (rotator.eulerAngles.y != 0)
        {
            rotator.eulerAngles = new Vector3(0, 0, 0);
        }
    }

    /// <summary>
    /// Handler for OnMapEnableAction; LateUpdate reads the flag each frame.
    /// </summary>
    public void MapIsOn(bool b)
    {
        mapIsOn = b;
    }
}
