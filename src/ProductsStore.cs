/*
 * Asset describing a store: name, icon atlas and icon, description, products, a user-products flag
 * and a delivery price defaulting to 0.
 */
using UnityEngine;
using System.Collections.Generic;

public class ProductsStore : ScriptableObject
{
    public string storeName;
    public string storeIconAtlas;
    public string storeIcon;
    public string descriptionText;
    public List<Product> products;
    public bool userProducts;
    public int deliveryPrice = 0;
}
