/*
 * Digs, plows and drops material for an excavator scoop. Trigger contact with digging ground and
 * collisions with building-layer objects feed Dig or Plow. These read the scoop's angle and fill
 * level, change the terrain through the BuildingGround found in the collider's parents, and add to
 * the scoop's curQuantity. Drop later returns material to the ground below dropPoint. The used
 * flag limits digging to one dig per frame and is cleared again in LateUpdate.
 */
using UnityEngine;

public class ExcavatorShovelDig : MonoBehaviour
{

    public ExcavatorScoop exc;

    [Tooltip("Collider lyzki")]
    public MeshCollider mc;
    Rigidbody rig;
    public float radious = 4;
    public Transform digPoint;
    public Transform dropPoint;
    public bool turnsOffCollider;
    public ParticleSystem ps;

    public ExcavatorFinishTrigger trig;

    public AudioClip dropSound;
    AudioSource mAudioSource;



    void Start()
    {
        rig = GetComponent<Rigidbody>();
        mAudioSource = GetComponent<AudioSource>();
        groundLayer = LayerMask.NameToLayer(exc.ignoreGroundLayerName);
        buildinglayer = LayerMask.NameToLayer("Building");
        DiggingGround = "DiggingGround";
    }

    int groundLayer;
    string DiggingGround;
    public bool used;

    float lastAngle;
    float q;
    int buildinglayer;

    void OnTriggerStay(Collider col)
    {
        // The scoop's own layer equals groundLayer only after ExcavatorShovelEnter has switched it
        // to the ignore-ground layer.
        if (col.CompareTag(DiggingGround) && exc.gameObject.layer == groundLayer)
            if (!used && Mathf.Abs(lastAngle - exc.lastAngle) > 0.01f)
                if (exc.lastAngle < digAngle && exc.capacity > exc.curQuantity)
                    Dig(col);
                else
                    Plow(col);
    }

    public float digAngle = 40;

    void OnCollisionEnter(Collision col)
    {
        // Building-layer hits dig on first contact regardless of angle, as long as capacity
        // remains.
        if (!used && col.gameObject.layer == buildinglayer)
            if (exc.capacity > exc.curQuantity)
                Dig(col.collider);
    }

    string WorkingZone = "WorkingZone";

    void LateUpdate()
    {
        // Reset once per frame, after all physics callbacks, so the next frame can dig again.
        used = false;
        if (ps.isPlaying)
            ps.Stop();
    }

    void Dig(Collider col)
    {
        if (!used)
        {
            // Only building-layer colliders outside a WorkingZone, with a BuildingGround somewhere
            // above them, can be dug.
            if (col != null)
                if (!col.CompareTag(WorkingZone))
                    if (col.gameObject.layer == buildinglayer)
                    {
                        lastAngle = exc.lastAngle;
                        var temp = col.gameObject.GetComponentInParent<BuildingGround>();
                        if (temp != null)
                        {
                            used = true;
                            if (turnsOffCollider)
                                mc.enabled = false;
                            if (exc.capacity > exc.curQuantity)
                            {
                                // Dig2 returns the amount removed around digPoint within radious.
                                // Only a positive amount adds load and updates the building id and
                                // product.
                                q = temp.Dig2(digPoint, radious);

                                if (q > 0)
                                {
                                    ps.Emit((int)ps.emissionRate);
                                    exc.curQuantity += q;
                                    if (temp.build != null)
                                        exc.building = temp.build.constructionID;
                                    exc.currentProduct = temp.product;
                                }
                                col = null;
                            }
                            else
                            {
                                trig.Finish();
                            }
                        }
                    }
        }
    }

    public ParticleSystem plowParticles;



    float dirtReceived;
    float tmpRadious;
    public float plowRadious = 1;
    float dropRadious = 5;

    public float particleEmitFactor = 1;

    void Plow(Collider col)
    {
        if (!used)
        {
            if (col != null)
                if (!col.CompareTag(WorkingZone))
                    if (col.gameObject.layer == buildinglayer)
                    {
                        lastAngle = exc.lastAngle;
                        var temp = col.gameObject.GetComponentInParent<BuildingGround>();
                        if (temp != null)
                        {
                            dirtReceived = temp.Plow(digPoint.position, plowRadious);
                            if (dirtReceived > 0.1f)
                                plowParticles.Emit((int)plowParticles.emission.rate.constantMax);
                            // The absolute value is added, so ground removed and ground pushed
                            // both count as load, and the clamp keeps the total from going below
                            // 0.
                            exc.curQuantity = Mathf.Clamp(exc.curQuantity + Mathf.Abs(dirtReceived), 0, float.MaxValue);

                        }
                    }
        }
    }

    public void Drop(float quantity)
    {
        var rh = new RaycastHit();
        // The ray starts one unit below dropPoint and points straight down; with no hit, nothing
        // is dropped.
        if (!Physics.Raycast(new Ray(dropPoint.position + Vector3.down, Vector3.down), out rh))
            return;

        var temp = rh.collider.GetComponentInParent<BuildingGround>();
        if (temp != null)
        {
            // The radius returned by Revers is kept in dropRadious and passed back in on the next
            // drop.
            tmpRadious = temp.Revers(rh.point, digPoint.position, 1, quantity, dropPoint.position.y - 1, dropRadious);

            // A positive radius means the full quantity was placed and is taken from the scoop.
            exc.curQuantity -= tmpRadious > 0 ? quantity : tmpRadious;
            dropRadious = tmpRadious;

            if (mAudioSource != null && dropSound != null)
                mAudioSource.PlayOneShot(dropSound);
        }
    }
}
