/*
 * Moves dirt between a roller or loader part and rollable ground. Collisions and trigger entries
 * on ground tagged groundTag latch the BuildingGround's newest rolling task. The next Update rolls
 * that ground when the body moves against its own up axis, adds the returned amount to quantity
 * and clears the latch. Without a latch, a loader tilted less than minDropXAngle from upright
 * feeds its DirtDropper from quantity, and quantity drives the fill mesh through percentage.
 */
using UnityEngine;

public class Roller : MonoBehaviour
{
    public string groundTag = "DiggingGround";

    public MeshFilter mFilter;
    public Bounds bounds;

    private RollingGround lastRollingGround;
    [Header("Jointy")]
    public ConfigurableJoint loaderShovelJoint;
    public ConfigurableJoint shovelRotationJoint;
    public HingeJoint steeringJoint;

    public float maxSteeringAngle = -5;
    public float minSteeringAngle = 5;
    public float steeringSpeed = 0.1f;

    [Header("Mesh wypelnionej ziemi")]
    public MeshMixer groundMesh;
    float percentage;

    public DirtDropper dropper;

    public float minDropXAngle;
    public float minDropZAngle;

    public float dropFactor;
    public bool isLoader;

    public Rigidbody rootRigidbody;

    public float capacity = 0.0f;
    float _quantity = 0.0f;
    public float quantity
    {
        // Writes are ignored unless isLoader; the value is clamped to 0..capacity and the fill
        // ratio pushed to the mesh, e.g. capacity 2 and value 3 store 2 with percentage 1.
        set { if (isLoader) { _quantity = Mathf.Clamp(value, 0, capacity); percentage = _quantity / capacity; UpdateMesh(); } }
        get { return _quantity; }
    }
    void UpdateMesh()
    {
        groundMesh.meshBfactor = percentage;
        groundMesh.quantity = percentage;
    }


    public float dropAngle;
    public float quantityPerDrop;

    void Start()
    {
        if (mFilter == null)
            mFilter = GetComponent<MeshFilter>();
        // Bounds left empty in the inspector fall back to the mesh bounds grown by 10%, e.g.
        // extents of 1 become 1.1.
        if (bounds.size == Vector3.zero)
        {
            bounds = mFilter.sharedMesh.bounds;
            bounds.extents *= 1.1f;
        }
        rootRigidbody = GetComponent<Rigidbody>();
    }
    public Transform trigger;

    void DropDirt()
    {
        if (quantity > 0)
        {
            // The dropper is never asked for more than remains, e.g. 0.3 left with quantityPerDrop
            // 0.5 asks for 0.3; what it reports dropping, times dropFactor, is taken off.
            if (quantity < quantityPerDrop)
                dropper.quantityPerDrop = quantity;
            else
                dropper.quantityPerDrop = quantityPerDrop;

            quantity -= dropper.DoADrop() * dropFactor;
        }
    }

    private Collision lastCollision;
    private Collider lastCollider;
    void Update()
    {

        // && binds tighter than ||, so either a latched mesh-collider collision or a latched
        // mesh-collider trigger enters this branch.
        if (lastCollision != null && lastCollision.collider.GetType() == typeof(MeshCollider) || lastCollider != null && lastCollider.GetType() == typeof(MeshCollider))
        {
            // Rolling only counts while the rigidbody's velocity has a part along its own down
            // axis.
            if (Vector3.Dot(-rootRigidbody.transform.up, rootRigidbody.velocity) > 0)
            {
                // A latched trigger wins over a latched collision and rolls at the trigger
                // transform's position.
                if (lastCollider != null)
                {
                    quantity += lastRollingGround.Roll(trigger.position, lastCollider as MeshCollider, bounds, transform) / dropFactor;
                }
                else
                    quantity += lastRollingGround.Roll(lastCollision.contacts[0].point, lastCollision.collider as MeshCollider, bounds, transform) / dropFactor;
            }
            // Clearing both latches every frame makes the contact callbacks latch again for as
            // long as contact lasts.
            lastCollision = null;
            lastCollider = null;
        }
        else
        {
            lastCollision = null;
            lastCollider = null;
            dropAngle = Vector3.Angle(Vector3.up, transform.up);
            if (isLoader && dropAngle < minDropXAngle)
            {
                DropDirt();
            }
        }
    }

    void OnCollisionStay(Collision col)
    {
        if (col == null || col.collider == null || col.gameObject == null || string.IsNullOrEmpty(groundTag) || !col.gameObject.CompareTag(groundTag))
            return;
        // Unlike the trigger path, this path does not check the ground's unlock state or
        // tmpemporaryLock.
        if (col != null && lastCollision == null)
        {
            build = col.collider.GetComponentInParent<BuildingGround>();
            // The ground's rolling task registered last (the latest one started) is the one rolled.
            if (build != null && build.rollingGround.Count > 0)
            {
                lastRollingGround = build.rollingGround[build.rollingGround.Count - 1];
                lastCollision = col;
            }
        }
    }


    private BuildingGround build;
    void OnTriggerEnter(Collider col)
    {
        if (col != null && col.gameObject.CompareTag(groundTag) && lastCollider == null)
        {
            build = col.GetComponentInParent<BuildingGround>();
            if (build != null && build.IsUnlocked() && !build.tmpemporaryLock && build.rollingGround.Count > 0)
            {
                lastRollingGround = build.rollingGround[build.rollingGround.Count - 1];
                lastCollider = col;
            }
        }
    }

}
