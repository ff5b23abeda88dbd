/*
 * Wraps a multicast delegate taking a string and a float, so listeners can be added, removed,
 * counted and invoked through one named event. Run skips invoking while the event is locked. When
 * showLog is set, each step is written to the Unity console.
 */
using System.Collections.Generic;
using UnityEngine;


public class MgEventStringFloat : MgEvent
{
	public delegate void StringFloatFunction (string a, float b);
	
	/// <summary>
	/// Null until the first listener is added, and null again once the last is removed, so every
	/// use checks for null first.
	/// </summary>
	StringFloatFunction ev;
	
	public MgEventStringFloat ()
	{
	}
	
	public MgEventStringFloat Add (StringFloatFunction b)
	{
		if (showLog)
			Debug.Log ("Event " + name + " --- operator +(MgEventVoid a, VoidFunction b)");
		ev += b;
			
		return this;
	}
	
	public MgEventStringFloat Remove (StringFloatFunction b)
	{
		if (showLog)
			Debug.Log ("Event " + name + " --- operator +(MgEventVoid a, VoidFunction b)");
		ev -= b;
			
		return this;
	}
	
	public void Run (string a, float b)
	{
		if (showLog)
			Debug.Log ("Event " + name + " --- Run()");
		if (!isLocked) {
			if (ev != null) {
				if (showLog) {
					int count = ev.GetInvocationList ().Length;
					Debug.Log ("Calling event " + name + " for " + count + " listeners...");
				}
				ev (a, b);
				if (showLog)
					Debug.Log ("Event " + name + " successful called");
			} else {
				if (showLog)
					Debug.Log ("Event " + name + " will be not called - no listeners");
			}
		} else 
			if (showLog)
				Debug.Log ("Event " + name + " is locked - it will not be called");
	}
	
	public int RunAndReturnListenersCount (string a, float b)
	{
		if (showLog)
			Debug.Log ("Event " + name + " --- RunAndReturnListenersCount()");
		// The count is taken before running, so it is returned even when the event is locked and
		// no listener is called.
		int count = this.GetListenersCount ();
		this.Run (a, b);
		return count;
	}
	
	public override int GetListenersCount ()
	{
		if (showLog)
			Debug.Log ("Event " + name + " --- GetListenersCount()");
		return ev == null ? 0 : ev.GetInvocationList ().Length;
	}
	
	/// <summary>
	/// Returns the same instance, so e += f changes e in place rather than building a new event.
	/// </summary>
	public static MgEventStringFloat operator + (MgEventStringFloat a, StringFloatFunction b)
	{
		return a.Add (b);
	}
	
	public static MgEventStringFloat operator - (MgEventStringFloat a, StringFloatFunction b)
	{
		return a.Remove (b);
	}
}
