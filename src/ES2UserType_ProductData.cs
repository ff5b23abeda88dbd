using UnityEngine;
using System.Xml.Serialization;

public class ES2UserType_ProductData : ES2Type
{
	public ES2UserType_ProductData () : base (typeof (ProductData))
	{
	}

	/// <summary>
	/// Writes the GameObjectData fields first, in the same order as that type's handler, then
	/// location, product name, amount and plot name. Read follows this order exactly.
	/// </summary>
	public override void Write (object obj, ES2Writer writer)
	{
		ProductData data = (ProductData)obj;
		//	Some types that fail to serialize directly with ES2Writer can instead be serailized with ES2Serializer.Serialize(object obj), and reconstructed with ES2Serializer.Deserialize(byte[] data); First serialize the variable, then get the serialized bytes and write those as usual.

        //GameObjectData

        writer.Write(data.position);
        writer.Write(data.rotation);
        writer.Write<string, string>(data.variables);

        //ProductData
        writer.Write<int> ((int) data.location);
        writer.Write (data.product != null? data.product.name: string.Empty);
        writer.Write<int> (data.amount);
        writer.Write (data.plotObject != null? data.plotObject.name: string.Empty);
	}

	public override object Read (ES2Reader reader)
	{
		ProductData data = new ProductData ();
		Read (reader, data);
		return data;
	}

	public override void Read (ES2Reader reader, object c)
	{
		ProductData data = (ProductData)c;
        //GameObjectData

        data.position = reader.Read<Vector3> ();
        data.rotation = reader.Read<Quaternion> ();
        data.variables = reader.ReadDictionary<string, string> ();

        //ProductData
        data.location = (ProductData.ProductLocation)reader.Read<int> ();
        data.product = Resources.Load<Product> ("Products/" + reader.Read<string> ());
        data.amount = reader.Read<int> ();
        // Plots are only looked up in the main plots folder here, not in the SpecialBuildingSO
        // folder that PlotData also checks.
        data.plotObject = Resources.Load<PlotObject> ("ScriptableObjects/Plots/" + reader.Read<string>());
    }
}
