// Game event asset: Event with one Vehicle argument (e.g. "ChangedVehicle"). Same pattern as MgEventBuildingBoolTask.
using UnityEngine;

public class MgEventVehicle : MgEvent {
		
	public delegate void VehicleFunction(Vehicle vehicle);
	private VehicleFunction ev;
	
	/// <summary>
	/// Appends the handler and returns this asset, so the + operator below gives back the same
	/// object.
	/// </summary>
	public MgEventVehicle Add (VehicleFunction b){
		if (showLog) Debug.Log("Event " + name + " --- Add(VoidFunction b)");
		ev += b;
		return this;
	}
	/// <summary>
	/// Taking out every handler leaves ev null, so Run skips the call and GetListenersCount reports
	/// 0.
	/// </summary>
	public MgEventVehicle Remove (VehicleFunction b){
		if (showLog) Debug.Log("Event " + name + " --- Remove(VoidFunction b)");
		ev -= b;
		return this;
	}
	
	/// <summary>
	/// The vehicle is passed to listeners as given, null included; the locked check comes before
	/// the listener check.
	/// </summary>
	public void Run (Vehicle vehicle){
		if (showLog) Debug.Log("Event " + name + " --- Run()");
		if (!isLocked){
			if (ev != null){
				if (showLog) {
					int count = ev.GetInvocationList().Length;
					Debug.Log("Calling event " + name + " for " + count + " listeners...");
				}
				ev(vehicle);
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
	
	/// <summary>
	/// Returns a whether or not b was added, so evt += handler keeps evt pointing at the same
	/// asset, and a null a stays null.
	/// </summary>
	public static MgEventVehicle operator +(MgEventVehicle a, VehicleFunction b){
		if (a != null && b != null) { //make sure a is not null, because an 'event' is never null!
			return a.Add(b);
		}
		return a;
	}
	public static MgEventVehicle operator -(MgEventVehicle a, VehicleFunction b){
		if (a != null && b != null) { 
			return a.Remove(b);
		}
		return a;
	}
}
