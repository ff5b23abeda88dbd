// Game component: pulls a crane's or pump's hook to its stowed point for driving and releases it for work.
using System.Collections;
using UnityEngine;

/// <summary>
/// Pull moves otherRigidbody (the hook) kinematically to pullPoint and keeps it there
/// (isConencted); isRunning is true while it travels. Detach releases the hook to the physics
/// again.
/// </summary>
public class PullObject : MonoBehaviour
{
	/// <summary>
	/// The body that is pulled (the hook).
	/// </summary>
	public Rigidbody otherRigidbody;

	/// <summary>
	/// Where the hook is stowed; this object's transform when not set.
	/// </summary>
	public Transform pullPoint;

	/// <summary>
	/// Units per second.
	/// </summary>
	public float pullSpeed = 5f;

	public bool isConencted = false;
	public bool isRunning = false;

	private Coroutine pulling;

	private Transform Target
	{
		get { return pullPoint != null ? pullPoint : transform; }
	}

	public void Pull()
	{
		if (otherRigidbody == null || isConencted || isRunning)
		{
			return;
		}
		pulling = StartCoroutine(PullCoroutine());
	}

	public void Detach()
	{
		if (pulling != null)
		{
			StopCoroutine(pulling);
			pulling = null;
		}
		isRunning = false;
		isConencted = false;
		if (otherRigidbody != null)
		{
			otherRigidbody.isKinematic = false;
		}
	}

	private IEnumerator PullCoroutine()
	{
		isRunning = true;
		otherRigidbody.isKinematic = true;
		while (Vector3.Distance(otherRigidbody.transform.position, Target.position) > 0.01f)
		{
			Vector3 next = Vector3.MoveTowards(otherRigidbody.transform.position, Target.position, pullSpeed * Time.deltaTime);
			otherRigidbody.transform.position = next;
			otherRigidbody.position = next;
			yield return null;
		}
		otherRigidbody.transform.position = Target.position;
		otherRigidbody.position = Target.position;
		otherRigidbody.transform.rotation = Target.rotation;
		isRunning = false;
		isConencted = true;
		pulling = null;
	}

	/// <summary>
	/// A connected hook follows the stowed point as the vehicle moves.
	/// </summary>
	private void LateUpdate()
	{
		if (isConencted && otherRigidbody != null)
		{
			otherRigidbody.transform.position = Target.position;
			otherRigidbody.transform.rotation = Target.rotation;
			otherRigidbody.position = Target.position;
		}
	}
}
