// Game component: the cargo locks on the lowbed trailer that hold a loaded machine while the ramp is up.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// While the trailer's ramp is up (TrailerConector.rampDown false), a vehicle standing in this
/// trigger is locked to the trailer: its body turns kinematic and it is parented to the trailer.
/// UnBlockCargo (called when the ramp goes down) releases every locked vehicle.
/// </summary>
public class TrailerCheckBoxes : MonoBehaviour
{
	public TrailerConector connector;
	public bool isBlocked = false;

	private List<Vehicle> blocked = new List<Vehicle>();
	private Dictionary<Vehicle, Transform> oldParents = new Dictionary<Vehicle, Transform>();

	private void Awake()
	{
		if (connector == null)
		{
			connector = transform.root.GetComponentInChildren<TrailerConector>();
		}
	}

	private void OnTriggerStay(Collider col)
	{
		if (connector == null || connector.rampDown)
		{
			return;
		}
		Vehicle veh = col.GetComponentInParent<Vehicle>();
		if (veh == null || blocked.Contains(veh) || veh.transform == transform.root || veh is Trailer || veh is SemiTractor)
		{
			return;
		}
		blocked.Add(veh);
		oldParents[veh] = veh.transform.parent;
		if (veh._rigidbody != null)
		{
			veh._rigidbody.velocity = Vector3.zero;
			veh._rigidbody.isKinematic = true;
		}
		veh.transform.SetParent(transform, true);
		isBlocked = true;
	}

	public void UnBlockCargo()
	{
		for (int i = 0; i < blocked.Count; i++)
		{
			Vehicle veh = blocked[i];
			if (veh == null)
			{
				continue;
			}
			Transform parent;
			oldParents.TryGetValue(veh, out parent);
			veh.transform.SetParent(parent, true);
			if (veh._rigidbody != null)
			{
				veh._rigidbody.isKinematic = false;
			}
		}
		blocked.Clear();
		oldParents.Clear();
		isBlocked = false;
	}
}
