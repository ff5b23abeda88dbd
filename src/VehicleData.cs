/*
 * Extends GameObjectData with a vehicle's asset reference, occupied flag and experience.
 * ES2UserType_VehicleData writes the inherited position, rotation and variables, then the asset
 * name, occupancy and exp, and reloads the asset by name from the Resources Vehicles folder.
 */
using UnityEngine;
using ES2Types;

[System.Serializable]
public class VehicleData:GameObjectData{
	
	VehicleObject m_vehicleObject;
	public VehicleObject vehicleObject
	{
		get	
		{ 
			return m_vehicleObject;
		}	
		set { m_vehicleObject = value; }
	}

	bool m_isOccupied;
	public bool isOccupied
	{
		get	
		{ 
			return m_isOccupied;
		}	
		set { m_isOccupied = value; }
	}

	int m_exp;
	public int exp
	{
		get	{ return m_exp;}	
		set	{ m_exp = value; }
	}

	public VehicleData(){
		
	}

	public VehicleData(VehicleObject vo){
		vehicleObject = vo; 
	}
}

public class ES2UserType_VehicleData : ES2Type
{
	public ES2UserType_VehicleData() : base(typeof(VehicleData)){}

	public override void Write(object obj, ES2Writer writer)
	{
		VehicleData ud = (VehicleData)obj;
		writer.Write(ud.position);
		writer.Write(ud.rotation);
		writer.Write(ud.variables);
		// A missing asset is written as an empty name, so a string is always stored in this slot.
		writer.Write(ud.vehicleObject!=null?ud.vehicleObject.name:string.Empty);
		writer.Write(ud.isOccupied);
		writer.Write(ud.exp);
	}
	public override object Read(ES2Reader reader)
	{
		VehicleData ud = new VehicleData();
		Read(reader, ud);
		return ud;
	}
	public override void Read(ES2Reader reader, object c)
	{
		VehicleData ud = (VehicleData)c;
		// Values are read in exactly the order Write emits them.
		ud.position = reader.Read<Vector3>();
		ud.rotation = reader.Read<Quaternion>();
		ud.variables = reader.ReadDictionary<string,string>();
		ud.vehicleObject = Resources.Load<VehicleObject>("Vehicles/"+reader.Read<string>());
		ud.isOccupied = reader.Read<bool>();
		ud.exp = reader.Read<int>();
	}
}
