/*
 * Construction task holding the products to deliver and their store.
 */
using UnityEngine;

public class ConstructionDeliveryTask : ConstructionTask
{
    public Product[] products;
    public ProductsStore productSource;
}
