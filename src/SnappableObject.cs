/*
 * Makes a draggable rigidbody snap onto target GameObjects supplied by a parent SnappableTarget.
 * OnConnect asks that task for matching targets and calls ConnectObject(true), which reveals them
 * with their colliders off. While the object is active, Update finds the nearest target, raises
 * drag, turns the object toward it and flags a snap once it is close and aligned. OnDisconnect
 * then finalises the snap through ConnectObject(false) and task.SnappedObject, or clears the
 * targets. SetUp builds the rigidbody, joint and trigger collider the rest relies on.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent (typeof (Rigidbody))]
public class SnappableObject : DragableObject {

    [Header ("SnappableObject")]
    public List<GameObject> targetPostions;
    public GameObject snappedTarget;
    
    public float minDistToSnap = 0.5f;
    public float minRotationToSnap = 0.5f;
    public float minDistToRotate = 8f;
    public bool isActive = false;
    public bool canFinish = false;
	public SnappableTarget task;
    public Material greenTransparentMat;
    private Material previousMat;

    public MeshFilter matchReference;

    public Vector3 eulerAngleVelocity = new Vector3(0, 1, 0);
    public ParticleSystem sparkles;
    public int queue;
    protected float dist;
    protected float currAngle;
    public Vector3 CoMOffset = Vector3.zero;
    private Vector3 startCOM ;
    
    private bool canSnapp = false;

    public bool showGizmos = false;
    

    /// <summary>
    /// A mass of exactly 1, the Rigidbody default, is replaced with 150 for this body and 30 for
    /// the connected body; any other mass is kept.
    /// </summary>
    protected override void Awake() {
        base.Awake();
        if (_rigidbody != null) {
            if (_rigidbody.mass == 1.0f) {
                _rigidbody.mass = 150;
            }
        }
        if (toConnect != null) {
            if (toConnect.mass == 1.0f) {
                toConnect.mass = 30;
            }
        }
    }

	void Start () {
		// The original centre of mass is stored before CoMOffset is added, because the addition
		// changes it in place.
		startCOM = _rigidbody.centerOfMass;
        task = GetComponentInParent<SnappableTarget>();
		_rigidbody.centerOfMass += CoMOffset; 
        lineConnector = GetComponentInChildren<LineRendererConnector>();
        if(lineConnector != null) {
            lineConnector.SwitchRenderer(false);
        }
    }

    protected override void InitMark(MapIconPoint mapPoint) {
        if (mapPoint != null) {
            base.InitMark(mapPoint);
            mapPoint.type = MapIconPoint.MapIconType.SNAPPABLE;
        }
    }
    
    protected override void Update () {
        base.Update();
        
        float tempMinDist = minDistToRotate;
        Vector3 snappedCOs = Vector3.zero;
        int index = 0;
        // Drag goes back to 1 every frame and is raised to 3 below only while a target is within
        // minDistToRotate.
        if (_rigidbody.drag != 1.0f) {
            _rigidbody.drag = 1;
        }

        // tempMinDist starts at minDistToRotate, so a target counts only if it is strictly closer.
        // If none is, index stays 0 and no rotation happens.
        if (isActive && targetPostions != null) {
            for (int i = 0; i < targetPostions.Count; i++) {
                dist = Vector3.Distance(targetPostions[i].transform.position, transform.position);
                if (dist < tempMinDist) {
                    tempMinDist = dist;
                    index = i;
                }
            }

            if (tempMinDist < minDistToRotate) {
                _rigidbody.drag = 3;
                if (minRotationToSnap < 360) {
                   
                    // currAngle is a field, so when this block is skipped, the snap test below
                    // reuses the angle from an earlier frame.
                    currAngle = Quaternion.Angle(targetPostions[index].transform.rotation, transform.rotation);
                    
                    if ( currAngle< 3){
                        transform.rotation =  targetPostions[index].transform.rotation;
                    }
                    else{
                        // The lerp factor grows as the distance shrinks. With minDistToRotate 8
                        // and a distance of 2 it is deltaTime times 4, about 0.067 at 60 fps.
                        // Below 3 degrees the rotation is copied exactly instead.
                        transform.rotation = Quaternion.Lerp(transform.rotation, targetPostions[index].transform.rotation, Time.deltaTime  * minDistToRotate / tempMinDist);
                    }                    
                }
            }


            // The thresholds give hysteresis. With minDistToSnap 0.5, a snap starts below 0.475
            // and ends only above 0.525, so the state does not flicker at the edge.
            if (tempMinDist < (minDistToSnap * 0.95f) && currAngle <minRotationToSnap) {
                if (snappedTarget != targetPostions[index]) {
                    if (canSnapp) {
                        // This runs before snappedTarget is reassigned, so the highlight is
                        // removed from the old target rather than the new one.
                        CantSnappAnymore();
                    }
                    snappedTarget = targetPostions[index];
                    

                    if (!canSnapp) {
                        CanSnapp();

                        // The notification is sent only on a change from no snap to a snap, not
                        // when moving from one target to another.
                        MGNotifications2.GetInstance().SendNotification
                        (
                            MGNotifications2.NotificationTypes.CRANE_CARGO_IS_READY_DISCONNECT,
                            null,
                            null
                        );
                        
                    }
                }

            }
            else if (canSnapp && (tempMinDist > (minDistToSnap * 1.05f) || snappedTarget != targetPostions[index])){
                // The highlight is also dropped when another target becomes the nearest, so the
                // next frame can snap to that one.
                CantSnappAnymore();
                snappedTarget = null;                

            }

        }
    }

    void CanSnapp() {
        // snappedTarget is read here, so callers must set it before calling.
        task.HighlightTarget(true, snappedTarget);
        canSnapp = true;
    }

    void CantSnappAnymore() {
        task.HighlightTarget(false, snappedTarget);
        canSnapp = false;
    }


    public void ConnectObject(bool activate) {
        isActive = activate;
        if (activate) {
            task.SwitchRenderer(false);
            for (int i = 0; i < targetPostions.Count; i++) {
                targetPostions[i].SetActive(true);
				task.SelectTarget(true , targetPostions[i]);
				// Every collider under each revealed target is switched off, so the targets give
				// no physical contact while the object is placed.
				Collider[] collider  = targetPostions[i].GetComponentsInChildren<Collider>();
				foreach (Collider c in collider)
					c.enabled = false;
            }
        }
        else {
            task.SwitchRenderer(true);
            for (int i = 0; i < targetPostions.Count; i++) {
				// Only the snapped target becomes solid and stays active; every other target is
				// deselected.
				if (targetPostions [i] == snappedTarget) {
					Collider[] collider = targetPostions [i].GetComponentsInChildren<Collider> ();
					foreach (Collider c in collider)
						c.enabled = true;
					targetPostions [i].SetActive (true);

					task.ChangeTargetMaterial(false , targetPostions[i]);
				}
				else {
					task.SelectTarget(false , targetPostions[i]);
				}
            }

            if (rc != null)
                rc.DisconnectAll();
            rc = null;
            // The dragged object deactivates itself once the snap is final.
            gameObject.SetActive(false);
        }
        if(lineConnector != null) {
            lineConnector.SwitchRenderer(!activate);
        }
    }

	public override void OnConnect(bool transport = false)
	{
        if (lineConnector == null)
            lineConnector = GetComponentInChildren<LineRendererConnector>();
        
        // During transport, only the base behaviour runs, and the targets are not looked up.
        if (transport){
            base.OnConnect(transport);
            return;
        }
        
        if(lineConnector != null){
            lineConnector.SwitchRenderer(true);            
        }
		// Targets are requested only when the list is empty. OnDisconnect clears the list, so each
		// new grab asks the task again.
		if (targetPostions == null || targetPostions.Count == 0)
        {
            if(task == null)
                return;
            targetPostions = task.FindMatchingTargets(this);
		    if(targetPostions != null && targetPostions.Count > 0) {
				used = true;
				ConnectObject (true);
				this.GetComponent<Rigidbody>().isKinematic = false;
			}
        }
	}

    public override void OnDisconnect() {
        
        if(lineConnector != null)
            lineConnector.SwitchRenderer(false);            

        if (canSnapp)
		{
			// canSnapp is cleared before ConnectObject(false), and snappedTarget is still set when
			// task.SnappedObject receives it.
			canSnapp = false;
			ConnectObject (false);
            task.SnappedObject(this , snappedTarget);
        }
        else
        {
            if (isActive && targetPostions != null)
            {
                for (int i = 0; i < targetPostions.Count; i++)
                {
					if (snappedTarget == targetPostions [i]) {
						task.ChangeTargetMaterial(false , targetPostions[i]);
					}
                }
				task.SelectAll(false);
                // The cleared list makes the next OnConnect call FindMatchingTargets again.
                targetPostions.Clear();
            }
            rc = null;
        }
        isActive = false;
    }

    public void Sparkle() {
        if(sparkles != null) {
            sparkles.Play();
        }
    }
    public void EndSparkling() {
        if(sparkles != null) {
            sparkles.Stop();
        }
    }

    #region setUp
    public void SetUp() {
        Rigidbody[] rb = GetComponentsInChildren<Rigidbody>(false);
        _rigidbody = GetComponent<Rigidbody>();
        if (_rigidbody == null) {
            _rigidbody =  gameObject.AddComponent<Rigidbody>();
        }
        // The first rigidbody found that is not this object's own becomes toConnect. If none
        // exists, a child named ToConnect is created with a new rigidbody.
        for (int i = 0; i < rb.Length ; i++) {
            if(rb[i] != _rigidbody) {
                toConnect = rb[i];
                break;
            }
        }
        if(toConnect == null) {
            GameObject holder = new GameObject();
            holder.transform.parent =  transform;
            holder.transform.localPosition = Vector3.zero;
            holder.name = "ToConnect";
            toConnect = holder.AddComponent<Rigidbody>();
        }

        if(toConnect.GetComponent<ConfigurableJoint>() == null) {
            toConnect.gameObject.AddComponent<ConfigurableJoint>();
        }
        // All three linear axes are locked, so toConnect moves with this body but may still
        // rotate.
        toConnect.GetComponent<ConfigurableJoint>().connectedBody = _rigidbody;
        toConnect.GetComponent<ConfigurableJoint>().xMotion = ConfigurableJointMotion.Locked;
        toConnect.GetComponent<ConfigurableJoint>().yMotion = ConfigurableJointMotion.Locked;
        toConnect.GetComponent<ConfigurableJoint>().zMotion = ConfigurableJointMotion.Locked;

       
        matchReference = GetComponentInChildren<MeshFilter>();
        BoxCollider box = GetComponent<BoxCollider>();
		// If a box collider exists but is not a trigger, it is kept and a second box is added as
		// the trigger.
		if(box == null || !box.isTrigger) {
			box =  gameObject.AddComponent<BoxCollider>();
			box.isTrigger = true;
			// Extents are half sizes, so multiplying by 3 makes the trigger 1.5 times the mesh
			// bounds. A mesh 2 units wide gets a box 3 units wide.
			box.size = matchReference.sharedMesh.bounds.extents * 3.0f;
			box.center = matchReference.sharedMesh.bounds.center;
		}
        gameObject.layer = LayerMask.NameToLayer("Building");    
    }
    #endregion

}
