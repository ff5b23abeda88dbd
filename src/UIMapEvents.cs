// The game's map announcer: tells the map icons and the top bar which site is being tracked.
using UnityEngine;

public class UIMapEvents : MonoBehaviour
{
	public delegate void TrackingProjectChange(OnMapArea area, bool refresh);

	public static event TrackingProjectChange OnTrackingProjectChange;

	private static UIMapEvents _instance;

	public static UIMapEvents GetInstance()
	{
		if (_instance == null)
			_instance = FindObjectOfType<UIMapEvents>();
		return _instance;
	}

	void Awake()
	{
		_instance = this;
	}

	/// <summary>
	/// area is the newly tracked site, or null for none; refresh asks listeners to redraw.
	/// </summary>
	public void ChangeTrackingProject(OnMapArea area, bool refresh)
	{
		if (OnTrackingProjectChange != null)
			OnTrackingProjectChange(area, refresh);
	}
}
