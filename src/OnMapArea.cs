/*
 * Runs one map plot: it keeps its rubble container, a stationary vehicle parked at
 * staticVehiclePosition, paid and free vehicle delivery through its spawnpoints, and clearing
 * vehicles off the site. A grid of culling spheres answers whether the plot is on screen, which
 * decides whether clearing fades the screen first. DisableAISpawn and EnableAISpawn form a pair:
 * the first raises the disable counters of nearby spawn points, records them and pools all AI
 * cars, the second lowers the recorded counters, and both then flood road nodes through
 * SetAIAccess. Static vehicle spawning and despawning run as coroutines behind a screen fade, and
 * spawningCrane blocks a second spawn while one is in progress. SpawnFinishedBuilding ends the
 * construction phase by dropping the culling group, re-enabling AI unless loading, moving nearby
 * vehicles away and sending the static vehicle back.
 */
using WarehouseWars.Task;
using UnityEngine;
using UnityStandardAssets.Vehicles.Car;
using System.Collections;
using System.Collections.Generic;

public class OnMapArea : MonoBehaviour
{
	[Header("OnMapArea")]
	public PlotObject plotObj				=	null;
			
	public District district 				= 	null;
	
	public BuildingSaveData bsd				=	null;
	public Transform questTarget			=	null;
	public VehicleSpawnpoints vsp			=	null;
	public Building building				=	null;
	public BuildingProject project			=	null;
	public Transform staticVehiclePosition	=	null;
	public GameObject contener				=	null;
	public bool owned 						= 	false;
	private MapIconPoint iconPoint 			=	null;
	public VehicleCounter vCounter			= 	null;
	[EnumFlags]		//	Use new EnumFlagsAttribute.
	public PlotObject.ParcelType terrainType;
	public GameObject[] ObjectsToDisable		=	null;
	[HideInInspector] public float rewardPenalty			=	0;
	protected GameObject finishedBuildingModel;
	private Vehicle currentStaticVehicle					=	null;
	public List<GameObject> removeAfterConstruction; //  only useing for desactive
	public bool finished									=	false;
	//Obiekty debugowe do showania na starcie mapy
	[Tooltip("Obiekty debugowe do showania na starcie mapy")]
	public GameObject[] hideOnStart;
	/// <summary>
	/// Backing value for stats; the getter overwrites it from the building whenever one is
	/// assigned, so a set value is only returned while building is null.
	/// </summary>
	private BuildingStats _stats							=	null;

	/// <summary>
	/// Looked up among children on first read; if none is found, every read searches again until
	/// one is found or set.
	/// </summary>
	public MapIconPoint IconPoint
	{
		get
		{
			if(iconPoint == null)
			{
				iconPoint = GetComponentInChildren<MapIconPoint>();
			}
			return iconPoint;
		}
		
		set	
		{
			iconPoint = value;
		}
	}
	

	public BuildingStats stats
	{
		get
		{
			if(building != null)
			{
				_stats = building.GetCurrentBuildingStats();
			}
			return _stats;
		}
		
		set	
		{
			_stats = value;
		}
	}

	#region Public methods
	//FREE
	public Transform DeliveVehicleFree(Vehicle veh, bool instant = false)
	{
		// Stationary vehicles are refused, and no coins are charged, unlike DeliverVehiclePaid.
		if(vsp == null || veh.isStationary)		return null;
		return vsp.DeliverVehicle(veh, instant);
	}

	#endregion

	#region Protected methods

	protected virtual void Start ()
	{
		if(contener == null)
		{
			// The true argument includes inactive children, so a container hidden by
			// DespawnContener is still found.
			ContainerRubble cont	=	GetComponentInChildren<ContainerRubble>(true);
			if(cont != null)
				contener = cont.gameObject;
		}
		if(hideOnStart != null)
		{
			for(int i = 0; i < hideOnStart.Length; i++)
			{
				if(hideOnStart[i] != null)
				{
					hideOnStart[i].SetActive(false);
				}
			}
		}
		if(owned || finished){
			for(int i =0; i < removeAfterConstruction.Count; i++){
				if(removeAfterConstruction[i] != null)
					removeAfterConstruction[i].SetActive(false);
			}
		}
	}


	/// <summary>
	/// Flips AI access on road nodes around the plot: nodes within aiDeactivationRadious, their
	/// navigation points and outgoing links get canEnter directly, then a breadth-first walk
	/// spreads the flag along the road until it reaches junctions that should keep their state.
	/// </summary>
	private void SetAIAccess(bool canEnter = false)
	{
		HashSet<MGNode> nodes			=	new HashSet<MGNode>();
		Queue<MGNode> nodesQue			=	new Queue<MGNode>();
		List<MGNode> nodesList			=	MGRoadManager.GetInstance().GetNodesInRadious(transform.position, aiDeactivationRadious);
		
		for(int i =0;i < nodesList.Count; i++)
		{
			// Nodes marked disabledOnAwake keep their state and are not used to seed the walk.
			if(nodesList[i].disabledOnAwake)
				continue;
			
			nodesList[i].isAIEnabled = canEnter;
			for(int j = 0; j < nodesList[i].navPoints.Count; j++){
				MGRoadManager.GetInstance().points[nodesList[i].navPoints[j]].isAIEnabled	=	canEnter;
				for(int k = 0; k < MGRoadManager.GetInstance().points[nodesList[i].navPoints[j]].next.Count; k++){
					if(!MGRoadManager.GetInstance().points[nodesList[i].navPoints[j]].next[k].disabledOnAwake)
						MGRoadManager.GetInstance().points[nodesList[i].navPoints[j]].next[k].isAIEnabled	=	canEnter;
				}
			}
			nodes.Add(nodesList[i]);
			for(int j =0;j < nodesList[i].connectedNodes.Count; j++)
			{
				if(!nodesQue.Contains(nodesList[i].connectedNodes[j])){
					nodesQue.Enqueue(nodesList[i].connectedNodes[j]);
				}		
			}
		}
		

		
		MGNode nextNode	=	null;
		// The nodes set marks visited nodes so a neighbour already processed is not queued again
		// from this phase.
		while(nodesQue.Count > 0){
			nextNode			=	nodesQue.Dequeue();
			
			if(nextNode.disabledOnAwake)
				continue;
			
			for(int i = 0; i < nextNode.navPoints.Count; i++){
				if(!MGRoadManager.GetInstance().points[nextNode.navPoints[i]].disabledOnAwake)
					MGRoadManager.GetInstance().points[nextNode.navPoints[i]].isAIEnabled	=	canEnter;
				for(int k = 0; k < MGRoadManager.GetInstance().points[nextNode.navPoints[i]].next.Count; k++){
					if(!MGRoadManager.GetInstance().points[nextNode.navPoints[i]].next[k].disabledOnAwake)
						MGRoadManager.GetInstance().points[nextNode.navPoints[i]].next[k].isAIEnabled	=	canEnter;
				}
			}
			nextNode.isAIEnabled	=	canEnter;
			nodes.Add(nextNode);
			for(int i =0;i < nextNode.connectedNodes.Count; i++)
			{
				if(!nodes.Contains(nextNode.connectedNodes[i])){
					// A neighbour with at most two connections is plain road, so the walk always
					// continues into it.
					if(nextNode.connectedNodes[i].connectedNodes.Count <= 2){
						nodesQue.Enqueue(nextNode.connectedNodes[i]);
					}else{
						// For a junction, enabledNodes decides whether to walk through it.
						// Disabling: it counts neighbours still AI-enabled and not one-way, so
						// with four neighbours of which three are still enabled the count is 3 and
						// the junction stops the flood. Enabling: the count stays 0, so the
						// junction is always queued.
						int enabledNodes	=	0;
						//Check if backward node is inside this set
						for(int j =0; j < nextNode.connectedNodes[i].connectedNodes.Count; j++){
							if(!canEnter){
								bool oneWay	=	nextNode.connectedNodes[i].ConnectedByOneWay(nextNode.connectedNodes[i].connectedNodes[j]);
								if(nextNode.connectedNodes[i].connectedNodes[j].isAIEnabled && !oneWay){
									enabledNodes++;
								}
							}else{
								if(!nextNode.connectedNodes[i].connectedNodes[j].isAIEnabled && !nextNode.connectedNodes[i].connectedNodes[j].disabledOnAwake)
								{
									enabledNodes	=	0;
									break;
								} 
							}
						}
						// Fewer than two enabled two-way neighbours means the junction would be a
						// dead end for traffic, so the flood continues through it.
						if(enabledNodes < 2){
							nodesQue.Enqueue(nextNode.connectedNodes[i]);
						}
						// Whether queued or not, the junction's inner links are recalculated so
						// each link mirrors the enabled state of the point it leads to.
						int navPoint	=	0;
						for(int j = 0; j < nextNode.connectedNodes[i].navPoints.Count; j++){
							navPoint	=	nextNode.connectedNodes[i].navPoints[j];
							MGRoadManager.NavigationPoint pointa			=	MGRoadManager.GetInstance().points[navPoint];
							MGRoadManager.NavigationPoint next			=	null;
							if(pointa.next.Count > 0)
							{
								// A junction point with outgoing links is itself switched off; its
								// links alone carry the access state.
								pointa.isAIEnabled	=	false;
							}
							for(int l = 0; l < pointa.next.Count; l++)
							{
								if(!MGRoadManager.GetInstance().points[pointa.next[l].toPointIndex].disabledOnAwake )
								{
									next											=	MGRoadManager.GetInstance().points[pointa.next[l].toPointIndex];
									pointa.next[l].isAIEnabled						=	next.isAIEnabled;
									// When the link ends on another point of the same junction, it
									// takes the state of that point's first successor, so the
									// route beyond the junction decides.
									if(nextNode.connectedNodes[i].navPoints.Contains((ushort)pointa.next[l].toPointIndex)){
										MGRoadManager.NavigationPoint next2												=	MGRoadManager.GetInstance().points[pointa.next[l].toPointIndex];
										if(next2.next != null && next2.next.Count > 0){
											next2													=	MGRoadManager.GetInstance().points[next2.next[0].toPointIndex];
											pointa.next[l].isAIEnabled						=	next2.isAIEnabled;											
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


	/// <summary>
	/// Disposing here stops the CullingGroup from outliving the component; CreateCulligGroup can
	/// build a new one later.
	/// </summary>
	protected virtual void OnDisable()
	{
		if(cg != null)
		{
			DestroyCullingGroup();
		}
	}


	protected virtual void OnEnable()
	{
		if(questTarget == null)
		{
			// Quest targeting falls back to the plot's own transform.
			questTarget = transform;
		}
	}


	/// <summary>
	/// Null until CreateCulligGroup runs; IsGroupVisible treats a missing group as visible.
	/// </summary>
	protected CullingGroup cg;
	protected BoundingSphere[] bsArray;
	[Header("CullingGroup")]
	public float minDistance					=	10f;
	public int sphereRowsLimit					=	3;
	public float fieldBounds					=	20f;
	public float aiDeactivationRadious			=	50f;
	public float maxAISpawnDisableDistance		=	100f;
	
	public void CreateCulligGroup()
	{
		// Builds a sphereRowsLimit by sphereRowsLimit grid centred on the plot. With 3 rows and
		// fieldBounds 20 the spacing is 40/3 ≈ 13.3, column offsets i%3 - 1 give -1, 0, 1, so
		// centres sit at about -13.3, 0 and +13.3 on local x and z.
		bsArray				=	new BoundingSphere[(int)sphereRowsLimit * (int)sphereRowsLimit];
		BoundingSphere bs;
		
		float sphereDistance	=	2f * (float)fieldBounds / (float)sphereRowsLimit;
		//x, z positions
		for(int i = 0; i < sphereRowsLimit * sphereRowsLimit; i++)
		{
			bs	=	new BoundingSphere(new Vector3(0f, 0f, 0f), sphereDistance);
			// Integer division of sphereRowsLimit / 2 centres odd counts only; with 4 rows the
			// offsets are -2..1.
			bs.position	-=	new Vector3(1, 0, 0) * (float)sphereDistance * (float)(i % sphereRowsLimit - sphereRowsLimit / 2);
			bs.position	-=	new Vector3(0, 0, 1) * (float)sphereDistance * (float)(i / sphereRowsLimit - sphereRowsLimit / 2);
			
			// Positions are turned into world space once, so the spheres do not follow the plot if
			// it moves afterwards.
			bs.position	=	transform.TransformPoint(bs.position);
			
		    // Radius equals the spacing, so neighbouring spheres overlap and leave no gaps in the
		    // grid.
		    bs.radius = sphereDistance;
			
		    bsArray[i] = bs;
		}
		
		cg		=	new CullingGroup();
		cg.targetCamera = Camera.main;
		cg.SetDistanceReferencePoint(cg.targetCamera.transform);
		cg.SetBoundingSpheres(bsArray);
		cg.SetBoundingSphereCount(sphereRowsLimit * sphereRowsLimit);
	}


	
	public void DestroyCullingGroup()
	{
		if(cg != null)
		{
			cg.Dispose();
			bsArray		=	null;
			cg 			= 	null;
		}
	}


	public bool ShowBoundingSpheres			=	false;
	
	/// <summary>
	/// True as soon as any sphere is seen by Camera.main, or when no group exists.
	/// </summary>
	protected bool IsGroupVisible()
	{
		if(cg == null)		return true;
		
		for(int i = 0; i < bsArray.Length; i++)
		{
			if(cg.IsVisible(i))
			{
				return true;
			}
		}
		return false;
	}
	
	//PAID
	public Transform DeliverVehiclePaid(Vehicle veh, int cost = 100)
	{
		// Coins are taken only when a spawnpoint accepted the vehicle; Mathf.Abs makes cost 50 and
		// cost -50 both deduct 50.
		if(vsp == null)		return null;
		
		Transform t = vsp.DeliverVehicle(veh);
		if(t != null)
		{
	
			MGPaymentSystem.GetInstance().AddCoins(- Mathf.Abs(cost), ref GameController.getInstance().currentProfile.profileData.coins);
			// Spending is recorded with the cost as passed, and skipped for zero.
			if(building != null && cost != 0){
				building.AddMoneySpentToStats(veh.vehicleObject.vehicleName, cost);
			}
		}
		
		return t;
	}
	

	/// <summary>
	/// Reading this also unlocks the district as soon as the profile's experience reaches the
	/// district's minExp.
	/// </summary>
	public bool IsUnlocked()
	{
		if(!district.IsUnlocked() && GameController.getInstance().currentProfile.GetExp() >= district.minExp)
		{
			district.Unlock();
		}
		
		return district.IsUnlocked();
	}
	
	//INITIALIZATION
	public virtual void LoadData(PlotData pd)
	{
		if(owned || finished){
			for(int i =0; i < removeAfterConstruction.Count; i++){
				if(removeAfterConstruction[i] != null)
					removeAfterConstruction[i].SetActive(false);
			}
		}
		// The saved static vehicle is respawned by name once the global vehicle list is filled.
		StartCoroutine(WaitUntilVehiclesLoaded(pd.staticVehicleConnected));
	}
	/// <summary>
	/// Only this class sets it, and only to true, so the respawn coroutine runs at most once per
	/// component.
	/// </summary>
	private bool waitTilVehicles				=	false;
	IEnumerator WaitUntilVehiclesLoaded(string vehicle)
	{
		if(waitTilVehicles)		yield break; else	waitTilVehicles				=	true;
		// Polls every frame until at least one vehicle exists; if no vehicle name matches, nothing
		// is spawned.
		while(GameController.getInstance().vehiclesList.Count == 0)
		{
			yield return new WaitForEndOfFrame(); 
		}
		
		for(int i = 0; i < GameController.getInstance().vehiclesList.Count; i++){
			if(GameController.getInstance().vehiclesList[i].vehicleObject.vehicleName == vehicle){
				SpawnStaticVehicle(GameController.getInstance().vehiclesList[i].vehicleObject);
				break;
			}
		}
	}

	public virtual PlotData SaveData()
	{
		// The base version saves only plotObj.
		return new PlotData 
		{
			plotObject		= plotObj,
		};
	}
	
	public virtual PlotData[] SaveMultipleData()
	{
		// Returns a one-element array whose element is null.
		return new PlotData[1];
	}
	
	public virtual void Claim(){}
	
	protected virtual void OnTriggerEnter(Collider col)
	{
		
	}
	protected virtual void OnTriggerExit(Collider col)
	{
		
	}
	
	/// <summary>
	/// Same lazy container lookup as Start, so it works before Start has run.
	/// </summary>
	public void SpawnContener()
	{
		if(contener == null)
		{
			ContainerRubble cont	=	GetComponentInChildren<ContainerRubble>(true);
			if(cont != null)
				contener = cont.gameObject;
		}
		
		if(contener != null)
		{
			contener.SetActive(true);
		}
	}
	
	public void DespawnContener()
	{
		if(contener == null)
		{
			ContainerRubble cont	=	GetComponentInChildren<ContainerRubble>(true);
			if(cont != null)
				contener = cont.gameObject;
		}
		
		if(contener != null)
		{
			contener.SetActive(false);
		}
	}
	
	public Vehicle GetCurrentStaticVehicle()
	{
		return currentStaticVehicle;
	}
	
	
	/// <summary>
	/// Resolves the VehicleObject to its live Vehicle in the global list; on the first delivery to
	/// this building it charges craneDeliveryPrice and marks the crane delivered. Returns null when
	/// nothing matches or the check on currentStaticVehicle fails.
	/// </summary>
	public Vehicle SpawnStaticVehicle(VehicleObject vehicle, bool instant = false)
	{
		if(currentStaticVehicle == null || currentStaticVehicle.vehicleObject != vehicle)
		{
			for(int i = 0; i < GameController.getInstance().vehiclesList.Count; i++){
				if(GameController.getInstance().vehiclesList[i].vehicleObject == vehicle){
					if(!building.hasCraneBeenDelivered){
						MGPaymentSystem.GetInstance().AddCoins(- GameController.getInstance().environmentConfiguration.craneDeliveryPrice, ref GameController.getInstance().currentProfile.profileData.coins);
						building.CraneDelivered(vehicle);
					}
					return SpawnStaticVehicle(GameController.getInstance().vehiclesList[i], false);
				}
			}
		}
		return null;
	}
	
	/// <summary>
	/// Set for the whole spawn coroutine, including its fade wait, so calls made meanwhile are
	/// ignored.
	/// </summary>
	private bool spawningCrane			=	false;
	/// <summary>
	/// Returns the given vehicle whether or not a spawn coroutine was started.
	/// </summary>
	public Vehicle SpawnStaticVehicle(Vehicle vehicle, bool instant = false)
	{
		if(!spawningCrane){
			if(currentStaticVehicle == null || currentStaticVehicle.vehicleObject != vehicle)
			{
				StartCoroutine(SpawnStaticVehicleCor(vehicle, instant));
			}
		}
		return vehicle;
	}

	IEnumerator SpawnStaticVehicleCor(Vehicle vehicle, bool instant)
	{
		spawningCrane			=	true;
		if(!instant)
		{
			float waitTime			=	GameController.getInstance().environmentConfiguration.fadeInOutSpeed;
			EventsManager.GetInstance().FadeOutInScreen(waitTime);
			yield return new WaitForSeconds(waitTime);
		}
		
		// Clears the parking box before the vehicle is moved there, so it does not land on other
		// bodies.
		PrepareToSpawnStaticVehicle(vehicle);
	
		if(vehicle is IConvertableVehicle)
		{
			IConvertableVehicle conVeh = vehicle as IConvertableVehicle;
			conVeh.ConnectWithArea(this);
			conVeh.Convert(true);
		}
		
		vehicle.MoveToPosition(staticVehiclePosition);
		currentStaticVehicle = vehicle;
		
		spawningCrane			=	false;
	}
	
	public void DespawnStaticVehicle()
	{
		if(currentStaticVehicle != null)
		{
			StartCoroutine(DespawnStaticCraneCor());
		}
	}
	
	/// <summary>
	/// Fades, converts the vehicle back, sends it instantly to the main base spawnpoints and
	/// detaches it from this area. currentStaticVehicle is left set; DisownStaticVehicle clears it.
	/// </summary>
	IEnumerator DespawnStaticCraneCor()
	{
		if(currentStaticVehicle != null)
		{
			// Captured before the wait, so the despawn acts on this vehicle even if the field
			// changes during the fade.
			Vehicle staticVehicle	=	currentStaticVehicle;
			float waitTime			=	GameController.getInstance().environmentConfiguration.fadeInOutSpeed;
			EventsManager.GetInstance().FadeOutInScreen(waitTime);
			yield return new WaitForSeconds(waitTime);
			
			IConvertableVehicle conVeh	=	null;
			if(staticVehicle is IConvertableVehicle)
			{
				conVeh	=	staticVehicle as IConvertableVehicle;
			}
			
			if(conVeh != null)
			{
				conVeh.Convert(false);	
			}
			
			GameController.getInstance().mainBase.vsp.DeliverVehicle(staticVehicle, true);
			
			if(conVeh != null)
			{
				conVeh.ConnectWithArea(null);	
			}
		}
	}
	
	public void DisownStaticVehicle()
	{
		currentStaticVehicle = null;
	}
	
	//VEHICLE COUNTER
	public void AttachVehicleCounter()
	{
		if(vCounter == null)
			vCounter = GetComponentInChildren<VehicleCounter>();
	}
	
	public void PrepareToSpawnStaticVehicle(Vehicle toSpawn)
	{
		RaycastHit[] hits;
		Vector3 boundsExtent		=	toSpawn.collisionCheckBounds.extents;

		HashSet<Rigidbody> hitBodies	=	new HashSet<Rigidbody>();
		// BoxCastAll without a distance sweeps upward from the parking box, catching everything
		// inside it and above it.
		hits = Physics.BoxCastAll(staticVehiclePosition.position + toSpawn.collisionCheckBounds.center, boundsExtent, Vector3.up, staticVehiclePosition.rotation);
		
		for(int i = 0; i < hits.Length; i++)
		{
			// hitBodies ensures a vehicle or product with several colliders is handled once.
			if(hits[i].rigidbody != null && !hitBodies.Contains(hits[i].rigidbody)){
				Vehicle v		=	hits[i].collider.gameObject.GetComponentInParent<Vehicle>();
				if(v != null && !hitBodies.Contains(v._rigidbody)){
					if(v != toSpawn){
						hitBodies.Add(v._rigidbody);
						hitBodies.Add(hits[i].rigidbody);
						if(v.isStationary)
						{
							// Any stationary vehicle in the way triggers despawning of this area's
							// current static vehicle.
							DespawnStaticVehicle();
						}else{
							DeliveVehicleFree(v, true);
						}
					}
				}else{
					DragableProduct drag	=	hits[i].collider.gameObject.GetComponentInParent<DragableProduct>();
					if(drag != null && !hitBodies.Contains(drag._rigidbody)){
						hitBodies.Add(drag._rigidbody);
						hitBodies.Add(hits[i].rigidbody);
						if(drag.connectedVehicle == null)
						{
							// A loose product not attached to a vehicle is lifted 3 units out of
							// the way.
							drag.transform.position	+=	Vector3.up * 3f;
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// A positive waitTime clears the site through a coroutine, otherwise immediately; the return
	/// value is the visibility at call time.
	/// </summary>
	public bool MoveVehiclesFromSite(float waitTime = 0.3f)
	{
		if(waitTime > 0f)
		{
			StartCoroutine(MoveVehiclesFromSiteCoroutine(waitTime));
		}else{
			ResetVehiclesFromSite();
		}
		
		return IsGroupVisible();
	}
	
	IEnumerator MoveVehiclesFromSiteCoroutine(float waitTime)
	{
		// The fade is shown only when the plot is visible, so off-screen clearing happens without
		// it.
		if(IsGroupVisible())
		{
			EventsManager.GetInstance().FadeOutInScreen(1f);
			yield return new WaitForSeconds(waitTime);
		}
		// Nothing moves when the current task is FinishConstruction or the counter holds no
		// vehicles.
		if(vCounter != null && building != null && building.currentTask != null && !(building.currentTask.task is FinishConstruction) && vCounter.count > 0)
		{
			foreach(Vehicle v in vCounter.vehicles)
			{
				if(v != null)
				{
					// Fallback order: the plot's spawnpoints, then the nearest road point, which
					// waits a frame, then a full vehicle reset.
					if(vsp.DeliverVehicle(v, true) == null)
					{
						if(v.ResetVehicleToNearestRoadPoint())
						{
							yield return new WaitForEndOfFrame();
						}else{
							v.ResetVehicle();
						}
					}
					if(building != null)
					{
						building.UnchangeLayers(v);
					}
				}
			}
		}
		
	}
	
	/// <summary>
	/// Immediate variant: it refreshes the counter's collisions first and neither fades nor waits
	/// frames.
	/// </summary>
	public void ResetVehiclesFromSite()
	{
		if(vCounter != null && building != null && building.currentTask != null && !(building.currentTask.task is FinishConstruction))
		{
			vCounter.RefreshCollisions();
			foreach(Vehicle v in vCounter.vehicles)
			{
				if(v != null)
				{
					if(vsp.DeliverVehicle(v, true) == null && !v.ResetVehicleToNearestRoadPoint())
					{
						v.ResetVehicle();
					}
					if(building != null)
					{
						building.UnchangeLayers(v);
					}
				}
			}
		}
	}

	#endregion

	public virtual void SpawnFinishedBuilding(bool loading = false)
	{
		if(cg != null)
		{
			DestroyCullingGroup();
		}
		
		// While loading, AI access is left as it is and the disable counters are not touched.
		if(!loading)		EnableAISpawn();
		if(owned || finished){
			for(int i =0; i < removeAfterConstruction.Count; i++){
				if(removeAfterConstruction[i] != null)
					removeAfterConstruction[i].SetActive(false);
			}
		}
		// Vehicles within 50 units are moved away before the static vehicle is sent back.
		StartCoroutine(ResetVehiclesInRadious(50f));
		DespawnStaticVehicle();
		finished	=	true;
	}

	/// <summary>
	/// The flag is passed straight to SetActive, so true activates the objects.
	/// </summary>
	protected void SetPropsActive(bool disable){
		for(int i =0; i < ObjectsToDisable.Length; i++){
			if(ObjectsToDisable[i] != null)
				ObjectsToDisable[i].SetActive(disable);
		}
	}

	protected void DisableAISpawn()
	{
		// Spawn points closer than 2 × maxAISpawnDisableDistance (200 with the default 100) get
		// their disable counter raised and are recorded for EnableAISpawn.
		if(MGRoadManager.GetInstance().spawnZones != null && MGRoadManager.GetInstance().spawnZones.Length > 0)
		{
			MgAiSpawnZone[] spawnZones		=	MGRoadManager.GetInstance().spawnZones;
			// The list is replaced on each call, so only the latest call's points are released by
			// EnableAISpawn.
			disabledAISpawnPoints			=	new List<MgAiSpawnZone.SpawnPoint>();
			if(disabledAISpawnZones == null)
				disabledAISpawnZones	=	new List<MgAiSpawnZone>();
			for(int i = 0; i < spawnZones.Length; i++)
			{
				for(int j = 0; j < spawnZones[i].spawnPoints.Count; j++)
				{
					float distance	=	Vector2.Distance(spawnZones[i].spawnPoints[j].position.xz(), transform.position.xz());
					if(distance < maxAISpawnDisableDistance * 2f){
						disabledAISpawnPoints.Add(spawnZones[i].spawnPoints[j]);
						spawnZones[i].spawnPoints[j].disableCounter++;
					}
				}
			}
		}
		
		// Iterates over a copy of the active AI list while each car is returned to the pool and
		// deactivated.
		List<VehicleAIControlHigh> vehsA	=	new List<VehicleAIControlHigh>(AiControlManager.GetInstance().GetAIVehicle());
		for(int i =0; i < vehsA.Count; i++)
		{
			MGAIPoolManager.GetInstance().SetItem(vehsA[i].gameObject);
			vehsA[i].SetActive(false);
		}
		
		SetAIAccess(false);
	}

	private System.Collections.Generic.List<MgAiSpawnZone.SpawnPoint> disabledAISpawnPoints	=	null;
	private System.Collections.Generic.List<MgAiSpawnZone> disabledAISpawnZones				=	null;

	/// <summary>
	/// Lowers exactly the counters recorded by the last DisableAISpawn, then floods access back on.
	/// </summary>
	protected void EnableAISpawn()
	{
		if(disabledAISpawnPoints != null){
			for(int i =0; i < disabledAISpawnPoints.Count; i++)
			{
				if(disabledAISpawnPoints[i] != null)
					disabledAISpawnPoints[i].disableCounter--;
			}
		}

		SetAIAccess(true);
	}
	
	/// <summary>
	/// After one frame, each vehicle that is neither rented nor stationary and lies within the
	/// radius is moved to a spawnpoint position, or to the nearest road point or a full reset, with
	/// a frame wait after each fallback.
	/// </summary>
	private IEnumerator ResetVehiclesInRadious(float radious)
	{
		yield return new WaitForEndOfFrame();
		List<Vehicle> vehicles	=	GameController.getInstance().vehiclesList;
		Transform resetTransform	=	transform;
		float dist				=	0;
		for(int i = 0; i < vehicles.Count; i++){
			if(!GameController.getInstance().rentalVehicles.Contains(vehicles[i]) && !vehicles[i].isStationary)
			{
				dist					=	Vector3.Distance(transform.position, vehicles[i].transform.position);
				if(dist < radious)
				{
					resetTransform		=	vsp.GetPosition();
					if(resetTransform != null)
					{
						vehicles[i].MoveToPosition(resetTransform);
					}else{
						if(!vehicles[i].ResetVehicleToNearestRoadPoint()){
							vehicles[i].ResetVehicle();
						}
						yield return new WaitForEndOfFrame();
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Prefers a ModelViewerCameraPosition inside the finished model, then the model itself, then
	/// the plot.
	/// </summary>
	public Transform GetViewTransform()
	{
		if(finishedBuildingModel != null)
		{
			ModelViewerCameraPosition camPos	=	finishedBuildingModel.GetComponentInChildren<ModelViewerCameraPosition>();
			if(camPos != null)
				return camPos.transform;
			else
				return finishedBuildingModel.transform;
		}
		
		return transform;
	}

	/// <summary>
	/// Completed tasks plus the clamped fraction of the current one, over the task total. With 5
	/// tasks, 3 left and the current at 0.4: (5 - 3 - 1 + 0.4) / 5 = 0.28. Without a building it is
	/// 0.
	/// </summary>
	public float GetBuildingProgress()
	{
		float progress =	0f;
		if(building != null)
		{
			progress =	0;
			progress	+=	 building.allTasks.Count - building.tasks.Count - 1;
			progress	+=	Mathf.Clamp01(building.currentTaskDonePercentage);
			progress	/=	building.allTasks.Count;
		}
		return progress;
	}
}
