/*
 * Produces a drag-like force against a scoop's forward direction while it sits below Ground
 * surfaces found by a downward raycast. Each read of currentForce casts the ray, and the movement
 * since the previous read, the elapsed time and the depth scale the result.
 */
using UnityEngine;

public class MGDepthCollider: MonoBehaviour
{
	public LayerMask groundDetectMask;
	public ForceMode forceMode;
	private Ground _ground;
	public Ground ground
	{
		get
		{
			return _ground;
		}

		private set
		{
			// When ground is first found after none, the motion baseline restarts, so the first
			// force uses only the time and travel since contact began.
			if(value != null && _ground == null)
			{
				lastPos = transform.position;
				lastDir = transform.forward;
				lastTime = Time.time;
			}
			_ground = value;
		}
	}

	public float forceFactor = 1;
	public float magnitudeMinValue = 0.001f;
	private Vector3 lastPos;
	private Vector3 lastDir;
	public Transform endOfScoop;
	float lastTime = -1;
	public float dist;

	void RefreshGround()
	{
		RaycastHit hit = new RaycastHit();
		// Casting from 10 units above, straight down for at most 10 units, only hits surfaces at
		// or above the transform; dist = 10 - hit.distance is their height over it, e.g. a hit at
		// 7 gives a depth of 3.
		Physics.Raycast(new Ray(transform.position + Vector3.up * 10, Vector3.down), out hit, 10, groundDetectMask);

		if (hit.collider)
		{
			ground = hit.collider.GetComponent<Ground>();
			if (ground)
				dist = 10 - hit.distance;
		}
		else
			ground = null;
	}

	public bool log;
	public Vector3 currentForce
	{
		get
		{
			RefreshGround();
			if (ground)
			{
				Vector3 dif = transform.position-lastPos;
				float cos = Mathf.Cos(Vector3.Angle(dif, lastDir) * Mathf.Deg2Rad);
				Vector3 force = -transform.forward * forceFactor * cos * (Time.time-lastTime) * dist;
				if (log)
				{
				}

				// Each read moves the baseline; Time.time is fixed within a frame, so a second
				// read in the same frame returns zero.
				lastPos = transform.position;
				lastDir = transform.forward;
				lastTime = Time.time;
				// Force is returned only while moving along the previous forward (cos > 0) and
				// farther than magnitudeMinValue; e.g. forceFactor 1, cos 1, 0.02 s and depth 0.5
				// give 0.01 against forward.
				if (cos > 0 && dif.magnitude > magnitudeMinValue)
				{
					Debug.DrawRay(lastPos, dif * 100, Color.blue, 1);
					Debug.DrawRay(transform.position, force, Color.red, 1);
					return force;

				}
			}

			return Vector3.zero;
		}
	}
}
