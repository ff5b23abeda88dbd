/*
 * Turns a steering wheel model about its local Y or Z axis to follow the EVP VehicleController's
 * steerInput, either directly or through the smoothed steeringAnim value. The axis angle read in
 * Start is the rest angle, and currentAngle holds the offset from it; e.g. steerInput 0.5 with
 * maxSteeringAngle 270 turns the wheel 135 degrees.
 */
using UnityEngine;
using EVP;

public class SteeringWheelKZ: MonoBehaviour
{
	public bool rotateAroundY;
	public bool invertRotation;
	private int sign = 1;
	private Transform myTransform;
	public VehicleController carController;
	public float maxSteeringAngle = 270.0f;
	private float z;
	public float steeringAnimSpeed = 3.3f;
	public float steerAnimReleaseTime = 0.2f;
	public float currentAngle = 0.0f;

	public bool steerWithAnim;
	public float steeringAnim;

	// Use this for initialization
	void Start()
	{
		//doesn't need to be done per frame, do it once here.
		myTransform = transform;
		if (rotateAroundY)
		{
			z = myTransform.localEulerAngles.y;
		}
		else
		{
			z = myTransform.localEulerAngles.z;
		}

		if (invertRotation)
			sign = -1;
	}

	public void AnimSteer()
	{
		if (carController.steerInput < steeringAnim)
		{
			// Heading back toward center from the right uses the faster rate
			// 1/steerAnimReleaseTime (5 per second at 0.2); otherwise the rate is
			// 1/steeringAnimSpeed (about 0.3 per second at 3.3).
			float newValue = steeringAnim > 0 ? 1 / steerAnimReleaseTime : 1 / steeringAnimSpeed;
			if (carController.steerInput < 0 && steeringAnim > 0)//Kiedy przechodzi z prawego do lewego to ma być szybszy
			{
				// When crossing sides the rate grows, e.g. steerInput -1 with speed 3.3 multiplies
				// it by 1 + |3.3 - 1| = 3.3.
				newValue *= (1 + Mathf.Abs(Mathf.Abs(steeringAnimSpeed) - Mathf.Abs(carController.steerInput)));
			}
			steeringAnim -= newValue * Time.deltaTime;
			// Snapping to the input keeps the step from overshooting it.
			if (carController.steerInput > steeringAnim)
			{
				steeringAnim = carController.steerInput;
			}
		}
		else if (carController.steerInput > steeringAnim)
		{
			float newValue = steeringAnim < 0 ? 1 / steerAnimReleaseTime : 1 / steeringAnimSpeed;
			if (carController.steerInput > 0 && steeringAnim < 0)
			{
				newValue *= (1 + Mathf.Abs(Mathf.Abs(steeringAnimSpeed) - Mathf.Abs(carController.steerInput)));
			}
			steeringAnim += newValue * Time.deltaTime;
			if (carController.steerInput < steeringAnim)
			{
				steeringAnim = carController.steerInput;
			}
		}
	}

	// Update is called once per frame
	void Update()
	{
		if (carController)
		{
			// sign is rebuilt every frame, so toggling invertRotation at runtime takes effect.
			sign = 1;
			if (invertRotation)
				sign = -1;
			if (!steerWithAnim)
			{
				if (rotateAroundY)
				{
					myTransform.localEulerAngles = new Vector3(myTransform.localEulerAngles.x, z + sign * carController.steerInput * maxSteeringAngle, myTransform.localEulerAngles.z);
				}
				else
				{
					myTransform.localEulerAngles = new Vector3(myTransform.localEulerAngles.x, myTransform.localEulerAngles.y, z + sign * carController.steerInput * maxSteeringAngle);
				}
				currentAngle = sign * carController.steerInput * maxSteeringAngle;
			}
			else
			{
				AnimSteer();

				if (rotateAroundY)
				{
					myTransform.localEulerAngles = new Vector3(myTransform.localEulerAngles.x, z + sign * steeringAnim * maxSteeringAngle, myTransform.localEulerAngles.z);
				}
				else
				{
					myTransform.localEulerAngles = new Vector3(myTransform.localEulerAngles.x, myTransform.localEulerAngles.y, z + sign * steeringAnim * maxSteeringAngle);
				}
				currentAngle = sign * steeringAnim * maxSteeringAngle;
			}
		}
	}
}
