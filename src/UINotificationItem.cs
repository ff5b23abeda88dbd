/*
 * Holds the label that UIPause writes each notification's text into.
 */
using UnityEngine;
using UnityEngine.UI;

public class UINotificationItem : MonoBehaviour {

	public Text label;
}
