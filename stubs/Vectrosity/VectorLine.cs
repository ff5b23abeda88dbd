// Stand-in for Vectrosity's VectorLine: keeps a line's points and settings; Draw3D takes a snapshot of the points, nothing is rendered.
using System.Collections.Generic;
using UnityEngine;

namespace Vectrosity
{
	public enum LineType
	{
		Continuous,
		Discrete,
		Points
	}

	public enum Joins
	{
		Fill,
		Weld,
		None
	}

	public class VectorLine
	{
		static Camera s_Camera3D;

		public string name;
		/// <summary>The caller's list, held by reference as Vectrosity does: edits to it show at the next Draw3D.</summary>
		public List<Vector3> points3;
		public Texture texture;
		public float lineWidth;
		public float textureScale = 0.0f;
		public LineType lineType;
		public Joins joins;
		public int layer;
		public bool active = true;

		readonly List<Vector3> m_Drawn = new List<Vector3>();

		public VectorLine(string name, List<Vector3> points, Texture texture, float width, LineType lineType, Joins joins)
		{
			this.name = name;
			this.points3 = points;
			this.texture = texture;
			this.lineWidth = width;
			this.lineType = lineType;
			this.joins = joins;
		}

		/// <summary>The camera 3D lines are drawn for.</summary>
		public static Camera camera3D
		{
			get { return s_Camera3D; }
		}

		public static void SetCamera3D(Camera camera)
		{
			s_Camera3D = camera;
		}

		/// <summary>The points as last drawn.</summary>
		public IList<Vector3> drawnPoints
		{
			get { return m_Drawn.AsReadOnly(); }
		}

		public void Draw3D()
		{
			m_Drawn.Clear();
			if (points3 != null)
				m_Drawn.AddRange(points3);
		}
	}
}
