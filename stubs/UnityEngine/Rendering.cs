// Stand-in for Unity's rendering side: renderers, meshes, materials, textures, sprites, cameras, lights, line renderers, projectors, LOD and culling groups (state held, nothing drawn).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	// ---- meshes ----
	public sealed class Mesh : Object
	{
		/// <summary>
		/// Keeps rendering state in memory and draws nothing. Meshes hold copied arrays and
		/// computed bounds, and materials and property blocks hold shader values by property id.
		/// Renderers and mesh filters copy a shared material or mesh on first access, as Unity
		/// does. Camera math uses a pinhole model over the full screen, and CullingGroup asks the
		/// camera about each sphere only when queried.
		/// </summary>
		Vector3[] m_Vertices = new Vector3[0];
		Vector3[] m_Normals = new Vector3[0];
		Vector2[] m_Uv = new Vector2[0];
		Color[] m_Colors = new Color[0];
		List<int[]> m_SubMeshes = new List<int[]> { new int[0] };
		Bounds m_Bounds;

		public Mesh() { }

		/// <summary>A copy of this mesh's data (used by Instantiate and MeshFilter.mesh).</summary>
		internal Mesh Copy()
		{
			var m = new Mesh();
			m.name = name;
			m.m_Vertices = (Vector3[])m_Vertices.Clone();
			m.m_Normals = (Vector3[])m_Normals.Clone();
			m.m_Uv = (Vector2[])m_Uv.Clone();
			m.m_Colors = (Color[])m_Colors.Clone();
			m.m_SubMeshes = new List<int[]>();
			foreach (var t in m_SubMeshes) m.m_SubMeshes.Add((int[])t.Clone());
			m.m_Bounds = m_Bounds;
			return m;
		}

		public int vertexCount { get { return m_Vertices.Length; } }
		public Vector3[] vertices
		{
			get { return (Vector3[])m_Vertices.Clone(); }
			set { m_Vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone(); RecalculateBounds(); }
		}
		public Vector3[] normals
		{
			get { return (Vector3[])m_Normals.Clone(); }
			set { m_Normals = value == null ? new Vector3[0] : (Vector3[])value.Clone(); }
		}
		public Vector2[] uv
		{
			get { return (Vector2[])m_Uv.Clone(); }
			set { m_Uv = value == null ? new Vector2[0] : (Vector2[])value.Clone(); }
		}
		public Color[] colors
		{
			get { return (Color[])m_Colors.Clone(); }
			set { m_Colors = value == null ? new Color[0] : (Color[])value.Clone(); }
		}
		public Color32[] colors32
		{
			get
			{
				var c = new Color32[m_Colors.Length];
				for (int i = 0; i < c.Length; i++) c[i] = m_Colors[i];
				return c;
			}
			set
			{
				var c = new Color[value == null ? 0 : value.Length];
				for (int i = 0; i < c.Length; i++) c[i] = value[i];
				m_Colors = c;
			}
		}
		/// <summary>All sub-meshes' triangles, one after another.</summary>
		public int[] triangles
		{
			get
			{
				var all = new List<int>();
				foreach (var t in m_SubMeshes) all.AddRange(t);
				return all.ToArray();
			}
			// Indices are not checked against the vertex count and the bounds are not refitted,
			// whereas Unity rejects out-of-range indices with an error and recalculates the bounds
			// when triangles are assigned.
			set { m_SubMeshes = new List<int[]> { value == null ? new int[0] : (int[])value.Clone() }; }
		}
		public void SetUVs(int channel, List<Vector2> uvs)
		{
			// Only channel 0 is kept and any other channel is ignored, whereas Unity stores
			// further UV sets.
			if (channel == 0) m_Uv = uvs == null ? new Vector2[0] : uvs.ToArray();
		}
		public Bounds bounds { get { return m_Bounds; } set { m_Bounds = value; } }

		public void RecalculateBounds()
		{
			if (m_Vertices.Length == 0) { m_Bounds = new Bounds(Vector3.zero, Vector3.zero); return; }
			Vector3 min = m_Vertices[0], max = m_Vertices[0];
			foreach (var v in m_Vertices) { min = Vector3.Min(min, v); max = Vector3.Max(max, v); }
			m_Bounds = new Bounds((min + max) * 0.5f, max - min);
		}
		/// <summary>
		/// Empty: normals are left as they are, whereas Unity computes them from the triangles and
		/// vertices.
		/// </summary>
		public void RecalculateNormals() { }
		public void MarkDynamic() { }
		public void OptimizeIndexBuffers() { }
	}

	public sealed class MeshFilter : Component
	{
		internal Mesh m_SharedMesh;
		[NonSerialized] bool m_OwnsMesh;

		public Mesh sharedMesh { get { return m_SharedMesh; } set { m_SharedMesh = value; m_OwnsMesh = false; } }
		/// <summary>This filter's own mesh: a copy of the shared mesh made on first access.</summary>
		public Mesh mesh
		{
			get
			{
				if (!m_OwnsMesh || m_SharedMesh == null)
				{
					Mesh copy = m_SharedMesh != null ? m_SharedMesh.Copy() : new Mesh();
					if (m_SharedMesh != null) copy.name = m_SharedMesh.name + " Instance";
					m_SharedMesh = copy;
					m_OwnsMesh = true;
				}
				return m_SharedMesh;
			}
			set { m_SharedMesh = value; m_OwnsMesh = true; }
		}
	}

	// ---- materials and shaders ----
	public sealed class Shader : Object
	{
		static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();

		public static int PropertyToID(string name)
		{
			if (!s_Ids.TryGetValue(name, out int id)) s_Ids[name] = id = s_Ids.Count + 1;
			return id;
		}
	}

	/// <summary>Named shader values, kept by property id.</summary>
	[Serializable]
	internal sealed class ShaderValues
	{
		internal Dictionary<int, float> m_Floats = new Dictionary<int, float>();
		internal Dictionary<int, Color> m_Colors = new Dictionary<int, Color>();
		internal Dictionary<int, Vector4> m_Vectors = new Dictionary<int, Vector4>();

		internal ShaderValues Clone()
		{
			return new ShaderValues
			{
				m_Floats = new Dictionary<int, float>(m_Floats),
				m_Colors = new Dictionary<int, Color>(m_Colors),
				m_Vectors = new Dictionary<int, Vector4>(m_Vectors)
			};
		}
		internal static T Get<T>(Dictionary<int, T> d, int id, T fallback) { return d.TryGetValue(id, out T v) ? v : fallback; }
	}

	public class Material : Object
	{
		Shader m_Shader;
		ShaderValues m_Values = new ShaderValues();

		public Material(Shader shader) { m_Shader = shader; }
		public Material(Material source)
		{
			m_Shader = source.m_Shader;
			m_Values = source.m_Values.Clone();
			name = source.name;
		}

		public Shader shader { get { return m_Shader; } set { m_Shader = value; } }
		public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }

		public float GetFloat(string name) { return GetFloat(Shader.PropertyToID(name)); }
		public float GetFloat(int nameID) { return ShaderValues.Get(m_Values.m_Floats, nameID, 0f); }
		public void SetFloat(string name, float value) { SetFloat(Shader.PropertyToID(name), value); }
		public void SetFloat(int nameID, float value) { m_Values.m_Floats[nameID] = value; }
		/// <summary>Texture offsets are kept as vectors under "NAME_ST" (scale in x,y; offset in z,w), as Unity does.</summary>
		public Vector2 GetTextureOffset(string name)
		{
			Vector4 st = ShaderValues.Get(m_Values.m_Vectors, Shader.PropertyToID(name + "_ST"), new Vector4(1f, 1f, 0f, 0f));
			return new Vector2(st.z, st.w);
		}
		public void SetTextureOffset(string name, Vector2 value)
		{
			int id = Shader.PropertyToID(name + "_ST");
			Vector4 st = ShaderValues.Get(m_Values.m_Vectors, id, new Vector4(1f, 1f, 0f, 0f));
			m_Values.m_Vectors[id] = new Vector4(st.x, st.y, value.x, value.y);
		}
	}

	public sealed class MaterialPropertyBlock
	{
		internal ShaderValues m_Values = new ShaderValues();
		public void SetColor(string name, Color value) { m_Values.m_Colors[Shader.PropertyToID(name)] = value; }
	}

	// ---- textures and sprites ----
	public class Texture : Object
	{
		internal int m_Width, m_Height;
		public virtual int width { get { return m_Width; } set { m_Width = value; } }
		public virtual int height { get { return m_Height; } set { m_Height = value; } }
	}

	public sealed class Texture2D : Texture
	{
		public Texture2D(int width, int height) { m_Width = width; m_Height = height; }
	}

	public sealed class RenderTexture : Texture
	{
		internal int m_AntiAliasing = 1;

		public int antiAliasing { get { return m_AntiAliasing; } set { m_AntiAliasing = value; } }
		/// <summary>
		/// No texture is made on any device, and Create always reports success.
		/// </summary>
		public bool Create() { return true; }
		public void Release() { }
	}

	public sealed class Sprite : Object
	{
		Sprite() { }

		/// <summary>A sprite; what it shows is not kept (nothing reads it).</summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return new Sprite();
		}
	}

	// ---- renderers ----
	public class Renderer : Component
	{
		internal bool m_Enabled = true;
		internal Material[] m_Materials = new Material[0];
		[NonSerialized] bool[] m_Owned = new bool[0];
		[NonSerialized] ShaderValues m_Block;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
		/// <summary>Nothing is drawn, so no renderer is ever seen by a camera.</summary>
		public bool isVisible { get { return false; } }

		bool[] Owned()
		{
			if (m_Owned == null || m_Owned.Length != m_Materials.Length)
			{
				var o = new bool[m_Materials.Length];
				if (m_Owned != null) Array.Copy(m_Owned, o, Math.Min(o.Length, m_Owned.Length));
				m_Owned = o;
			}
			return m_Owned;
		}
		Material Instance(int i)
		{
			bool[] owned = Owned();
			if (!owned[i] && m_Materials[i] != null)
			{
				var copy = new Material(m_Materials[i]);
				copy.name = m_Materials[i].name + " (Instance)";
				m_Materials[i] = copy;
				owned[i] = true;
			}
			return m_Materials[i];
		}

		/// <summary>This renderer's own first material: a copy of the shared one made on first access.</summary>
		public Material material
		{
			get { return m_Materials.Length > 0 ? Instance(0) : null; }
			set
			{
				if (m_Materials.Length == 0) { m_Materials = new Material[1]; m_Owned = new bool[1]; }
				m_Materials[0] = value;
				Owned()[0] = true;
			}
		}
		public Material[] materials
		{
			get
			{
				for (int i = 0; i < m_Materials.Length; i++) Instance(i);
				return (Material[])m_Materials.Clone();
			}
			set
			{
				m_Materials = value == null ? new Material[0] : (Material[])value.Clone();
				m_Owned = new bool[m_Materials.Length];
				for (int i = 0; i < m_Owned.Length; i++) m_Owned[i] = true;
			}
		}

		public void SetPropertyBlock(MaterialPropertyBlock properties) { m_Block = properties == null ? null : properties.m_Values.Clone(); }
		public void GetPropertyBlock(MaterialPropertyBlock dest) { dest.m_Values = m_Block != null ? m_Block.Clone() : new ShaderValues(); }

		/// <summary>The mesh drawn, in this renderer's local space (none for the base renderer).</summary>
		internal virtual Mesh LocalMesh() { var f = GetComponent<MeshFilter>(); return f != null ? f.sharedMesh : null; }

		/// <summary>The world-space box around the drawn mesh.</summary>
		public Bounds bounds
		{
			get
			{
				Mesh m = LocalMesh();
				if (m == null) return new Bounds(transform.position, Vector3.zero);
				Bounds local = m.bounds;
				Vector3 e = local.extents;
				Matrix4x4 mat = transform.localToWorldMatrix;
				Vector3 ax = mat.MultiplyVector(new Vector3(e.x, 0f, 0f)), ay = mat.MultiplyVector(new Vector3(0f, e.y, 0f)), az = mat.MultiplyVector(new Vector3(0f, 0f, e.z));
				Vector3 ext = new Vector3(
					Mathf.Abs(ax.x) + Mathf.Abs(ay.x) + Mathf.Abs(az.x),
					Mathf.Abs(ax.y) + Mathf.Abs(ay.y) + Mathf.Abs(az.y),
					Mathf.Abs(ax.z) + Mathf.Abs(ay.z) + Mathf.Abs(az.z));
				return new Bounds(mat.MultiplyPoint3x4(local.center), ext * 2f);
			}
		}
	}

	public class MeshRenderer : Renderer { }

	public class SkinnedMeshRenderer : Renderer
	{
		internal Mesh m_SharedMesh;
		internal override Mesh LocalMesh() { return m_SharedMesh; }
	}

	public sealed class LineRenderer : Renderer
	{
		internal List<Vector3> m_Positions = new List<Vector3>();

		public void SetVertexCount(int count)
		{
			count = Math.Max(0, count);
			while (m_Positions.Count > count) m_Positions.RemoveAt(m_Positions.Count - 1);
			while (m_Positions.Count < count) m_Positions.Add(Vector3.zero);
		}
		/// <summary>An index outside 0..positionCount-1 is ignored (Unity logs an error).</summary>
		public void SetPosition(int index, Vector3 position)
		{
			if (index >= 0 && index < m_Positions.Count) m_Positions[index] = position;
			else Debug.LogError("LineRenderer.SetPosition index out of bounds!");
		}
	}

	// ---- cameras, lights, projectors ----
	public sealed class Camera : Behaviour
	{
		internal float m_FieldOfView = 60f;
		internal bool m_Orthographic;
		internal float m_OrthographicSize = 5f;
		internal float m_NearClipPlane = 0.3f;
		internal float m_FarClipPlane = 1000f;
		internal float[] m_LayerCullDistances = new float[32];

		public float fieldOfView { get { return m_FieldOfView; } set { m_FieldOfView = value; } }
		public bool orthographic { get { return m_Orthographic; } set { m_Orthographic = value; } }
		public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }
		public float nearClipPlane { get { return m_NearClipPlane; } set { m_NearClipPlane = value; } }
		/// <summary>32 per-layer distances; a copy goes in and out, as in Unity.</summary>
		public float[] layerCullDistances
		{
			get { return (float[])m_LayerCullDistances.Clone(); }
			set { m_LayerCullDistances = new float[32]; if (value != null) Array.Copy(value, m_LayerCullDistances, Math.Min(32, value.Length)); }
		}

		/// <summary>The first enabled camera of an active object tagged "MainCamera".</summary>
		public static Camera main
		{
			get
			{
				foreach (Camera c in FindObjectsOfType(typeof(Camera)))
					if (c != null && c.isActiveAndEnabled && c.gameObject.CompareTag("MainCamera")) return c;
				return null;
			}
		}

		// Pinhole model over the screen.
		static int pixelWidth { get { return Screen.width; } }
		/// <summary>
		/// Pixel size is always that of the whole screen, whereas a Unity camera's pixel size
		/// follows its viewport rectangle.
		/// </summary>
		static int pixelHeight { get { return Screen.height; } }
		static float aspect { get { return pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f; } }
		float HalfHeightAt(float distance) { return m_Orthographic ? m_OrthographicSize : distance * Mathf.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad); }

		Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float hh = HalfHeightAt(position.z), hw = hh * aspect;
			Vector3 local = new Vector3((position.x - 0.5f) * 2f * hw, (position.y - 0.5f) * 2f * hh, position.z);
			return transform.position + transform.rotation * local;
		}
		Ray ViewportPointToRay(Vector3 position)
		{
			Vector3 near = ViewportToWorldPoint(new Vector3(position.x, position.y, m_NearClipPlane));
			Vector3 dir = m_Orthographic ? transform.forward : near - transform.position;
			return new Ray(near, dir.normalized);
		}
		public Ray ScreenPointToRay(Vector3 position)
		{
			return ViewportPointToRay(new Vector3(position.x / Mathf.Max(1, pixelWidth), position.y / Mathf.Max(1, pixelHeight), 0f));
		}

		/// <summary>Whether a sphere lies at least partly inside this camera's view volume.</summary>
		internal bool SeesSphere(Vector3 center, float radius)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (center - transform.position);
			if (local.z + radius < m_NearClipPlane || local.z - radius > m_FarClipPlane) return false;
			float z = Mathf.Max(local.z, m_NearClipPlane);
			float hh = HalfHeightAt(z), hw = hh * aspect;
			float slackY = m_Orthographic ? radius : radius / Mathf.Cos(m_FieldOfView * 0.5f * Mathf.Deg2Rad);
			float slackX = m_Orthographic ? radius : radius / Mathf.Cos(Mathf.Atan(Mathf.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad) * aspect));
			return Mathf.Abs(local.x) <= hw + slackX && Mathf.Abs(local.y) <= hh + slackY;
		}
	}

	public sealed class LensFlare : Behaviour { }

	public sealed class Projector : Behaviour
	{
		internal int m_IgnoreLayers;
		public int ignoreLayers { get { return m_IgnoreLayers; } set { m_IgnoreLayers = value; } }
	}

	// ---- LOD and culling ----
	public struct LOD
	{
		public float screenRelativeTransitionHeight;
		public Renderer[] renderers;
		public LOD(float screenRelativeTransitionHeight, Renderer[] renderers)
		{
			this.screenRelativeTransitionHeight = screenRelativeTransitionHeight;
			this.renderers = renderers;
		}
	}

	public sealed class LODGroup : Component
	{
		internal LOD[] m_Lods = new LOD[0];
		public LOD[] GetLODs() { return (LOD[])m_Lods.Clone(); }
		public void SetLODs(LOD[] lods) { m_Lods = lods == null ? new LOD[0] : (LOD[])lods.Clone(); }

		/// <summary>Unity fits the reference point and size to the LODs' renderers; neither is kept here (nothing reads them).</summary>
		public void RecalculateBounds()
		{
		}
	}

	public struct BoundingSphere
	{
		public Vector3 position;
		public float radius;
		public BoundingSphere(Vector3 pos, float rad) { position = pos; radius = rad; }
	}

	/// <summary>Visibility of bounding spheres against the target camera's view volume, answered when asked.</summary>
	public class CullingGroup : IDisposable
	{
		BoundingSphere[] m_Spheres = new BoundingSphere[0];
		int m_Count;

		public Camera targetCamera { get; set; }

		public void SetBoundingSpheres(BoundingSphere[] array) { m_Spheres = array ?? new BoundingSphere[0]; }
		public void SetBoundingSphereCount(int count) { m_Count = count; }
		/// <summary>
		/// The reference point is dropped, so no distance bands are kept, unlike Unity.
		/// </summary>
		public void SetDistanceReferencePoint(Transform transform) { }
		public bool IsVisible(int index)
		{
			if (index < 0 || index >= m_Count || index >= m_Spheres.Length) return false;
			Camera cam = targetCamera;
			if (cam == null || !cam.isActiveAndEnabled) return false;
			return cam.SeesSphere(m_Spheres[index].position, m_Spheres[index].radius);
		}
		public void Dispose() { m_Spheres = new BoundingSphere[0]; m_Count = 0; targetCamera = null; }
	}

	// ---- global settings and gizmos ----
	public static class RenderSettings
	{
		public static bool fog { get; set; }
	}

	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;
		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
		public static void DrawCube(Vector3 center, Vector3 size) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
	}
}
