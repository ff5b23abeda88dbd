/*
 * Holds no state; its only member is an empty constructor.
 */
using UnityEngine;
using UnityEngine.Networking;

using RayFire;

public class NetworkAsset
{
	public NetworkAsset()
	{
		
	}
}
