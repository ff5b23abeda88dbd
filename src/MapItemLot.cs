/*
 * Shows one lot in the map list and lets the player buy it, open its details, pick a building
 * project for it, or track it. Awake attaches the button handlers once. Build reads the current
 * profile's plot records to decide whether the lot is owned, then shows the buttons that fit that
 * state and the current coin balance. A purchase is requested from MGPaymentSystem with this
 * object passed along. PurchaseSuccessful records ownership and rebuilds, and SellPlot undoes it.
 * TrackProject toggles the global construction selection and the map markers that go with it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
public class MapItemLot : MapItem 
{
	public UIButtonData buyLotButton;
	public UIButtonData sellLotButton;
	public Button chooseProjectButton;
	public UIButtonData sellLotAndBuildingButton;
	public UIButtonData detailsButton;
	public Button trackingButton;
	public GameObject lockedIcon;
	public GameObject finishedBuilding;
	//---States

	private bool built = false;
	/// <summary>
	/// Mirrors the owned flag of the matching PlotData record; stays false when the profile has no
	/// record for this lot.
	/// </summary>
	private bool owned = false;


	protected override void Awake()
	{
		base.Awake();
		// Listeners are cleared before each AddListener so a button never ends up with two copies
		// of the same handler.
		buyLotButton.button.onClick.RemoveAllListeners();
		buyLotButton.button.onClick.AddListener(()=>{
			BuyPlot();
		});
		sellLotButton.gameObject.SetActive(false);
		detailsButton.button.onClick.RemoveAllListeners();
		detailsButton.button.onClick.AddListener(()=>{
			ShowPlotInfo();
		});
		chooseProjectButton.onClick.RemoveAllListeners();
		chooseProjectButton.onClick.AddListener(()=>{
			ShowBuildingProjects();
		});
		sellLotAndBuildingButton.gameObject.SetActive(false);
		trackingButton.onClick.RemoveAllListeners();
		trackingButton.onClick.AddListener(()=>{
			TrackProject();
		});
	}

	public override void Build() 
	{
		base.Build();
		owned = false;
		PlotData effectPlot = null;
		// The loop does not break, so if several records point at the same plot object, the last
		// one decides ownership.
		foreach(PlotData data in GameController.getInstance().currentProfile.plots)
		{
			if(data.plotObject == this.iconPoint.plot.plotObj)
			{
				owned = data.owned;
				effectPlot = data;
			}
		}
		headerText.text = iconPoint.plot.plotObj.parcelName;
		descriptionText.enabled = false;
		icon.sprite = Resources.Load<Sprite>("LotTypeIcons/" + iconPoint.plot.plotObj.plotIcon);
		sellLotAndBuildingButton.gameObject.SetActive(false);

		if(owned)
		{
			buyLotButton.gameObject.SetActive(false);
			// An owned lot shows one of three states: details when both a project and a building
			// are assigned, the finished marker when the plot is finished, otherwise the
			// choose-project button.
			if(iconPoint.plot.project != null && iconPoint.plot.building != null)
			{
				detailsButton.gameObject.SetActive(true);
				chooseProjectButton.gameObject.SetActive(false);
			}
			else if(iconPoint.plot.finished)
			{
				finishedBuilding.gameObject.SetActive(true);
				detailsButton.gameObject.SetActive(false);
				chooseProjectButton.gameObject.SetActive(false);
			}
			else
			{
				chooseProjectButton.gameObject.SetActive(true);
				detailsButton.gameObject.SetActive(false);
			}
			trackingButton.gameObject.SetActive(true);
		}
		else
		{
			buyLotButton.gameObject.SetActive(true);
			buyLotButton.price.text = iconPoint.plot.GetPrice(false).ToString();
			// The buy button's interactivity depends only on the unlock state, not on the coin
			// balance.
			buyLotButton.button.interactable = iconPoint.plot.IsUnlocked();
			sellLotButton.gameObject.SetActive(false);
			detailsButton.gameObject.SetActive(false);
			chooseProjectButton.gameObject.SetActive(false);
			trackingButton.gameObject.SetActive(false);
			// The lock icon appears when either check fails. For example, with a price of 500 and
			// 300 coins, the icon shows even though an unlocked lot's buy button stays clickable.
			if(iconPoint.plot.GetPrice(false) <= GameController.getInstance().currentProfile.profileData.coins && iconPoint.plot.IsUnlocked())
			this.lockedIcon.SetActive(false);
			else
			this.lockedIcon.SetActive(true);
		}

		// Set last, so OnEnable only rebuilds an item that has already been built once.
		built = true;
	}

	/// <summary>
	/// Rebuilding on enable picks up coin or ownership changes made while the item was hidden.
	/// </summary>
	void OnEnable()
	{
		if(built)
		{
			this.Build();
		}
	}

	void OnDisable()
	{
		
	}
	//---Buildings
	private void BuyPlot()
	{
		Inapp inapp = new Inapp();
		inapp.inappType = Inapp.Type.COINS;
		inapp.coinPrice = iconPoint.plot.GetPrice(false);
		inapp.inapp_name = iconPoint.plot.plotObj.inapp_name;
		// The profile's coin field is passed by ref, so the payment system can change the balance
		// in place.
		MGPaymentSystem.GetInstance().BuyItem(inapp, 1, this.gameObject, ref GameController.getInstance().currentProfile.profileData.coins);
    }

	/// <summary>
	/// Reuses the profile's existing record for this plot or adds a new one, then marks both the
	/// record and the live plot as owned before rebuilding the item, refreshing the icon and
	/// sending LOT_WAS_BOUGHT.
	/// </summary>
	private void PurchaseSuccessful()
	{
		//--- check for existing plot data
		PlotData foundData = null;
		foreach(PlotData data in GameController.getInstance().currentProfile.plots)
		{
			if(data.plotObject == this.iconPoint.plot.plotObj)
			{
				foundData = data;
			}
		}
		if(foundData == null)
		{
			foundData = new PlotData();
			foundData.plotObject = this.iconPoint.plot.plotObj;
			GameController.getInstance().currentProfile.plots.Add(foundData);
		}
		foundData.owned = true;
		this.iconPoint.plot.owned = true;
		this.Build();
		this.iconPoint.Refresh();
		MGNotifications2.GetInstance().SendNotification(MGNotifications2.NotificationTypes.LOT_WAS_BOUGHT, null, null);
	}

	private void PurchaseFailed()
	{
		

	}

	private void SellPlot()
	{
		bool owned = false;
		PlotData effectPlot = null;
		foreach(PlotData data in GameController.getInstance().currentProfile.plots)
		{
			if(data.plotObject == this.iconPoint.plot.plotObj)
			{
				owned = data.owned;
				effectPlot = data;
			}
		}
		// The refund price is read while the lot still counts as owned, before ClearPlotSite
		// changes the plot.
		int profit = this.iconPoint.plot.GetPrice(owned);
		// Coins and ownership change only when ClearPlotSite returns true; Build and Refresh run
		// either way.
		if(this.iconPoint.plot.ClearPlotSite())
		{
			MGPaymentSystem.GetInstance().AddCoins(profit, ref GameController.getInstance().currentProfile.profileData.coins);
			if(effectPlot != null)
			{
				effectPlot.owned = false;
			}
			this.iconPoint.plot.owned = false;
			this.iconPoint.plot.building = null;
			this.iconPoint.plot.project = null;
			this.iconPoint.plot.prefab = null;
			this.iconPoint.plot.staticVehiclePosition = null;
		}
		this.Build();
		this.iconPoint.Refresh();
	}

	private void ShowPlotInfo()
	{
		this.UIMap.ClosePanel();
		// The panel is opened before the lookup, because FindObjectOfType only finds active
		// objects.
		ScreenManager.GetInstance().CloseAndOpenPanelWithId("LotDetails");
		FindObjectOfType<UILotDetails>().plot = this.iconPoint.plot;
		FindObjectOfType<UILotDetails>().BuildPanel();
	}

	private void ShowBuildingProjects()
	{
		this.UIMap.ClosePanel();
		ScreenManager.GetInstance().CloseAndOpenPanelWithId("Projects");
		FindObjectOfType<UIAvailableProjects>().plot = this.iconPoint.plot;
		FindObjectOfType<UIAvailableProjects>().BuildPanel();
		TutorialManager.GetInstance().TriggerTutorial(26, false);
	}

	void TrackProject()
	{
		// Selecting a different plot first clears the previous selection's target marker, every
		// task marker and its tracking button tint. Selecting the already selected plot goes to
		// the else branch and deselects it.
		if(GameController.getInstance().currentSelectedConsruction != iconPoint.plot)
		{
			if(GameController.getInstance().currentSelectedConsruction != null)
			{
				GameController.getInstance().currentSelectedConsruction.gameObject.transform.FindChild("IconContainer/NewMapIcon").GetComponent<MapIconPoint>().currentTarget.GetComponent<MeshRenderer>().enabled = false;
				var icons = FindObjectsOfType<MapIconPoint>();
				foreach(MapIconPoint mapIcon in icons)
				{
					mapIcon.curretnTask.GetComponent<MeshRenderer>().enabled = false;
				}
				GameController.getInstance().currentSelectedConsruction.gameObject.transform.FindChild("IconContainer/NewMapIcon").GetComponent<MapIconPoint>().listItem.gameObject.transform.FindChild("Headline/TrackingButton").GetComponent<Image>().color = new Color(255,255,255);
			}
				GameController.getInstance().SelectConstruction(iconPoint.plot);
			// Amber tint marks the tracked lot's button.
			this.trackingButton.GetComponent<Image>().color = new Color(1f,200f/255f,0f);
			this.iconPoint.currentTarget.GetComponent<MeshRenderer>().enabled = true;

			// All task markers are hidden first. Then the marker on this icon is shown if the
			// building's quest target sits under a Plot. If the target is a vehicle, every icon
			// whose mesh matches the vehicle's icon mesh shows its marker.
			if(iconPoint && iconPoint.plot.questTarget != null)
			{
				var icons = FindObjectsOfType<MapIconPoint>();
				foreach(MapIconPoint mapIcon in icons)
				{
					mapIcon.curretnTask.GetComponent<MeshRenderer>().enabled = false;
				}

				if(iconPoint.plot.building != null)
				{
					if(iconPoint.plot.building.questTarget.GetComponentInParent<Plot>() != null)
					{
						this.iconPoint.curretnTask.GetComponent<MeshRenderer>().enabled = true;
					}
					else if(iconPoint.plot.building.questTarget.GetComponent<EVP.VehicleController>() != null)
					{

						Mesh IconMesh = iconPoint.plot.building.questTarget.GetComponent<Vehicle>().iconMesh;

						foreach(MapIconPoint mapIcon in icons)
						{
							if(mapIcon.mesh == IconMesh)
							{
									mapIcon.curretnTask.GetComponent<MeshRenderer>().enabled = true;
							}
						}
					}
				
				}
			}


		}
		else
		{
			// Deselecting clears the global selection, the button tint, this lot's target marker
			// and every task marker.
			GameController.getInstance().SelectConstruction(null);
			this.trackingButton.GetComponent<Image>().color = new Color(255,255,255);
			this.iconPoint.currentTarget.GetComponent<MeshRenderer>().enabled = false;
			var icons = FindObjectsOfType<MapIconPoint>();
				foreach(MapIconPoint mapIcon in icons)
				{
					mapIcon.curretnTask.GetComponent<MeshRenderer>().enabled = false;
				}
		}
	}
}
