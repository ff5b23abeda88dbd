/*
 * Draggable product that adds itself to GameController's product list on Awake and removes itself
 * on destroy. It keeps its rigidbody's centre of mass at the value seen in Awake plus an
 * adjustable offset. Connecting and disconnecting set and clear the used flag, and DeliverToConstr
 * moves the product to a building's spawn point.
 */
using UnityEngine;
using System.Collections.Generic;

public class DragableProduct : DragableObject
{
    public Product product;
    public PlotObject plotObj;
    public bool isInStoreBorders = false;
    public Vector3 centerOfMassOffset = Vector3.zero;

    public Vector3 startCOM = Vector3.zero;
    protected override void Awake()
    {
        base.Awake();

        // Captured once after base.Awake. Update compares against this plus centerOfMassOffset
        // every frame, so a runtime change to the offset is applied on the next frame.
        startCOM  = _rigidbody.centerOfMass;

        if (GameController.getInstance () != null && GameController.getInstance().productsList != null)
        {
            GameController.getInstance().productsList.Add(this);
        }
    }

	protected override void InitMark(MapIconPoint mapPoint)
    {
        base.InitMark(mapPoint);
        mapPoint.type = MapIconPoint.MapIconType.PRODUCT;
    }

    void OnDestroy()
    {
        if (GameController.getInstance() != null)
        {
            GameController.getInstance().productsList.Remove(this);    
        }
    }

    protected override void Update()
    {
        base.Update();
        if(_rigidbody.centerOfMass != startCOM + centerOfMassOffset)
        {
            _rigidbody.centerOfMass = startCOM + centerOfMassOffset;
        }
    }

    public override void OnConnect(bool transport = false)
    {
        base.OnConnect(transport);
        used = true;
    }

    public override void OnDisconnect()
    {
        // Cleared before base.OnDisconnect runs.
        connectedVehicle = null;
        used = false;
        base.OnDisconnect();
    }
    
    public bool DeliverToConstr(Building build)
    {
        Vector3 pos = build.GetProductSpawnPoint(product);

        // A zero vector from GetProductSpawnPoint is treated as no spawn point, so a point exactly
        // at the world origin counts as a failed delivery and the product stays where it was.
        if (pos != default(Vector3))
        {
            transform.position = pos;
            transform.rotation = build.transform.rotation;
            isInStoreBorders = false;
            return true;
        }

        return false;
    }
}
