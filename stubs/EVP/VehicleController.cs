// Stand-in for Edy's Vehicle Physics' VehicleController, with the game's additions (ChangeMask, constMaxSpeed*, workingHandbrake, isActive, GetWheelsContacts); no physics simulation.
using System;
using UnityEngine;

namespace EVP
{
	public class VehicleController : MonoBehaviour
	{
		[Serializable]
		public class Wheel
		{
			public WheelCollider wheelCollider;
		}

		public Wheel[] wheels = new Wheel[0];
		public Transform centerOfMass;

		public float maxSpeedForward = 27.0f;
		public float maxSpeedReverse = 12.0f;
		public float maxDriveForce = 2000.0f;
		public float tireFriction = 1.0f;

		/// <summary>The inspector's top speeds, kept while working modes lower maxSpeedForward/Reverse.</summary>
		[NonSerialized] public float constMaxSpeedForward;
		[NonSerialized] public float constMaxSpeedReverse;
		/// <summary>While working, the handbrake is held whatever the input says.</summary>
		public bool workingHandbrake = false;
		/// <summary>Cleared while the vehicle is paused.</summary>
		public bool isActive = true;

		/// <summary>Steering, -1 (left) to 1 (right), written by VehicleStandardInput.</summary>
		[Range(-1, 1)] public float steerInput = 0.0f;

		/// <summary>Speed along the vehicle's forward direction (m/s), from its rigidbody's velocity.</summary>
		public float speed
		{
			get
			{
				Rigidbody rb = GetComponent<Rigidbody>();
				return rb != null ? Vector3.Dot(rb.velocity, transform.forward) : 0.0f;
			}
		}

		void Awake()
		{
			constMaxSpeedForward = maxSpeedForward;
			constMaxSpeedReverse = maxSpeedReverse;
		}

		public void ChangeMask(bool working)
		{
		}

		/// <summary>The collider each wheel stands on, one entry per wheel; with no physics simulation no wheel touches anything, so every entry is null.</summary>
		public Collider[] GetWheelsContacts()
		{
			return new Collider[wheels.Length];
		}
	}
}
