/*
 * Typed event channels stored as ScriptableObject assets. Each MgEvent subclass wraps one private
 * multicast delegate with a fixed signature. Code subscribes with Add or +=, unsubscribes with
 * Remove or -=, and fires the delegate with Run. Run calls nothing while isLocked is set or while
 * no listener is attached, and each step writes to the Unity log when showLog is on. MgEventsList
 * groups event assets in an array, and the abstract GetListenersCount lets code count listeners
 * without knowing the delegate type.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// Holds the settings shared by every event asset. Each subclass supplies the delegate field and
/// the listener count.
/// </summary>
public abstract class MgEvent: ScriptableObject {
	/// <summary>
	/// This field hides the Unity object name. The subclasses' log messages read this field, which
	/// can differ from the asset's own name.
	/// </summary>
	public string name;
	public string description;
	/// <summary>
	/// While true, Run skips all listeners. Add and Remove still work, so subscriptions made during
	/// a lock stay in place for later runs.
	/// </summary>
	public bool isLocked = false;

	/// <summary>
	/// Turns on Debug.Log output in Add, Remove, Run and the count methods.
	/// RunAndReturnListenersCount then also logs the nested GetListenersCount call.
	/// </summary>
	public bool showLog = false;
	public bool showWarnings = false;
	public bool showErrors = false;

	public abstract int GetListenersCount();
}

/// <summary>
/// References event assets of any subclass in one array, with each entry typed as the base MgEvent.
/// </summary>
public class MgEventsList : ScriptableObject {
	public MgEvent[] events;
}
/// <summary>
/// Event whose listeners receive a Building, a bool and a ConstructionTask.
/// </summary>
public class MgEventBuildingBoolTask : MgEvent {
		
	public delegate void BuildingBoolTaskFunction(Building building, bool isDelivered, ConstructionTask task);
	/// <summary>
	/// Null until the first Add. A delegate added twice is called twice per Run.
	/// </summary>
	private BuildingBoolTaskFunction ev;
	
	/// <summary>
	/// Returns this, so calls can be chained, e.g. evt.Add(f).Add(g).
	/// </summary>
	public MgEventBuildingBoolTask Add (BuildingBoolTaskFunction b){
		if (showLog) Debug.Log("Event " + name + " --- Add(VoidFunction b)");
		ev += b;
		return this;
	}
	/// <summary>
	/// Removes the last matching occurrence. Removing a delegate that is not attached changes
	/// nothing, and removing the last one sets ev back to null.
	/// </summary>
	public MgEventBuildingBoolTask Remove (BuildingBoolTaskFunction b){
		if (showLog) Debug.Log("Event " + name + " --- Remove(VoidFunction b)");
		ev -= b;
		return this;
	}
	
	/// <summary>
	/// Listeners are called in the order they were added, each with the same three arguments.
	/// </summary>
	public void Run (Building building, bool isDelivered, ConstructionTask task){
		if (showLog) Debug.Log("Event " + name + " --- Run()");
		if (!isLocked){
			if (ev != null){
				if (showLog) {
					int count = ev.GetInvocationList().Length;
					Debug.Log("Calling event " + name + " for " + count + " listeners...");
				}
				// If a listener throws, the listeners after it are not called and the exception
				// propagates out of Run.
				ev(building, isDelivered, task);
				if (showLog) Debug.Log("Event " + name + " successful called");
			} else {
				if (showLog) Debug.Log("Event " + name + " will be not called - no listeners");
			}
		} else {
			if (showLog) Debug.Log("Event " + name + " is locked - it will not be called");
		}
	}
	/// <summary>
	/// The count is taken before Run. It includes listeners even when a lock makes Run skip them,
	/// and it is 0 when none are attached.
	/// </summary>
	public int RunAndReturnListenersCount (Building building, bool isDelivered, ConstructionTask task){
		if (showLog) Debug.Log("Event " + name + " --- RunAndReturnListenersCount()");
		int retValue = GetListenersCount();
		Run(building, isDelivered, task);
		return retValue;
	}
	public override int GetListenersCount (){
		if (showLog) Debug.Log("Event " + name + " --- GetListenersCount()");
		// Returns 0 for a null delegate; otherwise one per invocation-list entry, duplicates
		// included.
		return ev == null ? 0 : ev.GetInvocationList().Length;
	}
	
	/// <summary>
	/// Supports `evt += handler`: the handler is added to this same asset, and that asset is
	/// assigned back to the variable. A null handler is ignored, and a null event is returned as
	/// null.
	/// </summary>
	public static MgEventBuildingBoolTask operator +(MgEventBuildingBoolTask a, BuildingBoolTaskFunction b){
		if (a != null && b != null) { //make sure a is not null, because an 'event' is never null!
			return a.Add(b);
		}
		return a;
	}
	/// <summary>
	/// Supports `evt -= handler`, with the same null handling as +.
	/// </summary>
	public static MgEventBuildingBoolTask operator -(MgEventBuildingBoolTask a, BuildingBoolTaskFunction b){
		if (a != null && b != null) { 
			return a.Remove(b);
		}
		return a;
	}
}
/// <summary>
/// Event that carries a Building and a float amount.
/// </summary>
public class MgEventBuildingFloat : MgEvent {
		
	public delegate void BuildingFloatFunction(Building building, float amount);
	private BuildingFloatFunction ev;
	
	public MgEventBuildingFloat Add (BuildingFloatFunction b){
		if (showLog) Debug.Log("Event " + name + " --- Add(VoidFunction b)");
		ev += b;
		return this;
	}
	public MgEventBuildingFloat Remove (BuildingFloatFunction b){
		if (showLog) Debug.Log("Event " + name + " --- Remove(VoidFunction b)");
		ev -= b;
		return this;
	}
	
	public void Run (Building building, float amount){
		if (showLog) Debug.Log("Event " + name + " --- Run()");
		if (!isLocked){
			if (ev != null){
				if (showLog) {
					int count = ev.GetInvocationList().Length;
					Debug.Log("Calling event " + name + " for " + count + " listeners...");
				}
				ev(building, amount);
				if (showLog) Debug.Log("Event " + name + " successful called");
			} else {
				if (showLog) Debug.Log("Event " + name + " will be not called - no listeners");
			}
		} else {
			if (showLog) Debug.Log("Event " + name + " is locked - it will not be called");
		}
	}
	public int RunAndReturnListenersCount (Building building, float amount){
		if (showLog) Debug.Log("Event " + name + " --- RunAndReturnListenersCount()");
		// Reading the count first means listeners that subscribe while Run is executing are not
		// counted.
		int retValue = GetListenersCount();
		Run(building, amount);
		return retValue;
	}
	public override int GetListenersCount (){
		if (showLog) Debug.Log("Event " + name + " --- GetListenersCount()");
		return ev == null ? 0 : ev.GetInvocationList().Length;
	}
	
	/// <summary>
	/// The asset is changed in place, so every holder of the same asset reference sees the new
	/// listener.
	/// </summary>
	public static MgEventBuildingFloat operator +(MgEventBuildingFloat a, BuildingFloatFunction b){
		if (a != null && b != null) { //make sure a is not null, because an 'event' is never null!
			return a.Add(b);
		}
		return a;
	}
	public static MgEventBuildingFloat operator -(MgEventBuildingFloat a, BuildingFloatFunction b){
		if (a != null && b != null) { 
			return a.Remove(b);
		}
		return a;
	}
}
/// <summary>
/// Event that carries a Building, a float percentage and a ConstructionTask.
/// </summary>
public class MgEventBuildingFloatTask : MgEvent {
		
	public delegate void BuildingFloatTaskFunction(Building building, float percentage, ConstructionTask ct);
	private BuildingFloatTaskFunction ev;
	
	public MgEventBuildingFloatTask Add (BuildingFloatTaskFunction b){
		if (showLog) Debug.Log("Event " + name + " --- Add(VoidFunction b)");
		ev += b;
		return this;
	}
	public MgEventBuildingFloatTask Remove (BuildingFloatTaskFunction b){
		if (showLog) Debug.Log("Event " + name + " --- Remove(VoidFunction b)");
		ev -= b;
		return this;
	}
	
	public void Run (Building building, float percentage, ConstructionTask ct){
		if (showLog) Debug.Log("Event " + name + " --- Run()");
		if (!isLocked){
			if (ev != null){
				if (showLog) {
					int count = ev.GetInvocationList().Length;
					Debug.Log("Calling event " + name + " for " + count + " listeners...");
				}
				// Each listener gets the same Building and ConstructionTask references.
				ev(building, percentage, ct);
				if (showLog) Debug.Log("Event " + name + " successful called");
			} else {
				if (showLog) Debug.Log("Event " + name + " will be not called - no listeners");
			}
		} else {
			if (showLog) Debug.Log("Event " + name + " is locked - it will not be called");
		}
	}
	public int RunAndReturnListenersCount (Building building, float percentage, ConstructionTask ct){
		if (showLog) Debug.Log("Event " + name + " --- RunAndReturnListenersCount()");
		int retValue = GetListenersCount();
		Run(building, percentage, ct);
		return retValue;
	}
	public override int GetListenersCount (){
		if (showLog) Debug.Log("Event " + name + " --- GetListenersCount()");
		return ev == null ? 0 : ev.GetInvocationList().Length;
	}
	
	/// <summary>
	/// Returns the asset itself, not a copy, so `a + b` also changes `a`.
	/// </summary>
	public static MgEventBuildingFloatTask operator +(MgEventBuildingFloatTask a, BuildingFloatTaskFunction b){
		if (a != null && b != null) { //make sure a is not null, because an 'event' is never null!
			return a.Add(b);
		}
		return a;
	}
	public static MgEventBuildingFloatTask operator -(MgEventBuildingFloatTask a, BuildingFloatTaskFunction b){
		if (a != null && b != null) { 
			return a.Remove(b);
		}
		return a;
	}
}
/// <summary>
/// Event that carries one BuildingProject. Its VoidFunction delegate is nested, so callers write
/// MgEventBuildingProject.VoidFunction, and its instances cannot be passed to another class's Add.
/// </summary>
public class MgEventBuildingProject : MgEvent {
		
	public delegate void VoidFunction(BuildingProject gameObject);
	private VoidFunction ev;
	
	public MgEventBuildingProject Add (VoidFunction b){
		if (showLog) Debug.Log("Event " + name + " --- Add(VoidFunction b)");
		ev += b;
		return this;
	}
	public MgEventBuildingProject Remove (VoidFunction b){
		if (showLog) Debug.Log("Event " + name + " --- Remove(VoidFunction b)");
		ev -= b;
		return this;
	}
	
	public void Run (BuildingProject gameObject){
		if (showLog) Debug.Log("Event " + name + " --- Run()");
		if (!isLocked){
			if (ev != null){
				if (showLog) {
					int count = ev.GetInvocationList().Length;
					Debug.Log("Calling event " + name + " for " + count + " listeners...");
				}
				ev(gameObject);
				if (showLog) Debug.Log("Event " + name + " successful called");
			} else {
				if (showLog) Debug.Log("Event " + name + " will be not called - no listeners");
			}
		} else {
			if (showLog) Debug.Log("Event " + name + " is locked - it will not be called");
		}
	}
	public int RunAndReturnListenersCount (BuildingProject gameObject){
		if (showLog) Debug.Log("Event " + name + " --- RunAndReturnListenersCount()");
		int retValue = GetListenersCount();
		Run(gameObject);
		return retValue;
	}
	/// <summary>
	/// Counting reads the invocation list, which allocates an array on every call.
	/// </summary>
	public override int GetListenersCount (){
		if (showLog) Debug.Log("Event " + name + " --- GetListenersCount()");
		return ev == null ? 0 : ev.GetInvocationList().Length;
	}
	
	public static MgEventBuildingProject operator +(MgEventBuildingProject a, VoidFunction b){
		if (a != null && b != null) { //make sure a is not null, because an 'event' is never null!
			return a.Add(b);
		}
		return a;
	}
	public static MgEventBuildingProject operator -(MgEventBuildingProject a, VoidFunction b){
		if (a != null && b != null) { 
			return a.Remove(b);
		}
		return a;
	}
}
/// <summary>
/// Event whose listeners each receive the same Exception object.
/// </summary>
public class MgEventException : MgEvent {
		
	public delegate void ExceptionFunction(Exception exc);
	private ExceptionFunction ev;
	
	public MgEventException Add (ExceptionFunction b){
		if (showLog) Debug.Log("Event " + name + " --- Add(VoidFunction b)");
		ev += b;
		return this;
	}
	public MgEventException Remove (ExceptionFunction b){
		if (showLog) Debug.Log("Event " + name + " --- Remove(VoidFunction b)");
		ev -= b;
		return this;
	}
	
	public void Run (Exception exc){
		if (showLog) Debug.Log("Event " + name + " --- Run()");
		if (!isLocked){
			if (ev != null){
				if (showLog) {
					int count = ev.GetInvocationList().Length;
					Debug.Log("Calling event " + name + " for " + count + " listeners...");
				}
				// If a listener throws, the listeners after it do not see this exception.
				ev(exc);
				if (showLog) Debug.Log("Event " + name + " successful called");
			} else {
				if (showLog) Debug.Log("Event " + name + " will be not called - no listeners");
			}
		} else {
			if (showLog) Debug.Log("Event " + name + " is locked - it will not be called");
		}
	}
	public int RunAndReturnListenersCount (Exception exc){
		if (showLog) Debug.Log("Event " + name + " --- RunAndReturnListenersCount()");
		int retValue = GetListenersCount();
		Run(exc);
		return retValue;
	}
	public override int GetListenersCount (){
		if (showLog) Debug.Log("Event " + name + " --- GetListenersCount()");
		return ev == null ? 0 : ev.GetInvocationList().Length;
	}
	
	public static MgEventException operator +(MgEventException a, ExceptionFunction b){
		if (a != null && b != null) { //make sure a is not null, because an 'event' is never null!
			return a.Add(b);
		}
		return a;
	}
	public static MgEventException operator -(MgEventException a, ExceptionFunction b){
		if (a != null && b != null) { 
			return a.Remove(b);
		}
		return a;
	}
}
/// <summary>
/// Event that carries a single float, passed as the parameter named gameObject.
/// </summary>
public class MgEventFloat : MgEvent {
		
	public delegate void FloatFunction(float gameObject);
	private FloatFunction ev;
	
	public MgEventFloat Add (FloatFunction b){
		if (showLog) Debug.Log("Event " + name + " --- Add(VoidFunction b)");
		ev += b;
		return this;
	}
	public MgEventFloat Remove (FloatFunction b){
		if (showLog) Debug.Log("Event " + name + " --- Remove(VoidFunction b)");
		ev -= b;
		return this;
	}
	
	public void Run (float gameObject){
		if (showLog) Debug.Log("Event " + name + " --- Run()");
		if (!isLocked){
			if (ev != null){
				if (showLog) {
					int count = ev.GetInvocationList().Length;
					Debug.Log("Calling event " + name + " for " + count + " listeners...");
				}
				ev(gameObject);
				if (showLog) Debug.Log("Event " + name + " successful called");
			} else {
				if (showLog) Debug.Log("Event " + name + " will be not called - no listeners");
			}
		} else {
			if (showLog) Debug.Log("Event " + name + " is locked - it will not be called");
		}
	}
	/// <summary>
	/// Returns the number of listeners attached before this call. That number can be nonzero even
	/// when a lock means no listener ran.
	/// </summary>
	public int RunAndReturnListenersCount (float gameObject){
		if (showLog) Debug.Log("Event " + name + " --- RunAndReturnListenersCount()");
		int retValue = GetListenersCount();
		Run(gameObject);
		return retValue;
	}
	public override int GetListenersCount (){
		if (showLog) Debug.Log("Event " + name + " --- GetListenersCount()");
		return ev == null ? 0 : ev.GetInvocationList().Length;
	}
	
	public static MgEventFloat operator +(MgEventFloat a, FloatFunction b){
		if (a != null && b != null) { //make sure a is not null, because an 'event' is never null!
			return a.Add(b);
		}
		return a;
	}
	public static MgEventFloat operator -(MgEventFloat a, FloatFunction b){
		if (a != null && b != null) { 
			return a.Remove(b);
		}
		return a;
	}
}
/// <summary>
/// Event that carries two ints, passed to listeners in order as a and b.
/// </summary>
public class MgEventIntInt : MgEvent {
		
	public delegate void IntIntFunction(int a, int b);
	private IntIntFunction ev;
	
	public MgEventIntInt Add (IntIntFunction b){
		if (showLog) Debug.Log("Event " + name + " --- operator +(MgEventVoid a, VoidFunction b)");
		ev += b;
		return this;
	}
	public MgEventIntInt Remove (IntIntFunction b){
		if (showLog) Debug.Log("Event " + name + " --- operator +(MgEventVoid a, VoidFunction b)");
		ev -= b;
		return this;
	}
	
	public void Run (int a, int b){
		if (showLog) Debug.Log("Event " + name + " --- Run()");
		if (!isLocked){
			if (ev != null){
				if (showLog) {
					int count = ev.GetInvocationList().Length;
					Debug.Log("Calling event " + name + " for " + count + " listeners...");
				}
				ev(a,b);
				if (showLog) Debug.Log("Event " + name + " successful called");
			} else {
				if (showLog) Debug.Log("Event " + name + " will be not called - no listeners");
			}
		} else {
			if (showLog) Debug.Log("Event " + name + " is locked - it will not be called");
		}
	}
	public int RunAndReturnListenersCount (int a, int b){
		if (showLog) Debug.Log("Event " + name + " --- RunAndReturnListenersCount()");
		int retValue = GetListenersCount();
		Run(a,b);
		return retValue;
	}
	public override int GetListenersCount (){
		if (showLog) Debug.Log("Event " + name + " --- GetListenersCount()");
		return ev == null ? 0 : ev.GetInvocationList().Length;
	}
	
	/// <summary>
	/// These operators have no null check: a null event throws NullReferenceException. A null
	/// handler reaches Add or Remove, where ev stays as it was.
	/// </summary>
	public static MgEventIntInt operator +(MgEventIntInt a, IntIntFunction b){
		return a.Add(b);
	}
	public static MgEventIntInt operator -(MgEventIntInt a, IntIntFunction b){
		return a.Remove(b);
	}
}
/// <summary>
/// Event that carries a Product and an int amount.
/// </summary>
public class MgEventProductIntObject : MgEvent {
		
	public delegate void VoidFunction(Product product, int amount);
	private VoidFunction ev;
	
	public MgEventProductIntObject Add (VoidFunction b){
		if (showLog) Debug.Log("Event " + name + " --- Add(VoidFunction b)");
		ev += b;
		return this;
	}
	public MgEventProductIntObject Remove (VoidFunction b){
		if (showLog) Debug.Log("Event " + name + " --- Remove(VoidFunction b)");
		ev -= b;
		return this;
	}
	
	public void Run (Product product, int amount){
		if (showLog) Debug.Log("Event " + name + " --- Run()");
		if (!isLocked){
			if (ev != null){
				if (showLog) {
					int count = ev.GetInvocationList().Length;
					Debug.Log("Calling event " + name + " for " + count + " listeners...");
				}
				ev(product, amount);
				if (showLog) Debug.Log("Event " + name + " successful called");
			} else {
				if (showLog) Debug.Log("Event " + name + " will be not called - no listeners");
			}
		} else {
			if (showLog) Debug.Log("Event " + name + " is locked - it will not be called");
		}
	}
	public int RunAndReturnListenersCount (Product product, int amount){
		if (showLog) Debug.Log("Event " + name + " --- RunAndReturnListenersCount()");
		int retValue = GetListenersCount();
		Run(product, amount);
		return retValue;
	}
	public override int GetListenersCount (){
		if (showLog) Debug.Log("Event " + name + " --- GetListenersCount()");
		return ev == null ? 0 : ev.GetInvocationList().Length;
	}
	
	/// <summary>
	/// A null event or handler leaves the listener list unchanged.
	/// </summary>
	public static MgEventProductIntObject operator +(MgEventProductIntObject a, VoidFunction b){
		if (a != null && b != null) { //make sure a is not null, because an 'event' is never null!
			return a.Add(b);
		}
		return a;
	}
	public static MgEventProductIntObject operator -(MgEventProductIntObject a, VoidFunction b){
		if (a != null && b != null) { 
			return a.Remove(b);
		}
		return a;
	}
}
/// <summary>
/// Event that carries one ProductsStore. Its nested VoidFunction is a separate delegate type from
/// the other classes' VoidFunction.
/// </summary>
public class MgEventStoreObject : MgEvent {
		
	public delegate void VoidFunction(ProductsStore storeObject);
	private VoidFunction ev;
	
	public MgEventStoreObject Add (VoidFunction b){
		if (showLog) Debug.Log("Event " + name + " --- Add(VoidFunction b)");
		ev += b;
		return this;
	}
	public MgEventStoreObject Remove (VoidFunction b){
		if (showLog) Debug.Log("Event " + name + " --- Remove(VoidFunction b)");
		ev -= b;
		return this;
	}
	
	public void Run (ProductsStore storeObject){
		if (showLog) Debug.Log("Event " + name + " --- Run()");
		if (!isLocked){
			if (ev != null){
				if (showLog) {
					int count = ev.GetInvocationList().Length;
					Debug.Log("Calling event " + name + " for " + count + " listeners...");
				}
				ev(storeObject);
				if (showLog) Debug.Log("Event " + name + " successful called");
			} else {
				if (showLog) Debug.Log("Event " + name + " will be not called - no listeners");
			}
		} else {
			if (showLog) Debug.Log("Event " + name + " is locked - it will not be called");
		}
	}
	/// <summary>
	/// Returns the listener count, then runs the event with the given ProductsStore.
	/// </summary>
	public int RunAndReturnListenersCount (ProductsStore storeObject){
		if (showLog) Debug.Log("Event " + name + " --- RunAndReturnListenersCount()");
		int retValue = GetListenersCount();
		Run(storeObject);
		return retValue;
	}
	public override int GetListenersCount (){
		if (showLog) Debug.Log("Event " + name + " --- GetListenersCount()");
		return ev == null ? 0 : ev.GetInvocationList().Length;
	}
	
	public static MgEventStoreObject operator +(MgEventStoreObject a, VoidFunction b){
		if (a != null && b != null) { //make sure a is not null, because an 'event' is never null!
			return a.Add(b);
		}
		return a;
	}
	public static MgEventStoreObject operator -(MgEventStoreObject a, VoidFunction b){
		if (a != null && b != null) { 
			return a.Remove(b);
		}
		return a;
	}
}
