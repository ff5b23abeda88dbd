// Game component (Standard Assets style car controller): drives a traffic car's wheel colliders.
using UnityEngine;

namespace UnityStandardAssets.Vehicles.Car
{
	/// <summary>
	/// Wheel physics for traffic cars. m_WheelColliders are front-left, front-right, rear-left,
	/// rear-right (indices 0..3). Move steers the front wheels, drives all wheels with the
	/// accelerator, brakes with the footbrake and locks the rear wheels with the handbrake; the
	/// motor is cut above MaxSpeed (m/s).
	/// </summary>
	public class UnityCarController : MonoBehaviour
	{
		public WheelCollider[] m_WheelColliders = new WheelCollider[4];
		public float m_MaximumSteerAngle = 25f;
		public float m_FullTorqueOverAllWheels = 2000f;
		public float m_ReverseTorque = 500f;
		public float m_MaxHandbrakeTorque = 1e8f;
		public float m_BrakeTorque = 20000f;
		public float MaxSpeed = 20f;

		[HideInInspector] public float CurrentSteerAngle;

		private Rigidbody m_Rigidbody;

		public float CurrentSpeed
		{
			get
			{
				if (m_Rigidbody == null)
				{
					m_Rigidbody = GetComponent<Rigidbody>();
				}
				return m_Rigidbody != null ? m_Rigidbody.velocity.magnitude : 0f;
			}
		}

		private void Awake()
		{
			m_Rigidbody = GetComponent<Rigidbody>();
		}

		/// <summary>
		/// steering -1..1, accel 0..1, footbrake 0..1 (brakes, or reverses when stopped with
		/// allowReverse), handbrake 0..1.
		/// </summary>
		public void Move(float steering, float accel, float footbrake, float handbrake, bool allowReverse)
		{
			steering = Mathf.Clamp(steering, -1f, 1f);
			accel = Mathf.Clamp(accel, 0f, 1f);
			footbrake = Mathf.Clamp01(footbrake);
			handbrake = Mathf.Clamp(handbrake, 0f, 1f);

			if (m_WheelColliders == null)
			{
				return;
			}

			CurrentSteerAngle = steering * m_MaximumSteerAngle;
			for (int i = 0; i < m_WheelColliders.Length && i < 2; i++)
			{
				if (m_WheelColliders[i] != null)
				{
					m_WheelColliders[i].steerAngle = CurrentSteerAngle;
				}
			}

			float speed = CurrentSpeed;
			float thrustTorque = speed < MaxSpeed ? accel * (m_FullTorqueOverAllWheels / 4f) : 0f;
			bool reversing = allowReverse && footbrake > 0f && speed < 0.5f && accel <= 0f;

			for (int i = 0; i < m_WheelColliders.Length; i++)
			{
				WheelCollider wheel = m_WheelColliders[i];
				if (wheel == null)
				{
					continue;
				}
				if (reversing)
				{
					wheel.motorTorque = -m_ReverseTorque * footbrake;
					wheel.brakeTorque = 0f;
				}
				else
				{
					wheel.motorTorque = thrustTorque;
					wheel.brakeTorque = m_BrakeTorque * footbrake;
				}
			}

			// The handbrake holds the rear wheels.
			for (int i = 2; i < m_WheelColliders.Length; i++)
			{
				if (m_WheelColliders[i] != null && handbrake > 0f)
				{
					m_WheelColliders[i].brakeTorque = Mathf.Max(m_WheelColliders[i].brakeTorque, handbrake * m_MaxHandbrakeTorque);
				}
			}
		}
	}
}
