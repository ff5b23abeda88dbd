/*
 * A pause panel that wires its resume, settings and quit buttons each time it is enabled, shows
 * the player's coins, and rebuilds a notification list. Build destroys the existing rows, then
 * adds one prefab row per notification from MGNotifications2. An empty-list placeholder shows and
 * scrolling stops when there are none. SaveGameAndExit saves and clears the game, then loads
 * "Menu" after one second. GoToMenu clears the game and loads "Menu" at once without saving.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class UIPause : UIPanel {

	public RectTransform notificationItemPrefab;

	public Button quitButton;
	public Button settingsButton;
	public Button helpButton;
	public Button resumeButton;
	public RectTransform notificationsContainer;
	public RectTransform emptyNotificationsList;
	public ScrollRect scrollView;
	public Text coinsValue;

	private void OnEnable(){
		// Removing listeners first keeps repeated enables from stacking handlers.
		quitButton.onClick.RemoveAllListeners ();
		quitButton.onClick.AddListener (delegate {
			Quit();
		});
		
		settingsButton.onClick.RemoveAllListeners ();
		settingsButton.onClick.AddListener (delegate {
			ShowSettings();
		});
		
		resumeButton.onClick.RemoveAllListeners ();
		resumeButton.onClick.AddListener (delegate {
			Resume();
		});

		// The coin label is refreshed only on enable.
		CoinUpdate ();
	}

	public override void Build ()
	{
		if (notificationsContainer != null) {
			UINotificationItem[] notifs = notificationsContainer.GetComponentsInChildren<UINotificationItem>();
			if (notifs != null) {
				for (int i = 0; i < notifs.Length; i++) {
					if (notifs [i] != null) {
						// Destroy takes effect at the end of the frame, so the old rows are still
						// in the container while the new ones are added.
						Destroy (notifs [i].gameObject);
					}
				}
			}
		}

		int notifsCount = 0;
		MGNotifications2.MGNotification2[] notifications = null;

		if (MGNotifications2.GetInstance () != null) {
			notifications = MGNotifications2.GetInstance ().GetNotifications ();

			if(notifications != null){
				notifsCount = notifications.Length;		
			}
		}

		// The count stays 0 when the singleton or its list is null, which shows the placeholder.
		if (notifsCount == 0) {
			emptyNotificationsList.gameObject.SetActive (true);
			scrollView.enabled = false;
		} else {
			emptyNotificationsList.gameObject.SetActive (false);
			scrollView.enabled = true;
		}

		if (notifications != null) {
			for (int i = 0; i < notifsCount; i++) {
				RectTransform n = Instantiate<RectTransform> (notificationItemPrefab);
				n.SetParent (notificationsContainer);
				// Scale and position are reset after reparenting so the row sits at the
				// container's origin at unit scale.
				n.localScale = Vector3.one;
				n.localPosition = Vector3.zero;

				UINotificationItem uin = n.GetComponent<UINotificationItem> ();

				MGNotifications2.MGNotification2 notification = notifications [i];

				// A null entry still gets a row, which keeps the prefab's default text.
				if (notification != null) {
					uin.label.text = notification.GetText ();
				}
			}
		}
	}

	void Quit(){

	}

	void ShowSettings(){

	}

	void Resume(){
		ScreenManager.GetInstance ().ClosePanel ();
	}

	public void SaveGameAndExit(){
		// Saving happens before Clear so the current profile's state is written first.
		GameController.getInstance().SaveGame();
		GameController.getInstance().Clear();

		StartCoroutine(waitAndLoadLevel(1f, "Menu"));
	}

	IEnumerator waitAndLoadLevel(float time, string levelName){
		yield return new WaitForSeconds(time);
		SceneManager.LoadScene(levelName);
	}

	public void GoToMenu(){
		GameController.getInstance().Clear();
		SceneManager.LoadScene("Menu");
	}

	void CoinUpdate(){
		coinsValue.text = GameController.getInstance().currentProfile.profileData.coins.ToString ();
	}
}
