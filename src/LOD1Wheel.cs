using UnityEngine;

public class LOD1Wheel : MonoBehaviour {

	public Transform LOD0_Wheel;
	public Renderer rend;
	// Use this for initialization
	void Awake () {
		rend = GetComponent<Renderer>();
	}

	// Update is called once per frame
	void Update () 
	{
		// Copies the LOD0 wheel's pose only while this renderer is visible.
		if (rend.isVisible) 
		{	
			transform.position = LOD0_Wheel.position;
			transform.rotation = LOD0_Wheel.rotation;
		}
	}
}
