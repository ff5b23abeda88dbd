// Game class: the map list row for the player's main base.

/// <summary>
/// Shows the main base with its name and description from the inspector.
/// </summary>
public class MapItemBase : MapItem
{
	public string baseName = "Base";
	public string baseDescription = string.Empty;
	public string iconAtlas = "icons_atlas";
	public string iconName = "base";

	public override void Build()
	{
		base.Build();
		headerText.text = baseName;
		descriptionText.text = baseDescription;
		icon.sprite = SpritesAtlas.GetInstance().GetSprite(iconAtlas, iconName);
	}
}
