/*
 * Holds a player's saved profile: identity strings, gender, a ProfileData record and lists of
 * vehicles, products, plots, quest areas and tools that are created on first access. Helpers
 * generate a random ID, copy a live vehicle's state into its saved entry, and derive experience,
 * level and company value from ProfileData and the Profiles.levels table. ES2UserType_Profile
 * serializes only the identity fields and gender; profileData and the lists are not part of its
 * stream.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ES2Types;
using Rewired;
using UnityEngine.Networking;

[System.Serializable]
public class Profile {

	public enum UserGender {MALE, FEMALE}

	[SerializeField] string m_profileID;
	[SerializeField] int m_lastSaveID; 
	public string profileID
	{
		// The string getters return an empty string instead of null when a field is unset.
		get	{ return m_profileID != null ? m_profileID : string.Empty;	}	
		set { m_profileID = value; }
	}	
	public int lastSaveID
	{
		get { return m_lastSaveID; }	
		set { m_lastSaveID = value; }
	}
	[SerializeField] string m_userName;
	public string userName
	{
		get	{ return m_userName != null ? m_userName : string.Empty;	}	
		set { m_userName = value; }
	}
	[SerializeField] string m_companyName;
	public string companyName
	{
		get	{ return m_companyName != null ? m_companyName : string.Empty;	}	
		set { m_companyName = value; }
	}
	[SerializeField] string m_userAvatar;
	public string userAvatar
	{
		get	{ return m_userAvatar != null ? m_userAvatar : string.Empty;	}	
		set { m_userAvatar = value; }
	}
	[SerializeField] UserGender m_gender;
	public UserGender gender
	{
		get	{ return m_gender; }	
		set { m_gender = value; }
	}
	[SerializeField] ProfileData m_profileData;
	public ProfileData profileData
	{
		// The record is created on first read, so callers never get null here.
		get	{ 
			if( m_profileData == null )
			{
				m_profileData = new ProfileData();
			}
			return m_profileData;
		}	
		set { m_profileData = value; }
	}
	[SerializeField] List<VehicleData> m_vehicles;
	public List<VehicleData> vehicles
	{
		get {
			if( m_vehicles == null )
			{
				m_vehicles = new List<VehicleData>();
			}
			return m_vehicles; 
		}
		set { m_vehicles = value; }
	}
	[SerializeField] List<ProductData> m_products;
	public List<ProductData> products
	{
		get {
			if( m_products == null )
			{
				m_products = new List<ProductData>();
			}
			return m_products; 
		}
		set { m_products = value; }
	}
	[SerializeField] List<PlotData> m_plots;
	public List<PlotData> plots
	{
		get {
			if( m_plots == null )
			{
				m_plots = new List<PlotData>();
			}
			return m_plots; 
		}
		set { m_plots = value; }
	}
	/// <summary>
	/// This property shares m_plots with plots, so both read and replace the same list.
	/// </summary>
	public List<PlotData> specialBuildings
	{
		get {
			if( m_plots == null )
			{
				m_plots = new List<PlotData>();
			}
			return m_plots; 
		}
		set { m_plots = value; }
	}
	[SerializeField] List<QuestData> m_questAreas;
	public List<QuestData> questAreas
	{
		get {
			if( m_questAreas == null )
			{
				m_questAreas = new List<QuestData>();
			}
			return m_questAreas; 
		}
		set { m_questAreas = value; }
	}

	[SerializeField] List<GameObjectData> m_tools;
		public List<GameObjectData> tools
	{
		get
		{
			if (m_tools == null)
			{
				m_tools = new List<GameObjectData>();
			}
			return m_tools;
		}
		set { m_tools = value; }
	}

	public void GenerateProfileID(){
		m_profileID = RandomString(20);
	}

	private static System.Random random = new System.Random(); 
	public static string RandomString(int length)
	{   
		// Each of the length characters is drawn independently from 26 uppercase letters and 10
		// digits, using the shared static Random.
		return new string(Enumerable.Repeat("ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789", length).Select(s => s[random.Next(s.Length)]).ToArray());
	}

	/// <summary>
	/// Combines the types of every vehicle in GameController's vehiclesList, not this profile's
	/// list, with bitwise OR. It returns true only if all flags in types are present, so owning A
	/// and B while asking for A|C gives false, and asking for None always gives true.
	/// </summary>
	public bool HasVehicles(Vehicle.VehicleType types)
	{
		Vehicle.VehicleType t = Vehicle.VehicleType.None;
		for(int i=0; i < GameController.getInstance().vehiclesList.Count; i++)
		{
			t|= GameController.getInstance().vehiclesList[i].type;
		}
		if((t & types) == types) 
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Returns true only when v matched a saved entry by vehicleObject and that entry's position,
	/// rotation, variables, exp and occupancy were updated. A null v, a null rental list or a
	/// rental vehicle returns false with nothing changed. An unmatched vehicle is handed to
	/// AddNewVehicle and also returns false.
	/// </summary>
	public bool ApplyVehicleChanges(Vehicle v)
	{
		if(v == null || GameController.getInstance().rentalVehicles == null || GameController.getInstance().rentalVehicles.Contains(v))
		{
			return false;
		}
		foreach(VehicleData data in vehicles)
		{
			if(data != null && v.vehicleObject == data.vehicleObject)
			{	
				data.position = v.transform.position;
				data.rotation = v.transform.rotation;
				data.variables = v.SaveVariables();
				data.exp = v.exp;
				if(GameController.getInstance().currentVehicle == v)
				{
					data.isOccupied = true;
				}else{
					data.isOccupied = false;
				}
				return true;
			}
		}
		GameController.getInstance().AddNewVehicle(v);
		return false;
	}

	public int GetExp()
	{
		int total = 0;
		total += profileData.skillCementFilling;
		total += profileData.skillDigging;
		total += profileData.skillPickingUp;
		total += profileData.skillRolling;
		total += profileData.skillTransporting;
		return total;
	}

	/// <summary>
	/// Expects Profiles.levels to enumerate keys in ascending order. It keeps the last threshold
	/// below the experience and stops at the first one at or above it. With thresholds 0, 100, 250
	/// and 150 exp, this gives InverseLerp(100, 250, 150) = 0.33.
	/// </summary>
	public float GetLevelFill()
	{
		int value = GetExp();
		int lastLevel = 0;
		KeyValuePair<int,string> level = new KeyValuePair<int, string>();
		foreach(KeyValuePair<int,string> lvl in Profiles.levels)
		{
			level = lvl;
			if(lvl.Key<value)
			{
				lastLevel = lvl.Key;
			}else{
				break;
			}
		}
		return Mathf.InverseLerp(lastLevel,level.Key,value);
	}

	/// <summary>
	/// Counts thresholds at or below the experience until the first larger one. With thresholds 0,
	/// 100, 250 and 150 exp, the level is 2.
	/// </summary>
	public int  playerLevel{
		get{
			int value = GetExp();
			int level = 0;
			foreach(KeyValuePair<int,string> lvl in Profiles.levels)
			{
				
				if(lvl.Key>value)
				{
					return level;
				}
				level++;
			}
			return level;
		}
	}

	/// <summary>
	/// Adds the coinPrice of each saved vehicle's vehicleObject to the profile's coins.
	/// </summary>
	public int GetCompanyValue()
	{
		int total = 0;
		foreach(VehicleData vehicle in vehicles)
		{
			total+=vehicle.vehicleObject.coinPrice;
		}
		return profileData.coins + total;
	}
}

public class ES2UserType_Profile : ES2Type
{
	public ES2UserType_Profile() : base(typeof(Profile)){}

	public override void Write(object obj, ES2Writer writer)
	{
		Profile ud = (Profile)obj;
		writer.Write(ud.profileID);
		writer.Write(ud.lastSaveID);
		writer.Write(ud.userName);
		writer.Write(ud.companyName);
		writer.Write(ud.userAvatar);
		writer.Write(ud.gender);
	}
	public override object Read(ES2Reader reader)
	{
		Profile ud = new Profile();
		Read(reader, ud);
		return ud;
	}
	public override void Read(ES2Reader reader, object c)
	{
		Profile ud = (Profile)c;
		ud.profileID = reader.Read<string>();
		ud.lastSaveID = reader.Read<int>();
		ud.userName = reader.Read<string>();
		ud.companyName = reader.Read<string>();
		ud.userAvatar = reader.Read<string>();
		ud.gender = reader.Read<Profile.UserGender>();
	}
}
