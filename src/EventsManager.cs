/*
 * Acts as a scene-wide event hub. Each static event has an instance method that raises it only
 * when it has subscribers, since invoking a null delegate throws. Subscribers attach to the static
 * events directly, while raisers reach the hub through GetInstance, which finds the component in
 * the scene and caches it. A coroutine started in Start raises OnRefreshResources every five
 * seconds. That event and OnGameStarted fire only while a network server is active.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using Random = UnityEngine.Random;

public class EventsManager : MonoBehaviour {
  /// <summary>
  /// The refresh loop starts once and runs until the object is destroyed or deactivated.
  /// </summary>
  private void Start() {
    StartCoroutine(RefreshCoroutine());
  }

  private IEnumerator RefreshCoroutine() {
    while (true) {
      // WaitForSeconds uses scaled time, so the interval stretches as Time.timeScale drops and
      // stalls at zero.
      yield return new WaitForSeconds(5);
      RefreshResources();
    }
  }

  /// <summary>
  /// Stays null while no EventsManager exists in the scene, and each GetInstance call then searches
  /// again.
  /// </summary>
  private static EventsManager _instance = null;
  
  public static EventsManager GetInstance() {
    if (_instance == null) {
      _instance = FindObjectOfType<EventsManager>();
    }

    return _instance;
  }
  
  // Event delegates
  public delegate void PlayerLoaded(Player player);

  /// <summary>
  /// Because the events are static, handlers stay attached across hub objects until they
  /// unsubscribe themselves.
  /// </summary>
  public static event PlayerLoaded OnPlayerLoaded;

  public void PlayerLoad(Player player) {
    if (OnPlayerLoaded != null) {
      OnPlayerLoaded(player);
    }
  }

  // Day start
  public delegate void DayStart();

  public static event DayStart OnDayStart;
  public void StartDay() {
    if (OnDayStart != null) {
      OnDayStart();
    }
  }

  // Night start
  public delegate void NightStart();

  public static event NightStart OnNightStart;

  public void StartNight() {
    if (OnNightStart != null) {
      OnNightStart();
    }
  }

  // Notification count change
  public delegate void NotificationCountChange();

  public static event NotificationCountChange OnNotificationCountChange;
  
  public void UpdateNotificationCount() {
    if (OnNotificationCountChange != null) {
      OnNotificationCountChange();
    }
  }
  
  // Notification popup
  public delegate void ShowNotificationPopupAction();

  public static event ShowNotificationPopupAction OnShowNotificationPopupAction;
  
  public void ShowNotificationPopup() {
    if (OnShowNotificationPopupAction != null) {
      OnShowNotificationPopupAction();
    }
  }
  
  // Game Saved
  public delegate void GameSavedAction();

  public static event GameSavedAction OnGameSaved;
  
  public void GameSaved() {
    if (OnGameSaved != null) {
      OnGameSaved();
    }
  }
  
  public enum VehicleAction {
    Enter,
    Exit,
    Attach,
    Detach,
    Raise,
    GoDown,
    Show,
    Hide,
    Change,
    CameraChange,
    Activate,
    Disactivate,
    StartAI,
  }

  public delegate void VehicleChangedAction(Vehicle newVehicle);

  public static event VehicleChangedAction OnChangeVehicle;
  
  public void VehicleChanged(Vehicle newVehicle) {
    if (OnChangeVehicle != null) {
      OnChangeVehicle(newVehicle);
    }
  }
    
  public delegate void AmountChangeAction();
  /// <summary>
  /// OnRefreshResources uses the parameterless AmountChangeAction type, and OnAmountChange further
  /// down uses RefreshResourcesAction. Both take no arguments.
  /// </summary>
  public static event AmountChangeAction OnRefreshResources;

  public delegate void ProductSpawnAction(Product product, string storeName);
  public static event ProductSpawnAction OnProductSpawnAction;
  
  public delegate void ProductBoughtNotificationAction(Product product);
  public static event ProductBoughtNotificationAction OnProductBoughtNotificationAction;
  
  public delegate void NoSpaceInStoreAction(Product product, string storeName);
  public static event NoSpaceInStoreAction OnNoSpaceInStoreAction;
  
  public delegate void NextTaskAction();
  public static event NextTaskAction OnNextTask;
  
  public delegate void PrepareNextTaskAction();
  public static event PrepareNextTaskAction OnPrepareNextTask;
  
  /// <summary>
  /// Requiring NetworkServer.active as well as subscribers makes the five-second refresh do nothing
  /// on a pure client.
  /// </summary>
  public void RefreshResources() {
    if (OnRefreshResources != null && NetworkServer.active) {
      OnRefreshResources();
    }
  }

  public delegate void GameStartedAction();
  public static event GameStartedAction OnGameStarted;

  /// <summary>
  /// This is server-only like RefreshResources, while GameLoaded below has no such check.
  /// </summary>
  public void GameStarted() {
    if (OnGameStarted != null && NetworkServer.active) {
      OnGameStarted();
    }
  }

  public delegate void GameLoadedAction();
  public static event GameLoadedAction OnGameLoaded;
  
  public void GameLoaded() {
    if (OnGameLoaded != null) {
      OnGameLoaded();
    }
  }

  public delegate void RefreshResourcesAction();

  public static event RefreshResourcesAction OnAmountChange;
  
  // On steering type change
  public delegate void ChangeSteeringTypeAction(string vehicle, string steeringType);

  public static event ChangeSteeringTypeAction OnChangeSteeringType;
  
  public void AmountChanged() {
    if (OnAmountChange != null) {
      OnAmountChange();
    }
  }

  public delegate void MapEnableAction(bool b);

  public static event MapEnableAction OnMapEnableAction;
  public void MapEnable(bool b) {
    if (OnMapEnableAction != null) {
      OnMapEnableAction(b);
    }
  }

  public delegate void ProjectFinishedAction(OnMapArea area);
  public static event ProjectFinishedAction OnProjectFinished;
  public void ProjectFinished(OnMapArea area) {
    if (OnProjectFinished != null) {
      OnProjectFinished(area);
    }
  }
  
  public void ChangeSteeringType(string vehicle, string steeringType) {
    if (OnChangeSteeringType != null) {
      OnChangeSteeringType(vehicle, steeringType);
    }
  }

  public delegate void SelectedTargetMapIconPointAction(Transform target);

  public static event SelectedTargetMapIconPointAction OnSelectedTargetMapIconPoint;
  /// <summary>
  /// Invoke(target) is the same call as the shorthand used by the other raisers.
  /// </summary>
  public void SelectedTargetMapIconPoint(Transform target) {
    if (OnSelectedTargetMapIconPoint != null) {
      OnSelectedTargetMapIconPoint.Invoke(target);
    }
  }

  public void ProductSpawned(Product product, string storeName) {
    if (OnProductSpawnAction != null) {
      OnProductSpawnAction(product, storeName);
    }
  }
  
  public void ProductBoughtNotification(Product product) {
    if (OnProductBoughtNotificationAction != null) {
      OnProductBoughtNotificationAction(product);
    }
  }
  
  public void NoSpaceInStore(Product product, string storeName) {
    if (OnNoSpaceInStoreAction != null) {
      OnNoSpaceInStoreAction(product, storeName);
    }
  }

  public delegate void FadeOutScreenAction();

  public static event FadeOutScreenAction OnFadeOutScreen;
  
  public void FadeOutScreen() {
    if (OnFadeOutScreen != null) {
      OnFadeOutScreen();
    }
  }

  public delegate void FadeOutInScreenAction(float seconds);

  public static event FadeOutInScreenAction OnFadeOutInScreen;


  /// <summary>
  /// The seconds value is passed through as given, and the hub does no timing of its own.
  /// </summary>
  public void FadeOutInScreen(float seconds) {
    if (OnFadeOutInScreen != null) {
      OnFadeOutInScreen(seconds);
    }
  }

  public delegate void FadeOutInTaskScreenAction(float seconds);
  public static event FadeOutInTaskScreenAction OnFadeOutInTaskScreen;


  public void FadeOutInTaskScreen(float seconds) {
    if (OnFadeOutInTaskScreen != null) {
      OnFadeOutInTaskScreen(seconds);
    }
  }
  
  public delegate void FadeInScreenAction();

  public static event FadeInScreenAction OnFadeInScreen;

  public void FadeInScreen() {
    if (OnFadeInScreen != null) {
      OnFadeInScreen();
    }
  }

  public delegate void EnableSkippAction(OnMapArea area);
  
  public static event EnableSkippAction OnEnableSkipp;

  public void EnableSkipp(OnMapArea area) {
    if (OnEnableSkipp != null) {
      OnEnableSkipp(area);
    }
  }



  public delegate void DisableSkippAction(OnMapArea area);

  public static event DisableSkippAction OnDisableSkipp;

  public void DisableSkipp(OnMapArea area) {
    if (OnDisableSkipp != null) {
      OnDisableSkipp(area);
    }
  }

  public delegate void ShowCraneButtonAction(bool value);

  public static event ShowCraneButtonAction OnShowCraneButton;

  public void ShowCraneButton(bool status) {
    if (OnShowCraneButton != null) {
      OnShowCraneButton(status);
    }
  }

  public void PrepareNextTask() {
    if (OnPrepareNextTask != null) {
      OnPrepareNextTask();
    }
  }
  
  public void NextTask() {
    if (OnNextTask != null) {
      OnNextTask();
    }
  }
  
  public delegate void DealerSelectVehicleAction(VehicleType type, int level);

  public static event DealerSelectVehicleAction OnDealerSelectVehicle;
  
  public void DealerSelectVehicle(VehicleType type, int level) {
    if (OnDealerSelectVehicle != null) {
      OnDealerSelectVehicle(type, level);
    }
  }
  
  public delegate void ConstructionProgressAction(int building, float percentage, ConstructionTask ct);

  public static event ConstructionProgressAction OnConstructionProgress;
  /// <summary>
  /// The percentage reaches handlers unchanged, with no clamping here.
  /// </summary>
  public void ConstructionProgressFun(int building, float percentage, ConstructionTask ct) {
    if (OnConstructionProgress != null) {
      OnConstructionProgress(building, percentage, ct);
    }
  }
  
  public delegate void ConstructionFinishAction(int building, bool state, ConstructionTask ct);

  public static event ConstructionFinishAction OnConstructionFinish;
  
  public void ConstructionFinishFun(int building, bool state, ConstructionTask ct) {
    if (OnConstructionFinish != null) {
      OnConstructionFinish(building, state, ct);
    }
  }

  /// <summary>
  /// This overload reports a finish with building -1, state true and no task, so handlers must
  /// accept -1 and a null ConstructionTask.
  /// </summary>
  public void ConstructionFinishFun() { ConstructionFinishFun(-1, true, null); }
}
