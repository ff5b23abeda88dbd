/*
 * Tracks the soil held in an excavator shovel and shows it by scaling the soil mesh along its z
 * axis. Update empties the load while the shovel is loaded, tipped, and more than 2 units above
 * Ground-layer terrain, playing particles as it does. In every other case it stops the particles
 * and bakes the last ground it emptied over. FixedUpdate limits the rigidbody's spin to its local
 * x axis.
 */
using UnityEngine;

public class ExcavatorShovel : MonoBehaviour
{
    public float capacity = 0;
    public float maxCapacity = 10f;
    public float emptyingSpeed = 1f;

    public Transform soilTrans;
    public ParticleSystem particleSystem;
    private Ground lastDigTarget;

    public ExcavatorShovel()
    {


    }

    /// <summary>
    /// True only while capacity is below maxCapacity. AddCapacity does not check this itself.
    /// </summary>
    public bool hasCapacity()
    {
        if (capacity < maxCapacity)
            return true;
        return false;
    }

    void OnCollisionEnter(Collision col)
    {
    }

    /// <summary>
    /// Adds 0.2 per call. Capacity can go past maxCapacity, but the mesh scale stops growing at
    /// full size.
    /// </summary>
    public void AddCapacity()
    {
        capacity += 0.2f;
        UpdateCapacityRender();
    }

    private void UpdateCapacityRender()
    {

        // Mathf.Lerp clamps its factor, so the z scale stays between 0 and 1. For example, a
        // capacity of 10.2 out of 10 gives a scale of 1.
        soilTrans.localScale = new Vector3(
            soilTrans.localScale.x,
            soilTrans.localScale.y,
            Mathf.Lerp(0, 1, capacity / maxCapacity));
    }

    /// <summary>
    /// Runs on every frame in which no emptying happens, so Bake is called on each of those frames
    /// while a last target exists.
    /// </summary>
    void StopEmptying()
    {

        if (particleSystem != null && particleSystem.isPlaying)
        {
            particleSystem.Stop();
        }

        if (lastDigTarget != null)
            lastDigTarget.Bake();
    }

    public void Start()
    {
        GetComponent<Rigidbody>().maxAngularVelocity = 1f;
        GetComponent<Rigidbody>().maxDepenetrationVelocity = 1f;
    }

    public void FixedUpdate()
    {
        // Keeps only the angular velocity about the local x axis, converted back to world space.
        var v = transform.InverseTransformDirection(GetComponent<Rigidbody>().angularVelocity);
        v.y = 0;
        v.z = 0;
        GetComponent<Rigidbody>().angularVelocity = transform.TransformDirection(v);
    }

    public void Update()
    {
        int layerMask = 1 << LayerMask.NameToLayer("Ground");



        if(capacity > 0)
        {
            float x = transform.rotation.eulerAngles.x;
            // eulerAngles.x lies between 0 and 360. Values from 200 to 290 correspond to a tilt of
            // -160 to -70 degrees, which counts as tipped over.
            if (x < 290 && x > 200)
            {

                RaycastHit hit;
                if (Physics.Raycast(transform.position, Vector3.down, out hit, float.PositiveInfinity, layerMask))
                {
                    if (hit.distance > 2)
                    {
                        Ground ground = hit.collider.GetComponent<Ground>();
                        if (ground != null)
                        {
                            lastDigTarget = ground;
                            // emptyingSpeed is taken once per frame and is not scaled by
                            // deltaTime. Capacity can drop below zero, for example from 0.5 to
                            // -0.5, and the scale then clamps to 0.
                            capacity -= emptyingSpeed;
                            UpdateCapacityRender();
                            if (particleSystem.isPlaying == false)
                                particleSystem.Play();
                        }
                    }
                    else
                    {
                        StopEmptying();
                    }
                }
            }
            else
            {
                StopEmptying();
            }

        }
        else
        {
            StopEmptying();
        }
    }
}
