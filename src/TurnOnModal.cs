using UnityEngine;

public class TurnOnModal : MonoBehaviour {

    public KeyCode kc;
    public GameObject obj;

	// Update is called once per frame
	void Update () {
        if (Input.GetKeyDown(kc)) {
            // Each press of kc toggles obj between active and inactive.
            obj.SetActive(!obj.activeSelf);
        }
    }

    
}
