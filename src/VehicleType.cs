/*
 * Data asset holding a vehicle category name and the atlas and name of its icon.
 */
using UnityEngine;

public class VehicleType : ScriptableObject
{
	public string categoryName;

	public string iconAtlasName;

	public string iconName;
}
