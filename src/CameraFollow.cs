/*
 * Drives a chase camera for target in LateUpdate, with three modes: it copies the target's pose
 * (isStatic), trails behind it with smoothed yaw, height, distance and field of view, or stays put
 * while 3D mode lets drag input orbit it. Building-layer raycasts shape both modes. A short ray
 * behind the camera can freeze it near a wall, and a coroutine every half second gives a building
 * in front of the camera the transparent shader, restoring it once the view clears.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
public class CameraFollow : MonoBehaviour
{	
	public GameObject frontArrow;
	public float _xSpeed = 1f;
	public float _ySpeed = 1f;
	public bool isIn3D = false;
	public bool isStatic = false;
	public bool invertX;
	public bool invertY;
	private float _x;
	private float _y;
	public float distance = 10.0f;
	
	public float height = 5.0f;
	
	private float heightDamping = 1.0f;
	
	Vector3 _distanceVector ;
	int layerMask;

	
	//For Changing Camera Orientation
	
	private bool isMoving = true;
	
	public Shader transparent;
	private Shader oldShader;
	private Renderer oldRenderer;
	
	public Transform target;
	private Transform targetTrailer;
	private Camera currentCam;
	public int orientation = 0;
	public int oldOrientation = 0;
	
	public float dragDeltaX;
	public float dragDeltaY;
	public float lastDragDeltaY;
	
	private float timer = 0;
	private float moveRotationAngel;
	
	void Start()
	{
		// Every raycast in this class tests only the Building layer.
		layerMask = 1 << LayerMask.NameToLayer("Building");
		currentCam = GetComponent<Camera> ();
	}
	
	public void OnRestart()
	{
		isIn3D = false;
	}

	void OnDrawGizmos()
	{
	}
	
	void OnPress(bool isPressed)
	{
	}

	/// <summary>
	/// Ignored outside 3D mode; the delta is scaled by speed and frame time, then x becomes yaw and
	/// y becomes pitch in Rotate.
	/// </summary>
	void OnDrag(Vector2 delta)
	{
		if(isIn3D)
		{
			float y  = delta.y * _ySpeed * Time.deltaTime;
			y = invertX ? y : y*-1;

			float x  = delta.x * _xSpeed * Time.deltaTime;
			x = invertY ? x : x*-1;

			_x = x;
			_y = y;

			Rotate(_x, _y);
		}
	}
	
	/// <summary>
	/// Applies the extra rotation on top of the current one, places the camera at _distanceVector
	/// rotated from the target, then limits pitch to 1–25 degrees.
	/// </summary>
	public void Rotate(float x, float y)
	{
		Quaternion rotation = transform.rotation * Quaternion.Euler(y, x, 0);

		Vector3 position = rotation * _distanceVector + target.position;
		
		float xValue = 0;
		xValue = rotation.eulerAngles.x;
		// eulerAngles.x runs 0–360, so tilting past level reads e.g. 355 and is set to 1, while 40
		// becomes 25.
		if(rotation.eulerAngles.x < 1 || rotation.eulerAngles.x > 150)
		{
			xValue = 1;
		}
		else if(rotation.eulerAngles.x > 25)
		{
			xValue = 25;
		}
		rotation.eulerAngles = new Vector3 (xValue, rotation.eulerAngles.y, 0);
		transform.rotation = rotation;
		transform.position = position;
	}

	/// <summary>
	/// Must run before dragging: _distanceVector starts at zero, which would put the camera on the
	/// target; with distance 10 it becomes (0,0,-10).
	/// </summary>
	public void Set3D()
	{
		isIn3D = true;
		_distanceVector = new Vector3(0.0f, 0.0f, -distance);
	}

	public void Unset3D()
	{
		isIn3D = false;
	}
	
	void OnEnable()
	{
		StartCoroutine ("CheckColliders");
	}

	void OnDisable()
	{
		StopCoroutine ("CheckColliders");
	}

	public void Init (GameObject v)
	{
		target = v.transform;
	}

	/// <summary>
	/// Keeps at most one building renderer on the transparent shader, holding its original shader
	/// in oldShader for restoring.
	/// </summary>
	IEnumerator CheckColliders()
	{
		while(true)
		{		
			RaycastHit hit;

			yield return new WaitForSeconds(0.5f);

			Vector3 loc = transform.InverseTransformPoint(target.position);
			loc = loc.normalized;

			loc = transform.TransformPoint(loc);

			// A 4-unit ray along the view direction; the hit object, its parent or its
			// grandparent, whichever has a Renderer first, is made transparent.
			if(Physics.Raycast(transform.position, transform.forward, out hit, 4, layerMask))
		    {
				GameObject go = hit.collider.gameObject;
				Renderer goRend = go.GetComponent<Renderer> ();
				if(goRend != null)
				{
					if(oldRenderer == null && oldShader == null)
					{
						oldShader = goRend.material.shader;
						goRend.material.shader = transparent;
						oldRenderer = goRend;
					}
					else if(oldRenderer.gameObject != goRend.gameObject)
					{
						// A different building was hit, so the earlier one gets its shader back
						// before this one turns transparent.
						oldRenderer.material.shader = oldShader;
						oldShader = null;
						oldRenderer = null;
						oldShader = goRend.material.shader;
						goRend.material.shader = transparent;
						oldRenderer = goRend;
					}
				}
				else if(go.transform.parent != null)
				{
					goRend = go.transform.parent.GetComponent<Renderer> ();
					if(goRend != null)
					{
						if(oldRenderer == null && oldShader == null)
						{
							oldShader = goRend.material.shader;
							goRend.material.shader = transparent;
							oldRenderer = goRend;
						}
						else if(oldRenderer.gameObject != goRend.gameObject)
						{
							oldRenderer.material.shader = oldShader;
							oldShader = null;
							oldRenderer = null;
							oldShader = goRend.material.shader;
							goRend.material.shader = transparent;
							oldRenderer = goRend;
						}					
					}
					else if(go.transform.parent.parent != null)
					{
						goRend = go.transform.parent.parent.GetComponent<Renderer> ();
						if(goRend != null)
						{
							if(oldRenderer == null && oldShader == null)
							{
								oldShader = goRend.material.shader;
								goRend.material.shader = transparent;
								oldRenderer = goRend;
							}
							else if(oldRenderer.gameObject != goRend.gameObject)
							{
								oldRenderer.material.shader = oldShader;
								oldShader = null;
								oldRenderer = null;
								oldShader = goRend.material.shader;
								goRend.material.shader = transparent;
								oldRenderer = goRend;
							}					
						}					
					}
				}
			}
			else if(oldRenderer != null)
			{
				// Nothing blocks the view any more, so the last transparent building is restored.
				oldRenderer.material.shader = oldShader;
				oldShader = null;
				oldRenderer = null;
			}
		}
	}
	/// <summary>
	/// Set while the rear ray hits a building near the target. The camera then stops moving until
	/// the ray hits again with the target more than distance+1 away.
	/// </summary>
	bool cameraBlocked = false;
	
	/// <summary>
	/// Zero until SetFOVFix runs, and while zero distance is not lerped.
	/// </summary>
	float wantedDistance = 0;
	float oldHeight, oldDistance;
	Vector3 rayDirection = Vector3.zero;
	float wantedFOV = 60;
	bool FOVChange;

	void LateUpdate()
	{
		if (!target)
			return;
		
		if(isIn3D)
		{
			return;
		}

		if(isStatic)
		{
			transform.position = target.position;
			transform.rotation = target.rotation;
			
			cameraBlocked = false;
			rayDirection = Vector3.zero;
		}
		else // Fallow the Car
		{	
			
			Quaternion rotation;
			float wantedHeight, currentHeight;
			float currentRotationAngle = transform.eulerAngles.y;
			currentHeight = transform.position.y;
			
			float wantedRotationAngle;
			float fovValue = currentCam.fieldOfView;
			// A lerp by frame time closes that share of the gap each frame; e.g. at 50 fps, FOV 60
			// heading for 100 moves 0.8 degrees.
			fovValue = Mathf.Lerp(fovValue, wantedFOV, Time.deltaTime);

			currentCam.fieldOfView = fovValue;

			// Calculate the Default (NORMAL)
			wantedRotationAngle = target.eulerAngles.y;
			wantedHeight = target.position.y + height;
			currentRotationAngle = transform.eulerAngles.y;
			currentHeight = Mathf.Lerp(currentHeight, wantedHeight, heightDamping * Time.deltaTime);
			
			if(wantedDistance != 0 )
			{
				distance = Mathf.Lerp(distance, wantedDistance, Time.deltaTime);
			}
	
			// Yaw eases toward the target's heading, and the camera is placed distance units
			// behind along it; e.g. yaw 0 and distance 10 give target.z − 10.
			rotation = Quaternion.Euler(0, Mathf.LerpAngle(currentRotationAngle, wantedRotationAngle, Time.deltaTime), 0);
			
			// A horizontal backward ray, or the direction stored when the camera became blocked,
			// so the same wall is checked again.
			Vector3 rayDir = -transform.forward;
			rayDir.y = 0;

			if(rayDirection != Vector3.zero)
			{
				rayDir = rayDirection;
			}

			if (Physics.Raycast (transform.position, rayDir , 0.2f, layerMask)) {
						if (Vector3.Distance (transform.position, target.position) > distance+1) {
								transform.position = new Vector3 (target.position.x - (rotation * Vector3.forward * distance).x, currentHeight, target.position.z - (rotation * Vector3.forward * distance).z);
								cameraBlocked = false;
								rayDirection = Vector3.zero;
						} else {
								cameraBlocked = true;
								rayDirection = rayDir;
						}
			} else { 
				if(!cameraBlocked)
				{
					 transform.position = new Vector3(target.position.x - (rotation*Vector3.forward*distance).x, currentHeight, target.position.z - (rotation*Vector3.forward*distance).z);
				}
			}
			
			transform.LookAt(target);
		}
	}
	
	/// <summary>
	/// Widens the view to 100 and pulls in to distance 3 and height 2, saving the old values. Pair
	/// each call with UnsetFOVFix, since a second call first would save the lowered height.
	/// </summary>
	public void SetFOVFix()
	{
		wantedFOV = 100;
		oldDistance = distance;
		wantedDistance = 3;

		oldHeight = height;
		height = 2;
	}

	public void UnsetFOVFix()
	{
		wantedFOV = 60;
		wantedDistance = oldDistance;
		height = oldHeight;
	}

	/// <summary>
	/// Records the new orientation and the current yaw, and leaves 3D mode so LateUpdate resumes
	/// following.
	/// </summary>
	public void changeOrientation(int orient)
	{
		orientation = orient;
		moveRotationAngel = transform.eulerAngles.y;
		isMoving = true;
		Unset3D ();
	}
}
