// Stand-in for Easy Save 2's ES2Writer: writes values to a binary stream; types without a built-in form go through their ES2Type.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class ES2Writer
{
	public BinaryWriter writer;

	public ES2Writer(Stream stream)
	{
		writer = new BinaryWriter(stream, System.Text.Encoding.UTF8, true);
	}

	public void Write<T>(T param)
	{
		WriteValue(param, ChooseType(typeof(T), param));
	}

	/// <summary>Writes the length, then each element. A null array is written as an empty one.</summary>
	public void Write<T>(T[] param)
	{
		WriteCollection(param, typeof(T));
	}

	public void Write<T>(List<T> param)
	{
		WriteCollection(param, typeof(T));
	}

	/// <summary>Writes the count, then each key and its value. A null dictionary is written as an empty one.</summary>
	public void Write<TKey, TValue>(Dictionary<TKey, TValue> param)
	{
		WriteDictionary(param, typeof(TKey), typeof(TValue));
	}

	static Type ChooseType(Type declared, object value)
	{
		if (value != null && (declared == typeof(object) || declared.IsAbstract || declared.IsInterface))
			return value.GetType();
		return declared;
	}

	internal void WriteValue(object value, Type t)
	{
		if (t.IsEnum) { writer.Write(Convert.ToInt32(value)); return; }
		if (t == typeof(bool)) { writer.Write((bool)value); return; }
		if (t == typeof(byte)) { writer.Write((byte)value); return; }
		if (t == typeof(sbyte)) { writer.Write((sbyte)value); return; }
		if (t == typeof(char)) { writer.Write((char)value); return; }
		if (t == typeof(short)) { writer.Write((short)value); return; }
		if (t == typeof(ushort)) { writer.Write((ushort)value); return; }
		if (t == typeof(int)) { writer.Write((int)value); return; }
		if (t == typeof(uint)) { writer.Write((uint)value); return; }
		if (t == typeof(long)) { writer.Write((long)value); return; }
		if (t == typeof(ulong)) { writer.Write((ulong)value); return; }
		if (t == typeof(float)) { writer.Write((float)value); return; }
		if (t == typeof(double)) { writer.Write((double)value); return; }
		// A null string is written as an empty one.
		if (t == typeof(string)) { writer.Write((string)value ?? string.Empty); return; }
		if (t == typeof(Vector3))
		{
			Vector3 v = (Vector3)value;
			writer.Write(v.x); writer.Write(v.y); writer.Write(v.z);
			return;
		}
		if (t == typeof(Quaternion))
		{
			Quaternion q = (Quaternion)value;
			writer.Write(q.x); writer.Write(q.y); writer.Write(q.z); writer.Write(q.w);
			return;
		}
		if (t.IsArray)
		{
			WriteCollection((IList)value, t.GetElementType());
			return;
		}
		if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
		{
			WriteCollection((IList)value, t.GetGenericArguments()[0]);
			return;
		}
		if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>))
		{
			Type[] args = t.GetGenericArguments();
			WriteDictionary((IDictionary)value, args[0], args[1]);
			return;
		}
		// Easy Save 2 ships writers for many more Unity types, such as Color and Vector2. This
		// stub writes only the types handled above plus the ES2Type subclasses it finds in this
		// program, and throws NotSupportedException for anything else.
		ES2Type es2Type = ES2TypeManager.Get(t);
		if (es2Type == null)
			throw new NotSupportedException("ES2: type " + t.FullName + " is not supported (no ES2Type for it)");
		if (value == null)
			throw new ArgumentNullException("param", "ES2: cannot write a null " + t.Name);
		es2Type.Write(value, this);
	}

	void WriteCollection(IList list, Type elementType)
	{
		if (list == null)
		{
			writer.Write(0);
			return;
		}
		writer.Write(list.Count);
		foreach (object item in list)
			WriteValue(item, ChooseType(elementType, item));
	}

	void WriteDictionary(IDictionary dict, Type keyType, Type valueType)
	{
		if (dict == null)
		{
			writer.Write(0);
			return;
		}
		writer.Write(dict.Count);
		foreach (DictionaryEntry entry in dict)
		{
			WriteValue(entry.Key, ChooseType(keyType, entry.Key));
			WriteValue(entry.Value, ChooseType(valueType, entry.Value));
		}
	}
}
