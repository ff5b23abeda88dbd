/*
 * Snaps the object onto the Ground layer at Start by casting a ray straight down up to 20 units.
 * If nothing is hit, the position is left unchanged.
 */
using UnityEngine;
using RayFire;

public class MoveToGround : MonoBehaviour {

	void Start () {
		Move(transform.position);
	}

    public void Move(Vector3 position)
    {
        Collider[] cols = this.GetComponentsInChildren<Collider>();
        RaycastHit hit;
        int mask = 1 << LayerMask.NameToLayer("Ground");
        if(Physics.Raycast(position, Vector3.down, out hit, 20, mask, QueryTriggerInteraction.Ignore))
        {
            transform.position = hit.point;
        }
    }
}
