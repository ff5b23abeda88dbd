/*
 * On Awake, sets the GraphicsQualityChanged preference to 1 if it is unset and system memory is at
 * most 550 MB, then calls CheckQuality.
 */
using UnityEngine;

public class CameraSettings : MonoBehaviour
{
	void Awake()
	{
		if(!PlayerPrefs.HasKey ("GraphicsQualityChanged") && SystemInfo.systemMemorySize <= 550)
		{
			PlayerPrefs.SetInt ("GraphicsQualityChanged", 1);
		}

		CheckQuality ();
	}

	void OnEnable ()
	{
	
	}
	
	void OnDisable ()
	{
	
	}

	void CheckQuality()
	{

	}
}
