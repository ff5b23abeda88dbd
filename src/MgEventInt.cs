/*
 * Named MgEvent carrying an int. Handlers join through Add or +, leave through Remove or -, and
 * Run calls them all with the number unless isLocked is true, logging each step when showLog is
 * set.
 */
using UnityEngine;

public class MgEventInt : MgEvent
{	
	private IntFunction ev;
	public delegate void IntFunction (int number);		
	public MgEventInt Add(IntFunction b)
	{
		if (showLog){Debug.Log("Event " + name + " --- Add(VoidFunction b)");}
		
		ev += b;
		return this;
	}
	
	public MgEventInt Remove (IntFunction b)
	{
		if (showLog){Debug.Log("Event " + name + " --- Remove(VoidFunction b)");}	
		ev -= b;
		return this;
	}
	public void Run (int number)
	{ 
		if (showLog){Debug.Log("Event " + name + " --- Run()");}		
		// A locked event drops the call; nothing is queued for later.
		if (isLocked != true)
		{
			if (ev != null)
			{
				if (showLog)
				{
					int listeners = ev.GetInvocationList().Length;
					Debug.Log("Calling event " + name + " for "  + listeners + " listeners...");
				}				
				ev(number);
				if (showLog){Debug.Log("Event " + name + " successful called");}
			}
			else
			{
				if (showLog){Debug.Log("Event " + name + " will be not called - no listeners");}
			}
		}
		else
		{
			if (showLog){Debug.Log("Event " + name + " is locked - it will not be called");}
		}		
	}
	
	public int RunAndReturnListenersCount (int number)
	{
		if (showLog){Debug.Log("Event " + name + " --- RunAndReturnListenersCount()");}
		
		// Counted before Run, so the result reflects the listeners at call time even if a handler
		// unsubscribes during the call.
		int listeners = GetListenersCount();
		Run(number);
		
		return listeners;
	}
	
	public override int GetListenersCount ()
	{
		if (showLog){Debug.Log("Event " + name + " --- GetListenersCount()");}
		
		return (ev == null) ? 0 : ev.GetInvocationList().Length;
	}
	
	/* operators */
	public static MgEventInt operator +(MgEventInt a, IntFunction b)
	{
		// A null event or handler leaves a unchanged, so += on a null event stays null instead of
		// throwing.
		if(a != null && b != null)
		{	return a.Add(b);	}	
		
		return a;
	}
	
	public static MgEventInt operator -(MgEventInt a, IntFunction b)
	{
		if(a != null && b != null)
		{	return a.Remove(b);	}	
		
		return a;
	}	
}
