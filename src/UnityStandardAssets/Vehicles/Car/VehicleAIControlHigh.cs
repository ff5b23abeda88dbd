/*
 * Drives one AI traffic car along the navigation points and Bezier routes provided by
 * MGRoadManager. SetActive registers the car with AiControlManager, which then calls AiControl
 * (CheckPhysics, then CheckWaypoints), AdjustSteeringValues and, near the player, SteerPhysics.
 * The car's own FixedUpdate runs SteerTransforms on every step. Results pass through shared
 * fields: CheckWaypoints sets the target pos, and AdjustSteeringValues turns it into steer (−1..1)
 * and a speed fraction (0..1) after obstacle raycasts, crossing yielding, a player
 * collision-course test and traffic-light checks. Near the player the rigidbody is dynamic and
 * driven through UnityCarController. Farther away it is kinematic and moved directly toward pos.
 */
using UnityEngine;

namespace UnityStandardAssets.Vehicles.Car
{
    [RequireComponent (typeof (UnityCarController))]
    public class VehicleAIControlHigh : MonoBehaviour
    {

        /// <summary>
        /// Distance within which the current target counts as reached. CheckWaypoints allows 1.5
        /// times this when the target is already behind the car.
        /// </summary>
        public float checkpointMaxDistance = 1f;
        public float breakDistance  = 2f;
        public float slowDownDistance = 5f;

        /// <summary>
        /// Lets SetActive return early when the requested state is already set.
        /// </summary>
        bool mIsActive = false;

        public bool IsActive
        {
            get { return mIsActive; }
        }


        public float collisionDetectionDistance = 5;
        public GameObject colliderHolder;
        public bool fHit;
        public bool lHit;
        public bool rHit;
        public bool cHit;
        public RaycastHit frontHit;
        public RaycastHit leftHit;
        public RaycastHit rightHit;
        public RaycastHit crossHit;

        /// <summary>
        /// steer is −1..1 and is derived from the target's local x offset. speed is a fraction of
        /// MaxSpeed that later code lowers toward 0.
        /// </summary>
        public float steer;
        public float speed;
        public float targetAngle;

        public float checkPointDistance;
        public bool onRevers;
        private float lastCheckPointDistance;
        public float yPosition;
        private UnityCarController m_Car;
        private MGRoadManager.NavigationPoint firstPoint;

        private MGRoadManager.NavigationPoint point;
        private MGRoadManager.NavigationPoint lastPoint;

        Vector3 midlePoint = Vector3.zero;
        Vector3 target = Vector3.zero;

        Rigidbody _rigidbody;

        /// <summary>
        /// Distance to the player's rigidbody below which the car is simulated with physics.
        /// AdjustSteeringValues uses twice this value as the range of its collision-course test.
        /// </summary>
        public float physicsActivationDistance = 10f;

        /// <summary>
        /// Index into the Bezier points of the route from lastPoint to point.
        /// </summary>
        private int currentIndex;

        private float lastSteer;
        /// <summary>
        /// Shared by every car. AiControlManager uses it to throttle steering updates for cars out
        /// of player range.
        /// </summary>
        public static int checkInterval = 4;
        private AudioSource audioSource;
        private float volumeStartLevel;

        /// <summary>
        /// SteerTransforms turns about a radius between these two values: 8 when steer is 0,
        /// shrinking linearly to 3 when |steer| is 1.
        /// </summary>
        private float mMinTurnRadius = 3f;
        private float mMaxTurnRadius = 8f;

        /// <summary>
        /// Written by CheckPhysics. Selects physics driving (SteerPhysics) or kinematic movement
        /// (SteerTransforms).
        /// </summary>
        public bool inPlayerRange = false;
        private float lowestEngiePitch = 1f;
        private float highestEngiePitch = 2f;

        private float pitchDiff = 0f;
        public bool skipFrame = false;
        private Vector3 targetTurnVector =  Vector3.zero;

        public Vector3 targetPoint;
        public bool isGoingBack;
        public Vector3 pos;

        public bool isLightRed;

        Vector3 startingPosition;
        Quaternion startingRotation;

        /// <summary>
        /// Local-space origins for the obstacle rays: the front centre and the left and right front
        /// corners.
        /// </summary>
        public Vector3 frontRaycastPoint = new Vector3(0f, 0.3f, 1.6f);
        public Vector3 leftRaycastPoint = new Vector3(-1.2f, 0.3f, 0.8f);
        public Vector3 rightRaycastPoint = new Vector3(1.2f, 0.3f, 0.8f);

        public LayerMask collisionDetectionMask;
        public LayerMask occlusionDetectionMask;



        Transform busTrans;
        Vector3 posDif;
        Vector2 localPointPos;

        private MGRoadManager.NavigationRoute mgNext;


        private MGRoadManager.NavigationPoint tmp;
        public MGRoadManager.MGRoadCrossing mCurrentCrossing;
        public bool isWaiting;

        float mCrossingCenterRadius;
        Vector3 localTarget;
        float targetSteer;
        float distFromCenter;
        Vehicle mSelectedVeh = null;
        Rigidbody busRig;

        /// <summary>
        /// Incremented by AiControlManager on each visit and compared with checkInterval.
        /// </summary>
        public int checkSteering = 0;

        Vector3 targetPos;
        Vector3 lookDir;

        /// <summary>
        /// Actual travel speed in units per second, eased toward speed × MaxSpeed by
        /// SteerTransforms.
        /// </summary>
        public float mCurrentSpeed;

        void Start()
    	{

    		// _rigidbody is only assigned in SetActive, so this applies only if SetActive ran
    		// before Start.
    		if (_rigidbody != null)
    		{
    			_rigidbody.maxDepenetrationVelocity = 2f;
    		}

            // A random start staggers cars so their throttled steering updates fall on different
            // visits.
            checkSteering = Random.Range(0, checkInterval);
    	}

    	void OnDisable()
    	{
    		// When SetActive(false) has already cleared mIsActive and then disables the object,
    		// this call hits the early-return guard and does nothing.
    		SetActive(false);
    	}

    	public void SetActive(bool activate)
    	{
            // Without a road manager there is no way to find points, so the state is left
            // unchanged.
            if(mIsActive == activate || MGRoadManager.GetInstance() == null){
                return;   
            }

            // Components are cached on first use. If there is no car controller, the call does
            // nothing at all.
            if(m_Car == null){
                m_Car = GetComponent<UnityCarController>();
                if(m_Car == null){
                    return;
                }

                _rigidbody = GetComponent<Rigidbody>();
                audioSource = GetComponent<AudioSource>();
                if (audioSource != null)
                {
                    volumeStartLevel = audioSource.volume;
                    pitchDiff = highestEngiePitch - lowestEngiePitch;
                    audioSource.enabled = false;
                }
                targetTurnVector =  Vector3.zero;

            }

            if(activate){

                // Activation starts from the nearest navigation point. If none is found, the call
                // returns before registering the car or setting mIsActive.
                point = MGRoadManager.GetInstance().GetNearestPoint(transform, null, false, true);
                currentIndex = 0;

                if(point == null){
                    SetActive(false);
                    return;
                }

                if (m_Car.m_WheelColliders != null && m_Car.m_WheelColliders.Length > 0)
                {
                    for (int i = 0; i < m_Car.m_WheelColliders.Length; i++)
                    {
                        if (m_Car.m_WheelColliders[i] != null)
                        {
                            m_Car.m_WheelColliders[i].enabled = true;
                        }
                    }
                }


                if (_rigidbody == null)
                {
                    _rigidbody = GetComponent<Rigidbody>();
                }
                // Clearing motion makes a reused car start from rest.
                if (_rigidbody != null)
                {
                    _rigidbody.isKinematic = false;
                    _rigidbody.velocity = Vector3.zero;
                    _rigidbody.angularDrag = 0f;
                    _rigidbody.angularVelocity = Vector3.zero;
                }
                // Registration is what makes AiControlManager start calling AiControl and the
                // steering methods for this car.
                if(AiControlManager.GetInstance() != null){
                    AiControlManager.GetInstance().LogVehicleAi(this);
                }
                mIsActive = true;
            }else{


                // Leaving the crossing's vehicle list stops other cars from yielding to this one.
                if(mCurrentCrossing != null){
                    mCurrentCrossing.RemoveVehicle(this);
                    mCurrentCrossing = null;
                }
                point = null;
                lastPoint = null;
                currentIndex = 0;
    			

                if (_rigidbody == null)
                {
                    _rigidbody = GetComponent<Rigidbody>();
                }
                if (_rigidbody != null)
                {
                    _rigidbody.isKinematic = true;
                }


                if (m_Car.m_WheelColliders != null && m_Car.m_WheelColliders.Length > 0)
                {
                    for (int i = 0; i < m_Car.m_WheelColliders.Length; i++)
                    {
                        if (m_Car.m_WheelColliders[i] != null)
                        {
                            m_Car.m_WheelColliders[i].enabled = false;
                        }
                    }
                }
                if(AiControlManager.GetInstance() != null){
                    AiControlManager.GetInstance().LogOutVehicleAi(this);
                }
                mIsActive = false;
            }

            // The object's active state follows the flag, so a deactivated car stops receiving
            // FixedUpdate.
            gameObject.SetActive(activate);
        }

    	void CheckPhysics()
    	{

            // With no camera or player vehicle, inPlayerRange keeps its previous value.
            if (Camera.main == null || GameController.getInstance().currentVehicle == null){
                return;
            }

            // The player's rigidbody lookup is cached per vehicle, and a child rigidbody is used
            // when the root has none.
            if(GameController.getInstance().currentVehicle != mSelectedVeh){
                busRig = GameController.getInstance().currentVehicle.GetComponent<Rigidbody>();
                if(busRig == null){
                    busRig = GameController.getInstance().currentVehicle.GetComponentInChildren<Rigidbody>();
                }

                mSelectedVeh = GameController.getInstance().currentVehicle;
            }


            busTrans = busRig.transform;
            posDif = transform.position - busTrans.position;
            // Range is measured on the 2D vector that VectorUtils.xz returns from the offset to
            // the player.
            localPointPos = VectorUtils.xz(posDif);

            if (localPointPos.magnitude < physicsActivationDistance)
            {
                inPlayerRange = true;
            }
            else
            {
                inPlayerRange = false;
            }


            // Physics is switched only on a change of range. On entering range the car gets 0.75 ×
            // MaxSpeed × speed along its heading, so MaxSpeed 20 at speed 1 gives 15 and keeps its
            // pace.
            if(_rigidbody.isKinematic && inPlayerRange){

                _rigidbody.isKinematic = false;

                for (int i = 0; i < m_Car.m_WheelColliders.Length; i++)
                {
                    m_Car.m_WheelColliders[i].enabled = true;
                }

                _rigidbody.velocity = 0.75f * transform.forward * Mathf.Lerp(0f, m_Car.MaxSpeed, speed);
            }
            else if (!_rigidbody.isKinematic && !inPlayerRange)
            {
                // Out of range the body becomes kinematic and SteerTransforms moves it instead.
                _rigidbody.isKinematic = true;

                for (int i = 0; i < m_Car.m_WheelColliders.Length; i++)
                {
                    m_Car.m_WheelColliders[i].enabled = false;
                }

            }
    	}

    	void CheckWaypoints()
    	{

            pos = Vector3.zero;


            // With no point the car is deactivated and handed to MGAIPoolManager.SetItem.
            if (point == null)
            {
                SetActive(false);
                MGAIPoolManager.GetInstance().SetItem(gameObject);
                return;
            }

            // Without a previous point the target is the point itself. Otherwise it is a Bezier
            // point on the route from lastPoint whose end equals point.position.
            if (lastPoint == null || lastPoint.next == null )
            {
                pos = point.position;
            }
            else
            {

                MGRoadManager.NavigationRoute nextPoint = null;

                // If several routes end at that position, the last one wins.
                for (int i = 0; i < lastPoint.next.Count; i++)
                {
                    if (lastPoint.next[i].to == point.position)
                    {
                        nextPoint = lastPoint.next[i];
                    }
                }

                // Here no route connects the two points. The car is deactivated but not handed to
                // the pool in this branch.
                if (nextPoint == null)
                {
                    SetActive(false);
                    return;
                }


                pos = nextPoint.to;

                // An index past the end of the curve falls back to the route's end point.
                if(nextPoint.bezier.points.Length > currentIndex) {
                    pos = nextPoint.bezier.points[currentIndex];
                }


                nextPoint = null;
            }


            checkPointDistance = Vector3.Distance(transform.position, pos);


    		// Reached means within the limit, or within 1.5 times it when the target is more than
    		// 90° off the heading. For example, with a limit of 1, a passed target still counts at
    		// 1.4.
    		if (checkPointDistance < checkpointMaxDistance || (checkPointDistance < checkpointMaxDistance * 1.5f && Vector3.Angle(transform.forward, (pos - transform.position)) > 90))
    		{




                if (lastPoint != null)
                {   mgNext = null;

                    for (int i = 0; i < lastPoint.next.Count; i++)
                    {
                        if (lastPoint.next[i].to == point.position)
                        {
                            mgNext = lastPoint.next[i];
                        }
                    }

                    // On the last Bezier point the car moves to the next navigation point if the
                    // light is green, or otherwise if the point is an OUT node. In any other case
                    // it keeps this target and waits.
                    if (mgNext.bezier.points.Length <= currentIndex + 1)
                    {
                        if (point.lightColor == MGNode.RoadLightColor.GREEN)
                        {

                            tmp = null;

                            if (point.isCrossing)
                            {
                                tmp = MGRoadManager.GetInstance().GetNextCrossingPoint(point, transform, false); ;
                            }
                            else
                            {
                                tmp = MGRoadManager.GetInstance().GetNextStreetPoint(point, false); ;
                            }

                            // No next point means the road ends, so the car goes back to the pool.
                            if (tmp == null)
                            {
                                SetActive(false);
                                MGAIPoolManager.GetInstance().SetItem(gameObject);
                            }
                            else
                            {

                                lastPoint = point;
                                point = tmp;
                                currentIndex = 0;
                            }

                        }
                        else if (point.navigationType == MGNode.MGNodeConnections.NodeType.OUT)
                        {

                            tmp = null;

                            if (point.isCrossing)
                            {
                                tmp = MGRoadManager.GetInstance().GetNextCrossingPoint(point, transform, false); ;
                            }
                            else
                            {
                                tmp = MGRoadManager.GetInstance().GetNextStreetPoint(point, false); ;
                            }

                            if (tmp == null)
                            {
                                SetActive(false);
                                MGAIPoolManager.GetInstance().SetItem(gameObject);
                            }
                            else
                            {

                                lastPoint = point;
                                point = tmp;
                                currentIndex = 0;
                            }
                        }
                    }
                    else
                    {

    					// Mid-curve the index skips 2 points when slow or in a crossing, and 6
    					// otherwise. With 10 points, going from index 6 to 12 falls back to the
    					// route end.
    					if(speed <= 0.5f || point.isCrossing){
                            currentIndex += 2;
    					}else{
    						currentIndex += 6;
    					}
                    }
                }
                else
                {

                    // With no previous point the car advances only on green. A null result leaves
                    // point null, so the next call deactivates and pools the car.
                    if (point.lightColor == MGNode.RoadLightColor.GREEN)
                    {

                        tmp = null;

                        if (point.isCrossing)
                        {
                            tmp = MGRoadManager.GetInstance().GetNextCrossingPoint(point, transform, false); ;
                        }
                        else
                        {
                            tmp = MGRoadManager.GetInstance().GetNextStreetPoint(point, false); ;
                        }

                        lastPoint = point;
                        point = tmp;
                        currentIndex = 0;
                    }
                }

    		}

    	}

        public void AiControl() {
            // AiControlManager reads inPlayerRange right after this call, so CheckPhysics must
            // refresh it here.
            CheckPhysics();

            CheckWaypoints();
        }

        public void AdjustSteeringValues()
    	{
            if (point == null)
            {
                point = MGRoadManager.GetInstance().GetNearestPoint(transform, null, false, true);
                if (point == null)
                {
                    return;
                }
            }

            // Ray length scales with the car's x scale. Lerp clamps mCurrentSpeed to 0..1 here, so
            // with scale 1 the length is 5 at standstill and MaxSpeed from 1 unit per second
            // upward.
            collisionDetectionDistance = transform.localScale.x * Mathf.Lerp(5f, m_Car.MaxSpeed, mCurrentSpeed);

            // Speed starts at full and each following check can only lower it.
            speed = 1;
            isWaiting = false;

            target = pos;

            targetTurnVector = transform.InverseTransformPoint(target);

    		// This is the local x offset divided by distance. A target 1 unit right and 1 ahead
    		// gives 0.707, and a negative value is to the left.
    		targetAngle = targetTurnVector.x/targetTurnVector.magnitude;

            steer = targetAngle;

            lastCheckPointDistance = Vector3.Distance(transform.position, point.position);


            Vector3 worldFrontPoint = transform.TransformPoint(frontRaycastPoint);

            // mod maps steer −1..1 to +30..−30 degrees (steer 0 gives 0, steer 1 gives −30), and
            // the front ray is rotated by it.
            float mod = -Mathf.Lerp(-30, 30, 0.5f * (steer + 1f));
            Ray ray = new Ray(worldFrontPoint, VectorUtils.to3D(VectorUtils.Rotate(VectorUtils.xz(transform.forward), mod), 0));


            // A front hit stops the car, and because every later block requires speed > 0, it also
            // skips the side checks.
            if(Physics.Raycast(ray, out frontHit, collisionDetectionDistance, collisionDetectionMask, QueryTriggerInteraction.Ignore)){
                fHit = true;
                speed = 0;
            }else{
                fHit = false;
            }

            // The side ray at 30 + mod caps speed at 0.5, and at 0 if the hit is nearer than half
            // the range. With no hit while steering left, a ray of 0.3 times the range from the
            // left corner at 50 + mod can stop the car.
            if(speed > 0){

                ray.direction = VectorUtils.to3D(VectorUtils.Rotate(VectorUtils.xz(transform.forward), 30 + mod), 0);

                if(Physics.Raycast(ray, out leftHit, collisionDetectionDistance, collisionDetectionMask, QueryTriggerInteraction.Ignore)){
                    lHit = true;
                    speed = Mathf.Min(0.5f, speed);
                    if(leftHit.distance < 0.5f * collisionDetectionDistance){
                        speed = 0;
                    }
                }else if(steer < -0.02f){

                    Vector3 leftWorldPoint = transform.TransformPoint(leftRaycastPoint);
                    ray = new Ray(leftWorldPoint, VectorUtils.to3D(VectorUtils.Rotate(VectorUtils.xz(transform.forward), 50 + mod), 0));

                    if(steer < 0 && Physics.Raycast(ray, out leftHit, 0.3f * collisionDetectionDistance, collisionDetectionMask, QueryTriggerInteraction.Ignore)){
                        lHit = true;
                        speed = 0;
                    }else{
                        lHit = false;
                    }
                }
            }


            // Mirror of the left check, using −30 + mod and the right corner.
            if(speed > 0){
                ray = new Ray(worldFrontPoint, VectorUtils.to3D(VectorUtils.Rotate(VectorUtils.xz(transform.forward), -30 + mod), 0));

                if(Physics.Raycast(ray, out rightHit, collisionDetectionDistance, collisionDetectionMask, QueryTriggerInteraction.Ignore)){
                    rHit = true;
                    speed = Mathf.Min(0.5f, speed);
                    if(rightHit.distance < 0.5f * collisionDetectionDistance){
                        speed = 0;
                    }
                }else if(steer > 0.02f){

                    Vector3 rightWorldPoint = transform.TransformPoint(rightRaycastPoint);
                    ray = new Ray(rightWorldPoint, VectorUtils.to3D(VectorUtils.Rotate(VectorUtils.xz(transform.forward), -50 + mod), 0));

                    if(steer > 0 && Physics.Raycast(ray, out rightHit, 0.3f * collisionDetectionDistance, collisionDetectionMask, QueryTriggerInteraction.Ignore)){
                        rHit = true;
                        speed = 0;
                    }else{
                        rHit = false;
                    }
                    rHit = false;
                }
            }

            if(speed > 0){

                // The crossing is looked up again only once the car is outside its current one.
                // The car leaves the old crossing's list when it moves to another crossing or onto
                // a plain road.
                if(mCurrentCrossing == null || !mCurrentCrossing.Contains(transform.position)){

                    MGRoadManager.MGRoadCrossing crossing = MGRoadManager.GetInstance().LogVehicleToCrossing(this);
                    if(crossing != null){
                        if(mCurrentCrossing != crossing){

                            if(mCurrentCrossing != null){
                                mCurrentCrossing.RemoveVehicle(this);
                            }

                            mCurrentCrossing = crossing;
                        }
                    }else{
                        if(mCurrentCrossing != null){        
                            isWaiting = false;               
                            mCurrentCrossing.RemoveVehicle(this);
                            mCurrentCrossing = null;
                        }
                    }
                }


                if(mCurrentCrossing != null){
                    if(mCurrentCrossing.centralNode != null){

                        // Crossing speed runs from 1 down to 0.5 as |targetSteer| grows.
                        // targetSteer here still holds the value from the previous call, since it
                        // is recomputed below.
                        speed = 0.5f + 0.5f * (1f - Mathf.Abs(targetSteer));
                        if(mgNext!= null){

                            Vector3 crossingCenter = mCurrentCrossing.centralNode.transform.position;
                            mCrossingCenterRadius = mCurrentCrossing.Size * 0.33f;
                            
                            localTarget = transform.InverseTransformPoint(mgNext.to);
                            // Negative targetSteer means the route end is to the left. Below −0.5
                            // counts as a sharp left, and right turns (0.1 and above) skip
                            // yielding.
                            targetSteer = localTarget.x/localTarget.magnitude;
                            distFromCenter = Vector3.Distance(transform.position, crossingCenter);

                            // Yielding applies only while approaching the centre from outside the
                            // inner zone. For example, Size 30 gives a radius of 9.9 and an inner
                            // zone of 4.95.
                            if(distFromCenter > mCrossingCenterRadius * 0.5f && Vector3.Dot(crossingCenter - transform.position, transform.forward) > 0){
                                // A left-turning car waits for the player's rigidbody while it is
                                // inside the inner zone and ahead.
                                if(busRig != null && Vector3.Distance(busRig.position, crossingCenter) < mCrossingCenterRadius * 0.5f && Vector3.Dot(transform.forward, busRig.position - transform.position) > 0 && targetSteer < 0){
                                    speed = 0;
                                    isWaiting = true;
                                }else {

                                    // A sharp left yields to cars in the inner zone that are not
                                    // turning right. It also yields to oncoming, moving cars
                                    // heading for the centre that go straight, or that turn left
                                    // while within one radius on our left side.
                                    if(targetSteer < -0.5f){
                                        for(int i = 0; i < mCurrentCrossing.Vehicles.Count; i++){

                                            VehicleAIControlHigh ai = mCurrentCrossing.Vehicles[i];
                                            float front = Vector3.Dot(ai.transform.position - transform.position, transform.forward);
                                            float right = Vector3.Dot(ai.transform.position - transform.position, transform.right);

                                            if(ai.distFromCenter < mCrossingCenterRadius * 0.5f && ai.targetSteer < 0.2f){
                                                //wait till it crosses, ignoring distance
                                                speed = 0;
                                                isWaiting = true;
                                                break;
                                            }else if(front > 0 && Vector3.Dot(transform.position - ai.transform.position, ai.transform.forward) > 0  && Vector3.Dot(crossingCenter - ai.transform.position, ai.transform.forward) > 0 && ai.speed > 0){
                                                //if in front

                                                if(ai.targetSteer < -0.5f){
                                                    if(right > -mCrossingCenterRadius ){ // is closer to us than to the center of the crossing
                                                        //wait till it crosses, ignoring distance
                                                        speed = 0;
                                                        isWaiting = true;
                                                        break;
                                                    }
                                                }else if(ai.targetSteer < 0.5f){
                                                    speed = 0;
                                                    isWaiting = true;
                                                    break;
                                                }
                                            }
                                        }
                                    }else if(targetSteer < 0.1f){
                                        // Going straight or bearing slightly left yields to cars
                                        // in the inner zone, and to oncoming cars more than 2
                                        // units to our right.
                                        for(int i = 0; i < mCurrentCrossing.Vehicles.Count; i++){

                                            VehicleAIControlHigh ai = mCurrentCrossing.Vehicles[i];
                                            float front = Vector3.Dot(ai.transform.position - transform.position, transform.forward);
                                            float right = Vector3.Dot(ai.transform.position - transform.position, transform.right);

                                            if(ai.distFromCenter < mCrossingCenterRadius * 0.5f && ai.targetSteer < 0.2f){
                                                //wait till it crosses, ignoring distance
                                                speed = 0;
                                                isWaiting = true;
                                                break;
                                            }else if(front > 0 && Vector3.Dot(transform.position - ai.transform.position, ai.transform.forward) > 0  && Vector3.Dot(crossingCenter - ai.transform.position, ai.transform.forward) > 0 && ai.speed > 0){
                                                //if in front
                                                if(right > 2f ){
                                                    //wait till it crosses, ignoring distance
                                                    speed = 0;
                                                    isWaiting = true;
                                                    break;
                                                }
                                            }
                                        }
                                    }

                                }
                            }
                        }
                    }
                }
            }

            if(speed > 0){

                if(GameController.getInstance().currentVehicle != null){
                    if(GameController.getInstance().currentVehicle != mSelectedVeh){
                        busRig = GameController.getInstance().currentVehicle.GetComponent<Rigidbody>();
                        if(busRig == null){
                            busRig = GameController.getInstance().currentVehicle.GetComponentInChildren<Rigidbody>();
                        }

                        mSelectedVeh = GameController.getInstance().currentVehicle;
                    }

                    // Collision-course test against the player. It only runs within twice the
                    // physics range.
                    if(Vector3.Distance(busRig.position, transform.position) < 2*physicsActivationDistance){

                        Vector3 playerVelocity = busRig.velocity;
                        // A kinematic body reports no velocity, so its velocity is estimated from
                        // mCurrentSpeed along the heading.
                        Vector3 aiVelocity = _rigidbody.isKinematic ? mCurrentSpeed * transform.forward : _rigidbody.velocity;
                        Vector3 crossProduct = Vector3.Cross(playerVelocity, aiVelocity);

                        // Parallel or zero velocities give a near-zero cross product, and the line
                        // intersection is then undefined.
                        if(aiVelocity.magnitude > 0.01f && crossProduct.magnitude > 0.01f){


							Vector3 point1 = busRig.position;
							Vector3 point2 = transform.position;

							// rightCrossPar is the time, in seconds, at which the AI reaches the
							// point of its path nearest the player's path. leftCrossPar is the
							// player's time to the matching point. For example, with the AI at the
							// origin moving +z at 10 and the player at (10,0,10) moving −x at 10,
							// both times are 1, so the car stops.
							float rightCrossPar = Vector3.Dot(crossProduct, Vector3.Cross(playerVelocity, point1 - point2)) / crossProduct.sqrMagnitude;
							float leftCrossPar = Vector3.Dot(playerVelocity, point2 - point1 + rightCrossPar * aiVelocity) / playerVelocity.sqrMagnitude;

							if(rightCrossPar > 0 && rightCrossPar < 2 && Mathf.Abs(leftCrossPar - rightCrossPar) < 1){
								speed = 0;
							}
                        }
                    }
                }

                // Red or yellow at an OUT point sets isLightRed, and within 10 units of the point
                // the car stops.
                if(point.lightColor == MGNode.RoadLightColor.RED || point.lightColor == MGNode.RoadLightColor.YELLOW){

                    if(point.navigationType == MGNode.MGNodeConnections.NodeType.OUT){
                        isLightRed = true;

                        if(lastCheckPointDistance < 10){
                            speed = 0f;
                            isLightRed = true;
                        }
                    }
                }

                // The flag clears once the car is moving again: in range when real velocity
                // exceeds 1, out of range whenever speed is still positive.
                if(isLightRed){

                    if(inPlayerRange && _rigidbody.velocity.magnitude > 1){
                        isLightRed = false;
                    }else if(!inPlayerRange && speed > 0) {
                        isLightRed = false;
                    }
                }

            }

            if(point.isCrossing){
                // Crossing points slow the car to 75%, applied after all the other checks.
                speed *= 0.75f;
            }
    	}

    	public void SteerPhysics()
    	{
    	    // Speed is controlled by on/off switching. Below speed × MaxSpeed (10 for MaxSpeed 20
    	    // at speed 0.5) the car gets full drive in the second argument; above it, 0 there and
    	    // 1 in the third and fourth.
    	    bool moveForward = _rigidbody.velocity.magnitude > speed * m_Car.MaxSpeed;
            if (!moveForward)
            {
                m_Car.Move(steer, 1f, 0f, 0f, true);
            }
            else
            {
                m_Car.Move(steer, 0f, 1f, 1f, true);
            }
        }

    	public void ResetPosition()
    	{
    		// Deactivating first unregisters the car so that it can be placed again.
    		SetActive(false);

            // A sphere of radius 2 at the start position checks whether the spot is occupied. If
            // it is, the car stays inactive.
            RaycastHit[] hits  = Physics.SphereCastAll(startingPosition, 2f, transform.forward, 2f);

            foreach (RaycastHit h in hits)
    		{
    			if (h.collider.tag == "Player" || h.collider.tag == "Trailer" || h.collider.tag == "Truck" || h.collider.tag == "NPC")
    			{
    				SetActive(false);
    				return;
    			}
    		}

    		// Activation picks the nearest point from the old position. That point is then
    		// replaced with firstPoint after the move.
    		SetActive(true);

    		transform.position = startingPosition;
    		transform.rotation = startingRotation;
    		point = firstPoint;
    	}
        private void FixedUpdate()
        {
            // This runs on every physics step for each active car, unlike the throttled manager
            // calls, so speed easing stays continuous.
            SteerTransforms();
        }

        private void SteerTransforms(){
            float newDesiredSpeed = Mathf.Lerp(0f, m_Car.MaxSpeed, speed);
            // Acceleration is limited to 0.5 × MaxSpeed per second and braking to 1.5 ×. With
            // MaxSpeed 20 and a step of 0.02 that is 0.2 up or 0.6 down per step.
            float maxSpeedDif = mCurrentSpeed > newDesiredSpeed ? 1.5f * m_Car.MaxSpeed * Time.fixedDeltaTime : 0.5f * m_Car.MaxSpeed * Time.fixedDeltaTime;

            mCurrentSpeed = Mathf.MoveTowards(mCurrentSpeed, newDesiredSpeed, maxSpeedDif);

            // Out of range the kinematic car turns toward pos at the height yPosition, at speed ÷
            // radius radians per second. At 10 units per second with steer 0 the radius is 8,
            // giving about 71.6° per second, or 1.43° per 0.02 step.
            if(!inPlayerRange){
                targetPos = pos;
                targetPos.y = yPosition;

                lookDir = targetPos - transform.position;
                lookDir.y = 0;

                if(lookDir.magnitude > 0.01f){

                    _rigidbody.MoveRotation(
                        Quaternion.RotateTowards(
                            transform.rotation,
                            Quaternion.LookRotation(lookDir), 
                            (mCurrentSpeed / (mMaxTurnRadius - (mMaxTurnRadius - mMinTurnRadius) * Mathf.Abs(steer))) * Mathf.Rad2Deg * Time.fixedDeltaTime
                        )
                    );
                }

                // The step is capped at mCurrentSpeed × fixedDeltaTime, so the car stops at pos
                // rather than passing it.
                _rigidbody.MovePosition(Vector3.MoveTowards(transform.position, targetPos, mCurrentSpeed * Time.fixedDeltaTime));
            }
        }


    
    }
}
