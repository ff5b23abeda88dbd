/*
 * Counts vehicles inside this object's box trigger zones by tracking colliders that enter and
 * leave on the vehicle layers and mapping each to its parent Vehicle. The count property uses that
 * set directly, but with two or more boxes, or with nothing tracked, it asks GameController for a
 * box check and reports only 0 or 1. RefreshCollisions rebuilds both sets from overlap queries
 * instead of trigger events.
 */
using UnityEngine;
using System.Collections.Generic;

public class VehicleCounter : MonoBehaviour
{
    private List<BoxCollider> colliders;
	public HashSet<Vehicle> vehicles;
	public List<Collider> allColliders;

	public bool overrideMask;
	public LayerMask vehiclesMask;

	/// <summary>
	/// Creates vehicles and colliders lazily if read before Awake. With tracked vehicles and fewer
	/// than two boxes it returns their number; otherwise it returns 1 when any box is reported
	/// occupied by CheckBox and 0 when none is.
	/// </summary>
	public int count
	{
        get
        {
            if (vehicles == null)
            {
                vehicles = new HashSet<Vehicle>();
                colliders = new List<BoxCollider>(GetComponentsInChildren<BoxCollider>());
            }
            if (vehicles.Count != 0 && colliders.Count < 2)
                return vehicles.Count;
            return CheckCollisions() ? 0 : 1;
        }
	}

	private void Awake()
	{
        if (colliders == null)
        {
            colliders = new List<BoxCollider>(GetComponentsInChildren<BoxCollider>());
        }
		if (vehicles == null)
		{
			vehicles = new HashSet<Vehicle> ();
		}
		// Unless overrideMask is set, the mask from the inspector is replaced by the global
		// vehicles mask.
		if(!overrideMask)
			vehiclesMask = GameController.getInstance().vehiclesMask;
	}

	private void OnTriggerEnter(Collider col)
	{
		// For example, layer 8 gives 1 << 8 = 256, and the collider counts only if that bit is set
		// in vehiclesMask.
		int layerMask = 1<< col.gameObject.layer;
		if((vehiclesMask.value & layerMask) == layerMask )
		{
			allColliders.Add(col);
			// The HashSet keeps one entry per vehicle even when several of its colliders enter.
			vehicles.Add(col.gameObject.GetComponentInParent<Vehicle>());
		}
	}

	private void OnTriggerExit(Collider col)
	{
		int layerMask = 1<< col.gameObject.layer;
		if((vehiclesMask.value & layerMask) == layerMask ){
			allColliders.Remove(col);
			Vehicle v = col.gameObject.GetComponentInParent<Vehicle>();
			// A vehicle with several colliders stays counted until the last collider belonging to
			// it leaves.
			if (!allColliders.Exists(c => c != null && c.GetComponentInParent<Vehicle>() == v))
				vehicles.Remove(v);
		}
	}

    /// <summary>
    /// Returns false as soon as one box is reported occupied and true when all are clear; the count
    /// property inverts this.
    /// </summary>
    private bool CheckCollisions()
    {
        for (int i = 0; i < colliders.Count; i++)
        {
            Vector3 center = colliders[i].transform.TransformPoint(colliders[i].center);
            Vector3 halfExtents = colliders[i].transform.lossyScale;
            halfExtents = new Vector3(colliders[i].size.x * halfExtents.x, colliders[i].size.y * halfExtents.y, colliders[i].size.z * halfExtents.z);
            halfExtents = halfExtents / 2;
            var res = GameController.getInstance().CheckBox(colliders[i].transform);
            if (res)
            {
                return false;
            }
        }
        return true;
    }
    
    /// <summary>
    /// Clears both sets and refills them from an overlap query at each box's world centre;
    /// colliders with no parent Vehicle are added only to allColliders.
    /// </summary>
    public void RefreshCollisions()
    {
        vehicles.Clear();
        allColliders.Clear();
        for (int i = 0; i < colliders.Count; i++) {
            Vector3 center = colliders[i].transform.TransformPoint(colliders[i].center);
            Vector3 halfExtents = colliders[i].transform.lossyScale;
            halfExtents = new Vector3(
                colliders[i].size.x * halfExtents.x,
                colliders[i].size.y * halfExtents.y,
                colliders[i].size.z * halfExtents.z);
            halfExtents = halfExtents / 2;
            
            Collider[] res = null;

            res = GameController.getInstance().OverlapBox(center, colliders[i]);

            for (int j = 0; j < res.Length; j++) {
                allColliders.Add(res[j]);
                Vehicle v = res[j].GetComponentInParent<Vehicle>();
                if (v != null)
                {
                    vehicles.Add(v);
                }
            }
        }
    }
}
