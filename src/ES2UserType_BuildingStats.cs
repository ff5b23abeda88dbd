/*
 * Writes and reads a BuildingStats for ES2 as a fixed sequence of values with no field names, so
 * Write and Read must keep the same order and types.
 */
using UnityEngine;
using System.Xml.Serialization;

public class ES2UserType_BuildingStats : ES2Type
{
	public ES2UserType_BuildingStats () : base (typeof (BuildingStats))
	{
	}

	public override void Write (object obj, ES2Writer writer)
	{
		BuildingStats data = (BuildingStats)obj;
        writer.Write(data.dirtDug);
        writer.Write(data.cementUsed);
        writer.Write<string, int>(data.productsDelivered);
        writer.Write(data.timeSpent);
        // dirtRolled is written after timeSpent and before moneySpent, which differs from the
        // field order in BuildingStats. Read mirrors this order exactly.
        writer.Write(data.dirtRolled);
        writer.Write<string, int>(data.moneySpent);
        writer.Write<string, int>(data.tasksIncome);
    }

	public override object Read (ES2Reader reader)
	{
		BuildingStats data = new BuildingStats ();
		Read (reader, data);
		return data;
	}

	public override void Read (ES2Reader reader, object c)
	{
		BuildingStats data = (BuildingStats)c;
		data.dirtDug = reader.Read<float> ();
        data.cementUsed = reader.Read<float>();
        data.productsDelivered = reader.ReadDictionary<string, int>();
        data.timeSpent = reader.Read<int>();
        data.dirtRolled = reader.Read<float>();
        data.moneySpent = reader.ReadDictionary<string, int>();
        data.tasksIncome = reader.ReadDictionary<string, int>();
	}
}
