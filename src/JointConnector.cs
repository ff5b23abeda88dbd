/*
 * Hook that ties a DragableObject to a vehicle with a ConfigurableJoint. Connect takes a free
 * product, or one already on this hook, and builds the joint when none exists. The joint's limit
 * is the hook-to-product distance at that moment, and Connect reports back through the product's
 * connectedVehicle and OnConnect. FixedUpdate pulls the product under the hook and reins it in
 * when the rope overstretches, while Update draws the rope. DisconnectAll reverses these steps and
 * destroys the joint, so the next Connect builds a new one.
 */
using UnityEngine;
using System.Collections;

public class JointConnector : MonoBehaviour
{
	/// <summary>
	/// Set by Connect and cleared by DisconnectAll; DragableObject reads it after Connect to learn
	/// whether the load was taken.
	/// </summary>
	public DragableObject curDragableProduct;
	public ConfigurableJoint joint;
	public Rigidbody parentRigidbody;
	public LineRenderer lRenderer;
	public Transform connectedPoint;
    public ExcavatorScoop scoop;
    public CameraPoint productCamera;

	public Vector3 anchorPosition = new Vector3( 0, 3, 0 );

	public float addLength = 1f;

	public float forceMult = 0.5f;

	private ConnectingVehicle conVehicle;
    private Vehicle vehicle;

    private GameObject releaseHookButton;
    private GameObject releaseToolButton;

    /// <summary>
    /// The rope renderer starts hidden with two vertices, hook and product; conVehicle is set only
    /// when the parent vehicle is a ConnectingVehicle.
    /// </summary>
    private void Awake()
	{
		if ( lRenderer == null )
		{
			lRenderer = GetComponent<LineRenderer>();
		}
		lRenderer.enabled = false;
		lRenderer.SetVertexCount( 2 );
        GetComponent<Rigidbody>().maxDepenetrationVelocity = 0.2f;
        vehicle = GetComponentInParent<Vehicle>();
        if(vehicle is ConnectingVehicle) {
            conVehicle = vehicle as ConnectingVehicle;
        }

        if(productCamera == null) {
            productCamera = GetComponentInChildren<CameraPoint>();
        }
	}
	
	private void Update()
	{
		lRenderer.SetPosition( 0, transform.position );

		if ( curDragableProduct != null )
		{
			lRenderer.SetPosition( 1, connectedPoint.position );
		}
	}

	private void FixedUpdate()
	{
		if ( curDragableProduct )
		{
			// Slack is 15% over the joint limit, so a limit of 4 allows 4.6. Beyond that, the
			// product moves toward a point max below the hook with Lerp factor distOne minus max,
			// clamped to 0..1. An overshoot of 0.3 moves it 30% of the way, and 1 or more places
			// it there.
			float dist = Vector3.Distance(connectedPoint.position, this.transform.position);
			float max = joint.linearLimit.limit * 1.15f;
			if(dist > max) {
				float distOne = Vector3.Distance(curDragableProduct.transform.position, this.transform.position);
				Vector3 to = (this.transform.position) + Vector3.down * max;
				curDragableProduct._rigidbody.MovePosition(Vector3.Lerp(curDragableProduct.transform.position, to, distOne - max));
			}

			// A horizontal velocity change of forceMult times the offset goes to both the product
			// and the connected body; an offset of (2,5,0) with 0.5 gives (1,0,0).
			Vector3 f = Vector3.zero;
			f = transform.position - curDragableProduct.transform.position;
			f.y = 0;
			f *= forceMult;
			curDragableProduct._rigidbody.AddForce( f, ForceMode.VelocityChange );
			joint.connectedBody.AddForce( f, ForceMode.VelocityChange );
		}
	}

	public void Connect( DragableObject p, Rigidbody toConnect, Vector3 offset = new Vector3() )
	{
        // Reads as (free product) or (already on this hook); a ConnectingVehicle must also accept
        // the product, otherwise a notification is sent instead.
        if (p.rc == null && p.connectedVehicle == null || p.rc == this) {
            if (conVehicle == null || conVehicle.SetUpConnection( p )) { // przywiazuje aktualny wagonik do parenta i jest otwarte miejsce to normalnie tworzymy joint, jesli nie, spradzamy czy mozemy stworzyc nowe miejsce
                // Bodies lighter than 2 are raised to 30.
                if (toConnect.mass < 2f) {
                    toConnect.mass = 30f;
                }
                if (scoop != null) { // koparka->lopata ma inicjalizacje warunkow z zewnatrz
                    // Connects only while the scoop holds under 5% of capacity, for example less
                    // than 5 of 100; otherwise curDragableProduct stays as it was and the early
                    // return below skips the rest.
                    if (scoop.curQuantity < scoop.capacity * 0.05f) {
                        connectedPoint = toConnect.transform;

                        p.GetComponent<Rigidbody>().isKinematic = false;

                        // SetupJoint reads connectedPoint, so connectedPoint must be assigned
                        // before it.
                        if (joint == null) {
                            SetupJoint();
                        }

                        joint.connectedBody = toConnect;
                        joint.connectedBody.drag = 1f;
                        joint.connectedBody.angularDrag = 5f;

                        curDragableProduct = p;
                        curDragableProduct._rigidbody.angularDrag = 5f;

                        lRenderer.enabled = true;

                    }
                }
                else {
                    connectedPoint = toConnect.transform;

                    p.GetComponent<Rigidbody>().isKinematic = false;

                    if (joint == null) {
                        SetupJoint();
                    }

                    joint.connectedBody = toConnect;
                    joint.connectedBody.drag = 1f;
                    joint.connectedBody.angularDrag = 5f;

                    curDragableProduct = p;
                    curDragableProduct._rigidbody.angularDrag = 5f;

                    lRenderer.enabled = true;
                }
                if (curDragableProduct != p) return;
                if (productCamera != null) {
                    productCamera.transform.SetParent( curDragableProduct.transform );
                    productCamera.transform.localPosition = Vector3.zero;
                }
                curDragableProduct.connectedVehicle = vehicle;
                curDragableProduct.OnConnect();
            }
            else {
                MGNotifications2.GetInstance().SendNotification( MGNotifications2.NotificationTypes.CAR_PLUS, null, null );
            }
		}
	}

	/// <summary>
	/// Anchors sit at the hook and product origins in world space, and a float.MaxValue spring
	/// makes the distance limit hard.
	/// </summary>
	private void SetupJoint()
	{
		joint = gameObject.AddComponent<ConfigurableJoint>();
		joint.xMotion = ConfigurableJointMotion.Limited;
		joint.yMotion = ConfigurableJointMotion.Limited;
		joint.zMotion = ConfigurableJointMotion.Limited;
		joint.autoConfigureConnectedAnchor = false;
		joint.connectedAnchor = Vector3.zero;
		joint.configuredInWorldSpace = true;
        joint.axis = Vector3.up;
        joint.anchor = Vector3.zero;
        SoftJointLimit limit = joint.linearLimit;
		limit.limit = Vector3.Distance( transform.position, connectedPoint.position );
		joint.linearLimit = limit;
		SoftJointLimitSpring spring = joint.linearLimitSpring;
		spring.spring = float.MaxValue;
		joint.linearLimitSpring = spring;

        if(scoop != null) {
            StartCoroutine( FindIconAnsSwitchCor( true ) );
        }
        MGNotifications2.GetInstance().SendNotification( MGNotifications2.NotificationTypes.CRANE_CARGO_CONNECTED, null, null );
    }

    /// <summary>
    /// Polls each frame until the hook button exists, then shows it and hides the tool button, or
    /// the reverse when on is false.
    /// </summary>
    private IEnumerator FindIconAnsSwitchCor(bool on) {
        while(releaseHookButton == null) {
            releaseHookButton = GameObject.Find( "Canvas/SteeringCotainer/Excavator/Working/ReleaseHookButton/Button" );
            yield return new WaitForEndOfFrame();
        }
        if(releaseToolButton == null) {
            releaseToolButton = GameObject.Find( "Canvas/SteeringCotainer/Excavator/Working/ReleaseToolButton/Button" );
        }
        releaseHookButton.SetActive( on );
        releaseToolButton.SetActive( !on );
    }

    public void DisconnectAll()
	{

		// Calling with no product does nothing.
		if ( curDragableProduct == null )
		{
			return;
		}

        if(curDragableProduct != null) {
            curDragableProduct._rigidbody.WakeUp();
        }
        // OnDisconnect clears the product's rc and vehicle before the ConnectingVehicle resolves
        // the disconnection.
        curDragableProduct.OnDisconnect();

        if(conVehicle != null) {
            conVehicle.ResolveDisconnection(curDragableProduct); 
        }

        connectedPoint = null;

        if(curDragableProduct != null && curDragableProduct._rigidbody != null) {
            curDragableProduct._rigidbody.angularDrag = 0.5f;
            curDragableProduct.connectedVehicle = null;
        }
        curDragableProduct = null;
        // Drag on the connected body goes back to 0 and angular drag to 0.5 before the joint is
        // destroyed.
        if(joint.connectedBody != null) {
            joint.connectedBody.drag = 0f;
            joint.connectedBody.angularDrag = 0.5f;
            joint.connectedBody = parentRigidbody;
        }
        Destroy(joint);
        
		lRenderer.enabled = false;
		lRenderer.SetPosition( 1, transform.position );

        // The product camera returns to the hook's origin.
        if(productCamera != null) {
            productCamera.transform.SetParent( transform );
            productCamera.transform.localPosition = Vector3.zero;
        }

        if (scoop != null) {
            StartCoroutine( FindIconAnsSwitchCor( false ) );
        }
        MGNotifications2.GetInstance().SendNotification( MGNotifications2.NotificationTypes.CRANE_CARGO_DISCONNECTED, null, null );
    }
}
