// Game event asset: an event raised with a construction id, a finished flag and the construction task (e.g. "DeliveryTaskFinished"). The game only raises it (Run); nothing listens, so a run calls no one.
using UnityEngine;

public class MgEventIntBoolTask : MgEvent {
		
	public delegate void IntBoolTaskFunction(int building, bool isFinished, ConstructionTask task);
	private IntBoolTaskFunction ev;
	
	public void Run (int building, bool isFinished, ConstructionTask task){
		if (showLog) Debug.Log("Event " + name + " --- Run()");
		if (!isLocked){
			if (ev != null){
				if (showLog) {
					int count = ev.GetInvocationList().Length;
					Debug.Log("Calling event " + name + " for " + count + " listeners...");
				}
				// Listeners run in the order added. If one throws, the rest are skipped and the
				// exception reaches the caller of Run.
				ev(building, isFinished, task);
				if (showLog) Debug.Log("Event " + name + " successful called");
			} else {
				if (showLog) Debug.Log("Event " + name + " will be not called - no listeners");
			}
		} else {
			if (showLog) Debug.Log("Event " + name + " is locked - it will not be called");
		}
	}
	public override int GetListenersCount (){
		if (showLog) Debug.Log("Event " + name + " --- GetListenersCount()");
		return ev == null ? 0 : ev.GetInvocationList().Length;
	}
}
