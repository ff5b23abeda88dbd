// The game's priced button: the button and its price label.
using UnityEngine;
using UnityEngine.UI;

public class UIButtonData : MonoBehaviour
{
	public Button button;
	public Text price;
}
