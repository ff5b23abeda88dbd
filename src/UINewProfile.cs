/*
 * Drives the new-profile panel. Validate requires a non-blank name. CreateProfile builds a Profile
 * from the input, the avatar at the scroll's current screen and the configured start coins, and
 * saves it. After repeated blank attempts it offers a suggested name once, through the reminder
 * window.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class UINewProfile : UIPanel, IValidator
{

	public int maxUnsuccessfulValidations = 1;

	public InputField input;
	public UnityEngine.UI.Extensions.HorizontalScrollSnap scroll;
	public string[] avatars;
	public GameObject IClooudText;
	public GameObject createButton;

	private int viewsCounter;

	public UIProfiles uiProfiles;

	public ChangeModalWindow reminder;
	private bool suggested;

	void OnEnable ()
	{
		input.text = string.Empty;
		IClooudText.SetActive (false);
		if (uiProfiles == null) {
			uiProfiles = FindObjectOfType<UIProfiles> ();
		}
	}

	void OnDisable ()
	{
	}

	public bool Validate ()
	{
		
		if (input.text.Trim ().Length == 0) {
			return false;
		}
		return true;	
	}

	public void CreateProfile ()
	{
		if (Validate ()) {
			Profile profile = new Profile ();
			// The profile becomes current before its fields are filled, and the same object is
			// then filled and saved.
			GameController.getInstance ().currentProfile = profile;

			profile.userName = input.text;
			profile.userAvatar = avatars [scroll.CurrentScreen ()];
			profile.profileData.coins = GameController.getInstance ().environmentConfiguration.startCoinsValue;
		
			Profiles.GetInstance ().SaveProfile (profile);
		} else {
			// With maxUnsuccessfulValidations 1, the first failed attempt only counts and the
			// second shows the suggestion. suggested is never reset, so this happens once per
			// instance.
			if (!suggested && viewsCounter >= maxUnsuccessfulValidations) {
				suggested = true;
				string name = GetSuggestedName ();
				reminder.newHeaderText += name;
				reminder.Change ();
			}
			viewsCounter++;
		}
	}

	public string GetSuggestedName ()
	{
		// The number is one past the current profile count: with two profiles this gives "Company
		// no. 3".
		string name = "Company no. ";
		if (uiProfiles != null) {
			name += (uiProfiles.profiles.Count + 1).ToString ();
		}
		else {
			name += "1";
		}
		return name;
	}

	public void AcceptSuggestedName ()
	{
		input.text = GetSuggestedName ();
		// Forces the label to show the new text before CreateProfile reads it.
		input.ForceLabelUpdate ();
		CreateProfile ();
	}

	public override void Build ()
	{

	}
}
