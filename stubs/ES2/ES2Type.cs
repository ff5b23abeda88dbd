// Stand-in for Easy Save 2's ES2Type (the per-type reader/writer) and its type registry, plus the built-in ES2Types.ES2_float.
using System;
using System.Collections.Generic;
using System.Reflection;

public abstract class ES2Type
{
	/// <summary>The type this ES2Type writes and reads.</summary>
	public Type type;
	/// <summary>Easy Save's one-byte type key.</summary>
	public byte key;

	public ES2Type(Type type)
	{
		this.type = type;
	}

	public abstract void Write(object data, ES2Writer writer);

	public abstract object Read(ES2Reader reader);

	/// <summary>Reads into an existing object; types that can only create a new object do not support it.</summary>
	public virtual void Read(ES2Reader reader, object c)
	{
		throw new NotSupportedException("ES2: " + GetType().Name + " cannot read into an existing " + type.Name);
	}
}

/// <summary>Finds the ES2Type of a type: every non-abstract ES2Type subclass with a public parameterless
/// constructor in this program is registered against its type at first use.</summary>
internal static class ES2TypeManager
{
	static Dictionary<Type, ES2Type> s_Types;

	static Dictionary<Type, ES2Type> Types
	{
		get
		{
			if (s_Types == null)
			{
				var types = new Dictionary<Type, ES2Type>();
				Type[] all;
				try { all = typeof(ES2Type).Assembly.GetTypes(); }
				catch (ReflectionTypeLoadException e) { all = Array.FindAll(e.Types, t => t != null); }
				foreach (Type t in all)
				{
					if (t.IsAbstract || !typeof(ES2Type).IsAssignableFrom(t) || t.ContainsGenericParameters)
						continue;
					if (t.GetConstructor(Type.EmptyTypes) == null)
						continue;
					var es2Type = (ES2Type)Activator.CreateInstance(t);
					if (es2Type.type != null)
						types[es2Type.type] = es2Type;
				}
				s_Types = types;
			}
			return s_Types;
		}
	}

	/// <summary>The ES2Type for t or its nearest base type, or null.</summary>
	public static ES2Type Get(Type t)
	{
		for (Type cur = t; cur != null; cur = cur.BaseType)
		{
			if (Types.TryGetValue(cur, out ES2Type es2Type))
				return es2Type;
		}
		return null;
	}
}

namespace ES2Types
{
	public sealed class ES2_float : ES2Type
	{
		public ES2_float() : base(typeof(float))
		{
			this.key = 0x04;
		}

		public override void Write(object data, ES2Writer writer)
		{
			writer.Write((float)data);
		}

		public override object Read(ES2Reader reader)
		{
			return reader.Read<float>();
		}
	}
}
