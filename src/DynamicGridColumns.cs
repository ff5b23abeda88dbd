/*
 * Keeps the cells of a grid with a fixed column count filling its width. On start and on every
 * resize, the cell width is recomputed from the rect width, the horizontal spacing and the column
 * count, while the cell height is kept.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(GridLayoutGroup))]
public class DynamicGridColumns : UIBehaviour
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
		if (initialized)
		{
			int constraintCount = grid.constraintCount;
			// For example, a width of 400 with spacing 10 and 3 columns gives (400 - 30) / 3 =
			// 123.3, which is truncated to 123, and subtracting 1 leaves 122.
			int num = (int)((GetComponent<RectTransform>().GetWidth() - grid.spacing.x * (float)constraintCount) / (float)constraintCount) - 1;
			grid.cellSize = new Vector2(num, grid.cellSize.y);
		}
	}
}
