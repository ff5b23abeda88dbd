/*
 * Binds BuildingSaveData into ES2's type system. The one-argument Read builds an instance and
 * hands it to the two-argument Read to fill.
 */
using UnityEngine;
using System.Xml.Serialization;

public class ES2UserType_BuildingSaveData : ES2Type
{
	public ES2UserType_BuildingSaveData() : base(typeof(BuildingSaveData)){}

	public override void Write(object obj, ES2Writer writer)
	{
		BuildingSaveData data = (BuildingSaveData) obj;
		
	}
	
	public override object Read(ES2Reader reader)
	{
		BuildingSaveData data = new BuildingSaveData();
		Read(reader, data);
		return data;
	}
	
	public override void Read(ES2Reader reader, object c)
	{
		BuildingSaveData data = (BuildingSaveData) c;
	}
}
