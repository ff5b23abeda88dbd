// The game's RectTransform size helpers GetWidth and GetSize.
using UnityEngine;

public static class RectTransformExtensions
{
	public static float GetWidth(this RectTransform rectTransform)
	{
		return rectTransform.rect.width;
	}

	public static Vector2 GetSize(this RectTransform rectTransform)
	{
		return rectTransform.rect.size;
	}
}
