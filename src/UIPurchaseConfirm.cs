/*
 * Shows a store purchase result while enabled. It subscribes to the product-spawned and no-space
 * events from EventsManager, fills the matching header and body templates, shows that container
 * and moves the panel to the front. Both containers are hidden each time the panel is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPurchaseConfirm : MonoBehaviour
{
    public GameObject spawnContainer;
    public GameObject noSpaceCotainer;
    [Multiline]
    public string spawnTextHeaderTemplate;
    public Text spawnTextHeader;
    [Multiline]
    public string spawnTextTemplate;
    public Text spawnText;
    [Multiline]
    public string noSpaceTextHeaderTemplate;
    public Text noSpaceTextHeader;
    [Multiline]
    public string noSpaceTextTemplate;
    public Text noSpaceText;
    
    void OnEnable()
    {
        // The handlers are removed in OnDisable, so a disabled panel no longer reacts to the
        // events.
        EventsManager.OnProductSpawnAction += ProductSpawned;
        EventsManager.OnNoSpaceInStoreAction += NoSpace;

        spawnContainer.SetActive(false);
        noSpaceCotainer.SetActive(false);
    }

    void OnDisable()
    {
        EventsManager.OnProductSpawnAction -= ProductSpawned;
        EventsManager.OnNoSpaceInStoreAction -= NoSpace;
    }

    void ProductSpawned(Product product, string storeName)
    {
        // Placeholders are replaced literally. For example, "[productname] arrived at [storename]"
        // becomes "Drill arrived at Depot".
        spawnTextHeader.text = spawnTextHeaderTemplate.Replace("[storename]", storeName).Replace("[productname]", product.productName);
        spawnText.text = spawnTextTemplate.Replace("[storename]", storeName).Replace("[productname]", product.productName);
        
        spawnContainer.SetActive(true);
        
        // As the last sibling, the panel draws above the other children of its parent.
        GetComponent<RectTransform>().SetAsLastSibling();
    }

    void NoSpace(Product product, string storeName)
    {
        noSpaceTextHeader.text = noSpaceTextHeaderTemplate.Replace("[storename]", storeName).Replace("[productname]", product.productName);
        noSpaceText.text = noSpaceTextTemplate.Replace("[storename]", storeName).Replace("[productname]", product.productName);
        
        noSpaceCotainer.SetActive(true);
        
        GetComponent<RectTransform>().SetAsLastSibling();
    }
}
