/*
 * Extends GameObjectData with a product's asset, amount, storage location, store details and plot.
 * ES2UserType_ProductData saves the location as an int, together with the product and plot names
 * and the amount.
 */
using UnityEngine;

[System.Serializable]
public class ProductData : GameObjectData
{
    /// <summary>
    /// NONE and SHOP are aliases of STORE, so all three are the value 0 and can't be told apart
    /// once saved as an int. ON_MAP is 2 and QUEST is 3.
    /// </summary>
    public enum ProductLocation { STORE, WAREHOUSE, ON_MAP, QUEST, NONE = STORE, SHOP = STORE };

    private Product m_product;
    [SerializeField]
    private int m_amount;
    [SerializeField]
    private ProductLocation m_location;
    [SerializeField]
    private bool m_inStore;
    [SerializeField]
    private bool m_spawned;
    [SerializeField]
    private int m_deliveryPrice;
    [SerializeField]
    private string m_storeName;
    private PlotObject m_plotObject;

    public ProductData()
    {

    }
    /// <summary>
    /// Sets the product through its property; amount and location keep their defaults of 0 and
    /// STORE.
    /// </summary>
    public ProductData(Product p)
    {
        product = p;
    }
    public Product product
    {
        get
        {
            return m_product;
        }
        set
        {
            m_product = value;
        }
    }

    public int amount
    {
        get
        {
            return m_amount;
        }

        set
        {
            m_amount = value;
        }
    }

    public ProductLocation location
    {
        get
        {
            return m_location;
        }

        set
        {
            m_location = value;
        }
    }

    public bool inStore
    {
        get
        {
            return m_inStore;
        }

        set
        {
            m_inStore = value;
        }
    }

    public int deliveryPrice
    {
        get
        {
            return m_deliveryPrice;
        }

        set
        {
            m_deliveryPrice = value;
        }
    }

    public string storeName
    {
        get
        {
            return m_storeName;
        }

        set
        {
            m_storeName = value;
        }
    }

    public PlotObject plotObject
    {
        get
        {
            return m_plotObject;
        }

        set
        {
            m_plotObject = value;
        }
    }
}
