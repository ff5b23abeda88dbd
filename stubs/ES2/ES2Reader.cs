// Stand-in for Easy Save 2's ES2Reader: reads, in the same order and form, what ES2Writer wrote to a binary stream.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class ES2Reader
{
	public BinaryReader reader;

	public ES2Reader(Stream stream)
	{
		reader = new BinaryReader(stream, System.Text.Encoding.UTF8, true);
	}

	public T Read<T>()
	{
		return (T)ReadValue(typeof(T));
	}

	public T[] ReadArray<T>()
	{
		return (T[])ReadArray(typeof(T));
	}

	/// <summary>Reads an array whose elements are read through the given ES2Type.</summary>
	public T[] ReadArray<T>(ES2Type type)
	{
		int count = ReadCount();
		T[] array = new T[count];
		for (int i = 0; i < count; i++)
			array[i] = (T)type.Read(this);
		return array;
	}

	public List<T> ReadList<T>()
	{
		return (List<T>)ReadList(typeof(T));
	}

	public Dictionary<TKey, TValue> ReadDictionary<TKey, TValue>()
	{
		return (Dictionary<TKey, TValue>)ReadDictionary(typeof(TKey), typeof(TValue));
	}

	public byte Read_byte()
	{
		return reader.ReadByte();
	}

	public int Read_int()
	{
		return reader.ReadInt32();
	}

	public string Read_string()
	{
		return reader.ReadString();
	}

	int ReadCount()
	{
		int count = reader.ReadInt32();
		if (count < 0)
			throw new InvalidDataException("ES2: negative collection length " + count);
		return count;
	}

	internal object ReadValue(Type t)
	{
		if (t.IsEnum) return Enum.ToObject(t, reader.ReadInt32());
		if (t == typeof(bool)) return reader.ReadBoolean();
		if (t == typeof(byte)) return reader.ReadByte();
		if (t == typeof(sbyte)) return reader.ReadSByte();
		if (t == typeof(char)) return reader.ReadChar();
		if (t == typeof(short)) return reader.ReadInt16();
		if (t == typeof(ushort)) return reader.ReadUInt16();
		if (t == typeof(int)) return reader.ReadInt32();
		if (t == typeof(uint)) return reader.ReadUInt32();
		if (t == typeof(long)) return reader.ReadInt64();
		if (t == typeof(ulong)) return reader.ReadUInt64();
		if (t == typeof(float)) return reader.ReadSingle();
		if (t == typeof(double)) return reader.ReadDouble();
		if (t == typeof(string)) return reader.ReadString();
		if (t == typeof(Vector3))
		{
			float x = reader.ReadSingle(), y = reader.ReadSingle(), z = reader.ReadSingle();
			return new Vector3(x, y, z);
		}
		if (t == typeof(Quaternion))
		{
			float x = reader.ReadSingle(), y = reader.ReadSingle(), z = reader.ReadSingle(), w = reader.ReadSingle();
			return new Quaternion(x, y, z, w);
		}
		if (t.IsArray)
			return ReadArray(t.GetElementType());
		if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			return ReadList(t.GetGenericArguments()[0]);
		if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>))
		{
			Type[] args = t.GetGenericArguments();
			return ReadDictionary(args[0], args[1]);
		}
		// Easy Save 2 ships readers for many more Unity types, such as Color and Vector2. This
		// stub reads only the types handled above plus the ES2Type subclasses it finds in this
		// program, and throws NotSupportedException for anything else.
		ES2Type es2Type = ES2TypeManager.Get(t);
		if (es2Type == null)
			throw new NotSupportedException("ES2: type " + t.FullName + " is not supported (no ES2Type for it)");
		return es2Type.Read(this);
	}

	Array ReadArray(Type elementType)
	{
		int count = ReadCount();
		Array array = Array.CreateInstance(elementType, count);
		for (int i = 0; i < count; i++)
			array.SetValue(ReadValue(elementType), i);
		return array;
	}

	IList ReadList(Type elementType)
	{
		int count = ReadCount();
		var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(elementType));
		for (int i = 0; i < count; i++)
			list.Add(ReadValue(elementType));
		return list;
	}

	IDictionary ReadDictionary(Type keyType, Type valueType)
	{
		int count = ReadCount();
		var dict = (IDictionary)Activator.CreateInstance(typeof(Dictionary<,>).MakeGenericType(keyType, valueType));
		for (int i = 0; i < count; i++)
		{
			object k = ReadValue(keyType);
			dict[k] = ReadValue(valueType);
		}
		return dict;
	}
}
