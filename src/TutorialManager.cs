// The game's tutorial sequencer: shows each tutorial step once per profile in the tutorial view (UITutorial).
using System.Collections.Generic;
using UnityEngine;

public class TutorialManager : MonoBehaviour
{
	/// <summary>
	/// Step ids named by the places that trigger them.
	/// </summary>
	public static class Tutorials
	{
		public const int TRANSPORT_CLOSE_CARGO_CONTAINER = 18;
	}

	public static class TutorialTrigger
	{
		public const int DEALER_BUY_VEHICLE = 11;
		public const int DEALER_BUY_VEHICLE_ACHIEVEMENT = 12;
	}

	/// <summary>
	/// Step N is tutorials[N]; a missing entry is a step with nothing to show.
	/// </summary>
	public List<TutorialObject> tutorials = new List<TutorialObject>();
	/// <summary>
	/// The view; its header and description show the current screen of the step.
	/// </summary>
	public UITutorial tutorialUI;

	/// <summary>
	/// The step shown last (or to be shown by a replay).
	/// </summary>
	public int currentTutorial { get; set; }

	private struct Request
	{
		public int id;
		public bool top;
		public bool bottom;
	}

	private readonly Queue<Request> pending = new Queue<Request>();
	private TutorialObject shown;
	private int shownScreen;

	private static TutorialManager _instance;

	public static TutorialManager GetInstance()
	{
		if (_instance == null)
			_instance = FindObjectOfType<TutorialManager>();
		return _instance;
	}

	void Awake()
	{
		_instance = this;
	}

	/// <summary>
	/// Shows step id unless the current profile has already seen it, placing the view at the top
	/// (top), bottom (bottom) or middle (neither) of the screen. While another step is on screen the
	/// request waits its turn. Unknown ids, empty steps and calls without a profile do nothing.
	/// </summary>
	public void TriggerTutorial(int id, bool top = false, bool bottom = false)
	{
		TutorialObject tutorial = GetTutorial(id);
		if (tutorial == null || !HasProfile() || tutorial.isDone)
			return;

		if (shown != null)
		{
			foreach (Request r in pending)
			{
				if (r.id == id)
					return;
			}
			if (shown != tutorial)
				pending.Enqueue(new Request { id = id, top = top, bottom = bottom });
			return;
		}

		Show(id, tutorial, top, bottom);
	}

	/// <summary>
	/// The view's close/next button: goes to the step's next screen, or hides the view and shows
	/// the next waiting step.
	/// </summary>
	public void CloseTutorial()
	{
		if (shown == null)
			return;

		if (shown.screens != null && shownScreen + 1 < shown.screens.Length)
		{
			shownScreen++;
			ShowScreen();
			return;
		}

		shown = null;
		if (tutorialUI != null)
			tutorialUI.gameObject.SetActive(false);

		while (pending.Count > 0)
		{
			Request next = pending.Dequeue();
			TutorialObject tutorial = GetTutorial(next.id);
			if (tutorial != null && HasProfile() && !tutorial.isDone)
			{
				Show(next.id, tutorial, next.top, next.bottom);
				return;
			}
		}
	}

	void Show(int id, TutorialObject tutorial, bool top, bool bottom)
	{
		currentTutorial = id;
		shown = tutorial;
		shownScreen = 0;
		tutorial.isDone = true;

		if (tutorialUI != null)
		{
			// UITutorial reads its placement flags when it is enabled.
			tutorialUI.top = top;
			tutorialUI.bottom = bottom;
			tutorialUI.middle = !top && !bottom;
			tutorialUI.gameObject.SetActive(false);
			tutorialUI.gameObject.SetActive(true);
		}
		ShowScreen();
	}

	void ShowScreen()
	{
		if (tutorialUI == null || shown.screens == null || shownScreen >= shown.screens.Length)
			return;
		TutorialObject.TutorialScreen screen = shown.screens[shownScreen];
		if (tutorialUI.header != null)
			tutorialUI.header.text = screen.headerText;
		if (tutorialUI.description != null)
			tutorialUI.description.text = screen.descriptionText;
	}

	TutorialObject GetTutorial(int id)
	{
		if (id < 0 || id >= tutorials.Count)
			return null;
		return tutorials[id];
	}

	static bool HasProfile()
	{
		return GameController.getInstance() != null && GameController.getInstance().currentProfile != null;
	}
}
