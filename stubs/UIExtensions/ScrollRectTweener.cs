// Stand-in for Unity UI Extensions' ScrollRectTweener: eases its ScrollRect's normalized position to a target over frames. Global namespace, as UIScrollArrow names it without a using.
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(ScrollRect))]
public class ScrollRectTweener : MonoBehaviour
{
	/// <summary>Normalized units per second.</summary>
	public float moveSpeed = 2.0f;

	ScrollRect m_ScrollRect;

	ScrollRect Scroller
	{
		get
		{
			if (m_ScrollRect == null)
				m_ScrollRect = GetComponent<ScrollRect>();
			return m_ScrollRect;
		}
	}

	public Vector2 GetCurrentPos()
	{
		return Scroller != null ? Scroller.normalizedPosition : Vector2.zero;
	}

	/// <summary>Scrolls horizontally to normalizedX (clamped to 0..1), keeping the vertical position.</summary>
	public void ScrollHorizontal(float normalizedX)
	{
		MoveTo(new Vector2(Mathf.Clamp01(normalizedX), GetCurrentPos().y));
	}

	void MoveTo(Vector2 target)
	{
		if (Scroller == null)
			return;
		StopAllCoroutines();
		if (!gameObject.activeInHierarchy)
		{
			Scroller.normalizedPosition = target;
			return;
		}
		StartCoroutine(DoMove(GetCurrentPos(), target));
	}

	IEnumerator DoMove(Vector2 start, Vector2 target)
	{
		float duration = Vector2.Distance(start, target) / moveSpeed;
		float elapsed = 0.0f;
		while (elapsed < duration)
		{
			elapsed += Time.deltaTime;
			Scroller.normalizedPosition = Vector2.Lerp(start, target, Mathf.Clamp01(elapsed / duration));
			yield return null;
		}
		Scroller.normalizedPosition = target;
	}
}
