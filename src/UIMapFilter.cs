// The game's map filter toggle: shows or hides the map list entries of its icon types.
using UnityEngine;
using UnityEngine.UI;

public class UIMapFilter : MonoBehaviour
{
	public MapIconPoint.MapIconType[] types = new MapIconPoint.MapIconType[0];
	public bool isActive = true;
	public Toggle toggle;
	public UIMap map;

	void Awake()
	{
		if (toggle == null)
			toggle = GetComponent<Toggle>();
		if (map == null)
			map = GetComponentInParent<UIMap>();
		if (toggle != null)
		{
			toggle.isOn = isActive;
			toggle.onValueChanged.AddListener(ValueChanged);
		}
	}

	public void ValueChanged(bool value)
	{
		if (isActive == value)
			return;
		isActive = value;
		if (map != null)
			map.CheckFilters();
	}
}
