// The game's player controls: switch to the next vehicle or the next camera view.
using UnityEngine;

public class Player : MonoBehaviour
{
	private static Player _instance;

	public static Player GetInstance()
	{
		if (_instance == null)
			_instance = FindObjectOfType<Player>();
		return _instance;
	}

	void Awake()
	{
		_instance = this;
	}

	/// <summary>
	/// Moves the vehicle camera to its next view.
	/// </summary>
	public void SwitchCamera()
	{
		EVP.VehicleCameraController cameraController = GameController.getInstance().cameraController;
		if (cameraController != null)
			cameraController.ChangeCamera();
	}

	/// <summary>
	/// Takes control of the next available vehicle.
	/// </summary>
	public void SwitchVehicle()
	{
		GameController.getInstance().ChangeVehicle();
	}
}
