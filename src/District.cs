// The game's map district: a region whose plots unlock once the player has enough experience.
using System.Collections.Generic;
using UnityEngine;

public class District : ScriptableObject
{
	/// <summary>
	/// Scales the value of buildings raised on this district's plots.
	/// </summary>
	public float multiplier = 1f;
	/// <summary>
	/// Experience (Profile.GetExp) needed to unlock the district.
	/// </summary>
	public int minExp;

	/// <summary>
	/// Unlock state is kept per profile in profileData.unlockedDistricts, by district name.
	/// </summary>
	public bool IsUnlocked()
	{
		Profile profile = GameController.getInstance() != null ? GameController.getInstance().currentProfile : null;
		if (profile == null || profile.profileData.unlockedDistricts == null)
			return false;
		return profile.profileData.unlockedDistricts.Contains(name);
	}

	public void Unlock()
	{
		Profile profile = GameController.getInstance() != null ? GameController.getInstance().currentProfile : null;
		if (profile == null)
			return;
		if (profile.profileData.unlockedDistricts == null)
			profile.profileData.unlockedDistricts = new List<string>();
		if (!profile.profileData.unlockedDistricts.Contains(name))
			profile.profileData.unlockedDistricts.Add(name);
	}
}
