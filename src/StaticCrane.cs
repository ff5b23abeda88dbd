// Game class: the site crane that OnMapArea.SpawnStaticVehicle delivers and unpacks at a construction site.
using UnityEngine;

/// <summary>
/// A crane that is driven packed and unpacked into a static machine at a site. The site calls
/// ConnectWithArea and Convert (IConvertableVehicle); SpawnStaticVehicle reads isUnpacked and
/// currentArea.
/// </summary>
public class StaticCrane : Vehicle, IConvertableVehicle
{
	/// <summary>
	/// True while the crane stands unpacked (static) at a site.
	/// </summary>
	public bool isUnpacked = false;

	/// <summary>
	/// The site the crane is linked to, or null.
	/// </summary>
	public OnMapArea currentArea = null;

	public void ConnectWithArea(OnMapArea area)
	{
		currentArea = area;
	}

	/// <summary>
	/// Unpacked, the crane stands still (stationary, kinematic body) and is in work mode; packed, it
	/// is a drivable vehicle again.
	/// </summary>
	public void Convert(bool toStatic)
	{
		isUnpacked = toStatic;
		isStationary = toStatic;

		Rigidbody body = _rigidbody != null ? _rigidbody : GetComponent<Rigidbody>();
		if (body != null)
		{
			body.velocity = Vector3.zero;
			body.isKinematic = toStatic;
		}

		if (toStatic)
		{
			PrepareToWork();
		}
		else
		{
			PrepareToDrive();
		}
	}
}
