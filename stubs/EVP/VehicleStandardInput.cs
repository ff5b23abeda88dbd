// Stand-in for Edy's Vehicle Physics' VehicleStandardInput: feeds the VehicleController's steering from the game's "SteeringEvent", with the game's stopInput.
using UnityEngine;

namespace EVP
{
	public class VehicleStandardInput : MonoBehaviour
	{
		public VehicleController target;

		/// <summary>Name of the "SteeringEvent" channel read for steering.</summary>
		public string steerAxis = "SteerX";

		/// <summary>Set by the game while a machine works: the vehicle gets no drive input.</summary>
		public bool stopInput = false;

		float m_Steer;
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
				target.steerInput = 0.0f;
		}

		void ReceiveInput(string name, float value)
		{
			if (name == steerAxis)
				m_Steer = Mathf.Clamp(value, -1.0f, 1.0f);
		}

		void Update()
		{
			if (target != null)
				target.steerInput = stopInput ? 0.0f : m_Steer;
		}
	}
}
