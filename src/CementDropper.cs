/*
 * Pours cement onto the ground under a vehicle-mounted nozzle while the nozzle is inside a trigger
 * tagged ConcreteFoundation. The trigger callbacks keep isOnConstructionSite current, and DoADrop
 * acts only while it is set. DoADrop casts a ray downward, looks for a CementParentGround on the
 * hit collider or its parents, and passes the hit to Drop. Drop asks that ground how much cement
 * it took. A looping sound starts muted on enable and stops on disable.
 */
using UnityEngine;

public class CementDropper : MonoBehaviour
{
    public float maxDistFromHeap = 0.05f;
    public float radious = 1;

    public CementParentGround ground;
    public IResourceContainer container;

    public AudioSource cementSound;

    public bool isDropping = false;
    public Building build;
    public bool isOnConstructionSite = false;
    public Vehicle motherVehicle;

    /// <summary>
    /// Holds the result of the last Revers call and is kept between drops; a value of -1 from
    /// Revers means the drop is reported as 0.
    /// </summary>
    float usedAmount = 0;

    private float heightOffset = .05f;
    private string ConcreteFoundation = "ConcreteFoundation";

    public LayerMask targetLayer;


    public ParticleSystem particles;

    public Product product;

    public bool changeTargetForCement = false;

    public Vector3 dirPosition;
    public Transform dirParent;

    public GameObject mySelf;

    public Vehicle connectedVehicle;
        
    void Start()
    {
        motherVehicle = GetComponentInParent<Vehicle>();
        connectedVehicle = motherVehicle;
        particles = GetComponentInChildren<ParticleSystem>();
        dirPosition = transform.localPosition;
        dirParent = transform.parent;
    }

    void OnTriggerEnter(Collider col)
    {
        if (col.CompareTag(ConcreteFoundation))
        {
            isOnConstructionSite = true;
        }
    }

    void OnTriggerExit(Collider col)
    {
        if (col.CompareTag(ConcreteFoundation))
        {
            isOnConstructionSite = false;
        }
    }

    void OnEnable()
    {
        if (cementSound)
        {
            // The sound starts silent and looping so it can run for as long as the component is
            // enabled; OnDisable stops it.
            cementSound.volume = 0;
            cementSound.pitch = 1;
            cementSound.loop = true;
            cementSound.Play();
        }
    }


    void OnDisable()
    {
        if (cementSound)
        {
            cementSound.Stop();
        }
    }
    
    private void Update()
    {
        // Clearing only the x Euler angle removes pitch every frame, so the downward ray in
        // DoADrop does not tilt forward or back with the vehicle.
        Vector3 rotation = transform.rotation.eulerAngles;
        rotation.x = 0;
        transform.rotation = Quaternion.Euler(rotation);
    }

    public float DoADrop(float cementQuantity)
    {
         if(isOnConstructionSite){
            RaycastHit hitInfo = new RaycastHit();
            Debug.DrawRay(transform.position, transform.up * -10, Color.blue, 0.2f);
            // The ray goes up to 5000 units along -transform.up and hits only targetLayer; the
            // debug ray drawn above it is only 10 units long.
            if (Physics.Raycast(transform.position, transform.up * -1, out hitInfo, 5000, targetLayer))
            {
                ground = hitInfo.collider.GetComponentInParent<CementParentGround>();

                if (ground != null)
                {
                    return Drop(hitInfo, cementQuantity);
                }
                
            }
         }

         return 0;
    }
    
    float Drop(RaycastHit hitInfo, float cementQuantity)
    {
        // -1 is passed when the carrier is not a CargoVehicle; otherwise its current cargo is
        // passed as the available amount.
        float availCargoSpace = -1;
        if(motherVehicle != null && motherVehicle is CargoVehicle)
        {
            availCargoSpace = (motherVehicle as CargoVehicle).cargo;
        }
        if (usedAmount == -1)
        {
            // radious is passed by reference, so Revers can change the radius that later drops
            // use.
            usedAmount = ground.Revers(hitInfo.point, transform.position + Vector3.down * heightOffset, cementQuantity, ref radious, hitInfo.collider, availCargoSpace);
        }
        else
        {
            if (ground != null)
            {
                usedAmount = ground.Revers(hitInfo.point, transform.position + Vector3.down * heightOffset, cementQuantity, ref radious, hitInfo.collider, availCargoSpace);
            }
        }

        // A result of -1 from Revers is returned as 0 used. For example, a result of 2.5 is
        // returned as 2.5, and -1 is returned as 0.
        if (usedAmount == -1)
        {
            return 0;
        }
        return usedAmount;
    }

}
