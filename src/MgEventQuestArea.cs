// Game event asset: an event raised with one QuestArea argument (e.g. "QuestFinished"). The game only raises it (Run); nothing listens, so a run calls no one.
using UnityEngine;

public class MgEventQuestArea : MgEvent {
		
	public delegate void QuestAreaFunction(QuestArea questArea);
	private QuestAreaFunction ev;
	
	public void Run (QuestArea questArea){
		if (showLog) Debug.Log("Event " + name + " --- Run()");
		if (!isLocked){
			if (ev != null){
				if (showLog) {
					int count = ev.GetInvocationList().Length;
					Debug.Log("Calling event " + name + " for " + count + " listeners...");
				}
				// Listeners run in the order added. If one throws, the rest are skipped and the
				// exception reaches the caller of Run.
				ev(questArea);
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
