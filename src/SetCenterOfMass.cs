/*
 * Each LateUpdate moves the Rigidbody's centre of mass to newCoM's current position.
 */
using UnityEngine;

public class SetCenterOfMass : MonoBehaviour
{

    public Transform newCoM;

	void LateUpdate ()
    {
        // centerOfMass is local to the body, so the world point is converted first.
        this.GetComponent<Rigidbody>().centerOfMass = transform.InverseTransformPoint(newCoM.position);
	}
}
