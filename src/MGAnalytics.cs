// Plain stand-in for the game's analytics service (an outside service): events are dropped.
using UnityEngine;

public class MGAnalytics : MonoBehaviour
{
	private static MGAnalytics _instance;

	public static MGAnalytics getInstance()
	{
		if (_instance == null)
			_instance = FindObjectOfType<MGAnalytics>();
		return _instance;
	}

	void Awake()
	{
		_instance = this;
	}

	public void LogEvent(string category, string action, string label, long value)
	{
	}
}
