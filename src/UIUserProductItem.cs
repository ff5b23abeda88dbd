/*
 * A row for one product the player owns. It shows the product's name, icon, amount, unit and
 * store, prices a delivery and a sell-back on its two buttons, and wires them. Selling an item
 * that lies on the map first removes the nearest matching object inside the store's borders, and
 * refuses the sale when there is none. A sale refunds half the coin value of the whole sell units,
 * zeroes the stock, raises "StoreAmountChanged" and refreshes the store views.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIUserProductItem : MonoBehaviour
{

	[Header ("Data")]
	public ProductData productData;
	public ProductsStore store;
	public UIStore uiStore;
	
	[Header ("Fields")]
	public Text productName;
	public Image productIcon;
	public Text amount;
	public Button deliveryButton;
	public Button sellButton;
	public Text units;
	public Text deliveryPlaceName;
	
	public void Build ()
	{
		// Uncountable products cannot be delivered, so their delivery button is hidden.
		if (productData.product.uncountable) {
			deliveryButton.gameObject.SetActive(false);
		}
		else{
			deliveryButton.gameObject.SetActive(true);
		}

		productName.text = productData.product.productName;
		productIcon.sprite = SpritesAtlas.GetInstance ().GetSprite (productData.product.iconAtlasName, productData.product.iconName);
		
		amount.text = productData.amount.ToString ();
		units.text = productData.product.unit;
		deliveryPlaceName.text = productData.storeName;

		UIBuyButton b = deliveryButton.GetComponent<UIBuyButton>();
		// The per-unit delivery cost counts whole sell units only. With deliveryPrice 2, amount
		// 23, unit 5 and a stored fee of 20, the label shows 2 × 4 + 20 = 28.
		b.price.text = (productData.product.deliveryPrice * (productData.amount / productData.product.storeSellUnit) + productData.deliveryPrice).ToString ();
		
		b.GetComponent<Button> ().onClick.RemoveAllListeners ();
		b.GetComponent<Button> ().onClick.AddListener (delegate {
			OrderDelivery ();
		});
		b.Build ();

		UIBuyButton bb = sellButton.GetComponent<UIBuyButton>();
		// Half the coin value, with integer division. Three units at coinPrice 5 give 15 / 2 = 7.
		bb.price.text = (productData.product.coinPrice * (productData.amount / productData.product.storeSellUnit) / 2).ToString ();
		bb.Build ();

		bb.GetComponent<Button> ().onClick.RemoveAllListeners ();
		bb.GetComponent<Button> ().onClick.AddListener (delegate {
			SellProduct ();
		});
	}

	public void OrderDelivery ()
	{
		uiStore.ShowDeliverPanel (productData);
	}

	public void SellProduct ()
	{
		// For stock placed on the map, the object of the same product that lies inside the store's
		// borders and closest to the recorded position is picked.
		if (productData.location == ProductData.ProductLocation.ON_MAP) {
			DragableProduct p = null;
			float shortestDistance = float.MaxValue;
			float distance = 0;
			for (int i = 0; i < GameController.getInstance ().productsList.Count; i++) {
				if (GameController.getInstance ().productsList [i].isInStoreBorders == true) {

					if (productData.product == GameController.getInstance ().productsList [i].product) {
						distance = Vector3.Distance (productData.position, GameController.getInstance ().productsList [i].transform.position);
						if (distance < shortestDistance) {
							p = GameController.getInstance ().productsList [i];
							shortestDistance = distance;
						}
					}
				}
			}

			if (p != null) {
				// The object is detached, moved up by 3, taken off the game's list and destroyed
				// after 0.2 s.
				p.Disconnect ();
				p._rigidbody.MovePosition (p._rigidbody.position + Vector3.up * 3);
				if (GameController.getInstance () != null) {
					GameController.getInstance ().productsList.Remove (p);
				}
				Destroy (p.gameObject, 0.2f);
			} else {
				// With no matching object, a notification is sent and the sale stops without a
				// refund.
				MGNotifications2.GetInstance ().SendNotification (MGNotifications2.NotificationTypes.CANT_SELL_PRODUCT, null, null);
				return;
			}
		}


		// The refund uses the same formula as the sell label, so the player receives what the
		// button showed.
		MGPaymentSystem.GetInstance ().AddCoins (productData.product.coinPrice * (productData.amount / productData.product.storeSellUnit) / 2, ref GameController.getInstance ().currentProfile.profileData.coins);
		productData.amount = 0;
		MgEvents<MgEventBool>.instance["StoreAmountChanged"].Run(false);

		uiStore.RefreshYourDeliveries ();
		uiStore.DisplayStoreData (store);
	}
}
