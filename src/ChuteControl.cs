// Game component: the concrete mixer's folding chute; unfolds, selects the pouring segment and gates pouring.
using UnityEngine;

/// <summary>
/// Chute of a concrete mixer. Prepare unfolds it for work; while pouring is allowed (DropCement,
/// set by the mixer in work mode) the player picks the segment the concrete runs to through the
/// machine input ("SteeringEvent" with steeringEventName). ConcreteMixer reads currChuteIndex to
/// pick the flow offsets cementOffsetPerChute[currChuteIndex] and [currChuteIndex + 1].
/// </summary>
public class ChuteControl : MonoBehaviour
{
	/// <summary>
	/// The chute segments from the mixer outwards. The index runs 0 .. Length - 1.
	/// </summary>
	public GameObject[] chuteSegments;

	/// <summary>
	/// Input name on "SteeringEvent" that moves the selection: positive values select the next
	/// segment, negative values the previous one.
	/// </summary>
	public string steeringEventName = "Chute";

	/// <summary>
	/// The selected segment; concrete leaves the chute at its end.
	/// </summary>
	public int currChuteIndex = 0;

	/// <summary>
	/// Set by the mixer: true in work mode (pouring allowed, segment can be chosen), false while
	/// driving.
	/// </summary>
	public bool DropCement = false;

	/// <summary>
	/// True once Prepare has unfolded the chute.
	/// </summary>
	public bool isUnfolded = false;

	private MgEventStringFloat steeringEvent;
	private float lastInput = 0f;

	private void OnEnable()
	{
		if (MgEventSystem.instance != null)
		{
			steeringEvent = MgEvents<MgEventStringFloat>.instance["SteeringEvent"];
			if (steeringEvent != null)
			{
				steeringEvent += ReceiveInput;
			}
		}
	}

	private void OnDisable()
	{
		if (steeringEvent != null)
		{
			steeringEvent -= ReceiveInput;
		}
	}

	/// <summary>
	/// Unfolds the chute for work: the segments up to the selected one are shown and the index is
	/// kept inside the segment range.
	/// </summary>
	public void Prepare()
	{
		isUnfolded = true;
		currChuteIndex = Mathf.Clamp(currChuteIndex, 0, MaxIndex());
		ShowSegments();
	}

	private int MaxIndex()
	{
		if (chuteSegments == null || chuteSegments.Length == 0)
		{
			return 0;
		}
		return chuteSegments.Length - 1;
	}

	private void ShowSegments()
	{
		if (chuteSegments == null)
		{
			return;
		}
		for (int i = 0; i < chuteSegments.Length; i++)
		{
			if (chuteSegments[i] != null)
			{
				chuteSegments[i].SetActive(isUnfolded && i <= currChuteIndex);
			}
		}
	}

	/// <summary>
	/// One step per press: the value must return to 0 before the next step.
	/// </summary>
	private void ReceiveInput(string inputName, float value)
	{
		if (inputName != steeringEventName)
		{
			return;
		}
		if (DropCement && isUnfolded && lastInput == 0f && value != 0f)
		{
			currChuteIndex = Mathf.Clamp(currChuteIndex + (value > 0f ? 1 : -1), 0, MaxIndex());
			ShowSegments();
		}
		lastInput = value;
	}
}
