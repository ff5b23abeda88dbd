/*
 * Lets the excavator scoop pass into digging ground. When it meets ground at a steep enough angle
 * while connected, the scoop, its mesh collider, and on collision this object too, move to the
 * ignore-ground layer.
 */
using UnityEngine;

public class ExcavatorShovelEnter : MonoBehaviour
{
    public ExcavatorScoop exc;

    public float minAngle = 120;

    void Awake()
    {
        if (!exc)
            exc = GetComponentInParent<ExcavatorScoop>();
    }

    void OnTriggerEnter(Collider col)
    {
        // Trigger entry checks the scoop's own angle against minAngle.
        if (exc.lastAngle >= minAngle && exc.connected)
            if (col.CompareTag("DiggingGround"))
            {
                exc.gameObject.layer = LayerMask.NameToLayer(exc.ignoreGroundLayerName);
                exc.meshCol.gameObject.layer = LayerMask.NameToLayer(exc.ignoreGroundLayerName);
            }
    }


    void OnCollisionEnter(Collision col)
    {

        // Collision entry checks the angle between the first contact normal and this object's up
        // direction against minAngle.
        if (Vector3.Angle(col.contacts[0].normal, transform.up) < minAngle && exc.connected)
            if (col.collider.CompareTag("DiggingGround"))
            {
                exc.gameObject.layer = LayerMask.NameToLayer(exc.ignoreGroundLayerName);
                exc.meshCol.gameObject.layer = LayerMask.NameToLayer(exc.ignoreGroundLayerName);
                this.gameObject.layer = LayerMask.NameToLayer(exc.ignoreGroundLayerName);
            }
    }
}
