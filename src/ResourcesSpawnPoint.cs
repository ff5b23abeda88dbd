/*
 * Tracks whether anything is inside this spawn point's trigger by counting enters against exits.
 */
using UnityEngine;

public class ResourcesSpawnPoint : MonoBehaviour {

	
	private int enterNumber;

	private bool isClear = true;

	public bool IsClear (){
		return isClear;
	}

	public void Spawn(GameObject go){
		// Marks the point taken at once, before the new object's trigger enter arrives.
		isClear = false;
		Instantiate (go, gameObject.transform.position, gameObject.transform.rotation);
	}



	public void OnTriggerEnter(Collider col)
	{
		enterNumber++;
		isClear = false;
	}
	public void OnTriggerExit(Collider col)
	{
		enterNumber--;
		if (enterNumber == 0) {
			isClear = true;
		}
	}


}
