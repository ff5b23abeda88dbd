// Stand-in for Unity's 3D physics: colliders, rigidbodies, joints, collisions and the Physics queries (no simulation; queries answer from collider world bounds).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Holds collider, rigidbody and joint settings but simulates nothing, so bodies never move on
	/// their own. Every Physics query tests each collider's world axis-aligned bounding box instead
	/// of its real shape, unlike Unity. Queries first gather candidates by enabled state, active
	/// object, layer mask and trigger rule, then test the ray against each box, growing the box by
	/// the swept shape's extents for casts. queriesHitTriggers is a constant here, so UseGlobal
	/// always collides with triggers, whereas Unity lets that setting be changed.
	/// </summary>
	public enum QueryTriggerInteraction { UseGlobal = 0, Ignore = 1, Collide = 2 }
	public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }
	public enum RigidbodyInterpolation { None = 0, Interpolate = 1 }
	public enum ConfigurableJointMotion { Locked = 0, Limited = 1, Free = 2 }

	public class Collider : Component
	{
		internal bool m_Enabled = true;
		internal bool m_IsTrigger;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
		public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }
		public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }

		/// <summary>The collider's shape in local space as a box (centre and size), before the transform.</summary>
		internal virtual Bounds LocalBox() { return new Bounds(Vector3.zero, Vector3.zero); }

		/// <summary>The world-space axis-aligned bounding box of the collider.</summary>
		public Bounds bounds
		{
			get
			{
				Bounds local = LocalBox();
				Matrix4x4 m = transform.localToWorldMatrix;
				Vector3 c = m.MultiplyPoint3x4(local.center);
				Vector3 e = local.extents;
				Vector3 ax = m.MultiplyVector(new Vector3(e.x, 0f, 0f));
				Vector3 ay = m.MultiplyVector(new Vector3(0f, e.y, 0f));
				Vector3 az = m.MultiplyVector(new Vector3(0f, 0f, e.z));
				Vector3 ext = new Vector3(
					Mathf.Abs(ax.x) + Mathf.Abs(ay.x) + Mathf.Abs(az.x),
					Mathf.Abs(ax.y) + Mathf.Abs(ay.y) + Mathf.Abs(az.y),
					Mathf.Abs(ax.z) + Mathf.Abs(ay.z) + Mathf.Abs(az.z));
				return new Bounds(c, ext * 2f);
			}
		}

		public Vector3 ClosestPointOnBounds(Vector3 position)
		{
			Bounds b = bounds;
			return Physics.ClampToBox(position, b.min, b.max);
		}
	}

	public class BoxCollider : Collider
	{
		internal Vector3 m_Center = Vector3.zero;
		internal Vector3 m_Size = Vector3.one;
		public Vector3 center { get { return m_Center; } set { m_Center = value; } }
		public Vector3 size { get { return m_Size; } set { m_Size = value; } }
		internal override Bounds LocalBox() { return new Bounds(m_Center, m_Size); }
	}

	public class CapsuleCollider : Collider
	{
		internal Vector3 m_Center = Vector3.zero;
		internal float m_Radius = 0.5f;
		internal float m_Height = 2f;
		internal int m_Direction = 1;
		public float radius { get { return m_Radius; } set { m_Radius = value; } }
		public float height { get { return m_Height; } set { m_Height = value; } }
		internal override Bounds LocalBox()
		{
			float d = m_Radius * 2f, h = Mathf.Max(m_Height, d);
			return new Bounds(m_Center, new Vector3(m_Direction == 0 ? h : d, m_Direction == 1 ? h : d, m_Direction == 2 ? h : d));
		}
	}

	public class MeshCollider : Collider
	{
		internal Mesh m_SharedMesh;
		public Mesh sharedMesh { get { return m_SharedMesh; } set { m_SharedMesh = value; } }
		internal override Bounds LocalBox() { return m_SharedMesh != null ? m_SharedMesh.bounds : new Bounds(Vector3.zero, Vector3.zero); }
	}

	public class WheelCollider : Collider
	{
		internal Vector3 m_Center = Vector3.zero;
		internal float m_Radius = 0.5f;
		internal float m_MotorTorque, m_BrakeTorque, m_SteerAngle;

		public float radius { get { return m_Radius; } set { m_Radius = value; } }
		public float motorTorque { get { return m_MotorTorque; } set { m_MotorTorque = value; } }
		public float brakeTorque { get { return m_BrakeTorque; } set { m_BrakeTorque = value; } }
		public float steerAngle { get { return m_SteerAngle; } set { m_SteerAngle = value; } }
		/// <summary>
		/// Empty body: the substep settings are dropped, whereas Unity applies them to the
		/// vehicle's wheel simulation.
		/// </summary>
		public void ConfigureVehicleSubsteps(float speedThreshold, int stepsBelowThreshold, int stepsAboveThreshold) { }
		internal override Bounds LocalBox() { return new Bounds(m_Center, Vector3.one * (m_Radius * 2f)); }
	}

	public class Rigidbody : Component
	{
		internal Vector3 m_Velocity, m_AngularVelocity;
		internal bool m_IsKinematic;
		internal bool m_UseGravity = true;
		internal float m_Mass = 1f;
		internal float m_Drag;
		internal float m_AngularDrag = 0.05f;
		internal Vector3 m_CenterOfMass;
		internal RigidbodyInterpolation m_Interpolation;
		internal float m_MaxAngularVelocity = 7f;
		internal float m_MaxDepenetrationVelocity = 1e32f;
		internal bool m_Sleeping;

		public Vector3 velocity { get { return m_Velocity; } set { m_Velocity = value; } }
		public Vector3 angularVelocity { get { return m_AngularVelocity; } set { m_AngularVelocity = value; } }
		public bool isKinematic { get { return m_IsKinematic; } set { m_IsKinematic = value; } }
		public bool useGravity { get { return m_UseGravity; } set { m_UseGravity = value; } }
		public float mass { get { return m_Mass; } set { m_Mass = Mathf.Max(value, 1e-7f); } }
		public float drag { get { return m_Drag; } set { m_Drag = value; } }
		public float angularDrag { get { return m_AngularDrag; } set { m_AngularDrag = value; } }
		public Vector3 centerOfMass { get { return m_CenterOfMass; } set { m_CenterOfMass = value; } }
		public RigidbodyInterpolation interpolation { get { return m_Interpolation; } set { m_Interpolation = value; } }
		public float maxAngularVelocity { get { return m_MaxAngularVelocity; } set { m_MaxAngularVelocity = value; } }
		public float maxDepenetrationVelocity { get { return m_MaxDepenetrationVelocity; } set { m_MaxDepenetrationVelocity = value; } }

		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		/// <summary>
		/// MovePosition and MoveRotation set the transform at once, whereas Unity moves the body
		/// during the next physics step and interpolates if that is enabled.
		/// </summary>
		public void MovePosition(Vector3 position) { transform.position = position; }
		public void MoveRotation(Quaternion rot) { transform.rotation = rot; }

		static Vector3 Change(Vector3 v, float mass, ForceMode mode)
		{
			switch (mode)
			{
				case ForceMode.Force: return v * (Time.fixedDeltaTime / mass);
				case ForceMode.Acceleration: return v * Time.fixedDeltaTime;
				case ForceMode.Impulse: return v / mass;
				default: return v;
			}
		}
		public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
		public void AddForce(Vector3 force, ForceMode mode)
		{
			if (m_IsKinematic) return;
			// Velocity changes at once, but nothing here reads it to move the object, whereas
			// Unity gathers forces and applies them in the next physics step. For example, Force
			// (10,0,0) on mass 2 with fixedDeltaTime 0.02 adds (0.1,0,0).
			m_Velocity += Change(force, m_Mass, mode);
			m_Sleeping = false;
		}

		public void WakeUp() { m_Sleeping = false; }
		public bool IsSleeping() { return m_Sleeping; }

		/// <summary>No sweep is simulated: nothing is hit.</summary>
		public bool SweepTest(Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			hitInfo = default(RaycastHit);
			return false;
		}
	}

	// ---- joints ----
	public struct JointSpring
	{
		public float targetPosition;
	}
	public struct SoftJointLimit
	{
		public float limit;
	}
	public struct SoftJointLimitSpring
	{
		public float spring;
	}

	public class Joint : Component
	{
		internal Rigidbody m_ConnectedBody;
		internal Vector3 m_Anchor;
		internal Vector3 m_ConnectedAnchor;
		internal Vector3 m_Axis = Vector3.right;
		internal bool m_AutoConfigureConnectedAnchor = true;

		public Rigidbody connectedBody { get { return m_ConnectedBody; } set { m_ConnectedBody = value; } }
		public Vector3 anchor { get { return m_Anchor; } set { m_Anchor = value; } }
		public Vector3 connectedAnchor { get { return m_ConnectedAnchor; } set { m_ConnectedAnchor = value; } }
		public Vector3 axis { get { return m_Axis; } set { m_Axis = value; } }
		public bool autoConfigureConnectedAnchor { get { return m_AutoConfigureConnectedAnchor; } set { m_AutoConfigureConnectedAnchor = value; } }
	}

	public class FixedJoint : Joint { }

	public class HingeJoint : Joint
	{
		internal JointSpring m_Spring;
		public JointSpring spring { get { return m_Spring; } set { m_Spring = value; } }
	}

	public class ConfigurableJoint : Joint
	{
		internal ConfigurableJointMotion m_XMotion = ConfigurableJointMotion.Free, m_YMotion = ConfigurableJointMotion.Free, m_ZMotion = ConfigurableJointMotion.Free;
		internal SoftJointLimit m_LinearLimit;
		internal SoftJointLimitSpring m_LinearLimitSpring;
		internal Quaternion m_TargetRotation = Quaternion.identity;
		internal bool m_ConfiguredInWorldSpace;

		public ConfigurableJointMotion xMotion { get { return m_XMotion; } set { m_XMotion = value; } }
		public ConfigurableJointMotion yMotion { get { return m_YMotion; } set { m_YMotion = value; } }
		public ConfigurableJointMotion zMotion { get { return m_ZMotion; } set { m_ZMotion = value; } }
		public SoftJointLimit linearLimit { get { return m_LinearLimit; } set { m_LinearLimit = value; } }
		public SoftJointLimitSpring linearLimitSpring { get { return m_LinearLimitSpring; } set { m_LinearLimitSpring = value; } }
		public Quaternion targetRotation { get { return m_TargetRotation; } set { m_TargetRotation = value; } }
		public bool configuredInWorldSpace { get { return m_ConfiguredInWorldSpace; } set { m_ConfiguredInWorldSpace = value; } }
	}

	// ---- hits and contacts ----
	public struct RaycastHit
	{
		internal Vector3 m_Point;
		internal float m_Distance;
		internal Collider m_Collider;

		public Vector3 point { get { return m_Point; } set { m_Point = value; } }
		public float distance { get { return m_Distance; } set { m_Distance = value; } }
		public Collider collider { get { return m_Collider; } }
		public Transform transform { get { return m_Collider != null ? m_Collider.transform : null; } }
		public Rigidbody rigidbody { get { return m_Collider != null ? m_Collider.attachedRigidbody : null; } }
	}

	public struct ContactPoint
	{
		internal Vector3 m_Point, m_Normal;
		internal Collider m_ThisCollider, m_OtherCollider;

		public Vector3 point { get { return m_Point; } }
		public Vector3 normal { get { return m_Normal; } }
		public Collider thisCollider { get { return m_ThisCollider; } }
		public Collider otherCollider { get { return m_OtherCollider; } }
	}

	/// <summary>What OnCollisionEnter/Stay/Exit receive. The host makes one with <c>new Collision(self, other)</c> when two colliders touch.</summary>
	public class Collision
	{
		readonly Collider m_Collider;
		readonly ContactPoint[] m_Contacts;

		/// <summary>A collision with <paramref name="other"/> whose receiving collider is not known (contacts name no thisCollider).</summary>

		/// <summary>The collision as seen by <paramref name="self"/>: the other collider, one contact at the point of <paramref name="other"/> nearest to self.</summary>
		internal Collision(Collider self, Collider other)
		{
			m_Collider = other;
			Vector3 from = self != null ? self.bounds.center : other.bounds.center + Vector3.up * other.bounds.extents.y;
			Vector3 point = other.ClosestPointOnBounds(from);
			Vector3 normal = from - point;
			normal = normal.sqrMagnitude > 1e-12f ? normal.normalized : Vector3.up;
			m_Contacts = new[] { new ContactPoint { m_Point = point, m_Normal = normal, m_ThisCollider = self, m_OtherCollider = other } };
		}

		public Collider collider { get { return m_Collider; } }
		public GameObject gameObject { get { return m_Collider != null ? m_Collider.gameObject : null; } }
		public ContactPoint[] contacts { get { return (ContactPoint[])m_Contacts.Clone(); } }
	}

	// ---- queries ----
	public static class Physics
	{
		const int IgnoreRaycastLayer = 1 << 2;
		const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
		const int AllLayers = ~0;

		/// <summary>Unity's default: queries hit triggers unless told to ignore them.</summary>
		const bool queriesHitTriggers = true;

		/// <summary>Enabled colliders of active objects in the loaded scenes that a query with this mask and trigger rule may hit (wheels are not hit).</summary>
		static List<Collider> Candidates(int layerMask, QueryTriggerInteraction q)
		{
			bool triggers = q == QueryTriggerInteraction.Collide || q == QueryTriggerInteraction.UseGlobal && queriesHitTriggers;
			var list = new List<Collider>();
			foreach (Collider c in Object.FindObjectsOfType(typeof(Collider)))
			{
				if (c == null || !c.m_Enabled || c is WheelCollider || !c.gameObject.activeInHierarchy) continue;
				if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
				if (c.m_IsTrigger && !triggers) continue;
				list.Add(c);
			}
			return list;
		}

		internal static Vector3 ClampToBox(Vector3 p, Vector3 min, Vector3 max)
		{
			return new Vector3(Mathf.Clamp(p.x, min.x, max.x), Mathf.Clamp(p.y, min.y, max.y), Mathf.Clamp(p.z, min.z, max.z));
		}

		/// <summary>
		/// A ray (or a box swept along it, given its half extents) against the collider's world box.
		/// A start inside the box is a hit at distance 0 only when <paramref name="initialOverlaps"/> is set.
		/// </summary>
		internal static bool RayBox(Collider c, Vector3 origin, Vector3 direction, float maxDistance, Vector3 inflate, bool initialOverlaps, out RaycastHit hit)
		{
			hit = default(RaycastHit);
			if (direction.sqrMagnitude < 1e-12f) return false;
			Vector3 dir = direction.normalized;
			Bounds b = c.bounds;
			Vector3 min = b.min - inflate, max = b.max + inflate;
			float tEnter = float.NegativeInfinity, tExit = float.PositiveInfinity;
			for (int i = 0; i < 3; i++)
			{
				float o = Axis(origin, i), d = Axis(dir, i), lo = Axis(min, i), hi = Axis(max, i);
				if (Mathf.Abs(d) < 1e-9f)
				{
					if (o < lo || o > hi) return false;
					continue;
				}
				float t1 = (lo - o) / d, t2 = (hi - o) / d;
				if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
				if (t1 > tEnter) tEnter = t1;
				if (t2 < tExit) tExit = t2;
				if (tEnter > tExit) return false;
			}
			if (tExit < 0f) return false;
			if (tEnter < 0f)
			{
				if (!initialOverlaps) return false;
				hit.m_Collider = c;
				hit.m_Point = Vector3.zero;
				hit.m_Distance = 0f;
				return true;
			}
			if (tEnter > maxDistance) return false;
			hit.m_Collider = c;
			hit.m_Distance = tEnter;
			hit.m_Point = ClampToBox(origin + dir * tEnter, b.min, b.max);
			return true;
		}

		static float Axis(Vector3 v, int i) { return i == 0 ? v.x : i == 1 ? v.y : v.z; }

		static RaycastHit[] CastAll(Vector3 origin, Vector3 direction, float maxDistance, Vector3 inflate, bool initialOverlaps, int layerMask, QueryTriggerInteraction q)
		{
			var hits = new List<RaycastHit>();
			foreach (var c in Candidates(layerMask, q))
				if (RayBox(c, origin, direction, maxDistance, inflate, initialOverlaps, out RaycastHit h)) hits.Add(h);
			return hits.ToArray();
		}

		static bool CastNearest(Vector3 origin, Vector3 direction, float maxDistance, Vector3 inflate, int layerMask, QueryTriggerInteraction q, out RaycastHit hitInfo)
		{
			hitInfo = default(RaycastHit);
			bool found = false;
			foreach (var h in CastAll(origin, direction, maxDistance, inflate, false, layerMask, q))
				if (!found || h.m_Distance < hitInfo.m_Distance) { hitInfo = h; found = true; }
			return found;
		}

		/// <summary>Half extents of the world box around a rotated box.</summary>
		static Vector3 RotatedExtents(Vector3 halfExtents, Quaternion orientation)
		{
			Vector3 ax = orientation * new Vector3(halfExtents.x, 0f, 0f);
			Vector3 ay = orientation * new Vector3(0f, halfExtents.y, 0f);
			Vector3 az = orientation * new Vector3(0f, 0f, halfExtents.z);
			return new Vector3(
				Mathf.Abs(ax.x) + Mathf.Abs(ay.x) + Mathf.Abs(az.x),
				Mathf.Abs(ax.y) + Mathf.Abs(ay.y) + Mathf.Abs(az.y),
				Mathf.Abs(ax.z) + Mathf.Abs(ay.z) + Mathf.Abs(az.z));
		}

		// Raycast
		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return CastNearest(origin, direction, maxDistance, Vector3.zero, layerMask, queryTriggerInteraction, out RaycastHit h);
		}
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return CastNearest(origin, direction, maxDistance, Vector3.zero, layerMask, queryTriggerInteraction, out hitInfo);
		}
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return CastNearest(ray.origin, ray.direction, maxDistance, Vector3.zero, layerMask, queryTriggerInteraction, out hitInfo);
		}
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return CastAll(origin, direction, maxDistance, Vector3.zero, false, layerMask, queryTriggerInteraction);
		}

		// Sphere and box sweeps: the collider's box grown by the swept shape's extents.
		public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			// The sphere is treated as a cube: the box grows by radius on every axis. Near the
			// box's edges and corners this reports hits that a real sphere would miss. A start
			// inside the grown box counts as a hit at distance 0 with point zero.
			return CastAll(origin, direction, maxDistance, Vector3.one * radius, true, layerMask, queryTriggerInteraction);
		}
		public static bool BoxCast(Vector3 center, Vector3 halfExtents, Vector3 direction, out RaycastHit hitInfo, Quaternion orientation, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return CastNearest(center, direction, maxDistance, RotatedExtents(halfExtents, orientation), layerMask, queryTriggerInteraction, out hitInfo);
		}
		public static RaycastHit[] BoxCastAll(Vector3 center, Vector3 halfExtents, Vector3 direction, Quaternion orientation, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return CastAll(center, direction, maxDistance, RotatedExtents(halfExtents, orientation), true, layerMask, queryTriggerInteraction);
		}

		// Overlaps
		public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			foreach (var c in Candidates(layerMask, queryTriggerInteraction))
			{
				Bounds b = c.bounds;
				if ((ClampToBox(position, b.min, b.max) - position).sqrMagnitude <= radius * radius) return true;
			}
			return false;
		}

		public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return OverlapBoxList(center, halfExtents, orientation, layerMask, queryTriggerInteraction).ToArray();
		}
		public static int OverlapBoxNonAlloc(Vector3 center, Vector3 halfExtents, Collider[] results, Quaternion orientation, int mask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			var found = OverlapBoxList(center, halfExtents, orientation, mask, queryTriggerInteraction);
			int n = Math.Min(found.Count, results.Length);
			for (int i = 0; i < n; i++) results[i] = found[i];
			return n;
		}
		static List<Collider> OverlapBoxList(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask, QueryTriggerInteraction q)
		{
			// A rotated query box is replaced by the axis-aligned box around it, so OverlapBox and
			// the box casts can report colliders that Unity's rotated box would not touch.
			Vector3 e = RotatedExtents(halfExtents, orientation);
			Vector3 min = center - e, max = center + e;
			var list = new List<Collider>();
			foreach (var c in Candidates(layerMask, q))
			{
				Bounds b = c.bounds;
				Vector3 bmin = b.min, bmax = b.max;
				if (bmin.x <= max.x && bmax.x >= min.x && bmin.y <= max.y && bmax.y >= min.y && bmin.z <= max.z && bmax.z >= min.z) list.Add(c);
			}
			return list;
		}
	}
}
