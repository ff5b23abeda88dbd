/*
 * Vehicle that carries DragableObjects in a list up to connectionLimit; connecting sets the
 * object's connectedVehicle back-reference and disconnecting clears it.
 */
using System.Collections.Generic;
using UnityEngine;

public class ConnectingVehicle : Vehicle
{
    [Header("ConnectingVehicle")]
    public bool isTransportVehicle;
    public List<DragableObject> connectedObjects;
    public int connectionLimit = 30;

    protected override void SetUp()
    {
        base.SetUp();
        if (connectedObjects == null)
        {
            connectedObjects = new List<DragableObject>();
        }
    }

    public virtual bool SetUpConnection(DragableObject draObj)
    {
        // Refused when the object has an rc, is already on any vehicle, or the list is full (with
        // the default limit of 30, the 31st connection fails). OnConnect runs only for objects not
        // yet marked used.
        if ((draObj.rc == null) && (draObj.connectedVehicle == null) && connectionLimit > connectedObjects.Count)
        {
            draObj.connectedVehicle = this;

            if (!draObj.used)
            {
                draObj.OnConnect(isTransportVehicle);
            }
            connectedObjects.Add(draObj);
            return true;
        }
        return false;
    }

    public virtual void ResolveDisconnection(DragableObject draObj)
    {
        if (draObj != null && draObj.connectedVehicle != null)
        {
            draObj.connectedVehicle = null;
            draObj.Disconnect();
        }

        // Removal runs even when the back-reference was already clear, so the list stays in step
        // with the objects.
        connectedObjects.Remove(draObj);
    }
}
