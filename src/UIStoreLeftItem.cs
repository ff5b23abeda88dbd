// The game's store tab in the store screen: selecting it shows that store's products.
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UIStoreLeftItem : UILeftItem, IPointerClickHandler
{
	[Header("Data")]
	public ProductsStore storeObject;

	[Header("Fields")]
	public Image storeIcon;
	public Text storeName;

	private MgEventStoreObject storeSelectItemInstance;

	void OnEnable()
	{
		storeSelectItemInstance = MgEvents<MgEventStoreObject>.instance["StoreSelectItem"];
		storeSelectItemInstance += ItemSelected;
	}

	void OnDisable()
	{
		if (storeSelectItemInstance)
			storeSelectItemInstance -= ItemSelected;
	}

	/// <summary>
	/// Every tab hears the selection; each marks itself only when it holds the chosen store.
	/// </summary>
	public void OnPointerClick(PointerEventData eventData)
	{
		MgEvents<MgEventStoreObject>.instance["StoreSelectItem"].Run(storeObject);
	}

	public void Build()
	{
		if (storeObject == null)
			return;
		if (storeIcon != null)
			storeIcon.sprite = SpritesAtlas.GetInstance().GetSprite(storeObject.storeIconAtlas, storeObject.storeIcon);
		if (storeName != null)
			storeName.text = storeObject.storeName;
	}

	void ItemSelected(ProductsStore selectedStore)
	{
		SetStatus(selectedStore == storeObject);
	}
}
