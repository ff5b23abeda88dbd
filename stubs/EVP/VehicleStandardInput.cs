// Stand-in for Edy's Vehicle Physics' VehicleStandardInput: feeds the VehicleController's steering, throttle and brake from the game's "SteeringEvent", with the game's stopInput.
using UnityEngine;

namespace EVP
{
	public class VehicleStandardInput : MonoBehaviour
	{
		public VehicleController target;

		/// <summary>Names of the "SteeringEvent" channels read for steering, throttle and brake.</summary>
		public string steerAxis = "SteerX";
		public string throttleAxis = "Throttle";
		public string brakeAxis = "Brake";

		/// <summary>Set by the game while a machine works: the vehicle gets no drive input.</summary>
		public bool stopInput = false;

		float m_Steer, m_Throttle, m_Brake;
		MgEventStringFloat m_SteeringEvent;

		void OnEnable()
		{
			if (target == null)
				target = GetComponent<VehicleController>();
			if (MgEventSystem.instance != null)
			{
				m_SteeringEvent = MgEvents<MgEventStringFloat>.instance["SteeringEvent"];
				if (m_SteeringEvent != null)
					m_SteeringEvent += ReceiveInput;
			}
		}

		void OnDisable()
		{
			if (m_SteeringEvent != null)
				m_SteeringEvent -= ReceiveInput;
			m_SteeringEvent = null;
			if (target != null)
				target.steerInput = target.throttleInput = target.brakeInput = 0.0f;
		}

		void ReceiveInput(string name, float value)
		{
			if (name == steerAxis)
				m_Steer = Mathf.Clamp(value, -1.0f, 1.0f);
			else if (name == throttleAxis)
				m_Throttle = Mathf.Clamp(value, -1.0f, 1.0f);
			else if (name == brakeAxis)
				m_Brake = Mathf.Clamp01(value);
		}

		void Update()
		{
			if (target != null)
			{
				target.steerInput = stopInput ? 0.0f : m_Steer;
				target.throttleInput = stopInput ? 0.0f : m_Throttle;
				target.brakeInput = stopInput ? 0.0f : m_Brake;
			}
		}
	}
}
