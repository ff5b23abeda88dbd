/*
 * Row showing a product's name, its atlas icon and an amount as current / max, for example 3 / 10.
 * OpenStore passes the given panel id to ScreenManager.CloseAndOpenPanelWithId.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIProjectProductItem : MonoBehaviour {

    [Header("Data")]
    public Product product;
    public int maxAmount;
    public int currentAmount;

    [Header("Fields")]
    public Text productName;
    public Image icon;
    public Text amount;
    public Text price;

    public void Build()
    {
        productName.text = product.productName;
        icon.sprite = SpritesAtlas.GetInstance().GetSprite(product.iconAtlasName, product.iconName);
        amount.text = currentAmount + " / " + maxAmount;
    }

    public void OpenStore(string panelId)
    {
        ScreenManager.GetInstance().CloseAndOpenPanelWithId(panelId);
    }

}
