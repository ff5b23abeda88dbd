// Game class: a timed side-quest site (sibling of Plot and SpecialBuilding) running a QuestProject.
using System;
using UnityEngine;

/// <summary>
/// A site that offers currentProject as a side quest. Claiming it (UIMapPlot.Claim) spawns the
/// project's building, marks it as a quest (Building.questField) and runs Building.Init(QuestProject);
/// the quest tasks add their QUEST stock unless the quest was restored from a save (loadedData).
/// The quest must be finished within currentProject.timeLimit minutes (deadline, in ticks); when
/// the last task ends Building calls FinishQuest, and when the deadline passes the quest is given
/// up. Either way the site is cleared and resetDate records when.
/// </summary>
public class QuestArea : OnMapArea
{
	[Header("Quest")]
	public QuestProject currentProject;

	/// <summary>
	/// True when the running quest was restored from a save, so its starting stock is not added again.
	/// </summary>
	[HideInInspector] public bool loadedData = false;

	/// <summary>
	/// DateTime ticks by which the quest must be finished; 0 while no quest runs.
	/// </summary>
	[HideInInspector] public long deadline = 0;

	/// <summary>
	/// DateTime ticks when the last quest here ended; 0 if none has.
	/// </summary>
	[HideInInspector] public long resetDate = 0;

	/// <summary>
	/// Progress of the current quest task, 0..1.
	/// </summary>
	[HideInInspector] public float taskProgress = 0f;

	/// <summary>
	/// Progress of the whole quest, 0..1.
	/// </summary>
	[HideInInspector] public float percentage = 0f;

	protected override void Start()
	{
		base.Start();
		if (vsp == null)
		{
			vsp = GetComponent<VehicleSpawnpoints>();
		}
	}

	private void Update()
	{
		// An unfinished quest past its deadline is given up.
		if (owned && !finished && building != null && deadline > 0 && DateTime.Now.Ticks > deadline)
		{
			EndQuest(false);
		}
	}

	/// <summary>
	/// Takes the quest: ownership is set by the caller (UIMapPlot) or here.
	/// </summary>
	public override void Claim()
	{
		if (currentProject == null || building != null)
		{
			return;
		}
		owned = true;
		finished = false;
		loadedData = false;
		deadline = DateTime.Now.AddMinutes(currentProject.timeLimit).Ticks;
		InitQuest();
		if (GameController.getInstance().currentQuests != null && !GameController.getInstance().currentQuests.Contains(this))
		{
			GameController.getInstance().currentQuests.Add(this);
		}
		GameController.getInstance().UpdateQuestAreasData();
	}

	/// <summary>
	/// Spawns (or reuses) the quest building and initialises it as a quest.
	/// </summary>
	private void InitQuest()
	{
		CreateCulligGroup();
		DisableAISpawn();
		if (building != null || currentProject == null)
		{
			return;
		}

		if (ObjectsToDisable != null)
		{
			SetPropsActive(false);
		}
		if (removeAfterConstruction != null)
		{
			for (int i = 0; i < removeAfterConstruction.Count; i++)
			{
				if (removeAfterConstruction[i] != null)
				{
					removeAfterConstruction[i].SetActive(false);
				}
			}
		}

		project = currentProject;
		GameObject prefab = currentProject.GetPrefab();
		if (prefab != null && GetComponentInChildren<Building>() == null)
		{
			GameObject go = Instantiate(prefab, transform.position, transform.rotation) as GameObject;
			go.transform.parent = transform;
			building = go.GetComponent<Building>();
		}
		else
		{
			building = GetComponentInChildren<Building>();
		}

		if (building != null)
		{
			building.area = this;
			building.questField = true;
			building.Init(currentProject);
			building.loaded = true;
		}
		finished = false;
	}

	/// <summary>
	/// Called by Building with the current task's progress (0..1).
	/// </summary>
	public void TaskProgress(float fraction)
	{
		taskProgress = Mathf.Clamp01(fraction);
		percentage = 0f;
		if (building != null && building.allTasks.Count > 0)
		{
			// Tasks done before the current one plus the current task's share, over all tasks.
			float done = building.allTasks.Count - building.tasks.Count - 1 + taskProgress;
			percentage = Mathf.Clamp01(done / building.allTasks.Count);
		}
	}

	/// <summary>
	/// Called by Building when the last quest task has ended.
	/// </summary>
	public void FinishQuest()
	{
		EndQuest(true);
	}

	private void EndQuest(bool completed)
	{
		if (!completed && building != null)
		{
			// A given-up quest takes back its stock as a finished one does.
			for (int i = 0; i < building.allTasks.Count; i++)
			{
				if (building.allTasks[i] != null && building.allTasks[i].task != null)
				{
					building.allTasks[i].task.QuestEnd();
				}
			}
		}
		if (GameController.getInstance().currentQuests != null)
		{
			GameController.getInstance().currentQuests.Remove(this);
		}
		percentage = completed ? 1f : percentage;
		SpawnFinishedBuilding(false);
		owned = false;
		loadedData = false;
		deadline = 0;
		resetDate = DateTime.Now.Ticks;
		currentProject = null;
	}

	/// <summary>
	/// Clears the site: the quest building goes, the props and road traffic come back and the site
	/// counts as finished.
	/// </summary>
	public override void SpawnFinishedBuilding(bool loading = false)
	{
		DespawnContener();
		if (building != null)
		{
			building.UnchangeLayers();
			Destroy(building.gameObject);
			building = null;
		}
		if (ObjectsToDisable != null)
		{
			SetPropsActive(true);
		}
		base.SpawnFinishedBuilding(loading);

		if (GameController.getInstance().currentConsructions != null)
		{
			GameController.getInstance().currentConsructions.Remove(this);
		}
		if (GameController.getInstance().currentSelectedConsruction == this)
		{
			if (GameController.getInstance().currentConsructions != null && GameController.getInstance().currentConsructions.Count > 0)
			{
				GameController.getInstance().SelectConstruction(GameController.getInstance().currentConsructions[0]);
			}
			else
			{
				GameController.getInstance().SelectConstruction(null);
			}
		}
	}

	public override PlotData SaveData()
	{
		PlotData pd = base.SaveData();
		if (building != null && !finished)
		{
			if (bsd == null)
			{
				bsd = GetComponentInChildren<BuildingSaveData>();
			}
			if (bsd != null)
			{
				bsd.PackData(ref pd);
			}
		}
		pd.plotObject = plotObj;
		pd.owned = owned;
		pd.finishedBuilding = finished;
		pd.qProject = currentProject;
		pd.resetDate = resetDate;
		pd.deadline = deadline;
		return pd;
	}

	public override void LoadData(PlotData pd)
	{
		if (pd == null || pd.plotObject != plotObj)
		{
			return;
		}
		owned = pd.owned;
		finished = pd.finishedBuilding;
		resetDate = pd.resetDate;
		deadline = pd.deadline;
		if (pd.qProject != null)
		{
			currentProject = pd.qProject;
		}
		base.LoadData(pd);

		if (finished)
		{
			// A finished quest leaves nothing to do here.
			currentProject = null;
			return;
		}

		if (owned && currentProject != null)
		{
			loadedData = true;
			InitQuest();
			if (building != null)
			{
				building.LoadData(pd);
			}
			if (GameController.getInstance().currentQuests != null && !GameController.getInstance().currentQuests.Contains(this))
			{
				GameController.getInstance().currentQuests.Add(this);
			}
		}
	}
}
