// The game's panel navigation: one panel open at a time, opened by id or reference, with a history for Back.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Panels are UIPanel components: opening one activates its own object (so its OnEnable runs) and
/// shows its first child; closing hides the child and deactivates the object (its OnDisable runs).
/// The known panels are those listed in panels, those under this object (found in Awake, inactive
/// ones included) and any other UIPanel in the scene. A static panel (isStatic) is opened over the
/// others and is never closed by navigation.
/// </summary>
public class ScreenManager : MonoBehaviour
{
	public List<UIPanel> panels = new List<UIPanel>();
	/// <summary>
	/// The open non-static panel, or null when only the game view shows. A scene sets it to the
	/// panel it starts with.
	/// </summary>
	public UIPanel currentPanel;

	private readonly List<UIPanel> history = new List<UIPanel>();
	private bool goingBack;

	private static ScreenManager _instance;

	public static ScreenManager GetInstance()
	{
		if (_instance == null)
			_instance = FindObjectOfType<ScreenManager>();
		return _instance;
	}

	void Awake()
	{
		_instance = this;
		foreach (UIPanel panel in GetComponentsInChildren<UIPanel>(true))
		{
			if (!panels.Contains(panel))
				panels.Add(panel);
		}
	}

	/// <summary>
	/// Opens the panel whose panelName or scriptName is id, closing the current one.
	/// </summary>
	public void CloseAndOpenPanelWithId(string id)
	{
		UIPanel target = FindPanel(id);
		if (target == null)
		{
			Debug.LogWarning("ScreenManager: no panel with id " + id);
			return;
		}
		CloseAndOpenPanel(target);
	}

	/// <summary>
	/// Closes the current panel and opens panel. A current panel that is an IValidator is left only
	/// when it validates; otherwise nothing changes. Opening the current panel again rebuilds it.
	/// </summary>
	public void CloseAndOpenPanel(UIPanel panel)
	{
		if (panel == null)
			return;

		UIPanel current = GetCurrentPanel();
		if (current != null && current != panel)
		{
			IValidator validator = current as IValidator;
			if (validator != null && !validator.Validate())
				return;
			Hide(current);
			currentPanel = null;
		}
		OpenPanel(panel);
	}

	/// <summary>
	/// Closes the current panel, back to the game view.
	/// </summary>
	public void ClosePanel()
	{
		UIPanel current = GetCurrentPanel();
		if (current != null)
			Hide(current);
		currentPanel = null;
	}

	/// <summary>
	/// Closes the current panel without recording it and reopens the panel closed before it. Does
	/// nothing from a panel marked cantBack.
	/// </summary>
	public void Back()
	{
		UIPanel current = GetCurrentPanel();
		if (current != null && current.cantBack)
			return;

		UIPanel previous = null;
		while (history.Count > 0 && previous == null)
		{
			UIPanel last = history[history.Count - 1];
			history.RemoveAt(history.Count - 1);
			if (last != null && last != current)
				previous = last;
		}

		if (current != null)
		{
			goingBack = true;
			Hide(current);
			goingBack = false;
		}
		currentPanel = null;

		if (previous != null)
			OpenPanel(previous);
	}

	/// <summary>
	/// Records a closed panel for Back (UIPanel.Close calls this when isInHistory).
	/// </summary>
	public void AddToQueue(UIPanel panel)
	{
		if (goingBack || panel == null || panel.isStatic)
			return;
		if (history.Count > 0 && history[history.Count - 1] == panel)
			return;
		history.Add(panel);
	}

	void OpenPanel(UIPanel panel)
	{
		panel.gameObject.SetActive(true);
		panel.Open();
		if (panel.buildOnEnable)
			panel.Build();
		if (!panel.isStatic)
			currentPanel = panel;
	}

	static void Hide(UIPanel panel)
	{
		panel.Close();
		panel.gameObject.SetActive(false);
	}

	/// <summary>
	/// currentPanel while it is still shown (a panel may hide itself); otherwise null.
	/// </summary>
	UIPanel GetCurrentPanel()
	{
		if (currentPanel != null && !IsShown(currentPanel))
			currentPanel = null;
		return currentPanel;
	}

	static bool IsShown(UIPanel panel)
	{
		return panel.gameObject.activeSelf && panel.transform.childCount > 0 && panel.transform.GetChild(0).gameObject.activeSelf;
	}

	UIPanel FindPanel(string id)
	{
		foreach (UIPanel panel in GetKnownPanels())
		{
			if (panel.panelName == id || panel.scriptName == id)
				return panel;
		}
		return null;
	}

	List<UIPanel> GetKnownPanels()
	{
		List<UIPanel> known = new List<UIPanel>();
		foreach (UIPanel panel in panels)
		{
			if (panel != null && !known.Contains(panel))
				known.Add(panel);
		}
		foreach (UIPanel panel in FindObjectsOfType<UIPanel>())
		{
			if (panel != null && !known.Contains(panel))
				known.Add(panel);
		}
		return known;
	}
}
