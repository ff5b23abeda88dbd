// Stand-in for Edy's Vehicle Physics' VehicleCameraController with the game's additions (camera points, ChangeVehicle, OrbitOnObject, ...): places its camera from the target each LateUpdate.
using System.Collections.Generic;
using UnityEngine;

namespace EVP
{
	public class VehicleCameraController : MonoBehaviour
	{
		public enum Mode { SmoothFollow, MouseOrbit, CameraPoint }

		public Mode mode = Mode.SmoothFollow;
		public Transform target;
		public Transform targetFixedPosition;
		public CameraOrbitSettings orbitSettings = new CameraOrbitSettings();
		public Camera thisCam;

		/// <summary>Set when the camera moves to another vehicle: the next LateUpdate places it at once instead of easing.</summary>
		public bool switchingCam = false;
		/// <summary>False makes MouseOrbit take its angles from where the camera looks now.</summary>
		public bool mIsOrbitInitialized = false;

		// SmoothFollow values when the target has no VehicleViewConfig.
		const float k_DefaultDistance = 10.0f;
		const float k_DefaultHeight = 3.5f;
		const float k_DefaultDamping = 3.0f;

		Vehicle m_Vehicle;
		int m_CurrentPointIndex = -1;
		float m_OrbitX;
		float m_OrbitY;
		bool m_Orbiting;
		Transform m_PrevTarget;
		Mode m_PrevMode;

		/// <summary>Index in the vehicle's cameraPoints of the point the camera uses, -1 on the default camera.</summary>
		public int CurrentPointIndex
		{
			get { return m_CurrentPointIndex; }
		}

		void Awake()
		{
			if (thisCam == null)
				thisCam = GetComponent<Camera>();
		}

		/// <summary>Follows another vehicle, from its default camera.</summary>
		public void ChangeVehicle(Vehicle vehicle)
		{
			m_Vehicle = vehicle;
			m_Orbiting = false;
			SetDefaultCamera();
		}

		/// <summary>Back to following the vehicle itself.</summary>
		public void SetDefaultCamera()
		{
			mode = Mode.SmoothFollow;
			m_CurrentPointIndex = -1;
			if (m_Vehicle != null)
			{
				m_Vehicle.currentCameraPoint = null;
				target = m_Vehicle.transform;
			}
		}

		/// <summary>Moves to the vehicle's next unlocked camera point for its current state; after the last one, back to the default camera.</summary>
		public void ChangeCamera()
		{
			if (m_Vehicle == null || m_Vehicle.cameraPoints == null)
			{
				SetDefaultCamera();
				return;
			}
			Vehicle.VehicleState state = m_Vehicle.curState;
			List<CameraPoint> cycle = m_Vehicle.cameraPoints.FindAll(p => p != null && p.modes.Contains(state));
			int start = mode == Mode.CameraPoint ? cycle.IndexOf(m_Vehicle.currentCameraPoint) : -1;
			for (int i = start + 1; i < cycle.Count; i++)
			{
				if (!cycle[i].isLocked)
				{
					SetCameraPoint(cycle[i]);
					return;
				}
			}
			SetDefaultCamera();
		}

		void SetCameraPoint(CameraPoint point)
		{
			m_Vehicle.currentCameraPoint = point;
			m_CurrentPointIndex = m_Vehicle.cameraPoints.IndexOf(point);
			mode = Mode.CameraPoint;
			target = point.transform;
		}

		/// <summary>True if the camera point in use has been locked; the camera then goes back to the default camera.</summary>
		public bool IsCameraPointLocked()
		{
			if (mode != Mode.CameraPoint || m_Vehicle == null)
				return false;
			CameraPoint point = m_Vehicle.currentCameraPoint;
			if (point != null && point.isLocked)
			{
				SetDefaultCamera();
				return true;
			}
			return false;
		}

		/// <summary>Orbits around t (orbit true), or goes back to the target and mode held before (orbit false).</summary>
		public void OrbitOnObject(bool orbit, Transform t)
		{
			if (orbit)
			{
				if (!m_Orbiting)
				{
					m_PrevTarget = target;
					m_PrevMode = mode;
					m_Orbiting = true;
				}
				target = t;
				mode = Mode.MouseOrbit;
				mIsOrbitInitialized = false;
			}
			else if (m_Orbiting)
			{
				m_Orbiting = false;
				target = m_PrevTarget;
				mode = m_PrevMode;
			}
		}

		public void ChangeTarget(Transform t)
		{
			target = t;
		}

		/// <summary>Takes the orbit angles from where the camera looks now, so a following orbit starts from this view.</summary>
		public void OnChange()
		{
			InitOrbit();
		}

		void InitOrbit()
		{
			Vector3 angles = transform.eulerAngles;
			m_OrbitX = angles.y;
			m_OrbitY = angles.x > 180.0f ? angles.x - 360.0f : angles.x;
			mIsOrbitInitialized = true;
		}

		void LateUpdate()
		{
			if (target == null)
				return;
			switch (mode)
			{
				case Mode.SmoothFollow:
					DoSmoothFollow();
					break;
				case Mode.MouseOrbit:
					DoMouseOrbit();
					break;
				case Mode.CameraPoint:
					DoCameraPoint();
					break;
			}
			switchingCam = false;
		}

		void DoSmoothFollow()
		{
			VehicleViewConfig config = target.GetComponent<VehicleViewConfig>();
			float distance = config != null ? config.viewDistance : k_DefaultDistance;
			float height = config != null ? config.viewHeight : k_DefaultHeight;
			float damping = config != null ? config.viewDamping : k_DefaultDamping;
			Vector3 lookAt = config != null && config.lookAtPoint != null ? config.lookAtPoint.position : target.position;

			Vector3 wanted = target.position + Quaternion.Euler(0.0f, target.eulerAngles.y, 0.0f) * new Vector3(0.0f, height, -distance);
			transform.position = switchingCam ? wanted : Vector3.Lerp(transform.position, wanted, Mathf.Clamp01(damping * Time.deltaTime));
			transform.LookAt(lookAt);
		}

		void DoMouseOrbit()
		{
			if (!mIsOrbitInitialized)
				InitOrbit();
			float distance = orbitSettings.distance;
			if (orbitSettings.maxDistance > orbitSettings.minDistance)
				distance = Mathf.Clamp(distance, orbitSettings.minDistance, orbitSettings.maxDistance);
			if (orbitSettings.maxVerticalAngle > orbitSettings.minVerticalAngle)
				m_OrbitY = Mathf.Clamp(m_OrbitY, orbitSettings.minVerticalAngle, orbitSettings.maxVerticalAngle);
			Quaternion rotation = Quaternion.Euler(m_OrbitY, m_OrbitX, 0.0f);
			transform.rotation = rotation;
			transform.position = target.position + rotation * new Vector3(0.0f, 0.0f, -distance);
		}

		void DoCameraPoint()
		{
			CameraPoint point = target.GetComponent<CameraPoint>();
			Vector3 offset = Vector3.zero;
			if (point != null)
				offset = point.cameraInLocalSpace ? target.TransformDirection(point.cameraOffset) : point.cameraOffset;
			transform.position = target.position + offset;
			if (point != null && point.cameraLookAtPoint)
				transform.LookAt(target.position);
			else
				transform.rotation = target.rotation;
		}
	}
}
