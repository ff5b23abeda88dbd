// Stand-in for Vectrosity's VectorLine: keeps a line's points and settings; Draw3D takes a snapshot of the points, nothing is rendered.
using System.Collections.Generic;
using UnityEngine;

namespace Vectrosity
{
	public enum LineType
	{
		Continuous,
		Discrete
	}

	public enum Joins
	{
		Fill,
		Weld
	}

	public class VectorLine
	{
		/// <summary>The caller's list, held by reference as Vectrosity does: edits to it show at the next Draw3D.</summary>
		public List<Vector3> points3;
		public float lineWidth;
		public float textureScale = 0.0f;
		public int layer;
		public bool active = true;

		readonly List<Vector3> m_Drawn = new List<Vector3>();

		public VectorLine(string name, List<Vector3> points, Texture texture, float width, LineType lineType, Joins joins)
		{
			this.points3 = points;
			this.lineWidth = width;
		}

		public static void SetCamera3D(Camera camera)
		{
		}

		public void Draw3D()
		{
			m_Drawn.Clear();
			if (points3 != null)
				m_Drawn.AddRange(points3);
		}
	}
}
