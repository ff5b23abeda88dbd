// The game's tool catalogue entry (Resources "Tools/"), as VehicleObject is for a vehicle.
using System.Collections.Generic;
using UnityEngine;

public class ToolObject : ScriptableObject
{
	/// <summary>
	/// Vehicles this tool can be mounted on.
	/// </summary>
	public List<VehicleObject> connectableVehicles = new List<VehicleObject>();
	/// <summary>
	/// Offset added to the vehicle's own connection offset when the tool is mounted.
	/// </summary>
	public Vector3 connectionOffset;
	/// <summary>
	/// Resources path of the tool's prefab.
	/// </summary>
	public string prefabPath = string.Empty;
}
