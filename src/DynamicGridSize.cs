/*
 * Keeps a GridLayoutGroup at two columns by setting each cell's width to half the rect width minus
 * spacing. It recomputes at Start and on every rect size change, but only after Awake has cached
 * the grid.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[RequireComponent(typeof(GridLayoutGroup))]
public class DynamicGridSize : UIBehaviour
{
	private GridLayoutGroup grid;
	private bool initialized;

	protected override void Awake()
	{
		base.Awake();

		grid = GetComponent<GridLayoutGroup>();
		initialized = true;
	}

	protected override void Start()
	{
		base.Start();
		CalculateGridSize();
	}

	protected override void OnRectTransformDimensionsChange()
	{
		base.OnRectTransformDimensionsChange();
		CalculateGridSize();
	}

	public void CalculateGridSize()
	{
		if (!initialized)
		{
			return;
		}
		
		// Example: width 410 and spacing 10 give (410 - 10) / 2 = 200. The int cast drops any
		// fraction.
		int width = (int)((GetComponent<RectTransform>().GetWidth() - grid.spacing.x) / 2);
		grid.cellSize = new Vector2(width, grid.cellSize.y);
	}
}
