/*
 * On key release, shows either the open or the closed image for the flatbed's cargo panels,
 * matching the container's current state. It only swaps while the vehicle is slower than
 * maxOpenSpeed, so while moving the previous image stays.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


public class UIFlatbedButton : MonoBehaviour {
    public string eventName;
    public string keyName;
    public Button button;

    public Image open;
    public Image closed;
    Flatbed fb;
    public bool isPositive = true;
    public float maxOpenSpeed = 1;

    public void Start()
    {
    }

    public void KeyDown()
    {
    }
    public void KeyUp()
    {
        if (fb == null)
        {
            // The loop does not break, so the last Flatbed in the list is the one kept. After that
            // it is cached and not searched for again.
            for (int i = 0; i < GameController.getInstance().vehiclesList.Count; i++)
            {
                if (GameController.getInstance().vehiclesList[i] is Flatbed)
                {
                    fb = (GameController.getInstance().vehiclesList[i] as Flatbed);
                }
            }
        }
        // At or above maxOpenSpeed neither branch runs and the images keep their previous state.
        if (fb.cargoContainer.isOpen && fb._rigidbody.velocity.magnitude< maxOpenSpeed)
        {
            open.gameObject.SetActive(true);
            closed.gameObject.SetActive(false);
            button.targetGraphic = open;

        }
         if(fb.cargoContainer.isOpen == false && fb._rigidbody.velocity.magnitude < maxOpenSpeed)
        {
            open.gameObject.SetActive(false);
            closed.gameObject.SetActive(true);
            button.targetGraphic = closed;
        }

    }
}
