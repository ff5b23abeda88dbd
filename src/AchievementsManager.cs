// The game's achievement tracker: checks running totals against the catalogue's goals and announces reached ones.
using UnityEngine;

public class AchievementsManager : MonoBehaviour
{
	public AchievementsList achievementsList;

	/// <summary>
	/// Projects and vehicle whose completion or purchase count toward their own achievements.
	/// </summary>
	public BuildingProject pipeProject;
	public BuildingProject churchProject;
	public VehicleObject staticCrane;

	private static AchievementsManager _instance;

	public static AchievementsManager GetInstance()
	{
		if (_instance == null)
			_instance = FindObjectOfType<AchievementsManager>();
		return _instance;
	}

	void Awake()
	{
		_instance = this;
	}

	/// <summary>
	/// value is the running total for the id (revenue so far, dirt dug, plots finished...). Every
	/// achievement with that id whose goal is reached is marked done once and announced.
	/// </summary>
	public void CheckAchievement(string id, int value)
	{
		if (achievementsList == null || GameController.getInstance() == null || GameController.getInstance().currentProfile == null)
			return;

		foreach (SingleAchievement achievement in achievementsList.achievements)
		{
			if (achievement == null || achievement.id != id || achievement.isDone)
				continue;

			if (value >= achievement.goal)
			{
				achievement.isDone = true;
				MGNotifications2.GetInstance().SendNotification(MGNotifications2.NotificationTypes.ACHIEVEMENT, null, achievement.achievementName);
			}
		}
	}
}
