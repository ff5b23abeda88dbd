/*
 * Named event whose listeners take a Vehicle and a float, all kept in one multicast delegate. The
 * + and - operators add or remove a listener and return the same event, so "e += f" leaves e
 * pointing at that same event. Run calls every listener unless the event is locked or has no
 * listeners, and logs each step when showLog is set.
 */
using UnityEngine;

public class MgEventVehicleFloat : MgEvent
{
    public static MgEventVehicleFloat operator +(MgEventVehicleFloat a, VehicleFloatFunction b)
    {
        return (a.Add(b));
    }
    public static MgEventVehicleFloat operator -(MgEventVehicleFloat a, VehicleFloatFunction b)
    {
        return (a.Remove(b));
    }
    public delegate void VehicleFloatFunction(Vehicle v, float f);
    VehicleFloatFunction ev;

    public MgEventVehicleFloat Add(VehicleFloatFunction b)
    {
        if (showLog)
            Debug.Log("Event " + name + " --- operator +(MgEventVoid a, VoidFunction b)");
        ev += b;
        return (this);
    }
    public MgEventVehicleFloat Remove(VehicleFloatFunction b)
    {
        if (showLog)
            Debug.Log("Event " + name + " --- operator +(MgEventVoid a, VoidFunction b)");
        // If a listener was added twice, removing it takes away only its last registration.
        ev -= b;
        return (this);
    }
    public void Run(Vehicle v, float f)
    {
        if (showLog)
            Debug.Log("Event " + name + " --- Run()");
        if (!isLocked)
        {
            if (ev != null)
            {
                if (showLog)
                {
                    int count = ev.GetInvocationList().Length;
                    Debug.Log("Calling event " + name + " for " + count + " listeners...");
                }
                // Listeners run in the order they were added.
                ev(v, f);
                if (showLog)
                    Debug.Log("Event " + name + " successful called");
            }
            else
                if (showLog)
                Debug.Log("Event " + name + " will be not called - no listeners");
        }
        else if (showLog)
            Debug.Log("Event " + name + " is locked - it will not be called");
    }
    public int RunAndReturnListenersCount(Vehicle v, float f)
    {
        if (showLog)
            Debug.Log("Event " + name + " --- RunAndReturnListenersCount()");
        // The count is taken before Run and returned even when the event is locked and no listener
        // is called.
        int result = GetListenersCount();

        this.Run(v, f);

        return (result);
    }
    public override int GetListenersCount()
    {
        if (showLog)
            Debug.Log("Event " + name + " --- GetListenersCount()");
        return ((ev == null) ? 0 : ev.GetInvocationList().Length);
    }
};
