/*
 * Tracks how much ground a loader's bucket holds, filling it from ground under a raycast hit and
 * emptying it by dropping. Loader calls Roll with its hit. While the loader's velocity has a
 * component along the tool's local down, each RollingGround of the BuildingGround behind the hit
 * collider removes material, which is added to quantity. quantity clamps to capacity, updates the
 * fill mesh and raises ChangedCargoQuantity, but only for a tool marked isLoader. While the angle
 * between world up and the tool's up is below minDropXAngle, DropDirt hands amounts to the dropper
 * and subtracts what it drops.
 */
using UnityEngine;

public class RollingTool : MonoBehaviour
{
    private RollingGround lastRollingGround;

    public MeshFilter mFilter;
    public Bounds bounds;
    public string groundTag = "DiggingGround";
    [Header("Mesh wypelnionej ziemi")]
    public MeshMixer groundMesh;

    private float percentage;

    public DirtDropper dropper;
    public float minDropXAngle;
    public float minDropZAngle;
    public float dropFactor;
    public bool isLoader;
    public float minDistanceFromGround = 0.3f;

    public CapsuleCollider mainCol;
    private float _quantity = 0;
    public Loader loader;
    public Rigidbody rootRigidbody;
    public Transform trigger;

    public float capacity = 0;
    public float quantity
    {
        get
        {
            return _quantity;
        }
        set
        {
            // Without isLoader, the assignment is ignored.
            if (isLoader)
            {
                _quantity = Mathf.Clamp(value, 0, capacity);
                // With capacity 10, a value of 12 gives _quantity 10 and percentage 1.
                percentage = _quantity / capacity;
                UpdateMesh();
                if (cargoQuantityChanged != null)
                {
                    cargoQuantityChanged.Run(loader, percentage);
                }
            }
        }
    }
    private MgEventVehicleFloat cargoQuantityChanged;

    private void UpdateMesh()
    {
        groundMesh.meshBfactor = percentage;
        groundMesh.quantity = percentage;
    }

    void Start()
    {
        if (MgEventSystem.instance != null)
        {
            cargoQuantityChanged = MgEvents<MgEventVehicleFloat>.instance["ChangedCargoQuantity"];
        }
        if (mFilter == null)
        {
            mFilter = GetComponent<MeshFilter>();
        }
        // Zero-size bounds are replaced by the mesh bounds with extents enlarged by 10%; these
        // bounds are handed to RollingGround.Roll.
        if (bounds.size == Vector3.zero)
        {
            bounds = mFilter.sharedMesh.bounds;
            bounds.extents = bounds.extents * 1.1f;
        }
        if (rootRigidbody == null)
        {
            rootRigidbody = GetComponent<Rigidbody>();
        }
        if(loader == null)
        {
            loader = GetComponentInParent<Loader>();
        }
    }
    public ParticleSystem particles;
    public float dropAngle;
    public float quantityPerDrop;

    private void DropDirt()
    {
        if (quantity > 0)
        {
            // Each drop asks for at most quantityPerDrop and never more than what is left.
            if (quantity < quantityPerDrop)
            {
                dropper.quantityPerDrop = quantity;
            }
            else
            {
                dropper.quantityPerDrop = quantityPerDrop;
            }
            // The dropper's reported amount is scaled up by dropFactor here, while Roll scales
            // collected amounts down by it. With dropFactor 4, 2 units taken from ground add 0.5,
            // and a reported drop of 0.5 removes 2.
            float q = dropper.DoADrop() * dropFactor;
            if (q > 0)
            {
                quantity = Mathf.Clamp(quantity - q, 0, capacity);
                if (particles != null && !particles.isPlaying)
                {
                    particles.Play();
                }
            }
            else
            {
                if (particles != null && particles.isPlaying)
                    particles.Stop();
            }
        }
        else
        {
            if (particles != null && particles.isPlaying)
                particles.Stop();
        }
    }

    void Update()
    {
        dropAngle = Vector3.Angle(Vector3.up, transform.up);
        if (isLoader && dropAngle < minDropXAngle)
            {
                DropDirt();
            }
            else
            {
                if (particles != null && particles.isPlaying)
                    particles.Stop();
            }
        
    }

    public void Roll(RaycastHit rh)
    {
        // Positive when the loader moves along the tool's local down axis.
        float fm = Vector3.Dot(-rootRigidbody.transform.up, loader._rigidbody.velocity);
        if (fm > 0)
        {
            if (rh.collider != null)
            {
                // The BuildingGround lookup is redone only when the hit collider differs from the
                // last one stored.
                if (lastCollider != rh.collider)
                {
                    build = rh.collider.GetComponentInParent<BuildingGround>();
                }
                if (build != null)
                {
                    if (build.rollingGround != null && build.rollingGround.Count > 0)
                    {
                        for (int i = 0; i < build.rollingGround.Count; i++)
                        {
                            if (build.rollingGround[i] != null)
                            {
                                float q = build.rollingGround[i].Roll(rh.point, rh.collider as MeshCollider, bounds, this.transform)/dropFactor;
                                if (q > 0)
                                {
                                    lastRollingGround = build.rollingGround[i];
                                    quantity = quantity + q;
                                }
                            }
                        }
                        lastCollider = rh.collider;
                    }
                }
                // Roll also runs the tilt check, so a frame in which Loader calls Roll can drop
                // twice, here and in Update.
                dropAngle = Vector3.Angle(Vector3.up, transform.up);
                if (isLoader && dropAngle < minDropXAngle)
                {
                    DropDirt();
                }


            }
        }

    }

    Collision lastCollision;
    Collider lastCollider;
    public int collidionCount = 0;
    private BuildingGround build;



    private void FixedUpdate()
    {
        // Reset before each physics step and incremented in each OnCollisionStay, so after the
        // step it holds that step's contact callbacks, which Loader reads.
        collidionCount = 0;
    }

    void OnCollisionStay(Collision col)
    {
        collidionCount++;
    }
}
