// Game class: the map list row for a contract (special building).
using UnityEngine.UI;

/// <summary>
/// Shows a special building's project. The details button opens the contract panel
/// (UIContractDetails.Build) for it; the tracking button selects it as the tracked construction
/// or, pressed again, clears the tracking. UIMap.TargetsListUpdating tints the row and shows the
/// tracking button only for owned, unfinished contracts.
/// </summary>
public class MapItemContract : MapItem
{
	public Button trackingButton;
	public Button detailsButton;
	/// <summary>
	/// ScreenManager panel id of UIContractDetails.
	/// </summary>
	public string contractPanelId = "ContractDetails";

	protected override void Awake()
	{
		base.Awake();
		if (trackingButton != null)
		{
			trackingButton.onClick.RemoveAllListeners();
			trackingButton.onClick.AddListener(delegate
			{
				TrackProject();
			});
		}
		if (detailsButton != null)
		{
			detailsButton.onClick.RemoveAllListeners();
			detailsButton.onClick.AddListener(delegate
			{
				ShowContract();
			});
		}
	}

	public override void Build()
	{
		base.Build();
		SpecialBuilding sb = iconPoint.specialBuilding;
		BuildingProject project = sb != null ? sb.project : null;
		if (project != null)
		{
			headerText.text = project.projectName;
			descriptionText.text = project.shortDescription;
			icon.sprite = SpritesAtlas.GetInstance().GetSprite(project.iconAtlasName, project.iconName);
		}
		else if (sb != null && sb.plotObj != null)
		{
			headerText.text = sb.plotObj.parcelName;
			descriptionText.text = string.Empty;
		}
	}

	private void ShowContract()
	{
		SpecialBuilding sb = iconPoint.specialBuilding;
		if (sb == null || sb.project == null)
		{
			return;
		}
		if (UIMap != null)
		{
			UIMap.ClosePanel();
		}
		// The panel is opened first because FindObjectOfType does not return inactive objects.
		ScreenManager.GetInstance().CloseAndOpenPanelWithId(contractPanelId);
		UIContractDetails details = FindObjectOfType<UIContractDetails>();
		if (details != null)
		{
			details.specBuilding = sb;
			details.Build(sb.project, iconPoint);
		}
	}

	private void TrackProject()
	{
		SpecialBuilding sb = iconPoint.specialBuilding;
		if (sb == null)
		{
			return;
		}
		if (GameController.getInstance().currentSelectedConsruction != sb)
		{
			GameController.getInstance().SelectConstruction(sb);
		}
		else
		{
			GameController.getInstance().SelectConstruction(null);
		}
		if (UIMap != null)
		{
			UIMap.TargetsListUpdating();
		}
	}
}
