/*
 * Holds a profile's identity values: ID, last save number, user name, company name and avatar,
 * with getters that return empty strings instead of null. ES2UserType_SaveProfileCloud writes and
 * reads these five values in the same order as the first five values ES2UserType_Profile writes.
 */
using UnityEngine;
using ES2Types;
using System;

[Serializable]
public class SaveProfileCloud {
	[SerializeField] string m_profileID;
	[SerializeField] int m_lastSaveID; 
	public enum UserGender {MALE, FEMALE}

	public string profileID
	{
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
}

public class ES2UserType_SaveProfileCloud : ES2Type
{
	public ES2UserType_SaveProfileCloud() : base(typeof(SaveProfileCloud)){}

	public override void Write(object obj, ES2Writer writer)
	{
		SaveProfileCloud ud = (SaveProfileCloud)obj;
		writer.Write(ud.profileID);
		writer.Write(ud.lastSaveID);
		writer.Write(ud.userName);
		writer.Write(ud.companyName);
		writer.Write(ud.userAvatar);
	}
	public override object Read(ES2Reader reader)
	{
		SaveProfileCloud ud = new SaveProfileCloud();
		Read(reader, ud);
		return ud;
	}
	public override void Read(ES2Reader reader, object c)
	{
		// Fills an existing instance; Read(reader) passes in a new one, so every field starts
		// unset.
		SaveProfileCloud ud = (SaveProfileCloud)c;
		ud.profileID = reader.Read<string>();
		ud.lastSaveID = reader.Read<int>();
		ud.userName = reader.Read<string>();
		ud.companyName = reader.Read<string>();
		ud.userAvatar = reader.Read<string>();
	}
}
