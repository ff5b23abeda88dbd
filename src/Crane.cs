/*
 * Runs a crane vehicle with two modes, driving and working, with the leg-unfold animation as the
 * bridge between them. ReceiveInput only stores control values. FixedUpdate applies them while the
 * crane is working and not paused: it scrubs the leg animations, pitches the boom, turns the tower
 * through the hinge spring, and changes the hook rope length and arm extension. A ChangeMode input
 * starts the switch, and ResetCraneState eases the joints back toward the rest values that Awake
 * captured. When the last leg animation ends, FixedUpdate finishes the switch by setting physics,
 * cameras and steering type. ResetJoints snaps everything back to rest at once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Crane : ConnectingVehicle {

	[Tooltip("Z za kierownicy")]
	[Header("Crane")]
	public CameraPoint drivingCam;
	[Tooltip("Z tower")]
	public CameraPoint workingCam;
	[Tooltip("Czesc ktora sie obraca")]
	public Rigidbody towerRigidbody;
	[Tooltip("Joint laczacy rigidbody pojazdu i towera")]
	public HingeJoint towerJoint;
	/// <summary>
	/// Cached from towerRigidbody in Awake. It serves as the pivot for boom distance, the hook's
	/// yaw target and the product's rotation.
	/// </summary>
	private Transform tower;
	[Tooltip("Ruszanie ramieniem gora-dol. Nie jest wymagane")]
	public ConfigurableJoint armJoint;
	public JointConnector connector;

	[Header("Dzialanie")]
	public CranesArm currentArm;
	public Rigidbody hooksRigidbody;
	[Tooltip("Joint laczacy hak z ramieniem")]
	public ConfigurableJoint craneHookJoint;
	
	[Tooltip("Gora dol")]
	[Header("Hak")]
	public float hookMovSpeed;
	/// <summary>
	/// The hook can only lengthen while the joint limit is below this value and only shorten while
	/// it is above hookMovLowerLimit, so the last step can overshoot either bound by one frame's
	/// increment.
	/// </summary>
	public float hookMovUpperLimit = 10f;
	public float hookMovLowerLimit = 0.75f;

	[Tooltip("Ramie gora dol")]
	public float hookYSpeed; 

	[Tooltip("Ramie gora dol")]
	[Header("Ramie")]
	public float armXSpeed; 
	[Tooltip("Wysuawnie ramienia")]
	public float armZSpeed;
	/// <summary>
	/// Passed to Mathf.Clamp as the minimum and armLowerLimit as the maximum, so armUpperLimit must
	/// be the smaller number.
	/// </summary>
	public float armUpperLimit;
	public float armLowerLimit;
	/// <summary>
	/// On the boom path this accumulates pitch and ResetJoints sets it back to 0. On the armJoint
	/// path ResetCraneState overwrites it with the angle of that frame's step.
	/// </summary>
	public float currentArmAngle;
	public CollisionDirections forwardDetection;

	[Tooltip("Sila nakladana na hak zeby tak sie nie majtal")]
	public float hookForceMult = 2.0f;
	public float hfm = 2.0f;
	
	[Tooltip("Tower Lewo Prawo")]
	public float chassisSpeed;

	[Header("Misc.")]
	public PullObject pullObj;
	public Transform boom;
	public string vehicleUiCategory = "Crane";
	public string workGUIName = "Work";
	public string driveGUIName = "Drive";

	[Tooltip("Animacja odgrywana przy przejsciu w trub pracy")]
	public Animator animator;
    public float legAnimSpeed = 0.5f;
    public float resetSpeed = 0.5f;
    /// <summary>
    /// Leg targets range from -0.3 to 1.3 while the played time is clamped to 0..1. Only a target
    /// past an end lets a phase count as finished; see FixedUpdate.
    /// </summary>
    private float maxLegAnimValue = 1.3f;
    private float minLegAnimValue = -0.3f;
	[Tooltip("Projektor haka")]
	public Projector proj;

	/// <summary>
	/// Rest values captured in Awake. ResetCraneState eases toward them and ResetJoints restores
	/// them directly.
	/// </summary>
	private SoftJointLimit startHookJoint;
	private Quaternion startArmJoint;
	private JointSpring startTowerJoint;
	[HideInInspector]
	public Vector3 hookPosition;
	private Quaternion armRotation;
	private Quaternion towerRotation;
	
	private Quaternion tmpRot;
	private RaycastHit rh;
	private Vector3 feedback;
	private float currentTowerRotation;
	private bool collision;

	/// <summary>
	/// Control values written by ReceiveInput and read every FixedUpdate. Each one holds until a
	/// new input for that name arrives.
	/// </summary>
	private float chasisRot = 0f;
	private float armXRot = 0f;
	private float armZMov = 0;
	private float hookMov = 0;
	private float hookYRot = 0;
	private float chasisFactor = 0;
	private float chasisRotationSpeed = 0;
	public float debugAnimationLimitFront;
	public float debugAnimationLimitBack;
	/// <summary>
	/// Becomes true only when the last leg animation has fully unfolded, and it gates the
	/// horizontal damping force on the hook.
	/// </summary>
	private bool preparedToWork;

	private static Dictionary<string, int> bds;

	/// <summary>
	/// One animator state played on several layers, one per phase. List order is the unfold order:
	/// entry i+1 follows entry i.
	/// </summary>
	[System.Serializable]
	public struct AnimationParams{
		public AnimationPhase[]  phases; 
		public string animationName;
	}

	[System.Serializable]
	public struct AnimationPhase{
		[HideInInspector]
		public float currentPercent;
		[HideInInspector]
		public float targetPercent;
		public int animationLayer;
	}

	[Header("Animacja rozkladania")]
	public AnimationParams[] animationsList;
	public BoxCollider[] legColliders;

	/// <summary>
	/// Order matters: tower must be assigned and the start values captured before ResetJoints runs,
	/// because ResetJoints reads all of them.
	/// </summary>
	void Awake() {
		_rigidbody = GetComponent<Rigidbody>();
		SetUp ();
		tower = towerRigidbody.transform;

		startHookJoint =  craneHookJoint.linearLimit;
		startTowerJoint = towerJoint.spring;
		if (armJoint != null) {
			armRotation = armJoint.transform.localRotation;
			startArmJoint = armJoint.targetRotation;
		} else if (boom != null) {
			startArmJoint = boom.localRotation;
			armRotation = boom.localRotation;
		}
		hookPosition = hooksRigidbody.transform.localPosition;
		towerRotation = tower.localRotation;

		// Stationary cranes never drive, so they begin in work mode.
		if (isStationary) {
			isWorking = true;
		}
		
		ResetJoints ();
		EnableLegColliders (false);
	}

	/// <summary>
	/// Resets again after base.Start, so whatever the base class does leaves the joints at rest.
	/// </summary>
	public override void Start () {
		base.Start ();
		ResetJoints ();
	}

	/// <summary>
	/// Only Active leads to work mode; None and every other state lead to drive mode.
	/// </summary>
	public override void ModeChanged(VehicleState currentMode){
		switch (currentMode) {
		case VehicleState.Active:
			PrepareToWork();
			break;
		case VehicleState.None:
			PrepareToDrive();
			break;
		default:
			PrepareToDrive();
			break;
		}
	}

	/// <summary>
	/// Routes a named input into a stored value or an immediate action. While paused, all input is
	/// ignored.
	/// </summary>
	protected override void ReceiveInput (string name, float value) {

		if (!isPaused) {
			switch (name) {
			case "ChasisRotation":
				// Chassis rotation and hook movement are stored with the sign inverted.
				chasisRot = -value;
				break;
			case "ArmXRotation":
				armXRot = value;
				break;
			case "ArmExtention":
                    armZMov = value;
                    break;
			case "CraneHookMovement":
				hookMov = -value;
				break;
			case "HookRotation":
				hookYRot = value;
				break;
				case "DetachTheHook":
					connector.DisconnectAll();
				break;
				// Drives animationsList[0], which needs at least two phases. A positive value
				// unfolds, a negative value folds, and zero freezes at the current percent.
				// Example: value 0.5 gives target 1.3*0.5=0.65, which is inside 0..1, so the phase
				// stops at 0.65 and never counts as finished.
				case "LegsFrontX":
				if (value > 0) {
						animationsList [0].phases [0].targetPercent = maxLegAnimValue * Mathf.Abs (value);
						animationsList [0].phases [1].targetPercent = maxLegAnimValue * Mathf.Abs (value);
				} else if (value < 0) {
						animationsList [0].phases [0].targetPercent = minLegAnimValue * Mathf.Abs (value);
						animationsList [0].phases [1].targetPercent = minLegAnimValue * Mathf.Abs (value);
				} else {
						animationsList [0].phases [0].targetPercent = animationsList [0].phases [0].currentPercent;
						animationsList [0].phases [1].targetPercent = animationsList [0].phases [1].currentPercent;
				}
				break;
			// Same as LegsFrontX but on animationsList[1], with the sign reversed: a negative
			// value unfolds.
			case "LegsFrontY":
				if (value < 0) {
						animationsList [1].phases [0].targetPercent = maxLegAnimValue * Mathf.Abs (value);
						animationsList [1].phases [1].targetPercent = maxLegAnimValue * Mathf.Abs (value);
				} else if (value > 0) {
						animationsList [1].phases [0].targetPercent = minLegAnimValue * Mathf.Abs (value);
						animationsList [1].phases [1].targetPercent = minLegAnimValue * Mathf.Abs (value);
				} else {
						animationsList [1].phases [0].targetPercent = animationsList [1].phases [0].currentPercent;
						animationsList [1].phases [1].targetPercent = animationsList [1].phases [1].currentPercent;
				}
				break;
			// A positive value asks for work mode and a negative value for drive mode. Zero, or a
			// request for the mode already active, does nothing.
			case "ChangeMode":
				if (isPaused || value == 0 || (value > 0 && isWorking) || (value < 0 && !isWorking)) {
					return;
				}
				if(!isStationary){
				// Blocks other input on a mobile crane until the fold finishes in FixedUpdate or
				// ResetLegs clears it.
				input.stopInput = true;
				}
				if (animator != null) {
					animator.SetBool("Prepare", true);
				}
				// The flip only picks the branch. isWorking is then forced true so that
				// FixedUpdate keeps running the leg animations; the real drop to false happens
				// when folding completes.
				isWorking = !isWorking;
				connector.DisconnectAll();
				if (isWorking) {
					PrepareToWork();
				} else {
					PrepareToDrive();
				}
				isWorking = true;//so while animation is running, steering can't be controled
				break;
			}
		}
	}

	/// <summary>
	/// Lowers the leg colliders, shows the hook projector, detaches the pull object and eases the
	/// joints to rest. The switch of camera and physics waits until unfolding finishes in
	/// FixedUpdate.
	/// </summary>
	public override void PrepareToWork() {
		EnableLegColliders (true);
		isWorking = true;
		proj.gameObject.SetActive(true);
		
		if(pullObj != null)
			pullObj.Detach();
		
		if (controller != null)
			controller.ChangeMask (true);
		
		GameController.getInstance ().cameraController.IsCameraPointLocked ();
		MGNotifications2.GetInstance ().SendNotification (MGNotifications2.NotificationTypes.CRANE_TO_WORKING_MODE, null, null);

		StartCoroutine("ResetCraneState", true);
	}

	/// <summary>
	/// Unlike PrepareToWork, this switches to the driving camera at once, returns the body to
	/// bodiesToStop, makes it non-kinematic and locks the work cameras. It always returns true.
	/// </summary>
	public override bool PrepareToDrive(){
		driverCam = drivingCam;
		
		if (!isStationary) {
			if(bodiesToStop != null)
				if (bodiesToStop.Contains (_rigidbody) == false) {
					bodiesToStop.Add (_rigidbody);
				}
			if (!isPaused) {
				//wlaczanie na miejscu, idk czemu inaczej crane is not leveling
				_rigidbody.isKinematic = false;
			}
		}

		if (pullObj != null)
			pullObj.Pull();

		if (controller != null)
			controller.ChangeMask (false);
		
		for (int i = 0; i < workCameras.Count; i++) {
			workCameras[i].isLocked = true;
		}
		
		GameController.getInstance ().cameraController.IsCameraPointLocked ();
		MGNotifications2.GetInstance().SendNotification(MGNotifications2.NotificationTypes.CRANE_TO_MOVING_MODE, null, null);
		StartCoroutine("ResetCraneState", false);
		return true;
	}

	protected override void StartVehicle() {
		if (isStationary) {
			isWorking = true;
		} else {
		MgEvents<MgEventString>.instance["VehicleUiCategory"].Run(vehicleUiCategory);
		}

		if (!isWorking) {
			// The literal 1 is an int, so this calls the overload that waits that many
			// end-of-frames rather than seconds.
			StartCoroutine(ResetJointsDelayed(1));
		}
	}

	IEnumerator ResetJointsDelayed(int framesToWait) {
		for (int i = 0; i < framesToWait; i++) {
			yield return new WaitForEndOfFrame();
		}
		ResetJoints ();
	}

	IEnumerator ResetJointsDelayed(float secondsToWait) {
		yield return new WaitForSeconds(secondsToWait);
		ResetJoints ();
	}

	/// <summary>
	/// Both cases fall through, so every mode change is allowed.
	/// </summary>
	public override bool CanChangeMode(VehicleState mod){
		switch (mod) {
		case VehicleState.CHANGED:
			break;
		case VehicleState.None:
			break;
		}
		return true;
	}
	
	/// <summary>
	/// The body is kinematic exactly while working; membership in bodiesToStop is the opposite.
	/// </summary>
	public void Raise() {
		if (!isStationary) {
			_rigidbody.isKinematic = isWorking;
			if (isWorking) {
				if (bodiesToStop != null)
					bodiesToStop.Remove (_rigidbody);
			} else if (bodiesToStop != null && bodiesToStop.Contains (_rigidbody) == false) {
				bodiesToStop.Add (_rigidbody);
			}
		}
	}

	/// <summary>
	/// Each frame steps the hook limit, the boom or arm joint, the telescopic arm and the tower
	/// spring toward rest, adding the movement into tmpSpeed. The loop ends once a frame adds
	/// nothing and the arm chain has no previous segment.
	/// </summary>
	IEnumerator ResetCraneState(bool working){
		float tmpSpeed = 1;
		float tmpDelta = 0;
		SoftJointLimit sjl;
		JointSpring js;
		while (tmpSpeed != 0 || currentArm.previous != null) {
			tmpSpeed = 0;

			// resetSpeed is applied twice here. Example: hookMovSpeed 2, dt 0.02, resetSpeed 0.5
			// gives a step of 2*0.02*0.25=0.01. The clamp floor is the start limit, so a limit
			// below start jumps up to it.
			tmpDelta = Mathf.Clamp (craneHookJoint.linearLimit.limit - hookMovSpeed * Time.deltaTime * resetSpeed * resetSpeed, startHookJoint.limit, 360);
			tmpSpeed += Mathf.Abs (tmpDelta - craneHookJoint.linearLimit.limit);
			sjl = craneHookJoint.linearLimit;
			sjl.limit = tmpDelta;
			craneHookJoint.linearLimit = sjl;

			if (armJoint) {
				// Rotates at most armXSpeed*dt*resetSpeed degrees per frame. The angle actually
				// moved counts as remaining motion.
				Quaternion tmpQuaterion = Quaternion.RotateTowards (armJoint.targetRotation, startArmJoint, armXSpeed * Time.deltaTime * resetSpeed);
				currentArmAngle = Quaternion.Angle (tmpQuaterion, armJoint.targetRotation);
				tmpSpeed += currentArmAngle;
				armJoint.targetRotation = tmpQuaterion;
			} else if (boom != null) {
				// Only lowers the boom while it is above armUpperLimit, moving the hook vertically
				// in step just as manual boom input does.
				if (currentArmAngle > armUpperLimit) {
					float angle = -1 * Time.deltaTime * armXSpeed * resetSpeed;
					currentArmAngle = Mathf.Clamp (currentArmAngle + angle, armUpperLimit, armLowerLimit);
					float dist = Vector3.Distance (forwardDetection.transform.position, tower.position);
					float tg = Mathf.Tan (angle) / 57.29578F;//odwrotnosc radiana, tg jest w radianach
					dist = tg * dist;
					if (dist < 0) {
						dist *= 1.2f;
					}
					hooksRigidbody.MovePosition(hooksRigidbody.transform.position + Vector3.up * dist);
					boom.Rotate (Vector3.right * -angle, Space.Self);

					tmpSpeed += angle;
				}
			}

			// A negative distance retracts. Move returns the segment that is current afterwards,
			// so currentArm can step back along the chain.
			currentArm = currentArm.Move (-armZSpeed * Time.deltaTime * resetSpeed);
			// Keeps the loop alive while not on the first segment or while the segment has not
			// reached its target.
			if (currentArm.previous != null || currentArm.transform.position != currentArm.target.position) {
				tmpSpeed += 1;
			}

			tmpDelta = 0;
			// Steps toward the start from whichever side. A target of exactly 0 leaves tmpDelta at
			// 0. Example: target 30, chassisSpeed 40, dt 0.02, resetSpeed 0.5 gives 29.6, clamped
			// to start..360.
			if (towerJoint.spring.targetPosition > 0) {
				tmpDelta = Mathf.Clamp (towerJoint.spring.targetPosition - chassisSpeed * Time.deltaTime * resetSpeed, startTowerJoint.targetPosition, 360);
			}
			if (towerJoint.spring.targetPosition < 0) {
				tmpDelta = Mathf.Clamp (towerJoint.spring.targetPosition + chassisSpeed * Time.deltaTime * resetSpeed, -360, startTowerJoint.targetPosition);
			}
			tmpSpeed += Mathf.Abs (tmpDelta - towerJoint.spring.targetPosition);
			js = towerJoint.spring;
			js.targetPosition = tmpDelta;
			currentTowerRotation = tmpDelta;
			towerJoint.spring = js;

			yield return new WaitForEndOfFrame();
		}
		// Only after a drive-mode reset has fully settled is the pull object reattached.
		if (!working && pullObj != null) {
			pullObj.Pull();
		}
	}

	//Hak sie buja jak sie pojazd rusza, przesuwanie w congigurable joint nie ma wielkiego sensu
	void FixedUpdate() {
		
		// Drive mode and pause skip every work control below and hide the projector.
		if (!isWorking || isPaused) {
			if (proj.enabled)
				proj.enabled = false;
			return;
		}

		// Each phase moves toward its target clamped to 0..1 at legAnimSpeed and is scrubbed with
		// animator.Play. A phase sitting at 1 with target above 1 counts +1, and one at 0 with
		// target below 0 counts -1. An entry finishes only when all its phases agree.
		if (animator != null) {
				int tmpCheckArrayIsFinished;
				for(int i = 0; i < animationsList.Length; i++){
					tmpCheckArrayIsFinished = 0;
					for(int k = 0; k < animationsList[i].phases.Length; k++){
					if (animationsList [i].phases [k].currentPercent != animationsList [i].phases [k].targetPercent) {
						if (animationsList [i].phases [k].currentPercent > animationsList [i].phases [k].targetPercent) {
							animationsList [i].phases [k].currentPercent = Mathf.Clamp (animationsList [i].phases [k].currentPercent - legAnimSpeed * Time.deltaTime, Mathf.Clamp01 (animationsList [i].phases [k].targetPercent), 1);
						}
						if (animationsList [i].phases [k].currentPercent < animationsList [i].phases [k].targetPercent) {
							animationsList [i].phases [k].currentPercent = Mathf.Clamp (animationsList [i].phases [k].currentPercent + legAnimSpeed * Time.deltaTime, 0,	Mathf.Clamp01 (animationsList [i].phases [k].targetPercent));
						}
						animator.Play(animationsList[i].animationName, animationsList[i].phases[k].animationLayer, animationsList[i].phases[k].currentPercent);
						if(animationsList [i].phases [k].currentPercent >= 1 && animationsList [i].phases [k].targetPercent > 1){
								tmpCheckArrayIsFinished++;
						}
						if(animationsList [i].phases [k].currentPercent <= 0 && animationsList [i].phases [k].targetPercent < 0){
								tmpCheckArrayIsFinished--;
						}
					}
					}
					// Example: two phases, both at 1 with target 1.3, give a count of 2, which
					// equals the phase count, so the entry has finished unfolding.
					if(Mathf.Abs(tmpCheckArrayIsFinished) == animationsList[i].phases.Length){
						if(tmpCheckArrayIsFinished > 0)
						{
							//sprawdza czy nie jest najdalsza animacja
							if(animationsList.Length > i + 1){
							// Hands steering to the next entry. Pinning targets to exactly 1 stops
							// the count, so this branch fires once.
							EventsManager.GetInstance().ChangeSteeringType("Crane", animationsList  [i + 1].animationName);
							for(int t = 0; t< animationsList[i].phases.Length; t++){
								animationsList[i].phases[t].targetPercent = 1f;
							}
							}
							else{
								// The last entry has unfolded: the crane becomes fully working,
								// with a kinematic body, the work camera, unlocked work cameras
								// and the pull object detached.
								EventsManager.GetInstance().ChangeSteeringType("Crane", workGUIName);
								for(int t = 0; t< animationsList[i].phases.Length; t++){
									animationsList[i].phases[t].targetPercent = 1f;
								}
								preparedToWork = true;
								animator.SetBool("Prepare", false);
						
								if (!isStationary) {
									if(bodiesToStop != null)
										bodiesToStop.Remove (_rigidbody);
									_rigidbody.isKinematic = true;
								}
						
								driverCam = workingCam;
								for (int k = 0; k < workCameras.Count; k++) {
									workCameras [k].isLocked = false;
								}
						
								GameController.getInstance ().cameraController.IsCameraPointLocked ();
								if (pullObj != null){
									pullObj.Detach(); 
								}
							}
						}
						else{
							// Folding: pinning targets to 0 stops the count from repeating.
							preparedToWork = false;
							//sprawdza czy nie jest najbliasza
							if(i > 0){
								if (!isStationary) {
									if(bodiesToStop != null && (!bodiesToStop.Contains (_rigidbody)))
										bodiesToStop.Add (_rigidbody);
									if (!isPaused) {
										//wlaczanie na miejscu, idk czemu inaczej crane is not leveling
										_rigidbody.isKinematic = false;
									}
								}
							EventsManager.GetInstance().ChangeSteeringType("Crane", animationsList  [i - 1].animationName);
								for(int t = 0; t< animationsList[i].phases.Length; t++){
									animationsList[i].phases[t].targetPercent = 0f;
								}
							}
							else{
								// The first entry has folded: full drive mode. The body becomes
								// physical again, the driving camera returns, work cameras lock,
								// the leg colliders retract and input is unblocked.
								EventsManager.GetInstance().ChangeSteeringType("Crane", driveGUIName);
								for(int t = 0; t< animationsList[i].phases.Length; t++){
									animationsList[i].phases[t].targetPercent = 0f;
								}
								if (!isStationary) {
									if(bodiesToStop != null && (!bodiesToStop.Contains (_rigidbody)))
										bodiesToStop.Add (_rigidbody);
									if (!isPaused) {
										//wlaczanie na miejscu, idk czemu inaczej crane is not leveling
										_rigidbody.isKinematic = false;
									}
								}
								isWorking = false;
								driverCam = drivingCam;
								for (int k = 0; k < workCameras.Count; k++) {
									workCameras [k].isLocked = true;
								}
								GameController.getInstance ().cameraController.IsCameraPointLocked ();
								EnableLegColliders(false); 

								if(pullObj != null && !pullObj.isConencted && !pullObj.isRunning){
									pullObj.Pull(); 
								}
							
								isWorking = false;
								animator.SetBool("Prepare", false);
								input.stopInput = false;
						}
						}
					}
				}
		}
		
		//boom
		if (boom != null) {
			// Positive input raises the angle toward armLowerLimit and negative input lowers it
			// toward armUpperLimit. A sweep of 0.5 along the boom's forward axis blocks motion,
			// except for hits on connected dragables, triggers or colliders tagged
			// IgnoreSweepTest.
			if (((currentArmAngle < armLowerLimit && armXRot > 0) || (currentArmAngle > armUpperLimit && armXRot < 0))) {
				collision = towerRigidbody.SweepTest(boom.transform.forward * armXRot,  out rh, 0.5f, QueryTriggerInteraction.Ignore);
				if (collision && connectedObjects.Count > 0) {
					DragableObject d = rh.collider.GetComponentInParent<DragableObject> ();
					if (d != null && connectedObjects.Contains (d))
						collision = false;
				}
				if (collision == false || (collision && (rh.collider.isTrigger || rh.collider.CompareTag ("IgnoreSweepTest")))) {
					float angle = armXRot * Time.deltaTime * armXSpeed;
					currentArmAngle = Mathf.Clamp (currentArmAngle + angle, armUpperLimit, armLowerLimit);
					
					// Moves the hook vertically along with the boom, scaled by the boom's reach
					// from the tower. Downward shifts are enlarged by 1.2.
					float dist = Vector3.Distance (forwardDetection.transform.position, tower.position);
					float tg = Mathf.Tan (angle) / 57.29578F;//odwrotnosc radiana, tg jest w radianach
					dist = tg * dist;
					if (dist < 0) {
						dist *= 1.2f;
					}
					hooksRigidbody.MovePosition(hooksRigidbody.transform.position + Vector3.up * dist);
					boom.Rotate (Vector3.right * -angle, Space.Self);
				}
			}
		}
		
		//proj
		proj.transform.rotation = Quaternion.Euler (90, 0, 0);
				
		// The projector comes back once nothing is hooked; SetUpConnection turns it off.
		if (connectedObjects.Count == 0) {
			if (!proj.enabled) {
				proj.enabled = true;
			}
		} 
		
		//crane tower
		if (chasisRot != 0) {
			float vel = chasisRot * chassisSpeed * Time.deltaTime;
			JointSpring js;
			Vector3 dir;
			// The sweep direction follows the rotation sign; a stationary crane takes its side
			// axis from the boom.
			if (isStationary) {
				dir = -boom.transform.right;
			} else {
				dir = -towerRigidbody.transform.right;
			}
			collision = towerRigidbody.SweepTest(dir * chasisRot,  out rh, 0.5f, QueryTriggerInteraction.Ignore);
			if (collision == false || (collision && (rh.collider.isTrigger || rh.collider.CompareTag ("IgnoreSweepTest")))) {
				js = towerJoint.spring;
				currentTowerRotation -= vel;
				
				// Keeps the angle in -180..180. Example: 185 becomes 185-360=-175.
				if (currentTowerRotation > 180 || currentTowerRotation < -180) {
					currentTowerRotation += 360 * -Mathf.Sign (currentTowerRotation);
				}
				
				js.targetPosition = currentTowerRotation;
				towerJoint.spring = js;
				
				if (preparedToWork) {
					// A horizontal pull toward the joint anchor, applied only when its squared
					// size exceeds 1. Example: multiplier 2 and offset 0.6 gives 1.2, which is
					// applied; offset 0.4 gives 0.8, which is skipped.
					Vector3 hookForce = (craneHookJoint.transform.position - hooksRigidbody.transform.position) * hookForceMult;
					hookForce.y = 0;
					if (hookForce.sqrMagnitude > 1) {
						hooksRigidbody.AddForce (hookForce, ForceMode.Force);
					}
				}
			}
		}
		else if(preparedToWork){//prostowanie ramion haka poniewaz nie ma wypychania kat jest zawsze 0 na obu osiach
			Vector3 hookForce = (craneHookJoint.transform.position - hooksRigidbody.transform.position) * hookForceMult;
			hookForce.y = 0;
			if (hookForce.sqrMagnitude > 1) {
				hooksRigidbody.AddForce (hookForce, ForceMode.Force);
			}
		}
		
		//Gora dol
		if (hookMov != 0) {
			// Wakes the hook so a sleeping body reacts to the new limit.
			hooksRigidbody.WakeUp();
			SoftJointLimit sjl = craneHookJoint.linearLimit;
			
			if ((hookMov > 0 && sjl.limit < hookMovUpperLimit) || (hookMov < 0 && sjl.limit > hookMovLowerLimit)) {
				sjl.limit += hookMovSpeed * Time.deltaTime * hookMov;	
				craneHookJoint.linearLimit = sjl;
			}
		}
		// If the hook hangs more than 5% past the limit, it is pulled toward the point straight
		// below the anchor. The Lerp factor is the excess. Example: limit 4 gives max 4.2, and
		// length 4.5 moves it 0.3 of the way; an excess of 1 or more snaps it there.
		float length = Vector3.Distance(hooksRigidbody.transform.position, craneHookJoint.transform.position);
		float maxLength = craneHookJoint.linearLimit.limit * 1.05f;
		
		if (length > maxLength){
			Vector3 tt = craneHookJoint.transform.position + Vector3.down * maxLength;
			hooksRigidbody.MovePosition(Vector3.Lerp(hooksRigidbody.transform.position, tt, length - maxLength));
		}
		//hak obrot		
		if(!isStationary) {
		// Turns the hook's rotation toward the tower's by at most 5 degrees per step.
		hooksRigidbody.MoveRotation(Quaternion.RotateTowards(hooksRigidbody.transform.rotation, tower.rotation, 5f));
		}

		//wysuwanie ramienia
		if (armZMov != 0) {
			// Extension stops when forwardDetection reports it cannot move; retraction is always
			// allowed.
			if(armZMov > 0 == false || forwardDetection.canMove){
				currentArm = currentArm.Move (armZMov * armZSpeed * Time.deltaTime);
			}
		}
	}

	public override void LoadVariables(Dictionary<string, string> variables) {
	}

	public override Dictionary<string, string> SaveVariables() {
		return base.SaveVariables ();
	}

	/// <summary>
	/// The product's offset is taken before the base move so it can be placed at the same offset
	/// afterwards.
	/// </summary>
	public override void MoveToPosition (Transform t){
		Vector3 offset = Vector3.zero;
		if (connector.curDragableProduct != null) {
			offset = connector.curDragableProduct.transform.position - transform.position;
		}
		base.MoveToPosition (t);
		ResetHookAndProduct (t, offset);
	}

	/// <summary>
	/// Makes the hook's current local position the one ResetJoints restores.
	/// </summary>
	public void UpdateHookResetPosition() {
		hookPosition = hooksRigidbody.transform.localPosition;
	}

	/// <summary>
	/// Restores everything at once, unlike ResetCraneState. The loop calls ResetPosition on each
	/// segment and steps to the previous one while it returns true.
	/// </summary>
	public override void ResetJoints() {
		hooksRigidbody.transform.localPosition = hookPosition;
		if (armJoint) {
			armJoint.targetRotation = startArmJoint;
			armJoint.transform.localRotation = armRotation;
		} else if (boom != null) {
			boom.localRotation = startArmJoint;
		}
		currentTowerRotation = currentArmAngle = 0;
		craneHookJoint.linearLimit = startHookJoint;
		while (currentArm.ResetPosition ()) {
			currentArm = currentArm.previous;
		}
		towerJoint.spring = startTowerJoint;
		tower.localRotation = towerRotation;
		if (connector.curDragableProduct != null) {
			ResetHookAndProduct(transform, connector.curDragableProduct.transform.position - transform.position);
		}
        StartCoroutine(ResetLegs(0));
	}
    	
    /// <summary>
    /// Forces every phase to the target, from the last entry to the first, waiting one frame per
    /// entry. It then unblocks input and, unless paused, sets drive steering.
    /// </summary>
    private IEnumerator ResetLegs(float target) {
        if (!isStationary) {
            if (bodiesToStop != null)
                if (!bodiesToStop.Contains(_rigidbody))
                    bodiesToStop.Add(_rigidbody);
            //wlaczanie na miejscu, idk czemu inaczej crane is not leveling
            if (!isPaused) {
            _rigidbody.isKinematic = false;
            }
            isWorking = false;
        }
        if (animator) {
            animator.SetBool("Prepare", false);
        }
        preparedToWork = false;
			for (int i = animationsList.Length - 1; i > -1; i--) {
				for (int k = animationsList [i].phases.Length - 1; k > -1; k--) {
				if (animationsList [i].phases [k].currentPercent != target){
					animationsList [i].phases [k].currentPercent = target;
	            	animationsList [i].phases [k].targetPercent = target;
                	animator.Play(animationsList[i].animationName, animationsList[i].phases[k].animationLayer, target);

						}
					}
					yield return new WaitForEndOfFrame();
				}
        if (input) {
            input.stopInput = false;
        }
		if(!isPaused)
        EventsManager.GetInstance().ChangeSteeringType("Crane", driveGUIName);
    }

	/// <summary>
	/// Records the ToConnect point in product-local space, teleports the product with physics off,
	/// and then moves ToConnect to the same local point. Rotate adds the tower's angles to the
	/// product's current rotation.
	/// </summary>
	private void ResetHookAndProduct(Transform t = null, Vector3 offset = default(Vector3)) {
		if (t == null)
			t = transform;
		if (connector.curDragableProduct != null) {
			Vector3 tmp = connector.curDragableProduct.transform.InverseTransformPoint (connector.curDragableProduct.ToConnect.position);
			connector.curDragableProduct.GetComponent<Rigidbody>().isKinematic = true;
			connector.curDragableProduct.transform.position = transform.position + offset;
			connector.curDragableProduct.transform.Rotate (tower.rotation.eulerAngles);
			connector.curDragableProduct.ToConnect.MovePosition (connector.curDragableProduct.transform.TransformPoint (tmp));
			connector.curDragableProduct.GetComponent<Rigidbody>().isKinematic = false;
		}
		if (pullObj != null) {
			pullObj.Pull();
		}
	}

    /// <summary>
    /// A connected pull object keeps the hook and the other body kinematic after unpausing. A crane
    /// in drive mode also gets its joints reset.
    /// </summary>
    protected override void OnUnpauseRigidbodies() {
		base.OnUnpauseRigidbodies();
        if (pullObj != null) {
            if (pullObj.isConencted) {
				hooksRigidbody.isKinematic = true; 
				pullObj.otherRigidbody.isKinematic = true;
			} else {
				hooksRigidbody.isKinematic = false;
				pullObj.otherRigidbody.isKinematic = false; 
			}
        }
		if(!isWorking)
        ResetJoints();
	}

    /// <summary>
    /// While a pull is running, both bodies stay physical through the pause.
    /// </summary>
    protected override void OnPauseRigidbodies() {
		base.OnPauseRigidbodies();
        if (pullObj != null && pullObj.isRunning) {
            hooksRigidbody.isKinematic = false;
            pullObj.otherRigidbody.isKinematic = false;
        }
	}

    /// <summary>
    /// Connections are refused in drive mode.
    /// </summary>
    public override bool SetUpConnection (DragableObject draObj) {
		if(isWorking){
		proj.enabled = false;
		return base.SetUpConnection(draObj);
		}
		return false;
	}

	public override void ResolveDisconnection (DragableObject draObj) {
		proj.enabled = true;
		base.ResolveDisconnection(draObj);
	}


	/// <summary>
	/// Goes through ChangeMode with -1, so the fold animation and all its rules apply.
	/// </summary>
	protected override void ChangeSteeringToDriveMode() {
		ReceiveInput ("ChangeMode", -1);
		if (!isStationary) {
		EventsManager.GetInstance ().ChangeSteeringType ("Crane", "Drive");
		}
	}

	/// <summary>
	/// The colliders are never disabled; only their centre z moves, to 0.3 when working and 1 when
	/// driving.
	/// </summary>
	private void EnableLegColliders(bool newState) {
		for (int i = 0; i < legColliders.Length; i++) {
			Vector3 center = legColliders[i].center;
			if (newState == false) {
				center.z = 1;
			} else {
				center.z = 0.3f;
			}
			legColliders[i].center = center;
		}
	}

	/// <summary>
	/// driverCam equal to drivingCam marks drive mode and selects which model to show or hide. The
	/// near clip plane is 0.2 only for the inside view in drive mode, and 0.4 otherwise.
	/// </summary>
	public override void SetWiesiekState(WiesiekState newStatus) {
		switch (newStatus) {
		case WiesiekState.Disabled:
			if (drivingCam == driverCam) {
				if (wiesiek != null)
					wiesiek.SetActive (false);
			} else {
				if (wiesiekCrane != null)
					wiesiekCrane.SetActive (false);
			}

			if (wiesiekInside != null) {
				SetModelLayer (wiesiekInside, "Invisible");
				handsVisible = false;
			}
			if (GameController.getInstance ().cameraController != null)
				GameController.getInstance ().cameraController.thisCam.nearClipPlane = 0.4f;

			break;
		case WiesiekState.Inside:
			if (drivingCam == driverCam) {
				if (wiesiek != null)
					wiesiek.SetActive (false);

				if (wiesiekInside != null) {
					SetModelLayer (wiesiekInside, "Default");
					handsVisible = true;
				}
				if (GameController.getInstance ().cameraController != null)
					GameController.getInstance ().cameraController.thisCam.nearClipPlane = 0.2f;
			} else {
				if (wiesiekCrane != null) {
					wiesiekCrane.SetActive (false);
				}
			}
			break;
		case WiesiekState.Outside:
			if (drivingCam == driverCam) {
				if (wiesiek != null)
					wiesiek.SetActive (true);
			} else {
				if (wiesiekCrane != null) {
					wiesiekCrane.SetActive (true);
				}
			}

			if (wiesiekInside != null) {
				SetModelLayer (wiesiekInside, "Invisible");
				handsVisible = false;
			}
			if (GameController.getInstance ().cameraController != null)
				GameController.getInstance ().cameraController.thisCam.nearClipPlane = 0.4f;
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Sets the layer on the root and on the object of each SkinnedMeshRenderer found below it.
	/// </summary>
	private void SetModelLayer(GameObject model, string layer) {
		if (model != null) {
			model.layer = LayerMask.NameToLayer (layer);
			for (int i = 0; i < model.GetComponentsInChildren<SkinnedMeshRenderer> ().Length; i++) {
				model.GetComponentsInChildren<SkinnedMeshRenderer> () [i].gameObject.layer = LayerMask.NameToLayer (layer);
			}
		}
	}

}
