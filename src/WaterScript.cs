using UnityEngine;

public class WaterScript : MonoBehaviour
{
	private Material mat;
	float time = 0;
	// Use this for initialization
	void Start ()
	{
		// Uses material slot 1, so the renderer needs at least two materials.
		mat = GetComponent<Renderer>().materials[1];
	}
	
	// Update is called once per frame
	void Update ()
	{	
		time += Time.deltaTime / 10f;
		// time grows by 0.1 per second, so the offset swings ±0.1 over about 63 seconds.
		mat.SetTextureOffset ("_DetailAlbedoMap", new Vector2 (Mathf.Sin (time) / 10, 0));
	}
}
