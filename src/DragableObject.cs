/*
 * Makes a physics object that a JointConnector hook can pick up, and keeps a second body,
 * toConnect, following it. Awake caches the parent Rigidbody, toConnect's local origin and each
 * child collider's parent. It may also spawn a map icon and pick eight rope points from a mesh.
 * When the object touches a free JointConnector trigger, it asks the connector to connect; if the
 * connector took it, the object stores it in rc and runs OnConnect, and Disconnect with
 * OnDisconnect undo that. While unhooked, Update copies the parent body's velocities onto
 * toConnect, and LateUpdate pulls toConnect back whenever it drifts more than 5 units.
 */
using UnityEngine;
using System.Collections.Generic;

public class DragableObject : MonoBehaviour
{
    public enum BaseAxes { XY, XZ }

    /// <summary>
    /// Body passed to JointConnector.Connect as the joint's connected body; its local position at
    /// Awake is the origin that LateUpdate restores it to.
    /// </summary>
    [SerializeField]
    protected Rigidbody toConnect;
    public Projector projector;
    /// <summary>
    /// Hook holding this object, null while free; OnTriggerEnter sets it only after the connector
    /// accepted the load, and OnDisconnect clears it.
    /// </summary>
    public JointConnector rc;
    public Rigidbody _rigidbody;
    public bool used;
    public LineRendererConnector lineConnector;
    /// <summary>
    /// JointConnector.Connect sets this to the hook's parent Vehicle; while it is non-null,
    /// triggers start no new connection, and at Awake it decides whether the line renderer is
    /// shown.
    /// </summary>
    public Vehicle connectedVehicle;

    public Mesh iconMesh;
    private MapIconPoint productMapPoint;
    private Transform mapPointGO;
    public Transform mapIcon;


    public BaseAxes baseAxes;
    public Vector2 packingSize;
    /// <summary>
    /// Awake replaces any serialized array with eight zero entries, one per bounding-box corner,
    /// which FindBestLineConnectionPoints fills in this object's local space.
    /// </summary>
    [Tooltip("Miejsca do ktorych przyczepiaja sie liny flatbeda")]
    public Vector3[] lineConnectionPoints;
    public Mesh lineConnectionReferenceMesh;
    public Transform linePointsRotationRef;

    /// <summary>
    /// Applied to toConnect only when positive and below the parent body's mass: 20 with a parent
    /// of 100 sets toConnect to 20, while a parent of 10 leaves it unchanged.
    /// </summary>
    public float toConnectMassOverride = 20f;
    private Vector3 toconnectOrigin;

    private List<Collider> colliders;
    /// <summary>
    /// Original parent of each child collider, recorded in Awake so ResetColliderParent can undo
    /// ChangeColliderParent.
    /// </summary>
    private Dictionary<Collider, Transform> defaultColliderParents;

    private bool fblcp;

    public Rigidbody ToConnect
    {
        get
        {
            return toConnect;
        }
    }

    protected virtual void Awake()
    {
        lineConnectionPoints = new Vector3[8];
        // With no reference mesh set, the first child MeshFilter supplies both the mesh and the
        // transform its vertices are mapped through.
        if(lineConnectionReferenceMesh == null) {
            MeshFilter mf = GetComponentInChildren<MeshFilter>();
            if(mf != null) {
                lineConnectionReferenceMesh = mf.sharedMesh;
                linePointsRotationRef = mf.transform;
            }            
        }
        // Without a rotation reference the eight points stay at the zero vector.
        if(linePointsRotationRef != null) {
            FindBestLineConnectionPoints();            
        }

        projector = GetComponentInChildren<Projector>();
		if (projector != null)
		{
			projector.enabled = false;
		}
        _rigidbody = GetComponentInParent<Rigidbody>();
        _rigidbody.maxDepenetrationVelocity = 1f;

        if (lineConnector != null)
		{
            lineConnector.SwitchRenderer(connectedVehicle != null);
		}

        // The icon copy is parented here at 25x scale, 25 units up; LateUpdate overrides its world
        // height each frame and OnDestroy removes it.
        if(mapIcon != null) {
            mapPointGO = Instantiate( mapIcon );
            mapPointGO.transform.parent = transform;
            mapPointGO.localScale = new Vector3( 25, 25, 25 );
            mapPointGO.localPosition = new Vector3( 0, 25, 0 );

            MapIconPoint mapPointComponent = mapPointGO.GetComponent<MapIconPoint>();
            if(mapPointComponent != null) {
                InitMark(mapPointComponent);
                mapPointComponent.Refresh();
            }
        }

        if (toConnectMassOverride > 0 && toConnectMassOverride < _rigidbody.mass) {
			toConnect.mass = toConnectMassOverride;
		}

        // LateUpdate measures drift against this value and restores it through this transform's
        // TransformPoint.
        toconnectOrigin = toConnect.transform.localPosition;
        colliders = new List<Collider>( GetComponentsInChildren<Collider>() );
        defaultColliderParents = new Dictionary<Collider, Transform>();

        // Filled after the collider list so that every listed collider has a key for
        // ResetColliderParent.
        for(int i = 0; i < colliders.Count; ++i) {
            defaultColliderParents.Add(colliders[i], colliders[i].transform.parent);
        }
    }

    protected virtual void InitMark(MapIconPoint mapPoint) {
        if(mapPoint != null) {
            mapPoint.dragableObject = this;
            mapPoint.mesh = iconMesh;
            productMapPoint = mapPoint;
        }
    }

    private void LateUpdate() {
        // A local position of (0,6,0) against an origin of (0,0,0) is 6 units away, so toConnect
        // is moved back to the origin's world position with MovePosition.
        if(Vector3.Distance(toConnect.transform.localPosition, toconnectOrigin) > 5f) {
            toConnect.MovePosition( transform.TransformPoint( toconnectOrigin ) );
        }
        if (mapPointGO != null) {
            var p = transform.position;
            // When a main base exists, the icon sits 25 above the base, so each such icon shares
            // one height; otherwise it sits 25 above this object.
            if(GameController.getInstance().mainBase != null)
                p.y = GameController.getInstance().mainBase.transform.position.y + 25;
            else
                p.y += 25;
            mapPointGO.position = p;
        }
    }

    private void OnDestroy() {
        if(mapPointGO != null) {
            Destroy( mapPointGO.gameObject );
        }
    }

    private void OnTriggerEnter( Collider other )
	{
		if ( other != null )
		{
            // Killzone contact zeroes both velocities and lifts the object to 2 units above the
            // main base, keeping its x and z.
            if(other.CompareTag("Killzone")) {
                _rigidbody.velocity = Vector3.zero;
                _rigidbody.angularVelocity = Vector3.zero;
                Vector3 p = transform.position;
                p.y = GameController.getInstance().mainBase.transform.position.y + 2;
                transform.position = p;
            }

			// Only a free object, with no hook and no vehicle, tries to connect, and only to a
			// connector not already carrying a product.
			if ( rc == null && connectedVehicle == null )
			{
				JointConnector otherRC = other.GetComponent<JointConnector>();
				if ( otherRC != null && otherRC.curDragableProduct == null )
				{
                    if(otherRC.scoop != null) {
                        if(otherRC.scoop.curQuantity < otherRC.scoop.capacity * 0.05f && otherRC.scoop.connected) { // przyczepiamy sie do lyzki tylko jak jest pusta i jest polaczona z wieksza czescia koparki
                            otherRC.Connect( this, toConnect );
                            // rc is assigned after Connect, so Connect still sees it as null and
                            // passes its free-load check; it is kept only when the hook took the load.
                            if (otherRC.curDragableProduct == this) {
                                rc = otherRC;
                                OnConnect();
                            }
                        }
                    }
                    else {
                        // Connect can still refuse, for example when a ConnectingVehicle rejects
                        // the product, so rc is set only after checking curDragableProduct.
                        otherRC.Connect( this, toConnect );
                        if (otherRC.curDragableProduct == this) {
                            rc = otherRC;
                            OnConnect();
                        }
                    }	
				}
			}
		}
	}

	/// <summary>
	/// Squared speeds are compared, not vectors: 4.0 against 3.8 triggers a copy, 4.0 against 3.95
	/// does not, and equal speeds in different directions are left alone.
	/// </summary>
	protected virtual void Update()
	{
		if ( rc != null )
		{
            if ( projector != null )
			{
				projector.transform.LookAt( transform.position - Vector3.up );
			}
		}
		else
		{
            if(!toConnect.IsSleeping()) { 
                if(Mathf.Abs( toConnect.velocity.sqrMagnitude - _rigidbody.velocity.sqrMagnitude ) > 0.1f) {
                    toConnect.velocity = _rigidbody.velocity;
                }
                if(Mathf.Abs( toConnect.angularVelocity.sqrMagnitude - _rigidbody.angularVelocity.sqrMagnitude ) > 0.1f) {
                    toConnect.angularVelocity = _rigidbody.angularVelocity;
                }
            }
        }
    }

    /// <summary>
    /// Only releases the hook; OnDisconnect then runs from JointConnector.DisconnectAll, which
    /// clears rc.
    /// </summary>
    public void Disconnect()
	{
		if ( rc != null )
		{
			rc.DisconnectAll();
		}
		used = false;
	}

    /// <summary>
    /// A transport value of true leaves the line renderer as it is; the projector turns on only
    /// while a hook holds the object.
    /// </summary>
    public virtual void OnConnect(bool transport = false) {
        if (projector != null && rc != null) {
            projector.enabled = true;
        }

        if (lineConnector != null && !transport) {
            lineConnector.SwitchRenderer(true);
        }
    }

	public virtual void OnDisconnect()
	{
		rc = null;
        connectedVehicle = null;
        if (lineConnector != null)
		{
            lineConnector.SwitchRenderer(false);
		}

        if ( projector != null )
        {
            projector.enabled = false;
        }
    }

    public float GetPackingSizeX()
    {
        return packingSize.x * transform.localScale.x;
    }

    public float GetPackingSizeY()
    {
        return packingSize.y * transform.localScale.x;
    }

    /// <summary>
    /// Retries every 0.5 seconds through Invoke until a reference mesh exists.
    /// </summary>
    public void FindBestLineConnectionPoints()
    {
        if (lineConnectionReferenceMesh == null)
        {
            Invoke("FindBestLineConnectionPoints", 0.5f);
            return;
        }

        // For each of the eight corners of the mesh bounds, the nearest vertex wins, with the
        // first one kept on ties because of the strict <. It is converted from the reference
        // transform's space into this object's local space. With no vertices, the point keeps its
        // previous value.
        Vector3[] mp = lineConnectionReferenceMesh.vertices;
        Vector3[] lc = new Vector3[8];                          // wierzcholki prostopadloscianu w ktory jest wpisany produkt

        Bounds mb = lineConnectionReferenceMesh.bounds;         // bounding box ogolny
        // Corner order is max, min, then the six mixed-sign corners; lineConnectionPoints uses the
        // same indices.
        lc[0] = mb.max;
        lc[1] = mb.min;
        lc[2] = new Vector3(-mb.extents.x, mb.extents.y, mb.extents.z) + mb.center;
        lc[3] = new Vector3(mb.extents.x, -mb.extents.y, mb.extents.z) + mb.center;
        lc[4] = new Vector3(mb.extents.x, mb.extents.y, -mb.extents.z) + mb.center;
        lc[5] = new Vector3(-mb.extents.x, mb.extents.y, -mb.extents.z) + mb.center;
        lc[6] = new Vector3(mb.extents.x, -mb.extents.y, -mb.extents.z) + mb.center;
        lc[7] = new Vector3(-mb.extents.x, -mb.extents.y, mb.extents.z) + mb.center;


        float dist = 0f;
        for (int a = 0; a < lc.Length; a++) {
            dist = float.MaxValue;
            for (int i = 0; i < mp.Length; i++)  {
                if (Vector3.Distance(mp[i], lc[a]) < dist) {
                    dist = Vector3.Distance(mp[i], lc[a]);
                    lineConnectionPoints[a] = transform.InverseTransformPoint(linePointsRotationRef.TransformPoint(mp[i]));
                }        
            }
        }
    }

    /// <summary>
    /// Null entries in the collider list are skipped.
    /// </summary>
    public void EnableColliders(bool newState) {
        if(colliders != null) { 
            for(int i = 0; i < colliders.Count; ++i) {
                if(colliders[i] != null) {
                    colliders[i].enabled = newState;
                }
            }
        }
    }

    public void ChangeColliderParent(Transform newParent) {
        if(colliders != null) {
            for(int i = 0; i < colliders.Count; ++i) {
                if(colliders[i] != null) {
                    colliders[i].transform.SetParent( newParent );
                }
            }
        }
    }

    /// <summary>
    /// Needs Awake to have run, because colliders and defaultColliderParents are built there; each
    /// collider returns to the parent recorded then.
    /// </summary>
    public void ResetColliderParent() {
        for(int i = 0; i < colliders.Count; ++i) {
            colliders[i].transform.SetParent( defaultColliderParents[colliders[i]] );
        }
    }
}
