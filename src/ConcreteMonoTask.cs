using UnityEngine;

/// <summary>
/// Both callbacks are empty, so this component does nothing each frame.
/// </summary>
public class ConcreteMonoTask : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
