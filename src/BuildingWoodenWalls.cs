/*
 * Runs a wall-building task that starts and finishes around vehicles standing in its trigger
 * zones. Trigger callbacks keep a list of the vehicle colliders inside, and when the last one
 * leaves they set canStart and canFinish. Init resets the digging ground and, one frame later,
 * frees any vehicles still inside, shows unsnapped parts and, on a loaded build, removes the
 * required products. Finish turns on the end triggers and waits in FinishCoroutine for canFinish
 * before swapping the targets and parts for the finished object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;

public class BuildingWoodenWalls : SnappableTarget
{
    [Header("BuildingWoodenWalls")]
    public RequiredProducts[] requiredProducts;
    public BuildingGround diggingGround;
    public bool canStart;
    public bool canFinish;
    public BoxCollider startTrigger;
    public BoxCollider[] endTrigger;
    public GameObject foundation;
    public List<Collider> vehicles;
    private int loopsCount;


    /// <summary>
    /// Turns off every BoxCollider on this object, then turns the start trigger back on, so only it
    /// is live until Finish enables the end triggers.
    /// </summary>
    private void Awake()
    {
        BoxCollider[] componentsInChildren = base.GetComponents<BoxCollider>();
        for (int i = 0; i < componentsInChildren.Length; i++)
        {
            componentsInChildren[i].enabled = false;
        }
        this.startTrigger.enabled = true;
    }

    public override void Init()
    {
        base.Init();
        if (this.foundation != null)
        {
            this.foundation.SetActive(true);
        }

        // Falls back to the build's own ground when none is assigned in the inspector.
        if (this.diggingGround == null)
        {
            this.diggingGround = this.build.ground;
        }

        if (this.diggingGround != null)
        {
            this.diggingGround.ResetTask(this.build);
        }

        this.canStart = false;
        base.StartCoroutine(this.InitCoroutine());
        MGNotifications2.GetInstance().SendNotification(MGNotifications2.NotificationTypes.CARGO_TO_WALLS, null, null);
    }

    private IEnumerator InitCoroutine()
    {
        // Waits until the end of the frame before reading the vehicle list that the trigger
        // callbacks fill.
        yield return new WaitForEndOfFrame();
        HashSet<Vehicle> deliveredVehicles = new HashSet<Vehicle>();
        // The list holds colliders, so one vehicle can appear more than once; the set makes sure
        // each vehicle is passed to DeliveVehicleFree only once.
        for (int i = 0; i < this.vehicles.Count; i++)
        {
            Vehicle vehicle = this.vehicles[i].GetComponentInParent<Vehicle>();
            if ((vehicle != null) && (!deliveredVehicles.Contains(vehicle)))
            {
                this.build.area.DeliveVehicleFree(vehicle, true);
                deliveredVehicles.Add(vehicle);
            }
        }
        foreach (SnappableObject obj2 in this.snappableObjects)
        {
            if ((obj2.targetPostions == null) || (obj2.targetPostions.Count == 0))
            {
                if (obj2.snappedTarget == null)
                {
                    obj2.gameObject.SetActive(true);
                }
            }
        }
        // Only runs when the build was loaded but this target was not; the required products are
        // then destroyed from the build.
        if (!this.loaded && this.build.loaded)
        {
            for (int j = 0; j < this.requiredProducts.Length; j++)
            {
                this.build.DestroyResources(this.requiredProducts[j].product, this.requiredProducts[j].amount);
            }
        }
        yield break;
    }

    public override void Finish(bool skippded = false)
    {
        foreach (BoxCollider collider in this.endTrigger)
        {
            collider.enabled = true;
        }
        this.canFinish = false;
        // Starts with an empty list, so canFinish can only become true again through a later
        // OnTriggerExit.
        this.vehicles = new List<Collider>();
        this.finished = true;
        base.StartCoroutine(this.FinishCoroutine());
    }

    private void OnTriggerEnter(Collider col)
    {
        // Checks parents first, then children, so a collider on either side of the Vehicle
        // component is counted.
        Vehicle component = col.GetComponentInParent<Vehicle>();
        if (component == null)
        {
            component = col.GetComponentInChildren<Vehicle>();
        }
        if ((component != null) && (!this.vehicles.Contains(col)))
        {
            this.vehicles.Add(col);
        }
    }

    private void OnTriggerExit(Collider col)
    {
        if (((col.GetComponentInParent<Vehicle>() != null) || (col.GetComponentInChildren<Vehicle>() != null)) && (this.vehicles.Contains(col)))
        {
            this.vehicles.Remove(col);
        }
        // Runs after any exit, vehicle or not, so the flags are set whenever the list is empty.
        if (this.vehicles.Count == 0)
        {
            this.canFinish = true;
            this.canStart = true;
        }
    }

    private IEnumerator FinishCoroutine()
    {
        while (!this.canFinish)
        {
            yield return new WaitForEndOfFrame();
            // Gives up waiting once the list is empty and the counter has passed 10; from a
            // counter of zero that takes at least twelve frames.
            if ((this.loopsCount++ > 10) && (this.vehicles.Count == 0))
            {
                break;
            }
        }
        foreach (GameObject obj2 in this.targets)
        {
            obj2.SetActive(false);
        }
        foreach (SnappableObject obj3 in this.snappableObjects)
        {
            obj3.gameObject.SetActive(false);
        }
        this.finishedObject.SetActive(true);
    }

    /// <summary>
    /// Returns true only when the build reports no unwanted products; the notifications are sent
    /// just for the construction the player has selected.
    /// </summary>
    public override bool CanStart(bool sendNotification)
    {
        Dictionary<Product, int> unwantedProductsDict = this.build.GetUnwantedProductsDict();
        if ((unwantedProductsDict.Count > 0) && sendNotification)
        {
            foreach (Product product in unwantedProductsDict.Keys)
            {
                if (product != null)
                {
                    object[] args = new object[] { unwantedProductsDict[product], product.productName };
                    if (((this.build != null) && (this.build.area != null)) && (GameController.getInstance().currentSelectedConsruction == this.build.area))
                    {
                        MGNotifications2.GetInstance().SendNotification(MGNotifications2.NotificationTypes.WRONG_PRODUCTS_FOR_TASK, args, null);
                    }
                }
            }
        }
        return (unwantedProductsDict.Count == 0);
    }

    /// <summary>
    /// Product and amount pair that InitCoroutine removes from a loaded build.
    /// </summary>
    [System.Serializable]
    public struct RequiredProducts
    {
        public Product product;
        public int amount;
    }
}
