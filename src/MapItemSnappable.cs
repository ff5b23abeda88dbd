/*
 * Map list entry for a snappable part. Build titles it with its task's name, describes it as a
 * part for that task and uses the circle icon.
 */
using UnityEngine;

public class MapItemSnappable : MapItem
{
	protected override void Awake()
	{
		base.Awake();
	}

	public override void Build()
	{
		base.Build();
		headerText.text = (base.iconPoint.dragableObject as SnappableObject).task.monotask.scriptableObject.taskName;
		descriptionText.text = "Part for completing " + (base.iconPoint.dragableObject as SnappableObject).task.monotask.scriptableObject.taskName;
		icon.sprite = SpritesAtlas.GetInstance().GetSprite("icons_atlas", "circle");
	}
}
