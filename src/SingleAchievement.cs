// The game's achievement entry: what to reach (id, goal), how it is shown, and whether the current profile reached it.
using System;
using UnityEngine;

[Serializable]
public class SingleAchievement
{
	/// <summary>
	/// The id AchievementsManager.CheckAchievement is called with, e.g. "earn_money".
	/// </summary>
	public string id = string.Empty;
	/// <summary>
	/// The running total at which the achievement is reached.
	/// </summary>
	public int goal = 1;
	public string iconAtlas = string.Empty;
	public string iconName = string.Empty;
	public string achievementName = string.Empty;
	public string achievementDescription = string.Empty;

	/// <summary>
	/// Kept per profile in PlayerPrefs under profileID + "achievement_" + id, as the other
	/// per-profile counters are. False while no profile is loaded.
	/// </summary>
	public bool isDone
	{
		get
		{
			string key = GetKey();
			return key != null && PlayerPrefs.GetInt(key, 0) > 0;
		}
		set
		{
			string key = GetKey();
			if (key != null)
				PlayerPrefs.SetInt(key, value ? 1 : 0);
		}
	}

	string GetKey()
	{
		if (GameController.getInstance() == null || GameController.getInstance().currentProfile == null)
			return null;
		return GameController.getInstance().currentProfile.profileID + "achievement_" + id;
	}
}
