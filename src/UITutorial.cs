/*
 * When enabled, fires the animator trigger for the first flag set, checked in the order top,
 * middle, bottom. When no flag is set, it uses Middle.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITutorial : MonoBehaviour {
	public Animator tutorialAnimator;
	public RectTransform marker;
	public Text header;
	public Text description;
	public bool top;
	public bool middle;
	public bool bottom;

	void OnEnable() {
		if(top) {
			tutorialAnimator.SetTrigger("Top");
		} else if(middle) {
			tutorialAnimator.SetTrigger("Middle");
		} else if(bottom) {
			tutorialAnimator.SetTrigger("Bottom");
		} else {
			tutorialAnimator.SetTrigger("Middle");
		}
	}

}
