/*
 * Toggles a set of platform objects and plays an Open or Close animation. The toggle comes from a
 * "Platforms" entry with a positive value on the SteeringEvent channel, or from the A key. It
 * subscribes in OnEnable and unsubscribes in OnDisable.
 */
using UnityEngine;

public class HidePlatform : MonoBehaviour {

    public Animator panelsAnimator;
    public Animation anim;
    public GameObject[] platforms;
    bool isOpen;
    MgEventStringFloat steeringInstance;

    void OnEnable()
    {
        anim = GetComponentInChildren<Animation>();
        if (MgEventSystem.instance != null)
        {
            steeringInstance = MgEvents<MgEventStringFloat>.instance["SteeringEvent"];
            steeringInstance += ReceiveInput;
        }
    }

    void Update()
    {
        if(Input.GetKeyDown(KeyCode.A))
        {
            ReceiveInput("Platforms", 1);
        }
    }

    void OnDisable()
    {
        if(steeringInstance != null)
        {
            steeringInstance -= ReceiveInput;
        }
    }

    void ReceiveInput(string name, float value)
    {
        if(name == "Platforms")
        {
            if(value > 0)
            {
                // Platforms take the state from before the flip: starting with isOpen false, they
                // are deactivated, isOpen becomes true and "Open" plays.
                foreach(GameObject g in platforms)
                {
                    g.SetActive(isOpen);
                }
                isOpen = !isOpen;
                anim.Play(isOpen ? "Open" : "Close", PlayMode.StopAll);
            }
        }
    }
}
