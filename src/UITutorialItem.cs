/*
 * Keeps the animator's "isOpen" in step with the toggle, and each frame sets the preferred height
 * to floor(90 + (fullHeight - 80) * animationValue). For example, with fullHeight 300 an
 * animationValue of 0 gives 90, 0.5 gives 200, and 1 gives 310.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITutorialItem : MonoBehaviour {
	public Toggle toggle;
	public Animator animator;
	public float animationValue;
	public LayoutElement layoutElement;
	public int fullHeight;


	// Use this for initialization
	void Start () {
		animator.SetBool("isOpen", toggle.isOn);
	}
	public void ValueChanged() {
		animator.SetBool("isOpen", toggle.isOn);
	}

	void Update() {
		layoutElement.preferredHeight = Mathf.FloorToInt(90 + (fullHeight - 80) * animationValue);
	}

}
