/*
 * Named event wrapping a multicast delegate of parameterless callbacks; Run invokes them all
 * unless the event is locked, and showLog traces each call.
 */
using UnityEngine;

public class MgEventVoid : MgEvent
{
	public delegate void VoidFunction();
	private VoidFunction ev;

	/// <summary>
	/// Returns this, so Add and Remove calls can chain and the + and - operators give back the same
	/// instance.
	/// </summary>
	public MgEventVoid Add(VoidFunction b) {
        if(showLog)
            Debug.Log("Event " + name + " --- Add(VoidFunction b)");
		ev += b;
		return this;
	}

	public MgEventVoid Remove(VoidFunction b) {
        if (showLog)
            Debug.Log("Event " + name + " --- Remove(VoidFunction b)");
		ev -= b;
		return this;
	}

	public void Run() {
        if (showLog)
            Debug.Log("Event " + name + " --- Run()");
		if (isLocked == false) {
			if(ev != null) {
                if (showLog)
                {
                    int count = ev.GetInvocationList().Length;
                    Debug.Log("Calling event " + name + " for " + count + " listeners...");
                }
				ev.Invoke();
                if (showLog)
                    Debug.Log("Event " + name + " successful called");
			} else if (showLog) { Debug.Log("Event " + name + " will be not called - no listeners"); }
		} else { if(showLog) Debug.Log("Event " + name + " is locked - it will not be called"); }
	}

	/// <summary>
	/// The count is taken before running, so listeners added or removed during the call do not
	/// change the returned number.
	/// </summary>
	public int RunAndReturnListenersCount() {
        if (showLog)
            Debug.Log("Event " + name + " --- RunAndReturnListenersCount()");
		int ret = GetListenersCount();
		Run();
		return ret;
	}

	public override int GetListenersCount ()
	{
        if (showLog)
            Debug.Log("Event " + name + " --- GetListenersCount()");
		if (ev == null) return 0;
		return ev.GetInvocationList().Length;
	}

	/// <summary>
	/// Changes a in place; e += f assigns the same object back to the variable, and a null a throws
	/// at a.Add.
	/// </summary>
	public static MgEventVoid operator+(MgEventVoid a, VoidFunction b) {
		return a.Add(b);
	}

	public static MgEventVoid operator-(MgEventVoid a, VoidFunction b) {
		return a.Remove(b);
	}
}
