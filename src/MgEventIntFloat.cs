/*
 * Wraps a multicast (int, float) delegate as a named event: Add, Remove and the + and - operators
 * change the listener chain and return the same instance so calls can chain, and Run invokes every
 * listener unless isLocked, logging each step when showLog is on.
 */
using UnityEngine;

public class MgEventIntFloat : MgEvent {
	public delegate void IntFloatFunction(int building, float amount);

	/// <summary>
	/// Null while no listener is attached, which Run and GetListenersCount both check.
	/// </summary>
	IntFloatFunction ev;	
	
	public MgEventIntFloat Add(IntFloatFunction b) {
		if (showLog) Debug.Log("Event " + name + " --- Add(VoidFunction b)");
		ev += b;
		return this;
	}
	
	public MgEventIntFloat Remove(IntFloatFunction b) {
		if (showLog) Debug.Log("Event " + name + " --- Remove(VoidFunction b)");
		ev -= b;
		return this;
	}
	
	public void Run(int building, float amount) {
		if (showLog) Debug.Log("Event " + name + " --- Run()");
		// don't call event if it's locked
		if (!isLocked) {
			if (ev != null) {
				if (showLog) {
					int listenersCount = ev.GetInvocationList().Length;
					Debug.Log("Calling event " + name + " for " + listenersCount + " listeners...");
				}
				ev(building, amount);
				if (showLog) Debug.Log("Event " + name + " successful called");
			}
			else { 
				if (showLog) Debug.Log("Event " + name + " will be not called - no listeners");
			}		
		}
		else {
			if (showLog) Debug.Log("Event " + name + " is locked - it will not be called");		
		}
	}

	public int RunAndReturnListenersCount(int building, float amount) {
		if (showLog) Debug.Log("Event " + name + " --- RunAndReturnListenersCount()");		
		// Counted before Run, so listeners that add or remove themselves while running do not
		// change the returned number.
		int count = GetListenersCount();		
		Run(building, amount);
		return count;		
	}

	public override int GetListenersCount() {
		if (showLog) Debug.Log("Event " + name + " --- GetListenersCount()");		
		return (ev != null) ? ev.GetInvocationList().Length : 0;		
	}

	public static MgEventIntFloat operator+(MgEventIntFloat a, IntFloatFunction b) {
		// A null event stays null and a null handler leaves the chain unchanged.
		if ((a != null) && (b != null)) {
			return a.Add(b);
		}
		return a;
	}
	
	public static MgEventIntFloat operator-(MgEventIntFloat a, IntFloatFunction b) {
		if ((a != null) && (b != null)) {
			return a.Remove(b);
		}
		return a;
	}
	
}
