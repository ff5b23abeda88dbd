// The shop side of "GameHUD": the dealer and store buttons, the panels "Dealer", "Store" (with the
// delivery dialog) and "CoinsStore", the purchase notices (UIPurchaseConfirm), and the prefabs of
// their rows.
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
	static void BuildShopHud(Transform canvas, ScreenManager screens)
	{
		var dealer = BuildDealer(canvas, screens);
		var store = BuildStore(canvas, screens);
		var coins = BuildCoinsStore(canvas, screens);
		// The purchase notices are built but are not a registered panel. Their containers are
		// hidden by their own OK buttons, not through screens.
		BuildPurchaseConfirm(canvas);

		MakeButton(canvas, "DealerButton", "Dealer").onClick.AddPersistentListener(screens, "CloseAndOpenPanelWithId", "Dealer");
		MakeButton(canvas, "StoreButton", "Store").onClick.AddPersistentListener(screens, "CloseAndOpenPanelWithId", "Store");

		// Only these three panels join screens.panels, after each one has been fully built and
		// named.
		screens.panels.AddRange(new UIPanel[] { dealer, store, coins });
	}

	/// <summary>
	/// Wraps a plain button with a UIBuyButton and gives it an empty "Price" label child. Callers
	/// that need the Button itself fetch it with GetComponent&lt;Button&gt;, and the UIBuyButton
	/// stays on the same object.
	/// </summary>
	static UIBuyButton BuyButton(Transform parent, string name, string label)
	{
		var buy = MakeButton(parent, name, label).gameObject.AddComponent<UIBuyButton>();
		buy.price = Label(buy.transform, "Price", "");
		return buy;
	}

	/// <summary>
	/// An InputField whose text component is an empty "Text" label child. Callers add their own
	/// onEndEdit listeners.
	/// </summary>
	static InputField AmountField(Transform parent, string name)
	{
		var go = Node(name, parent);
		var input = go.AddComponent<InputField>();
		input.textComponent = Label(go.transform, "Text", "");
		return input;
	}

	// ---- the dealer: a card per dealer vehicle ----
	static UIDealer BuildDealer(Transform canvas, ScreenManager screens)
	{
		var panel = Node("Dealer", canvas, false);
		var dealer = panel.AddComponent<UIDealer>();
		dealer.panelName = "Dealer";
		dealer.vehiclesList = Vehicles();
		var content = Node("Content", panel.transform, false).transform;
		Label(content, "Title", "Dealer");
		var list = Node("Vehicles", content);
		// The same RectTransform serves as the dealer's vehiclesListContainer and, below, as the
		// scroll rect's content. Content added to that container is therefore what the ScrollRect
		// scrolls.
		dealer.vehiclesListContainer = (RectTransform)list.transform;
		dealer.scroll = content.gameObject.AddComponent<ScrollRect>();
		dealer.scroll.content = dealer.vehiclesListContainer;
		// The card prefab is kept in the static s_VehicleCard, passed by ref together with the
		// builder that makes it.
		dealer.vehicleItem = (RectTransform)Prefab(ref s_VehicleCard, BuildVehicleCard).transform;
		// Close calls ScreenManager.ClosePanel through a persistent listener, the same way the
		// Store and CoinsStore panels do.
		MakeButton(content, "Close", "Close").onClick.AddPersistentListener(screens, "ClosePanel");
		return dealer;
	}

	/// <summary>
	/// Prefab fields for the dealer card and its spec row, each handed to Prefab by ref.
	/// </summary>
	static GameObject s_VehicleCard, s_SpecsRow;

	/// <summary>A dealer card (UIDealerItem); UIDealerItem.Build wires Buy.</summary>
	static GameObject BuildVehicleCard()
	{
		// A null parent makes the card a root object, so it can serve as a prefab rather than live
		// under the canvas.
		var card = Node("VehicleCard", null);
		var item = card.AddComponent<UIDealerItem>();
		item.vehicleIcon = Node("Icon", card.transform).AddComponent<Image>();
		item.vehicleName = Label(card.transform, "Name", "");
		item.vehicleShortDescription = Label(card.transform, "ShortDescription", "");
		item.vehicleDescription = Label(card.transform, "Description", "");
		item.specsContainer = (RectTransform)Node("Specs", card.transform).transform;
		// The spec row prefab is built by a nested builder and stored in s_SpecsRow. The card's
		// specsItem points to that shared prefab.
		item.specsItem = (RectTransform)Prefab(ref s_SpecsRow, () =>
		{
			var row = Node("Spec", null);
			var spec = row.AddComponent<UISpecsItem>();
			spec.specName = Label(row.transform, "Name", "");
			spec.specValue = Label(row.transform, "Value", "");
			return row;
		}).transform;
		item.price = Label(card.transform, "Price", "");
		item.buyButton = MakeButton(card.transform, "Buy", "Buy");
		// The Owned marker is created and then switched off, so a fresh card starts without it.
		item.possess = Label(card.transform, "Owned", "Owned").gameObject;
		item.possess.SetActive(false);
		return card;
	}

	// ---- the store: a tab per store, its product rows (or the stock rows), the delivery dialog ----
	static UIStore BuildStore(Transform canvas, ScreenManager screens)
	{
		var panel = Node("Store", canvas, false);
		var store = panel.AddComponent<UIStore>();
		store.panelName = "Store";
		store.storesList = Stores();
		var content = Node("Content", panel.transform, false).transform;
		var tabs = Node("Stores", content);
		// The ToggleGroup sits on the tab container. The tabs' own Toggles are not given this
		// group here.
		tabs.AddComponent<ToggleGroup>();
		store.storesListContainer = (RectTransform)tabs.transform;
		store.productsListContainer = (RectTransform)Node("Products", content).transform;
		// Three row prefabs for the store: the tab, the product to buy, and the player's stock row
		// (userProductItem).
		store.storeItem = (RectTransform)Prefab(ref s_StoreTab, BuildStoreTab).transform;
		store.productItem = (RectTransform)Prefab(ref s_ProductRow, BuildProductRow).transform;
		store.userProductItem = (RectTransform)Prefab(ref s_StockRow, BuildStockRow).transform;
		// The delivery dialog lives under the store's content and is kept in store.deliveryPlace.
		store.deliveryPlace = BuildDeliveryPlace(content);
		MakeButton(content, "Close", "Close").onClick.AddPersistentListener(screens, "ClosePanel");
		return store;
	}

	static GameObject s_StoreTab, s_ProductRow, s_StockRow, s_WarehouseRow, s_SiteRow;

	/// <summary>A store's tab (UIStoreLeftItem): clicking it selects the store.</summary>
	static GameObject BuildStoreTab()
	{
		var tab = Node("StoreTab", null);
		tab.AddComponent<Image>();
		tab.AddComponent<Animator>();
		tab.AddComponent<Toggle>();
		var item = tab.AddComponent<UIStoreLeftItem>();
		item.storeIcon = Node("Icon", tab.transform).AddComponent<Image>();
		item.storeName = Label(tab.transform, "Name", "");
		return tab;
	}

	/// <summary>A product to buy (UIProductItem): Amount, Pickup or Delivery, Buy.</summary>
	static GameObject BuildProductRow()
	{
		var row = Node("ProductItem", null);
		var item = row.AddComponent<UIProductItem>();
		item.productIcon = Node("Icon", row.transform).AddComponent<Image>();
		item.productName = Label(row.transform, "Name", "");
		item.amountInput = AmountField(row.transform, "Amount");
		// Typed amounts reach ValueChanged only when editing ends. Slider moves call SliderChanged
		// on every change.
		item.amountInput.onEndEdit.AddPersistentListener(item, "ValueChanged");
		item.slider = MakeSlider(row.transform, "Slider", "Amount", 0f, 0f, 0f);
		item.slider.onValueChanged.AddPersistentListener(item, "SliderChanged");
		item.maxAmount = Label(row.transform, "Required", "");

		var options = Node("Options", row.transform);
		item.deliveryOptions = options.AddComponent<ToggleGroup>();
		// Pickup is made with false as its last argument and Delivery with true. Both toggles join
		// one ToggleGroup, and both report to ToggleChanged.
		item.togglePickup = MakeToggle(options.transform, "Pickup", "Pickup", false);
		item.toggleDelivery = MakeToggle(options.transform, "Delivery", "Delivery", true);
		item.togglePickup.group = item.deliveryOptions;
		item.toggleDelivery.group = item.deliveryOptions;
		item.togglePickup.onValueChanged.AddPersistentListener(item, "ToggleChanged");
		item.toggleDelivery.onValueChanged.AddPersistentListener(item, "ToggleChanged");
		// The delivery price label is a child of the Delivery toggle, not of the options node.
		item.deliveryPrice = Label(item.toggleDelivery.transform, "Price", "");
		item.deliveryPlaceName = Label(options.transform, "Place", "");

		// Shown instead of the options for uncountable products.
		item.deliveryPlace = Node("DeliveryPlace", row.transform, false);
		item.deliveryPlaceMapName = Label(item.deliveryPlace.transform, "Name", "");

		// The row keeps only the Button. BuyProduct is wired here as a persistent listener, unlike
		// the stock row's buttons.
		item.buyButton = BuyButton(row.transform, "Buy", "Buy").GetComponent<Button>();
		item.buyButton.onClick.AddPersistentListener(item, "BuyProduct");
		return row;
	}

	/// <summary>A product the player owns (UIUserProductItem); its Build wires Deliver and Sell.</summary>
	static GameObject BuildStockRow()
	{
		var row = Node("StockItem", null);
		var item = row.AddComponent<UIUserProductItem>();
		item.productIcon = Node("Icon", row.transform).AddComponent<Image>();
		item.productName = Label(row.transform, "Name", "");
		item.amount = Label(row.transform, "Amount", "");
		item.units = Label(row.transform, "Unit", "");
		item.deliveryPlaceName = Label(row.transform, "Place", "");
		item.deliveryButton = BuyButton(row.transform, "Deliver", "Deliver").GetComponent<Button>();
		item.sellButton = BuyButton(row.transform, "Sell", "Sell").GetComponent<Button>();
		return row;
	}

	// ---- the delivery dialog: the warehouse row and a row per site that needs the product ----
	static UIDeliveryPlace BuildDeliveryPlace(Transform content)
	{
		var dialog = Node("DeliveryPlace", content, false);
		var ui = dialog.AddComponent<UIDeliveryPlace>();
		ui.productIcon = Node("Icon", dialog.transform).AddComponent<Image>();
		ui.productName = Label(dialog.transform, "Name", "");
		ui.totalAmount = Label(dialog.transform, "Total", "");
		ui.deliveryPlacesList = (RectTransform)Node("Places", dialog.transform).transform;
		// The tooltip node is passed false like the dialog itself, and the dialog keeps its
		// UIDeliveryPlaceTooltip.
		ui.deliveryTooltip = Node("Tooltip", dialog.transform, false).AddComponent<UIDeliveryPlaceTooltip>();
		ui.deliveryPlaceWarehouse = (RectTransform)Prefab(ref s_WarehouseRow, () =>
		{
			var row = Node("Warehouse", null);
			var item = row.AddComponent<UIDeliveryPlaceWarehouse>();
			item.warehouseIcon = Blank("warehouse");
			// UIDeliveryPlaceMap sits on the row object itself, in both the warehouse row and the
			// site row.
			item.deliveryPlaceMap = row.AddComponent<UIDeliveryPlaceMap>();
			item.placeIcon = Node("Icon", row.transform).AddComponent<Image>();
			item.placeName = Label(row.transform, "Name", "");
			item.placeDescription = Label(row.transform, "Description", "");
			item.amountInput = AmountField(row.transform, "Amount");
			item.amountInput.onEndEdit.AddPersistentListener(item, "ValueChanged");
			return row;
		}).transform;
		ui.deliveryPlaceItem = (RectTransform)Prefab(ref s_SiteRow, () =>
		{
			var row = Node("Site", null);
			var item = row.AddComponent<UIDeliveryPlaceItem>();
			item.deliveryPlaceMap = row.AddComponent<UIDeliveryPlaceMap>();
			item.placeIcon = Node("Icon", row.transform).AddComponent<Image>();
			item.placeName = Label(row.transform, "Name", "");
			item.placeDescription = Label(row.transform, "Description", "");
			item.amountInput = AmountField(row.transform, "Amount");
			// Site rows start their amount at "0". The warehouse row's amount field is left with
			// no initial text.
			item.amountInput.text = "0";
			item.amountInput.onEndEdit.AddPersistentListener(item, "ValueChanged");
			item.maxAmount = Label(row.transform, "Max", "");
			return row;
		}).transform;
		// UIDeliveryPlace wires Confirm itself when it is enabled.
		ui.confirmButton = MakeButton(dialog.transform, "Confirm", "Confirm");
		// Confirm carries a UIBuyButton but, unlike BuyButton rows, gets no "Price" label.
		ui.confirmButton.gameObject.AddComponent<UIBuyButton>();
		// Cancel hides the dialog object through a persistent SetActive(false) call.
		MakeButton(dialog.transform, "Cancel", "Cancel").onClick.AddPersistentListener(dialog, "SetActive", false);
		return ui;
	}

	// ---- the coins store: the packs a real-money store would sell ----
	static UICoinsStore BuildCoinsStore(Transform canvas, ScreenManager screens)
	{
		var panel = Node("CoinsStore", canvas, false);
		var ui = panel.AddComponent<UICoinsStore>();
		ui.panelName = "CoinsStore";
		var content = Node("Content", panel.transform, false).transform;
		Label(content, "Title", "Coins");
		// The packs are fixed labels only; no buy buttons are made for them.
		Label(content, "SmallPack", "10000 coins");
		Label(content, "BigPack", "50000 coins");
		MakeButton(content, "Close", "Close").onClick.AddPersistentListener(screens, "ClosePanel");
		return ui;
	}

	// ---- the notices of a pickup: ready at the store, or no space there ----
	static void BuildPurchaseConfirm(Transform canvas)
	{
		var go = Node("PurchaseConfirm", canvas);
		var ui = go.AddComponent<UIPurchaseConfirm>();
		// Local builder for one notice: a container with Header, Text and an OK button that
		// deactivates that container. The out parameters write straight into the UIPurchaseConfirm
		// fields.
		GameObject Notice(string name, out Text header, out Text text)
		{
			var container = Node(name, go.transform, false);
			header = Label(container.transform, "Header", "");
			text = Label(container.transform, "Text", "");
			MakeButton(container.transform, "Close", "OK").onClick.AddPersistentListener(container, "SetActive", false);
			return container;
		}
		ui.spawnContainer = Notice("Ready", out ui.spawnTextHeader, out ui.spawnText);
		// Templates carry bracketed placeholders: [productname] in both ready texts, [storename]
		// in the ready body and the no-space header.
		ui.spawnTextHeaderTemplate = "[productname] is ready";
		ui.spawnTextTemplate = "Pick up your [productname] at [storename].";
		// The no-space notice is built the same way as the ready notice, into its own container
		// and fields.
		ui.noSpaceCotainer = Notice("NoSpace", out ui.noSpaceTextHeader, out ui.noSpaceText);
		ui.noSpaceTextHeaderTemplate = "No space at [storename]";
		ui.noSpaceTextTemplate = "The rest of your [productname] waits in the warehouse until a spot is free.";
	}
}
