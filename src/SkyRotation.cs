// The game's sky turner: spins the sky object slowly about the vertical axis.
using UnityEngine;

public class SkyRotation : MonoBehaviour
{
	/// <summary>
	/// Degrees per second.
	/// </summary>
	public float speed = 1f;

	void Update()
	{
		transform.Rotate(0f, speed * Time.deltaTime, 0f);
	}
}
