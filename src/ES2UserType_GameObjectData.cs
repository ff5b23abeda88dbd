using UnityEngine;
using System.Xml.Serialization;

public class ES2UserType_GameObjectData : ES2Type
{
	public ES2UserType_GameObjectData () : base (typeof (GameObjectData))
	{
	}

	/// <summary>
	/// Writes position, rotation, then variables, and Read takes them in the same order. An unset
	/// position is written as zero and identity, so after loading the position counts as set.
	/// </summary>
	public override void Write (object obj, ES2Writer writer)
	{
		GameObjectData data = (GameObjectData)obj;
        //	Some types that fail to serialize directly with ES2Writer can instead be serailized with ES2Serializer.Serialize(object obj), and reconstructed with ES2Serializer.Deserialize(byte[] data); First serialize the variable, then get the serialized bytes and write those as usual.

        writer.Write(data.position);
        writer.Write(data.rotation);
        writer.Write<string, string>(data.variables);
    }

	public override object Read (ES2Reader reader)
	{
		GameObjectData data = new GameObjectData ();
		Read (reader, data);
		return data;
	}

	public override void Read (ES2Reader reader, object c)
	{
		GameObjectData data = (GameObjectData)c;

        data.position = reader.Read<Vector3>();
        data.rotation = reader.Read<Quaternion>();
        data.variables = reader.ReadDictionary<string, string>();
	}
}
