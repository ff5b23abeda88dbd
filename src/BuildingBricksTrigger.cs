/*
 * Shows a tinted placeholder for the brick or roof product a building phase needs, and each frame
 * checks what the current vehicle carries to drive a three-state snap indicator. Init collects the
 * accepted products from a parent BuildingBrickWalls or RoofBuilding and spawns the placeholder
 * from the first one's model. Update picks the first carried product that is accepted, swaps the
 * placeholder to its model and colours it active. Bringing it within range marks it ready to snap,
 * and releasing it in that state hands it to the walls or roof and destroys it. State and colour
 * change together in the ChangeColor* helpers, which do nothing while the component is disabled.
 */
using System.Collections.Generic;
using UnityEngine;

public class BuildingBricksTrigger : MonoBehaviour {
    private BuildingBrickWalls buildingWalls;
    private RoofBuilding roofBuilding;
    /// <summary>
    /// Products this trigger accepts; index 0 also supplies the initial placeholder model.
    /// </summary>
    private List<Product> brickProduct;
    private DragableProduct currentProduct;
    private Queue<DragableProduct> products;
    private HashSet<DragableProduct> toDeliver;
    private GameObject brickObject;
    private MeshRenderer[] renderers;
    private MaterialPropertyBlock propBlock;
    private Color activeColor;
    private Color readyToSnappColor;
    private Color inactiveColor;
    /// <summary>
    /// Rebuilt at the start of every Update from the current vehicle, so it holds only what is
    /// attached in this frame.
    /// </summary>
    private List<DragableObject> connectedObjects;
    private Vehicle prevFrameVehicle;
    private bool inited;
    /// <summary>
    /// Starts as active so that the first ChangeColorDeactivate in OnEnable really switches state
    /// and applies the inactive colour.
    /// </summary>
    [HideInInspector]
    public ProductSnappState state = ProductSnappState.active;

    /// <summary>
    /// Snap radius, used with a 5% margin in Update: with the default 3, a carried product becomes
    /// ready below 2.85 and drops back to active only beyond 3.15, so the state does not flicker at
    /// the edge.
    /// </summary>
    [Tooltip ("Dystans potrzebny do dolaczenia produktu do fazy")]
    public float maxDist = 3f;

    public enum ProductSnappState
    {
        inactive,
        active,
        canSnapp
    }

    private void Awake()
    {
        Init();
    }

    /// <summary>
    /// The inited flag makes repeat calls return at once, so calling this before or after Awake
    /// neither duplicates the placeholder nor resets the collections.
    /// </summary>
    public void Init()
    {
        if (inited)
        {
            return;
        }

        inited = true;
        buildingWalls = GetComponentInParent<BuildingBrickWalls>();
        roofBuilding = GetComponentInParent<RoofBuilding>();
        products = new Queue<DragableProduct>();
        toDeliver = new HashSet<DragableProduct>();
        brickProduct = new List<Product>();

        if (buildingWalls != null)
            brickProduct.Add(buildingWalls.bricksSO);

        if (roofBuilding != null)
        {
            for (int i = 0; i < roofBuilding.requiredProducts.Length; i++)
            {
                brickProduct.Add(roofBuilding.requiredProducts[i].product);
            }
        }

        // Only the first accepted product's model is instantiated; parenting it here makes it
        // follow the trigger and be destroyed with it.
        if (brickProduct.Count > 0 && brickProduct[0].model != null)
        {
            brickObject = Instantiate(brickProduct[0].model, transform.position, transform.rotation * brickProduct[0].model.transform.rotation) as GameObject;
            brickObject.transform.parent = transform;
            renderers = brickObject.GetComponentsInChildren<MeshRenderer>();
        }

        activeColor = GameController.getInstance().environmentConfiguration.targetObjectColor;
        readyToSnappColor = GameController.getInstance().environmentConfiguration.snappTargetObjectColor;
        inactiveColor = GameController.getInstance().environmentConfiguration.unsnappedObjectColor;
        propBlock = new MaterialPropertyBlock();

        // Hidden at setup; OnEnable, which Unity runs right after Awake for an enabled component,
        // shows it again and applies the inactive colour.
        if (brickObject != null && enabled)
            brickObject.SetActive(false);

        connectedObjects = new List<DragableObject>();
    }

    private void OnEnable()
    {
        if (brickObject != null)
            brickObject.SetActive(true);
        ChangeColorDeactivate();
    }

    private void OnDisable()
    {
        if (brickObject != null)
            brickObject.SetActive(false);
    }

    /// <summary>
    /// Each frame ends in one of three ways: the tracked product keeps being checked for distance
    /// or delivery, a newly carried matching product is picked, or everything resets to inactive
    /// when there is no supported vehicle.
    /// </summary>
    private void Update()
    {
        Vehicle currentVehicle = null;

        connectedObjects.Clear();
        // Only a ConnectingVehicle (its whole list) or an Excavator (its single joint product) is
        // read; any other vehicle leaves currentVehicle null and falls through to the reset
        // branch.
        if (GameController.getInstance().currentVehicle is ConnectingVehicle)
        {
            currentVehicle = GameController.getInstance().currentVehicle as ConnectingVehicle;
            if (currentVehicle != null)
                connectedObjects.AddRange((currentVehicle as ConnectingVehicle).connectedObjects);
        }
        else if (GameController.getInstance().currentVehicle is Excavator)
        {
            currentVehicle = GameController.getInstance().currentVehicle as Excavator;
            if (currentVehicle != null)
            {
                if ((currentVehicle as Excavator).jointConnector.curDragableProduct != null)
                    connectedObjects.Add((currentVehicle as Excavator).jointConnector.curDragableProduct);
            }
        }
        if (currentVehicle != null)
        {
            if (currentProduct != null)
            {
                // A product stays tracked while it is still attached, or in the first frame after
                // release if it was released while ready to snap, which is the moment of delivery.
                if (connectedObjects.Contains(currentProduct) || (state == ProductSnappState.canSnapp && currentProduct.connectedVehicle == null))
                {
                    var dist = Vector3.Distance(currentProduct.transform.position, brickObject.transform.position);
                    if (currentProduct.connectedVehicle != null)
                    {
                        if (dist < maxDist * 0.95f)
                            ChangeColorPrepareToSnapp();
                        else if (state == ProductSnappState.canSnapp && dist > maxDist * 1.05f)
                            ChangeColorActivate();
                    }
                    else
                    {
                        // A product released while only active is just dropped from tracking and
                        // stays in the world.
                        if (state == ProductSnappState.canSnapp)
                        {
                            // Walls are checked first; for the roof, the product is destroyed only
                            // when DeliverProduct returns true, otherwise it remains in the scene.
                            if (buildingWalls != null)
                            {
                                buildingWalls.BricksDelivered(currentProduct);
                                Destroy(currentProduct.gameObject);
                            }
                            else if (roofBuilding != null)
                            {
                                if (roofBuilding.DeliverProduct(currentProduct))
                                    Destroy(currentProduct.gameObject);
                            }
                        }

                        ChangeColorDeactivate();
                        currentProduct = null;
                    }
                    return;
                }
            }
            // Reached when no product is tracked or the tracked one is no longer carried and was
            // not ready; the loop below takes the first carried DragableProduct whose Product is
            // accepted.
            currentProduct = null;
            if (connectedObjects.Count > 0)
            {
                DragableProduct product;
                for (int i = 0; i < connectedObjects.Count; i++)
                {
                    if (connectedObjects[i] is DragableProduct)
                    {
                        product = connectedObjects[i] as DragableProduct;
                        if (brickProduct.Contains(product.product))
                        {
                            // Because currentProduct was cleared above, ChangeModel always
                            // rebuilds the placeholder for the newly picked product.
                            ChangeModel(product.product);
                            currentProduct = product;
                            ChangeColorActivate();
                            return;
                        }
                    }
                }
            }
            else
            {
                ChangeColorDeactivate();
            }

            prevFrameVehicle = currentVehicle;
        }
        else
        {
            currentProduct = null;
            ChangeColorDeactivate();
        }

    }


    /// <summary>
    /// Destroys the placeholder and instantiates prod.model with the trigger's rotation combined
    /// with the model's own; renderers are re-read because the old ones went with the destroyed
    /// object. Skipped when the tracked product already uses prod.
    /// </summary>
    public void ChangeModel(Product prod)
    {
        if (currentProduct == null || currentProduct.product != prod)
        {
            Destroy(brickObject);
            brickObject = Instantiate(prod.model, transform.position, transform.rotation * prod.model.transform.rotation) as GameObject;
            brickObject.transform.parent = transform;
            renderers = brickObject.GetComponentsInChildren<MeshRenderer>();
        }
    }

    /// <summary>
    /// A MaterialPropertyBlock overrides _Color per renderer without modifying the shared
    /// materials; reading the block first keeps any other values already set on it.
    /// </summary>
    private void ChangeColor(Color col)
    {
        if (renderers != null && renderers.Length > 0)
        {
            for (int i = 0; i < renderers.Length; i++)
            {
                renderers[i].GetPropertyBlock(propBlock);
                propBlock.SetColor("_Color", col);
                renderers[i].SetPropertyBlock(propBlock);
            }
        }
    }

    private void ChangeColorActivate()
    {
        if (state != ProductSnappState.active && enabled)
        {
            state = ProductSnappState.active;
            ChangeColor(activeColor);
        }
    }

    /// <summary>
    /// Only an active product can become ready, so the disconnect notification fires once per
    /// approach instead of every frame.
    /// </summary>
    private void ChangeColorPrepareToSnapp()
    {
        if (state == ProductSnappState.active && enabled)
        {
            state = ProductSnappState.canSnapp;
            ChangeColor(readyToSnappColor);
            MGNotifications2.GetInstance().SendNotification(MGNotifications2.NotificationTypes.CRANE_CARGO_IS_READY_DISCONNECT, null, null);
        }
    }

    private void ChangeColorDeactivate()
    {
        if (state != ProductSnappState.inactive && enabled)
        {
            state = ProductSnappState.inactive;
            ChangeColor(inactiveColor);
        }
    }

    private void ChangeColorSnapped()
    {
        ChangeColor(Color.white);
    }

    /// <summary>
    /// White colour, component off (OnDisable hides the placeholder), then the placeholder is shown
    /// again, so it stays visible while Update no longer runs.
    /// </summary>
    public void SnappAndDisable()
    {
        state = ProductSnappState.inactive;
        ChangeColorSnapped();
        enabled = false;
        brickObject.SetActive(true);
    }

    /// <summary>
    /// Destroys the GameObject of every queued product and leaves the queue empty; does nothing if
    /// Init has not created the queue.
    /// </summary>
    public void Clear()
    {
        DragableProduct dr = null;
        if (products != null)
        {
            while (products.Count > 0)
            {
                dr = products.Dequeue();
                Destroy(dr.gameObject);
            }
            products.Clear();
        }
    }
}
