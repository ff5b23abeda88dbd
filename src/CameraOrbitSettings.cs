// The game's orbit-camera parameters for model previews and the vehicle camera (EVP.VehicleCameraController.orbitSettings).
using System;

[Serializable]
public class CameraOrbitSettings : ICloneable
{
	public float distance = 10.0f;
	public float minDistance = 5.0f;
	public float maxDistance = 50.0f;
	public float minVerticalAngle = -20.0f;
	public float maxVerticalAngle = 80.0f;
	public float orbitDamping = 4.0f;
	public float distanceDamping = 4.0f;

	/// <summary>
	/// A separate copy, so callers can change the distance without touching the asset's settings.
	/// </summary>
	public object Clone()
	{
		return MemberwiseClone();
	}
}
