using UnityEngine;

public class TestScript : MonoBehaviour
{

	// Use this for initialization
	void Start ()
	{
		// Adds TestScript2 at Start and calls TestCall, which does nothing.
		this.gameObject.AddComponent<TestScript2>().TestCall();
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}
