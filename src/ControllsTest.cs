using UnityEngine;

public class ControllsTest : MonoBehaviour
{
    private int playerId = 0;

	// Use this for initialization
	void Start ()
	{
        MGInputManager.GetInstance().SetCategory("VehicleDumper");
	}
	
	// Update is called once per frame
	void Update ()
	{
        // A full axis moves 10 units per second: Steer along x, Accelerate along y.
        transform.position = new Vector3(transform.position.x + Time.deltaTime * 10f * MGInputManager.GetInstance().GetAxis("Steer"), transform.position.y + Time.deltaTime * 10f * MGInputManager.GetInstance().GetAxis("Accelerate"), transform.position.z);
	}
}
