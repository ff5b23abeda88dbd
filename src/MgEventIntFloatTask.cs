// Game event asset: an event raised with a construction id, a progress fraction and the construction task (e.g. "DeliveryTaskProgress"). The game only raises it (Run); nothing listens, so a run calls no one.
using UnityEngine;

public class MgEventIntFloatTask : MgEvent {
		
	public delegate void IntFloatTaskFunction(int building, float progress, ConstructionTask task);
	private IntFloatTaskFunction ev;
	
	public void Run (int building, float progress, ConstructionTask task){
		if (showLog) Debug.Log("Event " + name + " --- Run()");
		if (!isLocked){
			if (ev != null){
				if (showLog) {
					int count = ev.GetInvocationList().Length;
					Debug.Log("Calling event " + name + " for " + count + " listeners...");
				}
				// Listeners run in the order added. If one throws, the rest are skipped and the
				// exception reaches the caller of Run.
				ev(building, progress, task);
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
