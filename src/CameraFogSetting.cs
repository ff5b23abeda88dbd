using UnityEngine;

[RequireComponent(typeof(Camera))]
public class CameraFogSetting: MonoBehaviour
{
	
	[SerializeField]
	private bool enableFog = true;
	
	private bool previousFogState;
	
	/// <summary>
	/// Fog is switched for this camera only. The global setting is saved before rendering and
	/// restored after, so other cameras keep their own.
	/// </summary>
	void OnPreRender()
	{
		previousFogState = RenderSettings.fog; //let's store the current global fog setting before enabling/disabling the camera fog
		RenderSettings.fog = enableFog;
	}
	
	void OnPostRender()
	{
		RenderSettings.fog = previousFogState; //restore the global fog to what it used to be before exiting
	}
}
