/*
 * A profile selection panel that rebuilds its list every time it is enabled. It clears the list,
 * adds a "new profile" entry when fewer than three profiles exist, then adds one row per profile
 * bound back to this panel. Deleting all profiles or restoring them refreshes the list afterwards.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public class UIProfiles : UIPanel {

	public RectTransform profilePrefab;
	public RectTransform newProfilePrefab;
	public RectTransform profilesList;
	public UIPanel newProfilePanel;
	public GameObject restorePanel;
	public GameObject restoringPanel;
	public GameObject restoredPanel;

	public List<Profile> profiles;

	void OnEnable(){
		RefreshList ();
	}


	public void RefreshList(){
		// Children are walked from last to first; Destroy is deferred, so they leave the hierarchy
		// at the end of the frame.
		int i = profilesList.childCount;
		for(; i > 0; --i)
			Destroy(profilesList.GetChild(i-1).gameObject);
		
		profiles = Profiles.GetInstance ().GetProfilesList ();

		// The "new profile" entry is added first and only while there are at most two profiles.
		if (profiles.Count < 3) {
			RectTransform rect = Instantiate<RectTransform>(newProfilePrefab);
			rect.SetParent(profilesList);
			rect.GetComponent<RectTransform>().localScale = Vector3.one; 

			// The instance is new, so a single AddListener is enough.
			rect.GetComponent<Button>().onClick.AddListener(delegate{
				ScreenManager.GetInstance().CloseAndOpenPanel(newProfilePanel);
			});
		}

		foreach (Profile p in profiles) {
			RectTransform rect = Instantiate<RectTransform>(profilePrefab);
			rect.name = "Profile "+p.userName;
			rect.SetParent(profilesList);
			rect.GetComponent<RectTransform>().localScale = Vector3.one; 
			UIProfile uiProfile = rect.GetComponent<UIProfile>();
			uiProfile.profile = p;
			uiProfile.profilesPanel = this;
			uiProfile.Build();
		}
	}

	public void DeleteAll(){
		foreach (Profile p in Profiles.GetInstance().GetProfilesList()) {
			Profiles.GetInstance().DeleteProfile(p);
		}
		RefreshList ();
	}

	public void RestoreProfile(){
		// Everything here runs in one call: the restoring panel is turned on and off within it,
		// and then the restored panel is shown.
		restoringPanel.SetActive (true);
		Profiles.GetInstance ().Restore ();
		RefreshList ();
		restoringPanel.SetActive (false);
		restoredPanel.SetActive (true);
	}

	public override void Build ()
	{

	}
}
