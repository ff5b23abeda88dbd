/*
 * Spawns a prefab of building parts as children, groups the target slots into ordered stages, and
 * lets only parts of the current stage snap. Init starts SpawnPrefabs, which waits for
 * GameController and its main base, instantiates at the chosen spawn point, collects the
 * SnappableObject children into notDone and, when no stages were set in the inspector, builds them
 * from each part's queue value. currentQueue is the index of the first stage that still has an
 * unsnapped target; SnappedObject and LoadVariables recompute it, and SelectNewQueueIndex makes
 * matching parts sparkle and can hide later stages.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BuildingWithPrefabs : SnappableTarget {
	[Header("BuildingWithPrefabs")]
	[Tooltip("Prefab w ktorym zapisane sa czesci potrzebne do zbudowania ostatecznego modelu")]
	public GameObject prefabs;
	public GameObject customSpawnPoint;

	/// <summary>
	/// Parts not yet snapped; SnappedObject removes each one as it lands, and LoadVariables
	/// rebuilds the list from the parts that are still active.
	/// </summary>
	protected List<SnappableObject> notDone;
	/// <summary>
	/// Index into stages of the one stage whose targets may currently be filled.
	/// </summary>
	protected int currentQueue;

	public GameController.Spawnpoints spawnpoint;

	/// <summary>
	/// Each stage lists target objects; list order is build order, and it matches
	/// SnappableObject.queue when SpawnPrefabs generates the stages.
	/// </summary>
	public System.Collections.Generic.List<BuildingWithPrefabs.Stage> stages;
	[System.Serializable]
	public struct Stage{
		public List<GameObject> objects;
	}
	/// <summary>
	/// When true, SelectNewQueueIndex activates the current stage's targets and deactivates those
	/// of every later stage.
	/// </summary>
	public bool showOnlyCurrentStage = false;


	/// <summary>
	/// Gates the call to RelocateSnappableElements after spawning.
	/// </summary>
	public bool HaveParts;

	public override void Init()
	{
		base.Init	();
		StartCoroutine(SpawnPrefabs());
	}

	protected override void Start (){
		base.Start();
		// Guards against a null list so later code can index stages without a null check.
		if(stages == null)
			stages = new List<Stage>();
	}

	/// <summary>
	/// Resolves the transform where the parts prefab appears. For the three store types it scans
	/// all stores and keeps the last one whose point matches; MAIN_BASE and any other value use the
	/// main base point. It returns null for CUSTOM_POINT when customSpawnPoint is unset, and for a
	/// store type that has no matching store.
	/// </summary>
	private Transform FindSpawnpoint()
	{
		Transform spawnPointTransform = null;

		switch(spawnpoint)
		{
		case GameController.Spawnpoints.COMMON_STORE:
			for(int i = 0; i < GameController.getInstance().stores.Count; i++)
			{
				if(GameController.getInstance().stores[i].point == GameController.Spawnpoints.COMMON_STORE)
					spawnPointTransform = GameController.getInstance().stores[i].GetSpawnPoint();
			}
			break;
		case GameController.Spawnpoints.SAWMILL:
			for(int i = 0; i < GameController.getInstance().stores.Count; i++)
			{
				if(GameController.getInstance().stores[i].point == GameController.Spawnpoints.SAWMILL)
					spawnPointTransform = GameController.getInstance().stores[i].GetSpawnPoint();
			}
			break;
		case GameController.Spawnpoints.GRAVEL_PIT:
			for(int i = 0; i < GameController.getInstance().stores.Count; i++)
			{
				if(GameController.getInstance().stores[i].point == GameController.Spawnpoints.GRAVEL_PIT)
					spawnPointTransform = GameController.getInstance().stores[i].GetSpawnPoint();
			}
			break;
		case GameController.Spawnpoints.MAIN_BASE:
			spawnPointTransform = GameController.getInstance().mainBase.prefabsSpawnPoint;
			break;
		case GameController.Spawnpoints.CUSTOM_POINT:
			if(customSpawnPoint != null)
				spawnPointTransform = customSpawnPoint.transform;
			break;
		default:
			spawnPointTransform = GameController.getInstance().mainBase.prefabsSpawnPoint;
			break;
		}

		return spawnPointTransform;
	}

	private IEnumerator SpawnPrefabs(){
		// Polls once per frame until the controller and its main base exist, because both are read
		// below.
		while(GameController.getInstance() == null || GameController.getInstance().mainBase == null)
			yield return new WaitForEndOfFrame();

		Transform spawnPointTransform = FindSpawnpoint();

		// Falls back to the main base point, so spawning still happens in cases where CanStart
		// would report false.
		if(spawnPointTransform == null)
			spawnPointTransform = GameController.getInstance().mainBase.prefabsSpawnPoint;

		GameObject spawnedObject = GameObject.Instantiate(prefabs,spawnPointTransform.position,spawnPointTransform.rotation) as GameObject;
		if(spawnedObject != null)
			spawnedObject.transform.SetParent(this.transform);

		snappableObjects = this.GetComponentsInChildren<SnappableObject>();

		if(snappableObjects != null)
			notDone = new List<SnappableObject>(snappableObjects);
		else
			notDone = new List<SnappableObject>();

		if(HaveParts && GetComponent<RelocateSnappableElements>() != null)
			GetComponent<RelocateSnappableElements>().SetSnappablesPosition(notDone);

		if(stages ==null)
			stages = new List<Stage>();
		
		// Builds stages only when none were configured, placing each part's matching targets under
		// the index given by its queue value.
		if(stages.Count == 0 && notDone != null && notDone.Count > 0)
		{
			Queue<SnappableObject> tmpQueue = new Queue<SnappableObject>(notDone);
			
			while(tmpQueue.Count > 0)
			{
				SnappableObject tmpSO = tmpQueue.Dequeue();
				if(tmpSO == null)
					continue;

				// Grows the list up to index queue. Example: with 1 stage and queue 3, loops is 2,
				// so two empty stages are added (Count 3), Capacity is set to 3, and the Insert at
				// 3 appends, giving 4 stages.
				if(stages.Count == 0 || stages.Count <= tmpSO.queue)
				{
					int loops = tmpSO.queue - stages.Count;
					for(int i = 0; i < loops; i++)
						stages.Add(new Stage{ objects = new List<GameObject>() });

					Stage tmpStage = new Stage();
					tmpStage.objects = new List<GameObject>();
					stages.Capacity = tmpSO.queue;
					stages.Insert(tmpSO.queue, tmpStage);
				}
				else
				{
					// A stage that exists but holds no list gets a fresh empty one before targets
					// are added to it.
					if(stages[tmpSO.queue].objects == null)
					{
						Stage tmpStage = new Stage();
						tmpStage.objects = new List<GameObject>();
						stages[tmpSO.queue] = tmpStage;
					}
				}

				// Uses the base version because the override filters by currentQueue, which is not
				// set yet while stages are being built.
				List<GameObject> matching = base.FindMatchingTargets(tmpSO);
				if(matching != null)
				{
					if(stages[tmpSO.queue].objects != null)
						stages[tmpSO.queue].objects.AddRange(matching);
				}
			}
		}

		// Starts at the first incomplete stage and highlights its parts.
		currentQueue = GetLowestQueueIndex();
		SelectNewQueueIndex();
	}

	/// <summary>
	/// Removes the part from notDone and lets the base record the snap. It then moves on only when
	/// the lowest incomplete stage index has changed, so highlighting is refreshed once per stage.
	/// </summary>
	public override void SnappedObject(SnappableObject so, GameObject target)
	{
		notDone.Remove(so);
		base.SnappedObject(so, target);

		int index = GetLowestQueueIndex();
		if(index != currentQueue){
			currentQueue = index;
			SelectNewQueueIndex();
		}
		TutorialManager.GetInstance().TriggerTutorial(17);
	}

	/// <summary>
	/// Returns the first stage index that has a target missing from snappedObjectsSet; when every
	/// target is snapped, or there are no stages, it keeps currentQueue unchanged.
	/// </summary>
	private int GetLowestQueueIndex() {
		for(int i = 0; i < stages.Count; i++){
			for (int j = 0; j < stages[i].objects.Count; j++) {
				if (!snappedObjectsSet.Contains (stages[i].objects [j])) {
					return i;
				}
			}
		}
		return currentQueue;
	}

	/// <summary>
	/// Gathers the parts whose mesh matches any target of the current stage, makes those parts
	/// sparkle and stops the sparkle on all other parts.
	/// </summary>
	public void SelectNewQueueIndex()
	{
		List<SnappableObject> matchingSO = new List<SnappableObject>();
		MeshFilter mf = null;
		for (int i = 0; i < stages[currentQueue].objects.Count; i++) {
			mf = stages[currentQueue].objects [i].GetComponentInChildren<MeshFilter> ();
			matchingSO.AddRange(FindMatchingSnappableObjects (mf));
		}

		for(int i = 0; i < snappableObjects.Length; i++){
			if(matchingSO.Contains(snappableObjects[i]))
				snappableObjects[i].Sparkle();
			else
				snappableObjects[i].EndSparkling();
		}

		if(showOnlyCurrentStage){
			for(int i = 0; i < stages[currentQueue].objects.Count; i++)
				stages[currentQueue].objects[i].SetActive(true);
			
			// Only later stages are hidden; earlier stages are left as they are.
			for(int i = currentQueue+1; i < stages.Count; i++)
			{
				for(int j = 0; j < stages[i].objects.Count; j++)
					stages[i].objects[j].SetActive(false);
			}
		}

	}

	/// <summary>
	/// Allows a snap only for a part whose queue equals currentQueue; a part from another stage
	/// triggers a notification and gets null.
	/// </summary>
	public override GameObject FindMatchingTarget(SnappableObject so)
	{
		if (currentQueue == so.queue)
			return base.FindMatchingTarget(so);
		else {
			MGNotifications2.GetInstance().SendNotification(MGNotifications2.NotificationTypes.TOO_HIGH_PREFAB_QUEUE);
			return null;
		}
	}

	public override List<GameObject> FindMatchingTargets(SnappableObject so)
	{
		List<GameObject> list = null;
		list = base.FindMatchingTargets(so);

		// Removes targets outside the current stage; i-- keeps the index on the element that
		// shifted into the removed slot.
		for (int i = 0; i < list.Count; i++) {
			if (!stages[currentQueue].objects.Contains (list [i])) {
				list.RemoveAt (i);
				i--;
			}
		}

		// An empty result becomes null and sends a notification, so callers see no valid target.
		if (list.Count == 0) {
			MGNotifications2.GetInstance ().SendNotification (MGNotifications2.NotificationTypes.TOO_HIGH_PREFAB_QUEUE);
			list = null;
		}

		return list;
	}

	/// <summary>
	/// After base loading, treats every still-active part as not done and sets currentQueue to the
	/// first stage with an unsnapped target, or to 0 when all are snapped. Progress is the share of
	/// targets without a pending part: 10 targets and 4 active parts report 0.6.
	/// </summary>
	public override void LoadVariables(PlotData pd)
	{
		base.LoadVariables(pd);
		notDone = new List<SnappableObject>();
		for(int i = 0; i < snappableObjects.Length; ++i) {
			if(snappableObjects[i].gameObject.activeSelf)
				notDone.Add(snappableObjects[i]);
		}

		currentQueue = int.MaxValue;
		for(int i = 0; i < stages.Count; i++){
			for (int j = 0; j < stages[i].objects.Count; j++) {
				if (!snappedObjectsSet.Contains (stages[i].objects [j])) {
					currentQueue = i;
					break;
				}
			}
			if(currentQueue != int.MaxValue)
				break;
		}
		if(currentQueue == int.MaxValue)
			currentQueue = 0;

		JobProgress((float)(targets.Count-notDone.Count)/(float)targets.Count);
	}

	/// <summary>
	/// Restores saved visible walls stage by stage. Each object whose name is in the saved list is
	/// activated and counted in connectedObjects, and its name is removed once, so two objects with
	/// the same name need two entries. Scanning stops at the first stage with no restored object,
	/// and currentQueue ends at the last stage that had one. Without stages the base version runs.
	/// </summary>
	protected override List<GameObject> LoadVisibleWalls(PlotData pd){
		if(stages.Count > 0){
			List<GameObject> result = new List<GameObject>();
			List<string> pdWalls = new List<string>(pd.visibleWalls);
			bool b = true;
			for(int s = 0; s<stages.Count; s++){
				
				b = true;
				for(int i = 0; i < stages[s].objects.Count; i++){
					if(pdWalls.Contains(stages[s].objects[i].name)){
						stages[s].objects[i].SetActive(true);
						connectedObjects++;
						pdWalls.Remove(stages[s].objects[i].name);
						result.Add(stages[s].objects[i]);
						b = false;
					}
				}
				if(b) break;
				currentQueue = s;
			}
			return result;
		}
		return base.LoadVisibleWalls(pd);
	}

	/// <summary>
	/// Reports whether FindSpawnpoint gives a transform and can send a notification with the
	/// spawnpoint name; unlike SpawnPrefabs, it does not fall back to the main base.
	/// </summary>
	public override bool CanStart(bool sendNotification = false){

		bool haveSpawnPoint = FindSpawnpoint() != null;

		if(!haveSpawnPoint && sendNotification)
		{
			MGNotifications2.GetInstance().SendNotification(MGNotifications2.NotificationTypes.CANT_SPAWN_PREFAB, new object[]{
						spawnpoint.ToString()
					});
		}

		return haveSpawnPoint;
	}

}
