/*
 * Map list entry for a vehicle: it shows the vehicle's name, type icon, description and cargo
 * fill, and offers a button to switch to it. While enabled it rebuilds on every ChangedVehicle
 * event, so the Enter button disappears from whichever vehicle has just become current and
 * reappears on the one that was left.
 */
using UnityEngine;
using UnityEngine.UI;

public class MapItemVehicle : MapItem
{
	public GameObject fuelContainer;

	public Text fuelAmount;

	public GameObject cargoContainer;

	public Text cargoValue;

	public Button enterButton;

	public Text enterButtonLabel;

	public LayoutElement detailsInfo;

	/// <summary>
	/// Kept so that OnDisable unsubscribes from the same event instance that OnEnable subscribed
	/// to.
	/// </summary>
	private MgEventVehicle eventInst;

	protected override void Awake()
	{
		base.Awake();
		enterButton.onClick.RemoveAllListeners();
		enterButton.onClick.AddListener(delegate
		{
			EnterVehicle();
		});
	}

	private void OnEnable()
	{
		if (MgEventSystem.instance != null)
		{
			eventInst = MgEvents<MgEventVehicle>.instance["ChangedVehicle"];
			if (eventInst != null)
			{
				eventInst += VehicleChanged;
			}
		}
	}

	private void OnDisable()
	{
		if (eventInst != null)
		{
			eventInst -= VehicleChanged;
		}
	}

	private void VehicleChanged(Vehicle newVeh)
	{
		Build();
	}

	public override void Build()
	{
		base.Build();
		headerText.text = base.iconPoint.vehicle.vehicleObject.vehicleName;
		icon.sprite = SpritesAtlas.GetInstance().GetSprite(base.iconPoint.vehicle.vehicleObject.vehicleType.iconAtlasName, base.iconPoint.vehicle.vehicleObject.vehicleType.iconName);
		descriptionText.text = base.iconPoint.vehicle.vehicleObject.vehicleDescription;
		fuelContainer.SetActive(value: false);
		// The vehicle that is already in use gets no Enter button.
		if (GameController.getInstance().currentVehicle == base.iconPoint.vehicle)
		{
			enterButton.gameObject.SetActive(value: false);
		}
		else
		{
			enterButton.gameObject.SetActive(value: true);
		}
		// The cargo fraction becomes a truncated percentage, so 0.456 shows as 45%.
		cargoValue.text = ((int)(base.iconPoint.vehicle.GetCargoPercentage() * 100)).ToString() + "%";
		// Only a vehicle named exactly "Dump Truck" gets a 55-unit details height; any other
		// vehicle has its cargo row hidden and its details collapsed to zero height.
		if (base.iconPoint.vehicle.vehicleObject.vehicleName != "Dump Truck")
		{
			cargoContainer.SetActive(value: false);
			detailsInfo.preferredHeight = 0f;
		}
		else
		{
			detailsInfo.preferredHeight = 55f;
		}
		enterButtonLabel.text = "进入" + base.iconPoint.vehicle.vehicleObject.vehicleName;
	}

	private void EnterVehicle()
	{
		GameController.getInstance().ChangeVehicle(base.iconPoint.vehicle);
	}
}
