/*
 * Adds one to the current profile's playtime every second and passes the new total to the
 * play_time achievement check.
 */
using UnityEngine;

public class PlayTimeCounter : MonoBehaviour {

	// Use this for initialization
	void Start () {
        // Zero delay makes the first tick run at once, then once per second.
        InvokeRepeating("UpdateTime", 0, 1);
    }
	
	void UpdateTime()
    {
        if (GameController.getInstance().currentProfile != null) {
            if (GameController.getInstance().currentProfile.profileData != null) {
                GameController.getInstance().currentProfile.profileData.playtime += 1;
                AchievementsManager.GetInstance().CheckAchievement("play_time", GameController.getInstance().currentProfile.profileData.playtime);
            }
        }
    }

    void OnDisable()
    {
        CancelInvoke();
    }
}
