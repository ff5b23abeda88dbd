/*
 * Gives five named layers their own culling distances on the main camera, each base range scaled
 * by a multiplier picked from qualityMultipliers by the graphics quality setting. SettingsChanged
 * runs at Start and on settings-change events while enabled, but the distances are written only in
 * Start.
 */
using UnityEngine;

public class CameraCulling : MonoBehaviour
{
	public bool hasChanges = false;
	public float multi = 1f;
	public float[] qualityMultipliers = new float[]{0.7f, 1f, 1.1f};
	public float verySmallObjectsRange = 10f;
	public float smallObjectsRange = 25f;
	public float mediumObjectsRange = 60f;
	public float bigObjectsRange = 90f;
	public float treeRange = 200f;
	// Use this for initialization
	void Start ()
	{
		SettingsChanged ();
		// One slot per Unity layer (32); slots left at 0 fall back to the camera's far clip plane.
		var dists = new float[32];
		dists[LayerMask.NameToLayer("VerySmallObjects")] = verySmallObjectsRange * multi;
		dists[LayerMask.NameToLayer("SmallObjects")] = smallObjectsRange * multi;
		dists[LayerMask.NameToLayer("MediumObjects")] = mediumObjectsRange * multi;
		dists[LayerMask.NameToLayer("BigObjects")] = bigObjectsRange * multi;
		dists[LayerMask.NameToLayer("Tree")] = treeRange * multi;
		Camera.main.layerCullDistances = dists;
		hasChanges = false;
	}

	void OnEnable ()
	{
		GameSettings.OnGameSettingsChanged += SettingsChanged;
	}

	void OnDisable ()
	{
		GameSettings.OnGameSettingsChanged -= SettingsChanged;

	}

	void SettingsChanged ()
	{
		if(GameSettings.GetInstance () != null)
		{
			int quality = GameSettings.GetInstance().GetGraphicsQuality ();
			// Clamped to 0–2 for the default three entries; e.g. quality 1 gives multiplier 1, so
			// smallObjectsRange stays 25.
			multi = qualityMultipliers[Mathf.Clamp (quality, 0, 2)];
			hasChanges = true;
		}
	}
}
