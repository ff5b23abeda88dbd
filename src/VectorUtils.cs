// The game's vector helpers: plane projections, per-axis clamp, 2D rotation and 2D-to-3D lifting.
using UnityEngine;

public static class VectorUtils
{
	/// <summary>
	/// The ground-plane part of a world vector: (x, z).
	/// </summary>
	public static Vector2 xz(this Vector3 v)
	{
		return new Vector2(v.x, v.z);
	}

	public static Vector2 xy(this Vector3 v)
	{
		return new Vector2(v.x, v.y);
	}

	/// <summary>
	/// Clamps each component to min..max.
	/// </summary>
	public static Vector3 ClampAxis(this Vector3 v, float min, float max)
	{
		return new Vector3(Mathf.Clamp(v.x, min, max), Mathf.Clamp(v.y, min, max), Mathf.Clamp(v.z, min, max));
	}

	/// <summary>
	/// Standard rotation: positive degrees turn counter-clockwise, so (1, 0) by 90 gives (0, 1).
	/// </summary>
	public static Vector2 Rotate(this Vector2 v, float degrees)
	{
		float rad = degrees * Mathf.Deg2Rad;
		float sin = Mathf.Sin(rad);
		float cos = Mathf.Cos(rad);
		return new Vector2(v.x * cos - v.y * sin, v.x * sin + v.y * cos);
	}

	/// <summary>
	/// Lifts a ground-plane vector back to 3D: (v.x, y, v.y).
	/// </summary>
	public static Vector3 to3D(this Vector2 v, float y)
	{
		return new Vector3(v.x, y, v.y);
	}
}
