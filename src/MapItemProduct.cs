/*
 * Map list entry for a dragable product. Build shows the product's name and description, with the
 * circle icon from icons_atlas.
 */
using UnityEngine;

public class MapItemProduct : MapItem
{
	protected override void Awake()
	{
		base.Awake();
	}

	public override void Build()
	{
		base.Build();
		headerText.text = ((base.iconPoint.dragableObject as DragableProduct).product as Product).productName;
		descriptionText.text = ((base.iconPoint.dragableObject as DragableProduct).product as Product).productDesc;
		icon.sprite = SpritesAtlas.GetInstance().GetSprite("icons_atlas", "circle");
	}
}
