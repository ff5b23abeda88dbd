/*
 * Switches a car between simulated and dormant as it enters or leaves a trigger tagged
 * AI_ActivatorFar. Entering enables the car controller, the AI (through SetActive) and the
 * GameObjects of the first four wheel colliders. Leaving disables all of them.
 */
using UnityEngine;
using UnityStandardAssets.Vehicles.Car;

public class RoadManagerAIActivator : MonoBehaviour
{
    private VehicleAIControlHigh AIConrolHigh;
    private UnityCarController controller;
    private Rigidbody carRigidbody;

    private void Awake()
    {
        AIConrolHigh = GetComponent<VehicleAIControlHigh>();
        carRigidbody = GetComponent<Rigidbody>();
        controller = GetComponent<UnityCarController>();
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("AI_ActivatorFar"))
        {

            controller.enabled = true;
            AIConrolHigh.SetActive(true);

            // Indices 0 to 3 need at least four entries in m_WheelColliders.
            for (int i = 0; i <= 3; i++)
            {
                controller.m_WheelColliders[i].gameObject.SetActive(true);
            }
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("AI_ActivatorFar"))
        {
            controller.enabled = false;
            // SetActive(false) also deactivates this GameObject, as shown in
            // VehicleAIControlHigh.SetActive.
            AIConrolHigh.SetActive(false);

            for (int i = 0; i <= 3; i++)
            {
                controller.m_WheelColliders[i].gameObject.SetActive(false);
            }
        }
    }
}
