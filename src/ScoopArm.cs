/*
 * Rotates the arm about Vector3.left, lerping from armMax to armMin as the scoop's x angle rises
 * toward scoopMin; Lerp clamps past either end.
 */
using UnityEngine;

public class ScoopArm : MonoBehaviour
{
	public Transform scoop;
	public int scoopMax;
	public int scoopMin;
	public int armMax;
	public int armMin;

	void LateUpdate ()
	{
		transform.rotation = Quaternion.AngleAxis (Mathf.Lerp (armMax, armMin, scoop.transform.rotation.eulerAngles.x / scoopMin), Vector3.left);
	}
}
