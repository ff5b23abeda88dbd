/*
 * Empty behaviour: its Start and Update methods do nothing.
 */
using UnityEngine;

public class MapTrackingButton : MonoBehaviour
{
	private void Start()
	{
	}

	private void Update()
	{
	}
}
