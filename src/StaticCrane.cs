// Game class: the site crane that OnMapArea.SpawnStaticVehicle delivers and unpacks at a construction site.
using UnityEngine;

/// <summary>
/// A crane (Crane: hook, arm and legs) that is driven packed and unpacked into a static machine at a site. The site calls
/// ConnectWithArea and Convert (IConvertableVehicle); SpawnStaticVehicle reads isUnpacked and
/// currentArea.
/// </summary>
public class StaticCrane : Crane, IConvertableVehicle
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
		// The site it leaves lets it go, so that site can take it again and no longer saves it.
		if (currentArea != null && currentArea != area)
			currentArea.DisownStaticVehicle();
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

		if (GameController.getInstance().currentVehicle == this)
			StartVehicle();
	}

	/// <summary>
	/// Unpacked, the crane shows its own controls: the Work controls alone.
	/// </summary>
	protected override void StartVehicle()
	{
		base.StartVehicle();
		if (isStationary)
			MgEvents<MgEventString>.instance["VehicleUiCategory"].Run("StaticCrane");
	}
}
