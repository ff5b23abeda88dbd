#define MG_EVENTS_DEBUG_LOG

using UnityEngine;

public class MgEventBool : MgEvent  
{
	public delegate void BoolFunction(bool statement);
	private BoolFunction ev;
		

	public MgEventBool(){}

	public MgEventBool Add(BoolFunction b){
		#if MG_EVENTS_DEBUG_LOG
		if( showLog ) 	Debug.Log("Event "+name+" --- Add(VoidFunction b)");
		#endif
		ev += b;						return this;
	}

	public MgEventBool Remove(BoolFunction b){
		#if MG_EVENTS_DEBUG_LOG
		if( showLog ) 	Debug.Log("Event "+name+" --- Remove(VoidFunction b)");
		#endif
		ev -= b;						return this;
	}

	public void Run(bool statement){
		#if MG_EVENTS_DEBUG_LOG
		if( showLog ) 	Debug.Log("Event "+name+" --- Run()");
		#endif
		
        if (!isLocked)
        {
			if (ev != null)
			{
				#if MG_EVENTS_DEBUG_LOG
				if( showLog ) 								Debug.Log("Calling event " + name + " for " + ev.GetInvocationList().Length + " listeners...");
				#endif
				
				ev(statement);
				
				#if MG_EVENTS_DEBUG_LOG
				if( showLog ) 								Debug.Log("Event "+name+" successful called");
				#endif
			}else{
				#if MG_EVENTS_DEBUG_LOG
				if( showLog ) 								Debug.Log("Event "+name+" will be not called - no listeners");
				#endif
			}
			
		}else{
			#if MG_EVENTS_DEBUG_LOG
			if( showLog ) 									Debug.Log("Event "+name+" is locked - it will not be called");
			#endif
		}
	}

	public int RunAndReturnListenersCount(bool statement){
		#if MG_EVENTS_DEBUG_LOG
		if( showLog ) 	Debug.Log("Event "+name+" --- RunAndReturnListenersCount()");
		#endif
		
		int count	=	GetListenersCount();
		Run(statement);
		
		return count;
	}

	public override int GetListenersCount(){
		#if MG_EVENTS_DEBUG_LOG
		if( showLog ) 	Debug.Log("Event "+name+" --- GetListenersCount()");
		#endif
		return ev == null ? 0 : ev.GetInvocationList().Length;
	}

	public static MgEventBool operator+(MgEventBool a, BoolFunction b){
		if( a != null && b != null ) 
			return a.Add(b);
		return a;
	}
	
	public static MgEventBool operator-(MgEventBool a, BoolFunction b){
		if( a != null && b != null ) 
			return a.Remove(b);
		return a;
	}

}
