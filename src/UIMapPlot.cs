/*
 * A map marker for one area (a Plot, QuestArea or SpecialBuilding) that sets its background color,
 * name, size, icon, price and buttons from the current profile's ownership records, and opens a
 * tooltip when clicked. Build finds the PlotData whose plotObject matches the area and picks which
 * buttons show and what they call. It runs again after a claim, purchase or sale, and whenever the
 * "ProjectInitialized" event names this area. OnEnable subscribes to that event and OnDisable
 * unsubscribes. Setting isSelected to true also makes this area the game's selected construction.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.EventSystems;

public class UIMapPlot : MonoBehaviour, IPointerClickHandler {

	[Header("Data")]
	public OnMapArea area;

	[Header("Fields")]
	public GameObject tooltip;
	public Image plotIcon;
	public Text		plotName;
	public Text		plotShortDescription;
	public Text     plotDescription;
	public Button   buyButton;
	public Button sellButton;
	public Button infoButton;
	public Image infoButtonIcon;
	public Button projectButton;
	public Transform tooltipScaleReference;

	/// <summary>
	/// Background for an owned Plot; owned quest areas use blue and owned special buildings use
	/// cyan.
	/// </summary>
	public Color ownedColor;

	public UIMapOld map;
	/// <summary>
	/// Tracking entry returned by map.CreateProject; SelectProject marks it selected when it is not
	/// null.
	/// </summary>
	public UIMapTrackableProject tp;

	private bool _isSelected;
	/// <summary>
	/// A true value also tells GameController to select this area. A false value only swaps the
	/// tracking icons and stores the flag; it does not clear the game's selection.
	/// </summary>
	public bool isSelected{
		set{
			if (value == true) {
				GameController.getInstance ().SelectConstruction (area);
			}

			trackingIconOn.SetActive (value);
			trackingIconOff.SetActive (!value);

			_isSelected = value;
		}

		get{

			return _isSelected;
		}
	}

	[SerializeField]
	private GameObject trackingButton;
	[SerializeField]
	private GameObject trackingIconOn;
	[SerializeField]
	private GameObject trackingIconOff;


	/// <summary>
	/// Kept so OnDisable removes the handler from the same event instance it was added to.
	/// </summary>
	private MgEventPlot projectInitializedInstance;

	/// <summary>
	/// Makes Build call CreateProject unconditionally only on the first run.
	/// </summary>
	private bool isInitialized;

	/// <summary>
	/// The tooltip starts closed each time the marker is enabled.
	/// </summary>
	private void OnEnable(){
		tooltip.SetActive (false);

		projectInitializedInstance = MgEvents<MgEventPlot>.instance["ProjectInitialized"];
		projectInitializedInstance += ProjectInitialized;

	}

	private void OnDisable(){
		if (projectInitializedInstance != null) {
			projectInitializedInstance -= ProjectInitialized;
		}
	}

	public void Build(){
		bool owned = false;
		PlotData pd = null;
		// The loop has no break, so the last matching record wins. With no match, owned stays
		// false and the area is shown as unowned.
		foreach(PlotData plot in GameController.getInstance().currentProfile.plots){
			if(plot.plotObject == area.plotObj){
				owned = plot.owned;
				pd = plot;
			}
		}

		// A quest area with no current project hides the whole marker and returns early, so its
		// buttons keep whatever state they had.
		if (area is QuestArea) {
			if ((area as QuestArea).currentProject != null) {
				plotName.text = ((area as QuestArea).currentProject).name;
			} else {
				gameObject.SetActive(false);
				return;
			}
		} 
		else {
			plotName.text = area.plotObj.parcelName;
		}

		// For example, a parcelSize of 250 is shown as "250 sq m".
		plotShortDescription.text = area.plotObj.parcelSize+" sq m";

		plotIcon.sprite = Resources.Load<Sprite>("LotTypeIcons/"+area.plotObj.plotIcon);

		if (isInitialized == false) {
			tp = map.CreateProject (this);
			isInitialized = true;
		}

		// In the owned case the buy button is hidden and the background color follows the area
		// type.
		if (owned) {
			buyButton.gameObject.SetActive (false);

			if (area is QuestArea) {
				GetComponent<Image> ().color = Color.blue;
			}
			if (area is Plot) {
				GetComponent<Image> ().color = ownedColor;
			}
			if (area is SpecialBuilding) {
				GetComponent<Image> ().color = Color.cyan;
			}

			 if(area is QuestArea && (area as QuestArea).currentProject != null)
			{
					infoButton.gameObject.SetActive(true);
					infoButtonIcon.sprite = Resources.Load<Sprite>("AdditionalQuests/" + (area as QuestArea).currentProject.smallIcon);
					projectButton.gameObject.SetActive(false);

					tp = map.CreateProject(this);
					trackingButton.SetActive(true);
			}

			// Only Plots get info and project listeners below; for other areas the final block
			// hides these buttons again.
			if(area is Plot){
				if ((area as Plot).project != null) {
					infoButton.gameObject.SetActive (true);
					infoButtonIcon.sprite = Resources.Load<Sprite>("BuildingProjectIcons/" + (area as Plot).project.smallIcon);
					projectButton.gameObject.SetActive (false);
				} else {
					projectButton.gameObject.SetActive(true);
				}

				tp = map.CreateProject(this);
				trackingButton.SetActive(true);
			} else {
				infoButton.gameObject.SetActive(false);
				projectButton.gameObject.SetActive(true);
			}
		} else {
			buyButton.gameObject.SetActive(true);
			GetComponent<Image>().color = Color.white;
			if(area is SpecialBuilding) {
				GetComponent<Image>().color = Color.magenta;
			}

			// This reads interactable before it is recomputed further down, so the color reflects
			// the value left by the previous Build.
			if(area is QuestArea){
				if(buyButton.interactable){
					GetComponent<Image>().color = Color.green;
				}
				else{
					GetComponent<Image>().color = Color.red;
				}
			}

			if(area is Plot){
				buyButton.GetComponent<UIBuyButton>().price.text = (area as Plot).GetPrice(false).ToString();
			}
			if(area is QuestArea){
				// Quest areas are claimed through Claim rather than paid for, so their shown price
				// is 0.
				buyButton.GetComponent<UIBuyButton>().price.text = "0";
			}
			
			sellButton.gameObject.SetActive(false);
			infoButton.gameObject.SetActive (false);
			projectButton.gameObject.SetActive (false);

			// For example, a Plot priced 500 with 300 coins gets a disabled buy button. A locked
			// area of any type also gets one.
			if((area is Plot && 
			  (area as Plot).GetPrice(false) > GameController.getInstance().currentProfile.profileData.coins)
			  || area.IsUnlocked() == false
			  ) 
			{
				buyButton.interactable = false;
			}
			else{
				buyButton.interactable = true;
			}

			buyButton.GetComponent<UIBuyButton>().Build();

		}

		if (area is Plot) {
			// Listeners are removed before being added so that repeated Build calls do not stack
			// handlers on one click.
			buyButton.onClick.RemoveAllListeners();
			buyButton.onClick.AddListener(delegate {
				BuyPlot();
			});
			
			sellButton.gameObject.SetActive(false);
			
			infoButton.onClick.RemoveAllListeners ();
			infoButton.onClick.AddListener (delegate {
				ShowPlotInfo ();
			});
			
			projectButton.onClick.RemoveAllListeners ();
			projectButton.onClick.AddListener (delegate {
				ShowBuildingProjects();
			});
			
		} else {
			
			// For every non-Plot area, the sell, info and project buttons end up hidden, whatever
			// the ownership branch set.
			sellButton.gameObject.SetActive(false);
			
			infoButton.gameObject.SetActive(false);

			projectButton.gameObject.SetActive(false);
		}

		if (area is QuestArea || area is SpecialBuilding) {
			// This runs after the Plot block, so for these types the buy button claims instead of
			// paying.
			buyButton.onClick.RemoveAllListeners();
			buyButton.onClick.AddListener(delegate {
				Claim();
			});
		}
	}

	/// <summary>
	/// A reference comparison: only the marker whose area is this Plot rebuilds.
	/// </summary>
	public void ProjectInitialized(Plot p){
		if (p == this.area) {
			Build ();
		}
	}

	/// <summary>
	/// The area is cast to Plot, so for any other area type the map receives null.
	/// </summary>
	public void SelectProject(){
		isSelected = true;
		if (tp != null) {
			tp.isSelected = true;
		}
		map.SelectProject (area as Plot, true);
	}

	public void OnPointerClick(PointerEventData eventData){
		// A click on an open tooltip closes it. A click on a closed one refreshes the selection,
		// opens it and brings the marker to the front.
		if (tooltip.activeSelf == true) {
			tooltip.SetActive (false);
		} else {
			// The marker counts as selected only when its area is owned and is already the game's
			// current selection.
			isSelected = area.owned && GameController.getInstance ().currentSelectedConsruction == area;

			tooltip.SetActive (true);
			// "IsTop" is true when the marker sits below the transform three levels up in the
			// hierarchy.
			GetComponent<Animator>().SetBool("IsTop", (transform.position.y - transform.parent.parent.parent.transform.position.y < 0));
			gameObject.GetComponent<RectTransform>().SetAsLastSibling();
		}
	}

	// Update is called once per frame
	public void Update () {
	
	}

	/// <summary>
	/// Builds a coin-priced Inapp from the plot's price. Coins are passed by ref so the payment
	/// system can change the balance in place.
	/// </summary>
	private void BuyPlot(){
		Inapp product = new Inapp ();
		product.inappType = Inapp.Type.COINS;
		product.coinPrice = (area as Plot).GetPrice(false);
		product.inapp_name = area.plotObj.inapp_name;
		MGPaymentSystem.GetInstance ().BuyItem ((Inapp)product,1, gameObject, ref GameController.getInstance().currentProfile.profileData.coins);
	}

	/// <summary>
	/// Sets area.owned and calls area.Claim before Build redraws, then closes the current panel.
	/// </summary>
	private void Claim(){
		area.owned = true;
		area.Claim ();
		Build ();
		ScreenManager.GetInstance ().ClosePanel ();
	}

	/// <summary>
	/// Finds or creates the profile's PlotData for this plot and marks it owned, so the final Build
	/// sees the plot as owned.
	/// </summary>
	private void PurchaseSuccessful(){
		PlotData pd = null;
		foreach(PlotData plot in GameController.getInstance().currentProfile.plots){
			if(plot.plotObject == area.plotObj){
				pd = plot;
			}
		}

		if (pd == null) {
			pd = new PlotData();
			pd.plotObject = area.plotObj;
			GameController.getInstance().currentProfile.plots.Add(pd);
		}

		pd.owned = true;
		area.owned = true;

		ScreenManager.GetInstance ().CloseAndOpenPanelWithId("Projects");
		// The panel is opened first because FindObjectOfType only returns components on active
		// objects.
		GameObject.FindObjectOfType<UIAvailableProjects> ().plot = area as Plot;
		GameObject.FindObjectOfType<UIAvailableProjects> ().BuildPanel ();

		Build ();
	}

	private void PurchaseFailed(){

	}

	/// <summary>
	/// The price comes from GetPrice(owned). Coins and ownership change only when ClearPlotSite
	/// returns true, but Build runs either way.
	/// </summary>
	private void SellPlot(){
		bool owned = false;
		PlotData pd = null;
		foreach(PlotData plot in GameController.getInstance().currentProfile.plots){
			if(plot.plotObject == area.plotObj){
				owned = plot.owned;
				pd = plot;
			}
		}

		int price = (area as Plot).GetPrice(owned);
		if( (area as Plot).ClearPlotSite()){

			MGPaymentSystem.GetInstance().AddCoins(price, ref GameController.getInstance().currentProfile.profileData.coins);

			if(pd != null){
				pd.owned = false;
			}
			
			area.owned = false;
		}

		Build ();
	}

	private void ShowPlotInfo(){
		// Opens the lot-details panel, then hands it this plot and builds it.
		ScreenManager.GetInstance ().CloseAndOpenPanelWithId("LotDetails");
		GameObject.FindObjectOfType<UILotDetails> ().plot = area as Plot;
		GameObject.FindObjectOfType<UILotDetails> ().BuildPanel ();
	}

	private void ShowBuildingProjects(){
		// Same order as after a purchase: open the panel, then find it and fill it.
		ScreenManager.GetInstance ().CloseAndOpenPanelWithId("Projects");
		GameObject.FindObjectOfType<UIAvailableProjects> ().plot = area as Plot;
		GameObject.FindObjectOfType<UIAvailableProjects> ().BuildPanel ();
	}
}
