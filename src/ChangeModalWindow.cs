// The game's reminder popup: shows a modal window with a new header (UINewProfile's suggested company name).
using UnityEngine;
using UnityEngine.UI;

public class ChangeModalWindow : MonoBehaviour
{
	/// <summary>
	/// Header shown by Change; callers may append to it first.
	/// </summary>
	public string newHeaderText = "Name your company, for example: ";
	public Text header;
	/// <summary>
	/// The window to show; this object when not set.
	/// </summary>
	public GameObject window;

	public void Change()
	{
		if (header != null)
			header.text = newHeaderText;
		GameObject target = window != null ? window : gameObject;
		target.SetActive(true);
	}
}
