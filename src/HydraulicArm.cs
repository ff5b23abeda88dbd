/*
 * After each frame's updates, stretches local z scale to the world distance to target, keeping x
 * and y scale.
 */
using UnityEngine;

public class HydraulicArm : MonoBehaviour
{
	public Transform target;

	// Use this for initialization
	void Start ()
	{
  
	}

	 void LateUpdate ()
	{
		transform.localScale = new Vector3(transform.localScale.x, transform.localScale.y, Vector3.Distance(transform.position,target.position));
	}
}
