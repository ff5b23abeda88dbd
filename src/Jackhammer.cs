/*
 * Drives a ground-crushing tool. While the inherited veh field is set, each frame casts a ray down
 * from drillPoint against hitLayerMask. It asks any BulldozingGround that is hit to deform, emits
 * particles where that succeeds, and keeps the work sound playing only while the ray hits
 * something.
 */
using UnityEngine;

public class Jackhammer : Tool
{
    public bool crush;
    public float interval = 0.1f;
    public bool work = true;
    public float crushingSpeed = 0.3f;
    public LayerMask hitLayerMask;
    public ParticleSystem particles;
    public Transform drillPoint;
    public Collider drillCollider;
    public AudioSource workAudio;
    public int particleEmmision = 10;
    private float rayLength = 1.0f;
    public float rayLenghtOffset = 0.1f;

    public float crushRange = 0.5f;

    private BulldozingGround bz;

    protected override void Start()
    {
        base.Start();
        if (drillPoint != null && drillCollider != null)
        {
            // The offset is added here and again in the raycast: with extents.y 0.5 and offset
            // 0.1, the ray reaches 0.7. Without both references the ray is 1.0 + 0.1.
            rayLength = drillCollider.bounds.extents.y + rayLenghtOffset;
        }
    }

    void Update()
    {
        if (veh != null)
        {
            Crush();
        }
    }

    public void Crush()
    {
        RaycastHit hit;
        if (Physics.Raycast(drillPoint.position, -drillPoint.up, out hit, rayLength + rayLenghtOffset, hitLayerMask, QueryTriggerInteraction.Ignore))
        {
            bz = hit.collider.GetComponent<BulldozingGround>();
            if (bz)
            {
                // The collider is passed as a MeshCollider, so any other collider type arrives as
                // null.
                if(bz.Crush(hit.point, hit.collider as MeshCollider, crushRange, crushingSpeed))
                {
                    if(particles != null)
                    {
                        particles.transform.position = hit.point;
                        particles.Emit(particleEmmision);
                    }
                }
            }
            // The sound follows any hit on the mask, including hits on objects without
            // BulldozingGround.
            if (!workAudio.isPlaying)
                workAudio.Play();
        }
        else
        {
            if (workAudio.isPlaying)
                workAudio.Stop();
        }
    }
}
