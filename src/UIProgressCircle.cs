// The game's radial progress widget: fills its image to a fraction, after a delay, over a short time.
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UIProgressCircle : MonoBehaviour
{
	public Image fillImage;
	/// <summary>
	/// Seconds the fill takes to reach its new value.
	/// </summary>
	public float duration = 0.5f;

	private IEnumerator running;

	/// <summary>
	/// Animates the fill to fraction (0..1) after delay seconds. Inactive circles are set at once.
	/// </summary>
	public void Animate(float fraction, float delay)
	{
		if (fillImage == null)
			return;

		fraction = Mathf.Clamp01(fraction);
		if (running != null)
		{
			StopCoroutine(running);
			running = null;
		}

		if (!gameObject.activeInHierarchy || (delay <= 0f && duration <= 0f))
		{
			fillImage.fillAmount = fraction;
			return;
		}

		running = AnimateCoroutine(fraction, delay);
		StartCoroutine(running);
	}

	IEnumerator AnimateCoroutine(float fraction, float delay)
	{
		if (delay > 0f)
			yield return new WaitForSeconds(delay);

		float from = fillImage.fillAmount;
		float time = 0f;
		while (time < duration)
		{
			time += Time.deltaTime;
			fillImage.fillAmount = Mathf.Lerp(from, fraction, time / duration);
			yield return null;
		}
		fillImage.fillAmount = fraction;
		running = null;
	}
}
