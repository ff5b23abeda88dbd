/*
 * Holds camera settings for one viewpoint as inspector fields. Each LateUpdate, if a transform is
 * set to follow, it moves itself, axis by axis, somewhere between its parent and that transform.
 */
using UnityEngine;
using System.Collections.Generic;

public class CameraPoint : MonoBehaviour
{
	public Vector3 cameraOffset = new Vector3();
	public bool isMovable = false;
	public bool isStatic = false;
	public bool followRotation = false;
	public bool cameraInLocalSpace = false;
	public bool cameraLookAtPoint = false;
	public Vector3 rotationMask = new Vector3();
	public Vector3 fixedRotation = new Vector3();
	public bool orbit = false;
	public bool isLocked = false;
	public bool isDriverView = false;
	public bool lerpPosition = false;

	[Header("Sledzenie innego transforma")]
	public Transform followTransform;
	public Vector3 followAxis;
	public List<Vehicle.VehicleState> modes = new List<Vehicle.VehicleState>();
	public float distance = 3.0f;
	public float height = 3.0f;
	public Vector2 maxFixedRotationAngles = Vector2.zero;
	public Vector2 minFixedRotationAngles = Vector2.zero;
	public float maxLerpDistance = 1.0f;
	public float lerpStrengts = 1.0f;
	
	
	void Awake()
	{
		// Runs once before any LateUpdate. Mathf.Lerp below clamps its weight to 0..1, so negative
		// axis values act as 0.
		followAxis = VectorUtils.ClampAxis(followAxis, -1.0f, 1.0f);
	}

	void LateUpdate()
	{
		if (followTransform != null)
		{
			// Each axis blends from the parent (weight 0) to the followed transform (weight 1).
			// For example, parent x 0, target x 10 and weight 0.5 give x 5. A parent must exist.
			Vector3 newPosition = followTransform.position;
			newPosition.x = Mathf.Lerp(transform.parent.position.x, newPosition.x, followAxis.x);
			newPosition.y = Mathf.Lerp(transform.parent.position.y, newPosition.y, followAxis.y);
			newPosition.z = Mathf.Lerp(transform.parent.position.z, newPosition.z, followAxis.z);
			transform.position = newPosition;
		}
	}
}
