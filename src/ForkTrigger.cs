/*
 * Decides, for each DragableObject touching the fork trigger, whether to snap it onto the fork,
 * push it or let it go. Enter and exit keep a per-object count of solid colliders and note when
 * the trigger is inside a CargoContainer. On each physics step, a product that is close enough and
 * far enough onto the forks locks the tool camera. While Forklift.CurrentAngle is below
 * mSnapAngle, that product is made kinematic and parented to the trigger, and a higher angle
 * releases it. Inside a container, reversing pushes unsnapped products instead.
 */
using UnityEngine;
using System.Collections.Generic;

public class ForkTrigger : MonoBehaviour
{
	private float mMaxForce;
	private float mUnloadForce;
	private bool mIsInsideContainer;

	public Forklift parentForklift;
	public float maxForceDistance = 1;
    public float maxAcceleration = 2;
	public float unloadAcceleration = 8;
	public bool notifcation = true;
	
	public Collider[] forkColliders;
	public int defaultColliderLayer;
	public int transportColliderLayer;

    public Dictionary<DragableObject , int> ObjectsInTrigger;
	private List<DragableObject> products;
	private List<DragableObject> snappedProducts;
	public Collider triggerCol;

	public Transform newColliderParent;
	private int currentObjCounter;
	
	private bool mIsSnapped;
	private float mSnapAngle;

	void Start()
	{
		ObjectsInTrigger = new Dictionary<DragableObject, int> ();
		products = new List<DragableObject> ();
		snappedProducts =new List<DragableObject> ();
		triggerCol = GetComponentInChildren<Collider> ();
	}

	void OnTriggerEnter (Collider other)
	{
		if (!mIsSnapped) 
		{
			DragableObject dragObj = other.GetComponentInParent<DragableObject> ();
			if (dragObj != null) 
			{
				if (other.isTrigger != true) 
				{

					// Each non-trigger collider of an object adds one to its count, so an object
					// with several colliders stays tracked until the last of them leaves.
					if (ObjectsInTrigger.ContainsKey (dragObj)) 
					{
						ObjectsInTrigger [dragObj]++;
						return;
					} 
					else 
					{
						ObjectsInTrigger.Add (dragObj, 1);
						if (!products.Contains (dragObj)) 
						{
							products.Add (dragObj);
						}
					}
				}
				// Reached for the first solid collider of a new object and for any trigger
				// collider of a DragableObject; repeat solid colliders return early above.
				dragObj._rigidbody.isKinematic = false;
				dragObj._rigidbody.interpolation = RigidbodyInterpolation.Interpolate;

				mIsSnapped = false;
				AdjustLayers ();
				dragObj.transform.SetParent (null);

				// Forces are mass times acceleration: a 500 kg product with maxAcceleration 2 and
				// unloadAcceleration 8 gives 1000 and 4000.
				mMaxForce = dragObj._rigidbody.mass * maxAcceleration;
				mUnloadForce = dragObj._rigidbody.mass * unloadAcceleration;
				if(notifcation)
				{
					notifcation=false;
				}
				mIsInsideContainer = false;

			} 
			else 
			{
				CargoContainer container = other.GetComponent<CargoContainer> ();
				if (container != null) 
				{
					mIsInsideContainer = true;
				}
			}
		}
	}

	void OnTriggerExit (Collider other)
	{
		DragableObject dragObj = other.GetComponentInParent<DragableObject> ();
		if (dragObj != null && ObjectsInTrigger.ContainsKey(dragObj)) 
		{
			if (other.isTrigger != true && ObjectsInTrigger.ContainsKey(dragObj)) 
			{
				ObjectsInTrigger [dragObj]--;
				if (ObjectsInTrigger [dragObj] <= 0) 
				{
					ObjectsInTrigger.Remove (dragObj);
					products.Remove (dragObj);
					if(ObjectsInTrigger.Count==0)
					{
						parentForklift.SetToolCameraLocked (false);
					}
					if(!notifcation)
					{
						notifcation=true;
					}
				}
			}
		} 
		else 
		{
			CargoContainer container = other.GetComponent<CargoContainer> ();
			if (container != null) 
			{
				mIsInsideContainer = false;
			}
		}

	}
	private void FixedUpdate()
	{
		for (int dc=0; dc<products.Count;dc++) 
		{
			if (products[dc] != null)
				if (Vector3.Distance (products[dc].transform.position, transform.position) < maxForceDistance) 
				{
					if (!mIsInsideContainer) 
					{
						Vector3 dir = transform.position - products [dc].transform.position;
                        // dir runs from product to trigger, so the test passes while the product's
                        // centre lies less than half its smaller packing size behind the trigger
                        // along the fork's forward. With packing sizes 1.2 and 0.8 that margin is
                        // 0.4.
                        if (Vector2.Dot (dir.xz (), transform.forward.xz ()) < 0.5f * Mathf.Min (products [dc].GetPackingSizeX (), products [dc].GetPackingSizeY ())) 
						{

							parentForklift.SetToolCameraLocked (true);
                            if (!snappedProducts.Contains (products [dc]) && parentForklift.CurrentAngle < mSnapAngle) 
							{
								mIsSnapped = true;
								snappedProducts.Add (products [dc]);
								AdjustLayers ();
								products [dc].ChangeColliderParent (newColliderParent);
								products [dc]._rigidbody.isKinematic = true;
								products [dc]._rigidbody.interpolation = RigidbodyInterpolation.None;
								products [dc].transform.SetParent (transform);
                                parentForklift._rigidbody.centerOfMass = parentForklift.transform.InverseTransformPoint(parentForklift.controller.centerOfMass.position);
                            }
						}
						else
						{
							parentForklift.SetToolCameraLocked (false);
						}
					} 
					else if (!snappedProducts.Contains (products [dc])) 
					{
						Vector3 velocity = parentForklift._rigidbody.velocity;
						float speedSq = velocity.sqrMagnitude;
						// 0.04 is a squared speed of 0.2, and a negative dot means the forklift is
						// moving backwards.
						if (speedSq> 0.04f&& Vector3.Dot (velocity, parentForklift.transform.forward) < 0) 
						{
							// need to limit speed very close to zero as it was overthrusting and going the wrong way
							if (speedSq < 1.5f) 
							{
								// Slow speeds are rescaled before use: speedSq 0.2 becomes 0.6, is
								// clamped to 0.75, and the velocity is normalised and then scaled
								// to length 0.75. The force then points opposite to the forklift's
								// motion.
								speedSq = Mathf.Clamp (speedSq * 3.0f, 0.75f, 1.5f);
								velocity.Normalize ();
								velocity *= speedSq;
							}
							products [dc]._rigidbody.AddForce (-velocity * mUnloadForce *2);
						}
					}
					// Raising the arm past mSnapAngle undoes a snap, returning the product to the
					// physics engine and restoring the centre of mass and layers.
					if (snappedProducts.Contains (products [dc]) && parentForklift.CurrentAngle > mSnapAngle) 
					{
						mIsSnapped = false;
						snappedProducts.Remove (products [dc]);
						products [dc].ResetColliderParent ();
						products [dc]._rigidbody.isKinematic = false;
						products [dc]._rigidbody.interpolation = RigidbodyInterpolation.Interpolate;
                        parentForklift._rigidbody.centerOfMass = parentForklift.transform.InverseTransformPoint(parentForklift.controller.centerOfMass.position);
                        AdjustLayers ();
						products [dc].transform.SetParent (null);
					}
				}
		}

	}

	private void AdjustLayers ()
	{
		// While snapped, every fork collider moves to the transport layer; otherwise they all move
		// to the default layer.
		int layer = mIsSnapped ? transportColliderLayer : defaultColliderLayer;

		for (int i = 0; i < forkColliders.Length; i++)
			forkColliders [i].gameObject.layer = layer;
			
	}
}
