// The game's profile store: one Easy Save file per profile under EnvironmentConfiguration.GetProfilesDirectory(), plus the experience levels.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class Profiles : MonoBehaviour
{
	/// <summary>
	/// Experience threshold (Profile.GetExp, the sum of the five skills, 0..500) to level name, in
	/// ascending order. Profile.playerLevel counts the thresholds reached, so a new player is level 1.
	/// </summary>
	public static IEnumerable<KeyValuePair<int, string>> levels = new List<KeyValuePair<int, string>>
	{
		new KeyValuePair<int, string>(0, "Apprentice"),
		new KeyValuePair<int, string>(20, "Labourer"),
		new KeyValuePair<int, string>(50, "Operator"),
		new KeyValuePair<int, string>(90, "Skilled Operator"),
		new KeyValuePair<int, string>(140, "Foreman"),
		new KeyValuePair<int, string>(200, "Site Manager"),
		new KeyValuePair<int, string>(270, "Engineer"),
		new KeyValuePair<int, string>(350, "Contractor"),
		new KeyValuePair<int, string>(430, "Builder"),
		new KeyValuePair<int, string>(500, "Tycoon")
	};

	public const string FileExtension = ".profile";
	const string CloudIdExtension = ".cloud";

	private List<Profile> profiles;

	private static Profiles _instance;

	public static Profiles GetInstance()
	{
		if (_instance == null)
			_instance = FindObjectOfType<Profiles>();
		return _instance;
	}

	void Awake()
	{
		_instance = this;
	}

	/// <summary>
	/// A copy of the known profiles, so callers may delete while going through it.
	/// </summary>
	public List<Profile> GetProfilesList()
	{
		EnsureLoaded();
		return new List<Profile>(profiles);
	}

	/// <summary>
	/// Reads the profile saved under that file name (a profileID) from disk; null when there is
	/// none or it cannot be read.
	/// </summary>
	public Profile LoadProfile(string name)
	{
		EnsureLoaded();
		if (string.IsNullOrEmpty(name))
			return null;
		string path = GetProfilePath(name);
		if (!ES2.Exists(path))
			return null;
		Profile profile = ReadProfile(path);
		if (profile != null)
			Remember(profile);
		return profile;
	}

	/// <summary>
	/// Writes the profile to its file. A new profile gets its profileID here. Each save stamps the
	/// date and counts lastSaveID up (1 after the first save).
	/// </summary>
	public void SaveProfile(Profile profile)
	{
		if (profile == null)
			return;
		EnsureLoaded();
		if (string.IsNullOrEmpty(profile.profileID))
			profile.profileID = Guid.NewGuid().ToString("N");
		profile.lastSaveID++;
		profile.profileData.saveDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm");
		WriteProfile(profile);
		Remember(profile);
		SaveToCloud(profile);
	}

	/// <summary>
	/// Removes the profile and its file.
	/// </summary>
	public void DeleteProfile(Profile profile)
	{
		if (profile == null)
			return;
		EnsureLoaded();
		if (!string.IsNullOrEmpty(profile.profileID))
			ES2.Delete(GetProfilePath(profile.profileID));
		profiles.RemoveAll(p => p == profile || (!string.IsNullOrEmpty(profile.profileID) && p.profileID == profile.profileID));
	}

	/// <summary>
	/// Forgets the profiles in memory and reads them again from disk.
	/// </summary>
	public void Reinit()
	{
		profiles = null;
		EnsureLoaded();
	}

	/// <summary>
	/// Brings back every profile kept in the cloud (CloudStorage, where every save also goes).
	/// </summary>
	public void Restore()
	{
		EnsureLoaded();
		foreach (Profile copy in GetCloudCopies())
			StoreRestored(copy);
	}

	/// <summary>
	/// Brings back the cloud copy of one profile, if the cloud holds one.
	/// </summary>
	public void RestoreProfile(string profileID)
	{
		EnsureLoaded();
		foreach (Profile copy in GetCloudCopies())
		{
			if (copy.profileID == profileID)
			{
				StoreRestored(copy);
				return;
			}
		}
	}

	/// <summary>
	/// The cloud's profile copies: each saved profile is listed there by its identity
	/// (SaveProfileCloud) next to a copy of its file.
	/// </summary>
	List<Profile> GetCloudCopies()
	{
		List<Profile> copies = new List<Profile>();
		foreach (string id in CloudStorage.Keys(CloudIdExtension))
		{
			SaveProfileCloud identity = CloudStorage.Load<SaveProfileCloud>(id + CloudIdExtension);
			if (CloudStorage.Exists(id + FileExtension))
				copies.Add(CloudStorage.Load<ProfileFile>(id + FileExtension).profile);
			else
				copies.Add(new Profile { profileID = identity.profileID, lastSaveID = identity.lastSaveID, userName = identity.userName, companyName = identity.companyName, userAvatar = identity.userAvatar });
		}
		return copies;
	}

	void SaveToCloud(Profile profile)
	{
		SaveProfileCloud identity = new SaveProfileCloud { profileID = profile.profileID, lastSaveID = profile.lastSaveID, userName = profile.userName, companyName = profile.companyName, userAvatar = profile.userAvatar };
		CloudStorage.Save(identity, profile.profileID + CloudIdExtension);
		CloudStorage.Save(new ProfileFile(profile), profile.profileID + FileExtension);
	}

	void StoreRestored(Profile copy)
	{
		if (copy == null || string.IsNullOrEmpty(copy.profileID))
			return;
		WriteProfile(copy);
		Remember(copy);
	}

	void EnsureLoaded()
	{
		if (profiles != null)
			return;
		profiles = new List<Profile>();
		string directory = GetProfilesDirectory();
		if (!Directory.Exists(directory))
			return;
		foreach (string file in Directory.GetFiles(directory))
		{
			if (Path.GetExtension(file) != FileExtension)
				continue;
			Profile profile = ReadProfile(file);
			if (profile != null)
				Remember(profile);
		}
		// Most recently saved first.
		profiles.Sort((a, b) => string.CompareOrdinal(b.profileData.saveDate, a.profileData.saveDate));
	}

	/// <summary>
	/// Replaces the known profile with the same profileID, or adds it.
	/// </summary>
	void Remember(Profile profile)
	{
		int index = profiles.FindIndex(p => p == profile || p.profileID == profile.profileID);
		if (index >= 0)
			profiles[index] = profile;
		else
			profiles.Add(profile);
	}

	void WriteProfile(Profile profile)
	{
		ES2.Save(new ProfileFile(profile), GetProfilePath(profile.profileID));
	}

	Profile ReadProfile(string path)
	{
		try
		{
			ProfileFile file = ES2.Load<ProfileFile>(path);
			if (file.profile != null && string.IsNullOrEmpty(file.profile.profileID))
				file.profile.profileID = Path.GetFileNameWithoutExtension(path);
			return file.profile;
		}
		catch (Exception e)
		{
			Debug.LogWarning("Profiles: cannot read " + path + ": " + e.Message);
			return null;
		}
	}

	string GetProfilePath(string profileID)
	{
		return GetProfilesDirectory() + profileID + FileExtension;
	}

	static string GetProfilesDirectory()
	{
		GameController controller = GameController.getInstance();
		EnvironmentConfiguration configuration = controller != null && controller.environmentConfiguration != null ? controller.environmentConfiguration : new EnvironmentConfiguration();
		return configuration.GetProfilesDirectory();
	}
}

/// <summary>
/// The content of one profile file: the profile with all its saved data.
/// </summary>
public class ProfileFile
{
	public Profile profile;

	public ProfileFile()
	{
	}

	public ProfileFile(Profile profile)
	{
		this.profile = profile;
	}
}

/// <summary>
/// Writes the identity (ES2UserType_Profile), the ProfileData, then the vehicle, product, plot,
/// quest and tool lists (null entries left out). Read follows the same order; if a list cannot be
/// read, the profile keeps what was read before it.
/// </summary>
public class ES2UserType_ProfileFile : ES2Type
{
	public ES2UserType_ProfileFile() : base(typeof(ProfileFile)) { }

	public override void Write(object obj, ES2Writer writer)
	{
		Profile profile = ((ProfileFile)obj).profile;
		writer.Write<Profile>(profile);
		writer.Write<ProfileData>(profile.profileData);
		writer.Write<VehicleData>(profile.vehicles.FindAll(v => v != null));
		writer.Write<ProductData>(profile.products.FindAll(p => p != null));
		writer.Write<PlotData>(profile.plots.FindAll(p => p != null));
		writer.Write<QuestData>(profile.questAreas.FindAll(q => q != null));
		writer.Write<GameObjectData>(profile.tools.FindAll(t => t != null));
	}

	public override object Read(ES2Reader reader)
	{
		ProfileFile file = new ProfileFile();
		Read(reader, file);
		return file;
	}

	public override void Read(ES2Reader reader, object c)
	{
		ProfileFile file = (ProfileFile)c;
		Profile profile = reader.Read<Profile>();
		file.profile = profile;
		profile.profileData = reader.Read<ProfileData>();
		try
		{
			profile.vehicles = reader.ReadList<VehicleData>();
			profile.products = reader.ReadList<ProductData>();
			profile.plots = reader.ReadList<PlotData>();
			profile.questAreas = reader.ReadList<QuestData>();
			profile.tools = reader.ReadList<GameObjectData>();
		}
		catch (Exception e)
		{
			Debug.LogWarning("Profiles: part of the saved data of " + profile.userName + " could not be read: " + e.Message);
		}
	}
}
