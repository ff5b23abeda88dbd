/*
 * Drives the top HUD bar: the current construction task's name, percentage and progress fill, the
 * player's coins, level and experience, the current vehicle's cargo fill, and an expandable list
 * of tasks. OnEnable subscribes the handlers to named MgEvents and to static events, and fills the
 * bar immediately from the selected construction; OnDisable removes the same handlers. Progress
 * events flow through UpdateText, while UpdateContentStart performs the initial fill with null
 * guards. Whenever the incoming task object differs from lastCt, the task list is rebuilt with its
 * open or closed state preserved.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UITopBar : MonoBehaviour {
	[Header("Events")]
	public string initEventName = "ProjectInitialized";
	public string finishEventName = "ProjectFinished";
	public string cargoChangedEventName = "ChangedCargoQuantity";
	public string vehicleChangedEventName = "ChangedVehicle";
	public string progressEventName;
	/// <summary>
	/// The looked-up instances are kept so that OnDisable can detach the same handlers.
	/// </summary>
	MgEventPlot initEventInstance;
	MgEventPlot finishEventInstance;
	MgEventVehicleFloat cargoEventInstance;
	MgEventVehicle vehicleChangedEventInstance;

	[Header("Components")]
	public GameObject currentTaskContainer;
	public Text percentageText;
	public Text taskName;
	public Image taskPercentageFill;

	public GameObject vehicleCargoContainer;
	public Text expText;
	public Text cargoText;
	public Image cargoFillSlider;
	public Image expFillSlider;

	public GameObject expContainer;
	public GameObject tasksContainer;
	public GameObject circle;

	public Toggle tasksToggle;
	public RectTransform taskPrefab;
	public RectTransform tasksList;
	public UITopBarTask actualTask;

	public Text mainCircleNumber;
	public UIProgressCircle mainProgressCircle;

	public Text coinsValue;

	public ModalWindowUI modalWindowUI;

	/// <summary>
	/// OpenTaskList appends every row it builds here.
	/// </summary>
	[HideInInspector]
	public List<UITopBarTask> tasksBars;
	/// <summary>
	/// The last task used to rebuild the list, compared by reference, so the list is rebuilt only
	/// when the task object changes.
	/// </summary>
	ConstructionTask lastCt;

	void OnEnable() {
		// Subscriptions happen only when the event system exists. Removing a delegate that was
		// never added from a C# event is a no-op, so OnDisable can unsubscribe the static events
		// unconditionally.
		if(MgEventSystem.instance != null) {
			EventsManager.OnConstructionProgress += UpdateText;

			initEventInstance = MgEvents<MgEventPlot>.instance[initEventName];
			if(initEventInstance != null) {
				initEventInstance += ConstructionStarted;
			}
			finishEventInstance = MgEvents<MgEventPlot>.instance[finishEventName];
			if(finishEventInstance != null) {
				finishEventInstance += ConstructionFinished;
			}
			cargoEventInstance = MgEvents<MgEventVehicleFloat>.instance[cargoChangedEventName];
			if(cargoEventInstance != null) {
				cargoEventInstance += ChangecQuantity;
			}
			EventsManager.OnChangeVehicle += VehicleChanged;
			EventsManager.OnConstructionFinish += HandleBuildingPhaseEvent;
			UIMapEvents.OnTrackingProjectChange += TrackingProjectChanged;
		}
		// With a selected construction that has a current task, the bar is filled at once from the
		// stored values rather than waiting for a progress event. With no selection, the circle
		// and modal are hidden.
		if(GameController.getInstance().currentSelectedConsruction != null) {
			if(GameController.getInstance().currentSelectedConsruction.building != null && GameController.getInstance().currentSelectedConsruction.building.currentTask != null) {
				UpdateContentStart(GameController.getInstance().currentSelectedConsruction.building.constructionID, GameController.getInstance().currentSelectedConsruction.building.currentTaskDonePercentage, GameController.getInstance().currentSelectedConsruction.building.currentTask.scriptableObject);
			}
		} else {
			if(circle != null) {
				circle.SetActive(false);
			}
			if(modalWindowUI != null) {
				modalWindowUI.gameObject.SetActive(false);
			}
		}
		// The task list starts collapsed on every enable.
		tasksContainer.SetActive(false);
		MGPaymentSystem.OnCoinChange += CoinUpdate;
		// Both calls fill coins, level and experience right away. The arguments to the phase
		// handler are ignored.
		CoinUpdate();
		HandleBuildingPhaseEvent(0, false, null);
	}

	void OnDisable() {
		if(initEventInstance != null) {
			initEventInstance -= ConstructionStarted;
		}
		if(finishEventInstance != null) {
			finishEventInstance -= ConstructionFinished;
		}
		EventsManager.OnConstructionProgress -= UpdateText;
		EventsManager.OnChangeVehicle -= VehicleChanged;
		if(cargoEventInstance != null) {
			cargoEventInstance -= ChangecQuantity;
		}
		EventsManager.OnConstructionFinish -= HandleBuildingPhaseEvent;
		MGPaymentSystem.OnCoinChange -= CoinUpdate;
		UIMapEvents.OnTrackingProjectChange -= TrackingProjectChanged;
	}

	void TrackingProjectChanged(OnMapArea area, bool refreshUI) {
		// Only acts when a refresh is requested. A null area hides the task section.
		if(refreshUI) {
			if(area != null) {
				currentTaskContainer.SetActive(true);
				if(area.building != null && area.building.currentTask != null) {
					int i = area.building.constructionID;
					float f = area.building.currentTaskDonePercentage;
					ConstructionTask ct = area.building.currentTask.scriptableObject;
					UpdateText(i, f, ct);
				}
			} else {
				currentTaskContainer.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Both this handler and the quantity handler ignore their arguments and reread the current
	/// vehicle from GameController.
	/// </summary>
	void VehicleChanged(Vehicle v) {
		CargoChanged();
	}

	private void CargoChanged() {
		if(cargoFillSlider != null && GameController.getInstance() != null && GameController.getInstance().currentVehicle != null) {
			// Clamped to the range 0 to 1 and truncated for the label, so 0.678 shows as "67%" and
			// 1.3 shows as "100%".
			float percentage = Mathf.Clamp01((GameController.getInstance().currentVehicle.GetCargoPercentage()));
			cargoFillSlider.fillAmount = percentage;
			cargoText.text = ((int)(percentage * 100)).ToString() + "%";
		}
	}

	/// <summary>
	/// f is the completed fraction of the task, and i equal to -1 means the names are read from the
	/// selected construction.
	/// </summary>
	void UpdateText(int i, float f, ConstructionTask ct) {
		circle.SetActive(true);
		modalWindowUI.gameObject.SetActive(true);
		float fTmp = 0;
		float defaultDuration = 2;
		if(!currentTaskContainer.activeSelf) {
			currentTaskContainer.SetActive(true);
		}
		if(percentageText != null) {
			percentageText.text = (int)(f * 100) + "%";
		}
		if(actualTask != null) {
			// completedTaskCounter holds a percentage, so dividing by 100 gives the previous
			// fraction, for example 40 gives 0.4. With no actualTask, fTmp stays 0.
			fTmp = actualTask.completedTaskCounter / 100;
			actualTask.completedTaskCounter = f * 100;
		}
		if(taskPercentageFill != null) {
			mainProgressCircle.Animate(f, 0);
		}
		// The fill is tweened towards f over two seconds. If f exceeds the previous fraction, the
		// tween is cancelled below and the fill jumps directly, so the tween only survives when
		// progress stayed the same or went down. For example, 0.4 followed by 0.55 jumps straight
		// to 0.55.
		LeanTween.value(taskPercentageFill.gameObject, taskPercentageFill.fillAmount, f, defaultDuration).setOnUpdate((float val) => {
			taskPercentageFill.fillAmount = val;
		});
		if(fTmp < f) {
			LeanTween.cancel(taskPercentageFill.gameObject);
			taskPercentageFill.fillAmount = Mathf.Clamp01(f);
		}
		// The current task of the selected construction supplies the name. Its custom description
		// wins over the template description unless the custom one is empty.
		if(i == -1) {
			if(GameController.getInstance().currentSelectedConsruction != null && GameController.getInstance().currentSelectedConsruction.building != null) {
				if(GameController.getInstance().currentSelectedConsruction != null && GameController.getInstance().currentSelectedConsruction.building != null && GameController.getInstance().currentSelectedConsruction.building.currentTask != null) {
					taskName.text = GameController.getInstance().currentSelectedConsruction.building.currentTask.scriptableObject.taskName;
				} else {
					taskName.text = ct.taskName;
				}
				if(GameController.getInstance().currentSelectedConsruction.building.currentTask != null) {
					modalWindowUI.headerText = GameController.getInstance().currentSelectedConsruction.building.currentTask.name;
					if(GameController.getInstance().currentSelectedConsruction.building.currentTask.customDescription.Length < 1) {
						modalWindowUI.descriptionText = GameController.getInstance().currentSelectedConsruction.building.currentTask.scriptableObject.taskDescription;
					} else {
						modalWindowUI.descriptionText = GameController.getInstance().currentSelectedConsruction.building.currentTask.customDescription;
					}
				}
			}
		} else if(taskName.text != ct.taskName) {
			if(GameController.getInstance().currentSelectedConsruction != null && GameController.getInstance().currentSelectedConsruction.building != null && GameController.getInstance().currentSelectedConsruction.building.currentTask != null) {
				taskName.text = GameController.getInstance().currentSelectedConsruction.building.currentTask.scriptableObject.taskName;
			} else {
				taskName.text = ct.taskName;
			}
			modalWindowUI.headerText = ct.taskName;
			modalWindowUI.descriptionText = ct.taskDescription;
		}
		// A new task object rebuilds the list, which stays open or closed as it was.
		if(ct != null && ct != lastCt) {
			RestartTaskList();
			lastCt = ct;
		}
	}
	/// <summary>
	/// Like UpdateText, but every component is null-checked, and it also sets the phase number and
	/// fill on the circle.
	/// </summary>
	void UpdateContentStart(int i, float f, ConstructionTask ct) {
		if(circle != null){
			circle.SetActive(true);
		}
		if(modalWindowUI != null) {
			modalWindowUI.gameObject.SetActive(true);
		}
		if(currentTaskContainer != null && !currentTaskContainer.activeSelf) {
			currentTaskContainer.SetActive(true);
		}
		if(percentageText != null) {
			percentageText.text = (int)(f * 100) + "%";
		}
		if(actualTask != null) {
			actualTask.completedTaskCounter = f * 100;
		}
		if(taskPercentageFill != null) {
			if(mainProgressCircle != null) {
				mainProgressCircle.Animate(f, 0);
			}
			LeanTween.value(taskPercentageFill.gameObject, taskPercentageFill.fillAmount, f, 2f).setOnUpdate((float val) => {
				taskPercentageFill.fillAmount = val;
			});
			taskPercentageFill.fillAmount = Mathf.Clamp01(f);
		}
		if(i == -1) {
			if(GameController.getInstance().currentSelectedConsruction != null) {
				if(GameController.getInstance().currentSelectedConsruction.building != null && GameController.getInstance().currentSelectedConsruction.building.currentTask != null) {
					taskName.text = GameController.getInstance().currentSelectedConsruction.building.currentTask.scriptableObject.taskName;
					modalWindowUI.headerText = GameController.getInstance().currentSelectedConsruction.building.currentTask.name;
					if(GameController.getInstance().currentSelectedConsruction.building.currentTask.customDescription.Length < 1) {
						modalWindowUI.descriptionText = GameController.getInstance().currentSelectedConsruction.building.currentTask.scriptableObject.taskDescription;
					} else {
						modalWindowUI.descriptionText = GameController.getInstance().currentSelectedConsruction.building.currentTask.customDescription;
					}
				} else if(ct != null) {
					taskName.text = ct.taskName;
				}
			}
		} else if(taskName.text != ct.taskName) {
			if(GameController.getInstance().currentSelectedConsruction != null && GameController.getInstance().currentSelectedConsruction.building != null && GameController.getInstance().currentSelectedConsruction.building.currentTask != null) {
				taskName.text = GameController.getInstance().currentSelectedConsruction.building.currentTask.scriptableObject.taskName;
			} else if(ct != null) {
				taskName.text = ct.taskName;
			}
			if(ct != null) {
				modalWindowUI.headerText = ct.taskName;
				modalWindowUI.descriptionText = ct.taskDescription;
			}
		}
		if(ct != null && ct != lastCt) {
			RestartTaskList();
			lastCt = ct;
		}
		// phaseNmr is the 1-based position of the current task in allTasks, with the last match
		// winning. It stays 0 when there is no match; for example, a current task in third place
		// gives 3.
		int phaseNmr = 0;
		if(GameController.getInstance().currentSelectedConsruction != null && GameController.getInstance().currentSelectedConsruction.building != null && GameController.getInstance().currentSelectedConsruction.building.allTasks != null) {
			for(int x = 0; x < GameController.getInstance().currentSelectedConsruction.building.allTasks.Count; x++) {
				if(GameController.getInstance().currentSelectedConsruction.building.allTasks[x] == GameController.getInstance().currentSelectedConsruction.building.currentTask) {
					phaseNmr = x + 1;
				}
			}
		}
		if(circle != null) {
			UIText txt = circle.GetComponentInChildren<UIText>();
			if(txt != null) {
				txt.text = phaseNmr.ToString();
			}
			// Unity's GetComponentInChildren checks the circle object itself before its children.
			Image img = circle.GetComponentInChildren<Image>();
			if(img != null) {
				img.fillAmount = f;
			}
		}
	}

	void ConstructionStarted(Plot plot) {
		currentTaskContainer.SetActive(true);
	}
	void ConstructionFinished(Plot plot) {
		currentTaskContainer.SetActive(false);
	}

	void ChangecQuantity(Vehicle veh, float percent) {
		CargoChanged();
	}
	/// <summary>
	/// Keeps the list's open or closed state: a closed list stays closed, and an open list is
	/// rebuilt with fresh data.
	/// </summary>
	public void RestartTaskList() {
		if (!tasksContainer.activeSelf) {
			CloseTaskList();
		}
		else {
			OpenTaskList();
		}
	}
	public void CloseTaskList() {
		tasksContainer.SetActive(false);
	}
	public void OpenTaskList() {
		if (GameController.getInstance().currentSelectedConsruction != null && GameController.getInstance().currentSelectedConsruction.building != null) {
			int phaseNmr = 0;
			actualTask = null;
			bool isAnyActive = false;
			bool isActiveFounded = false;
			// Unity's Destroy takes effect at the end of the frame, but the components array is
			// taken before the loop, so the rebuild is not affected.
			foreach (UITopBarTask tb in tasksList.GetComponentsInChildren<UITopBarTask>()) {
				Destroy(tb.gameObject);
			}
			foreach(MonoTask ct in GameController.getInstance().currentSelectedConsruction.building.allTasks) {
				phaseNmr++;
				if (ct.isCurrent) {
					isAnyActive = true;
					if (!isActiveFounded) {
						mainCircleNumber.text = phaseNmr.ToString();
						isActiveFounded = true;
					}
				}
				// Once the first current task is seen, isAnyActive stays true. Rows are built only
				// from that task onward; for example, tasks A, B (current) and C give rows
				// numbered 2 and 3, and the circle shows 2.
				if (isAnyActive) {
					RectTransform newTaskItem = Instantiate<RectTransform>(taskPrefab);
					// Scale and position are reset after parenting, so the row does not keep an
					// adjusted world scale from the prefab.
					newTaskItem.SetParent(tasksList);
					newTaskItem.localScale = Vector3.one;
					newTaskItem.localPosition = Vector3.zero;
					UITopBarTask newComp = newTaskItem.GetComponent<UITopBarTask>();
					newComp.stageName.text = ct.scriptableObject.taskName;
					newComp.stageNumber.text = phaseNmr.ToString();
					newComp.modalWindowUI.headerText = ct.scriptableObject.taskName;
					if(ct.customDescription.Length < 1) {
						newComp.modalWindowUI.descriptionText = ct.scriptableObject.taskDescription;
					} else {
						newComp.modalWindowUI.descriptionText = ct.customDescription;
					}
					tasksBars.Add(newComp);
					// Only the first current row becomes actualTask. Its counter is stored as a
					// percentage, the fraction times 100.
					if (ct.isCurrent && actualTask == null) {
						mainProgressCircle.Animate(GameController.getInstance().currentSelectedConsruction.building.currentTaskDonePercentage, 0);
						actualTask = newComp;
						actualTask.completedTaskCounter = GameController.getInstance().currentSelectedConsruction.building.currentTaskDonePercentage * 100;
					}
				}
			}
			tasksContainer.SetActive(true);
		}
	}
	/// <summary>
	/// Flips the list: closes it when open, otherwise rebuilds and opens it.
	/// </summary>
	public void OpenCloseTasksList() {
		if(tasksContainer.activeSelf) {
			CloseTaskList();
		} else {
			OpenTaskList();
		}
	}


	private void CoinUpdate() {
		coinsValue.text = GameController.getInstance().currentProfile.profileData.coins.ToString();
	}

	/// <summary>
	/// The parameters are ignored. Each call refreshes the experience fill and the "N lvl" text
	/// from the current profile.
	/// </summary>
	void HandleBuildingPhaseEvent(int val, bool val2, ConstructionTask task) {

		if(expFillSlider!=null && GameController.getInstance() != null && GameController.getInstance().currentProfile != null) {
			expFillSlider.fillAmount = GameController.getInstance().currentProfile.GetLevelFill();
		}
		if (expText != null && GameController.getInstance() != null && GameController.getInstance().currentProfile != null) {
			expText.text = GameController.getInstance().currentProfile.playerLevel.ToString()+" lvl";
		}
	}


}
