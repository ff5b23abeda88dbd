/*
 * Holds a profile's progress: coins, save date, constructions started, five skill values, unlocked
 * districts, shown-tutorial flags, and distance, digging and playtime totals.
 * ES2UserType_ProfileData writes these values in a fixed sequence, and Read consumes them in that
 * same sequence.
 */
using System.Collections.Generic;
using UnityEngine;
using ES2Types;
using System;
using System.Xml.Serialization;

[System.Serializable]
public class ProfileData
{

	[SerializeField] public int coins;

	[SerializeField] String m_saveDate;
	[XmlIgnore]public String saveDate
	{
		get	{ return m_saveDate != null ? m_saveDate : string.Empty;	}	
		set { m_saveDate = value; }
	}

	[SerializeField] public int constructionsStarted;

	/// <summary>
	/// Range only gives a 0–100 slider in the Unity inspector; values assigned from code are not
	/// clamped.
	/// </summary>
	[SerializeField, Range(0, 100)] public int skillDigging;

	[SerializeField,Range(0, 100)] public int skillTransporting;

	[SerializeField,Range(0, 100)] public int skillRolling;

	[SerializeField,Range(0, 100)] public int skillPickingUp;

	[SerializeField,Range(0, 100)] public int skillCementFilling;

	[XmlIgnore] public List<string> unlockedDistricts;

	[SerializeField] Dictionary<string, bool> m_shownTutorials;
	/// <summary>
	/// The dictionary is created on first read, so this property never returns null.
	/// </summary>
	[XmlIgnore] public Dictionary<string, bool> shownTutorials
	{
		get{
			if (m_shownTutorials == null) m_shownTutorials = new Dictionary<string, bool>();
			return m_shownTutorials; 
		}
		set{ m_shownTutorials = value; }
	}

	//KM RELATED

	public float traveledKm = 0;

	public float excavatorTraveledKm = 0;

	public float dirtDug = 0;

	public int playtime = 0;
}

public class ES2UserType_ProfileData : ES2Type
{
    public ES2UserType_ProfileData() : base(typeof(ProfileData)) { }

    public override void Write(object obj, ES2Writer writer)
    {
        ProfileData pd = (ProfileData)obj;
		writer.Write(pd.coins);
		writer.Write(pd.saveDate);
		writer.Write(pd.constructionsStarted);
		// The skill order here differs from the declaration order, and Read must follow exactly
		// this sequence.
		writer.Write(pd.skillCementFilling);
		writer.Write(pd.skillDigging);
		writer.Write(pd.skillPickingUp);
		writer.Write(pd.skillRolling);
		writer.Write(pd.skillTransporting);
		// A null list is replaced with an empty one, so a list is always written to match the
		// ReadList call in Read.
		if (pd.unlockedDistricts == null) pd.unlockedDistricts = new List<string>();
		writer.Write(pd.unlockedDistricts);
		writer.Write(pd.shownTutorials);
		writer.Write(pd.traveledKm);
		writer.Write(pd.excavatorTraveledKm);
		writer.Write(pd.dirtDug);
		writer.Write(pd.playtime);
    }
    public override object Read(ES2Reader reader)
    {
        ProfileData ud = new ProfileData();
        Read(reader, ud);
        return ud;
    }
    public override void Read(ES2Reader reader, object c)
    {
        ProfileData pd = (ProfileData)c;
		pd.coins = reader.Read<int>();
		pd.saveDate = reader.Read<string>();
        pd.constructionsStarted = reader.Read<int>();
		pd.skillCementFilling = reader.Read<int>();
		pd.skillDigging = reader.Read<int>();
		pd.skillPickingUp = reader.Read<int>();
		pd.skillRolling = reader.Read<int>();
		pd.skillTransporting = reader.Read<int>();
		pd.unlockedDistricts = reader.ReadList<string>();
		// The reads from the tutorial dictionary onward sit inside a try, so data that ends after
		// unlockedDistricts still loads. Any exception leaves the remaining fields as they were,
		// which means defaults for a fresh instance.
		try
		{
			pd.shownTutorials = reader.ReadDictionary<string, bool>();

			pd.traveledKm = reader.Read<float>();
			pd.excavatorTraveledKm = reader.Read<float>();
			pd.dirtDug = reader.Read<float>();
			pd.playtime = reader.Read<int>();
		} catch (Exception)
		{
			
		}
    }
}
