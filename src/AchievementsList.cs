// The game's achievement catalogue asset, shown by the company panel (UIProfilePanel).
using System.Collections.Generic;
using UnityEngine;

public class AchievementsList : ScriptableObject
{
	public List<SingleAchievement> achievements = new List<SingleAchievement>();
}
