// Game component: the lowbed trailer's loading trigger, shrunk when the ramp moves.
using UnityEngine;

/// <summary>
/// A BoxCollider trigger on the lowbed deck. SizeColliderDown scales it to its folded size
/// (the size it was authored with times sizeDownFactor).
/// </summary>
public class LowbedExcavatorTrigger : MonoBehaviour
{
	public BoxCollider trigger;
	public Vector3 sizeDownFactor = new Vector3(1f, 0.5f, 1f);

	private Vector3 startSize;
	private bool sizeRecorded = false;

	private void Awake()
	{
		RecordSize();
	}

	private void RecordSize()
	{
		if (trigger == null)
		{
			trigger = GetComponent<BoxCollider>();
		}
		if (trigger != null && !sizeRecorded)
		{
			startSize = trigger.size;
			sizeRecorded = true;
		}
	}

	public void SizeColliderDown()
	{
		RecordSize();
		if (trigger != null)
		{
			trigger.size = Vector3.Scale(startSize, sizeDownFactor);
		}
	}
}
