/*
 * While a collider that has a WheelCollider is inside this trigger, it is moved to the
 * ignoreGround layer; when it leaves, it goes back to defaultLayer.
 */
using UnityEngine;

public class DisableWheels : MonoBehaviour {
	public string ignoreGround;
	public string defaultLayer;


	void OnTriggerEnter(Collider col)
	{
		if (col.GetComponent<WheelCollider>() != null)
			col.gameObject.layer = LayerMask.NameToLayer(ignoreGround);	
	}
	void OnTriggerExit(Collider col)
	{
		if (col.GetComponent<WheelCollider>() != null)
		col.gameObject.layer = LayerMask.NameToLayer(defaultLayer);
	}
}
