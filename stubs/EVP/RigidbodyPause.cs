// Stand-in for Edy's Vehicle Physics' RigidbodyPause, with the game's Pause(): stops the rigidbody where it is.
using UnityEngine;

namespace EVP
{
	public class RigidbodyPause : MonoBehaviour
	{
		public void Pause()
		{
			Rigidbody rb = GetComponent<Rigidbody>();
			if (rb != null)
				rb.velocity = Vector3.zero;
		}
	}
}
