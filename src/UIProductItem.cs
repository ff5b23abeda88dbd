/*
 * A store row for one product: the player picks an amount in multiples of storeSellUnit, chooses
 * pickup or delivery, and buys with coins. The amount can be changed by held arrows, the slider or
 * typed text. Typed and toggle changes go through ValidateAmount, which caps the amount at what
 * the coins afford, raises it to at least one unit, and redraws prices. After a purchase,
 * PurchaseSuccessful adds to the profile's stock and raises "StoreProductBought". Every subscribed
 * row then revalidates against the new balance.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIProductItem : MonoBehaviour {

	[Header("Data")]
	public Product product;
	public ProductsStore store;
	public UIStore uiStore;

	[Header("Fields")]
	public Text			productName;
	public Image		productIcon;
	public InputField   amountInput;
	public Button		leftArrow;
	public Button		rightArrow;
	public ToggleGroup  deliveryOptions;
	public Toggle		toggleDelivery;
	public Text			deliveryPrice;
	public Toggle  		togglePickup;
	public Button   	buyButton;

	public Text  		units;
	public Text  		deliveryPlaceName;

	public GameObject deliveryPlace;
	public Text deliveryPlaceMapName;

	public Text  		maxAmount;

	public Slider slider;

	/// <summary>
	/// Step direction while an arrow is held: 1, -1 or 0.
	/// </summary>
	private int speed;
	[HideInInspector]
	public int amount;

	private bool isActive;

	/// <summary>
	/// Time of the last step. Resetting it to 0 makes the first Update after a press step at once.
	/// </summary>
	private float lastInc;

	/// <summary>
	/// Both prices are set only in ToggleChanged and stay 0 until it runs.
	/// </summary>
	private int deliveryPriceValue;
	private int productPrice;

	private MgEventProductIntObject storeProductBoughtInstance;

	private void OnEnable(){
		storeProductBoughtInstance = MgEvents<MgEventProductIntObject>.instance["StoreProductBought"];
		storeProductBoughtInstance += ProductBought;
	}

	private void OnDisable(){
		storeProductBoughtInstance -= ProductBought;
	}

	public void Build(){
		// An uncountable product with a store hides the delivery choice and shows the store's name
		// instead.
		if (product != null && store != null && product.uncountable) {
			deliveryOptions.gameObject.SetActive (false);
			deliveryPlace.SetActive (true);
			deliveryPlaceMapName.text = store.storeName;
		} else {
			deliveryOptions.gameObject.SetActive (true);
			deliveryPlace.SetActive (false);
		}
		// product must be set here; only the check above allows null.
		productName.text = product.productName;
		productIcon.sprite = SpritesAtlas.GetInstance ().GetSprite (product.iconAtlasName, product.iconName);

		togglePickup.isOn = true;
		toggleDelivery.isOn = false;

		if (store != null) {
			deliveryPlaceName.text = "获取位置：" + store.storeName;
		}

		int max = 0;
		// The cap is the amount the selected construction's building still needs. Without a
		// building the label is hidden and the cap is 0.
		if (GameController.getInstance().currentSelectedConsruction != null && GameController.getInstance().currentSelectedConsruction.building != null) {
			max = GameController.getInstance().currentSelectedConsruction.building.GetProductRequiredAmount (product);
			if (max > 0) {
				maxAmount.text = "所需的量 " + max + " " + product.unit;
			} else {
				maxAmount.gameObject.SetActive (false);
			}
		} else {
			max = 0;
			maxAmount.gameObject.SetActive (false);
		}

		UIBuyButton buttonPrice = buyButton.GetComponent<UIBuyButton> ();
		
		if (buttonPrice != null) {
			buttonPrice.Build ();
		}

		slider.maxValue = (float)max;
	}

	public void Increment(){
		if (isActive == false) {
			isActive = true;
			speed = 1;
			lastInc = 0f;
		}
	}

	public void Decrement(){
		if (isActive == false) {
			isActive = true;
			speed = -1;
			lastInc = 0f;
		}
	}

	public void ArrowUp(){
		isActive = false;
		speed = 0;
	}

	private void Update(){
		// A step happens at most every 0.25 s. For example, with storeSellUnit 5 a held right
		// arrow gives 5, 10, 15 on successive steps.
		if (isActive == true && Time.time > lastInc + 0.25) {
			amount += speed * product.storeSellUnit;
			amountInput.text = amount.ToString();

			lastInc = Time.time;

			// The slider counts whole sell units: with amount 15 and unit 5 it shows 3.
			slider.value = (float)(amount / product.storeSellUnit);
		}
	}

	public void ValueChanged(){
		int a = 0;
		if(int.TryParse(amountInput.text, out a)){
			amount = a;
		}
		// Rounds down to a whole unit: 17 with unit 5 becomes 15.
		amount -= amount % product.storeSellUnit;
		ValidateAmount ();
	}

	public void ToggleChanged(){
		if (product != null && store != null) {
			// With delivery on, each unit costs coinPrice plus the product's deliveryPrice, and
			// the store's fee is added once per order.
			if (toggleDelivery.isOn == true) {
				deliveryPriceValue = store.deliveryPrice;
				productPrice = product.coinPrice + product.deliveryPrice;
			} else {
				deliveryPriceValue = 0;
				productPrice = product.coinPrice;
			}
		}

		ValidateAmount();
	}

	public void SliderChanged(){
		// Slider value 3 with unit 5 gives an amount of 15.
		amount = (int)(slider.value * product.storeSellUnit);
		amountInput.text = amount.ToString();
	}

	private void ValidateAmount(){
		// Cost is productPrice times whole units plus the fee. For example, price 12, fee 20, 100
		// coins and amount 50 with unit 5 costs 140, so the amount drops to (80 / 12 = 6 units) ×
		// 5 = 30.
		if ((productPrice * (amount / product.storeSellUnit) + deliveryPriceValue) > GameController.getInstance().currentProfile.profileData.coins) {
			amount = (int)Mathf.Floor(((GameController.getInstance().currentProfile.profileData.coins - (deliveryPriceValue)) / (productPrice))) * product.storeSellUnit;
			amount -= amount % product.storeSellUnit;
		}
		// The amount never drops below one unit, even when the coins cannot pay for it.
		if (amount < product.storeSellUnit) {
			amount = product.storeSellUnit;
		}

		DisplayPrice ();
	}

	private void DisplayPrice(){
		UIBuyButton uib = buyButton.GetComponent<UIBuyButton> ();
		// The buy price includes the fee only when delivery is on.
		uib.price.text = (productPrice * (amount / product.storeSellUnit) + deliveryPriceValue).ToString ();
		
		amountInput.text = amount.ToString ();
		// The delivery label always shows the delivery cost for the current amount, whichever
		// toggle is on; store must not be null.
		deliveryPrice.text = (product.deliveryPrice * (amount / product.storeSellUnit) + store.deliveryPrice).ToString();
	}


	public void BuyProduct(){
		if (amount > 0) {
			TutorialManager.GetInstance().TriggerTutorial(29,false,false);
			// The quantity passed is the number of sell units, and coins go by ref so the balance
			// changes in place.
			MGPaymentSystem.GetInstance().BuyItem((Inapp)product,amount / product.storeSellUnit, gameObject, ref GameController.getInstance().currentProfile.profileData.coins);
		}
	}

	/// <summary>
	/// Adds to this product's STORE entry for a delivery, or its WAREHOUSE entry for a pickup (the
	/// store's spots show warehouse stock), creating it if absent. It stores the store's delivery
	/// price and name for a later delivery.
	/// </summary>
	private void PurchaseSuccessful(){
		System.Collections.Generic.List<ProductData> products = GameController.getInstance().currentProfile.products;
		ProductData.ProductLocation location = toggleDelivery.isOn ? ProductData.ProductLocation.STORE : ProductData.ProductLocation.WAREHOUSE;
		
		ProductData data = null;
		
		// The loop has no break, so the last entry matching both product and location is used.
		foreach (ProductData pd in products) {
			if (pd.location == location && pd.product == this.product) {
				data = pd;
			}
		}
		
		if (data == null) {
			data = new ProductData();
			data.product = this.product;
			data.location = location;
			GameController.getInstance().currentProfile.products.Add(data);
		}
		
		// The amount is added in product units, not sell units.
		data.amount += amount;
		data.deliveryPrice = store.deliveryPrice;
		data.storeName = store.storeName;

		bool showMessage = true;

		if (toggleDelivery.isOn) {
			uiStore.ShowDeliverPanel(data);
			showMessage = false;
		} else {
			// A pickup raises a per-profile count kept in PlayerPrefs under profileID +
			// "bought_products" and checks the "store_buy" achievement against it.
			int count = PlayerPrefs.GetInt(GameController.getInstance().currentProfile.profileID + "bought_products", 0);
			count++;
			PlayerPrefs.SetInt(GameController.getInstance().currentProfile.profileID + "bought_products", count);
			AchievementsManager.GetInstance().CheckAchievement("store_buy", count);

			if(showMessage){
				EventsManager.GetInstance().ProductBoughtNotification(product);
				MGNotifications2.GetInstance().SendNotification(MGNotifications2.NotificationTypes.MATERIALS_WAS_BOUGHT, null, null);
			}
			else{
				MgEvents<MgEventBool>.instance["StoreAmountChanged"].Run(false);
			}
		}

		// The event is raised before amount is reset, so handlers receive the bought amount.
		MgEvents<MgEventProductIntObject>.instance["StoreProductBought"].Run(product,amount);
		
		
		// After the reset, DisplayPrice shows zero units and only the delivery fee, if any.
		amount = 0;
		
		DisplayPrice ();
	}
	
	private void PurchaseFailed(){

	}

	/// <summary>
	/// The arguments are ignored; the row just rechecks its amount against the changed coin
	/// balance.
	/// </summary>
	private void ProductBought(Product product, int amount){
		ValidateAmount();
	}
}
