/*
 * Carries products on a flatbed while its ramp is closed. A physical collision sets isInCollision.
 * The next trigger contact with a Product-layer object then freezes that object's rigidbody and
 * parents it to the trailer. If no listed object has the same name, the object is also nudged up
 * 0.05 and listed. PrepareToUnLoadCargo opens the ramp, unparents and unfreezes every listed
 * object and clears the list, and LoadCargo only closes the ramp again.
 */
using UnityEngine;
using System.Collections.Generic;

public class FlatbedTrailer2 : MonoBehaviour {
	
	public bool open=false;
	public bool isInCollision;
	List<GameObject> cargo=new List<GameObject>();
	public SemiTractor tirScript;
	public TrailerConector conector;
	
	public void Awake()
	{
		cargo.Clear();
	}
	
	public void Update () 
	{
	}
	
	public void BlockCargo()
	{
	}
	void OnTriggerStay(Collider other) 
	{
		if(LayerMask.LayerToName(other.gameObject.layer) =="Product"&&isInCollision)
		{
			if(open==false)
			{
				if(other.transform.GetComponent<Rigidbody>()!=null)
				{
					other.transform.GetComponent<Rigidbody>().isKinematic = true;
				}
				if(CheckCargo(other.gameObject))
				{
					other.transform.position=new Vector3(other.transform.position.x,other.transform.position.y+0.05f,other.transform.position.z);
					cargo.Add(other.gameObject);

				}
				other.transform.parent=this.transform;
				// Clearing the flag takes one trigger contact per collision, until
				// OnCollisionEnter sets the flag again.
				isInCollision=false;
			} 
		}
	}
	public bool CheckCargo(GameObject other)
	{
		foreach (GameObject go in cargo) 
		{
			if(go.name==other.name)
			{
				return false;
			}
		}
		return true;
	}
	public bool PrepareToUnLoadCargo()
	{
		open=true;

		foreach (GameObject go in cargo) 
		{
			if(go)
			{
				go.transform.parent=null;

				if(go.GetComponent<Rigidbody>()!=null)
				{
					go.GetComponent<Rigidbody>().isKinematic=false;
				}
			}

		}
		cargo.Clear();

		return true;
	}
	
	public bool LoadCargo()
	{
		open = false;
		return true;
	}
	
	void OnTriggerExit(Collider other) 
	{
		if(LayerMask.LayerToName(other.gameObject.layer) =="Product"&&!isInCollision)
		{
		
		}
	}

	void OnCollisionEnter(Collision other) 
	{		
		isInCollision=true;
	}


	void OnCollisionExit(Collision other) 
	{		
		isInCollision=false;
	}
	
}
