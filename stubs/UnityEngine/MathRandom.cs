// Stand-in for Unity's Random (Range: int max exclusive, float max inclusive) and LayerMask with the game's layer table.
using System;

namespace UnityEngine
{
	public static class Random
	{
		static System.Random s_Rng = new System.Random();

		/// <summary>A number in [0, 1], both ends included.</summary>
		public static float value { get { return (float)(s_Rng.Next(0x1000001) / (double)0x1000000); } }

		public static float Range(float min, float max) { return min + (max - min) * value; }
		/// <summary>min inclusive, max exclusive; when max is below min the range runs downwards from min; min when equal.</summary>
		public static int Range(int min, int max)
		{
			if (min < max) return min + (int)(s_Rng.NextInt64((long)max - min));
			if (min > max) return min - (int)(s_Rng.NextInt64((long)min - max));
			return min;
		}

		public static Vector3 insideUnitSphere
		{
			get
			{
				while (true)
				{
					Vector3 v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
					if (v.sqrMagnitude <= 1f) return v;
				}
			}
		}
		/// <summary>A uniformly distributed rotation.</summary>
		public static Quaternion rotation
		{
			get
			{
				double u1 = s_Rng.NextDouble(), u2 = s_Rng.NextDouble() * 2 * Math.PI, u3 = s_Rng.NextDouble() * 2 * Math.PI;
				double a = Math.Sqrt(1 - u1), b = Math.Sqrt(u1);
				return new Quaternion((float)(a * Math.Sin(u2)), (float)(a * Math.Cos(u2)), (float)(b * Math.Sin(u3)), (float)(b * Math.Cos(u3)));
			}
		}
	}

	[Serializable]
	public struct LayerMask
	{
		int m_Mask;

		// The project's layers (Tags and Layers settings); unnamed indices are free.
		static readonly string[] s_Layers = BuildLayers();
		static string[] BuildLayers()
		{
			string[] names = new string[32];
			names[0] = "Default";
			names[1] = "TransparentFX";
			names[2] = "Ignore Raycast";
			names[4] = "Water";
			names[5] = "UI";
			string[] user = { "Building", "BigObjects", "MediumObjects", "SmallObjects", "VerySmallObjects", "Tree", "Ground", "Invisible", "Map", "ModelViewer", "Product", "IgnoreGround" };
			for (int i = 0; i < user.Length; i++) names[8 + i] = user[i];
			return names;
		}

		public int value { get { return m_Mask; } set { m_Mask = value; } }

		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
		public static implicit operator LayerMask(int intVal) { LayerMask m; m.m_Mask = intVal; return m; }

		/// <summary>The index of the named layer, -1 when no layer has that name.</summary>
		public static int NameToLayer(string layerName)
		{
			if (layerName == null) return -1;
			return Array.IndexOf(s_Layers, layerName);
		}
		/// <summary>The name of the layer, "" for an unnamed or out-of-range index.</summary>
		public static string LayerToName(int layer)
		{
			if (layer < 0 || layer >= 32) return "";
			return s_Layers[layer] ?? "";
		}
	}
}
