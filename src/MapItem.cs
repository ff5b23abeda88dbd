// Game class: base of the rows in the map's item list (lots, contracts, stores, base, vehicles, products, parts).
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of the map list, bound to a map icon. UIMap sets iconPoint and UIMap right after
/// instantiating the row and then calls Build. Switching the row's Toggle tells the map
/// (UIMap.ItemStateChanged), which pulses the icon and centres the camera on it.
/// </summary>
public class MapItem : MonoBehaviour
{
	[Header("Data")]
	public MapIconPoint iconPoint;
	public UIMap UIMap;

	[Header("Fields")]
	public Text headerText;
	public Text descriptionText;
	public Image icon;
	/// <summary>
	/// The row's name label, tinted by UIMap (grey when locked); the header text when not set.
	/// </summary>
	public Graphic label;
	public Toggle toggle;

	protected virtual void Awake()
	{
		if (toggle == null)
		{
			toggle = GetComponent<Toggle>();
		}
		if (label == null)
		{
			label = headerText;
		}
		if (toggle != null)
		{
			toggle.onValueChanged.AddListener(ToggleChanged);
		}
	}

	private void ToggleChanged(bool isOn)
	{
		if (UIMap != null)
		{
			UIMap.ItemStateChanged(this);
		}
	}

	/// <summary>
	/// Fills the row from iconPoint; subclasses call this first and then set their texts.
	/// </summary>
	public virtual void Build()
	{
		if (label == null)
		{
			label = headerText;
		}
		if (toggle == null)
		{
			toggle = GetComponent<Toggle>();
		}
	}
}
