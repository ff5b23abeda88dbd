/*
 * Keeps this object aimed at target and only recomputes when the target's world position changes.
 * It restores the saved rotation, looks at the target with the chosen own axis as up, then snaps
 * local y and z to 0 or 180 so only local x stays free.
 */
using UnityEngine;

public class Hydraulic : MonoBehaviour
{
	public Direction dir;
	public enum Direction
	{
		UP,
		FORWARD,
		RIGHT}

	;

	public Transform target;
	public Transform origin;

	/// <summary>
	/// Last target position seen; it starts at zero, so a target resting at the world origin is not
	/// aimed at until it moves.
	/// </summary>
	private Vector3 position = Vector3.zero;
	private Vector3 direction;
	private Quaternion startRot;

	void Awake ()
	{
		if (origin != null) {
			startRot = origin.localRotation;
		}
	}

	void Update ()
	{
		if (position == target.position) {
			return;
		}
		position = new Vector3 (target.position.x, target.position.y, target.position.z);

		if (origin != null) {
			transform.localRotation = startRot;
		}

		switch (dir) {
		case Direction.FORWARD:
			direction = transform.forward;
			break;
		case Direction.UP:
			direction = transform.up;
			break;
		case Direction.RIGHT:
			direction = transform.right;
			break;
		}
		transform.LookAt (position, direction);

		float y,z;

		// Example: a local y of 150 becomes 180, while 45 or 250 becomes 0; z is snapped the same
		// way.
		if(Mathf.Abs(transform.localRotation.eulerAngles.y) > 90f){
			if(Mathf.Abs(transform.localRotation.eulerAngles.y) < 200f){
				y = 180f;
			}else{
				y = 0f;
			}
		}else{
			y = 0f;
		}

		if(Mathf.Abs(transform.localRotation.eulerAngles.z) > 90f){
			if(Mathf.Abs(transform.localRotation.eulerAngles.z) < 200f){
				z = 180f;
			}else{
				z = 0f;
			}
		}else{
			z = 0f;
		}

		transform.localRotation = Quaternion.Euler(transform.localRotation.eulerAngles.x,y,z);
	}
}
