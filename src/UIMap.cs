/*
 * Runs a full-screen map panel. A straight-down orthographic camera renders the world, and a
 * scrollable list mirrors the map icons found in the scene. Enabling the panel hides the main
 * camera, centres the map camera over the current vehicle, gathers the icons, builds list entries
 * for the configured filters and refreshes their colours. Disabling it restores the small-map
 * state. Zoom, drag and click input move or resize the camera; RecalculateMapBounds turns the
 * camera's orthographic size into a position range that KeepCameraInBounds enforces every
 * LateUpdate. Icons and list entries are linked both ways through listItem and iconPoint, and
 * lastItem holds the single icon whose pulse is showing.
 */
using UnityEngine;
using System.Collections; 
using System.Collections.Generic;
using UnityEngine.EventSystems; 
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Linq;

/// <summary>
/// Unity calls OnEnable and OnDisable as the panel is shown and hidden, and those two methods
/// switch the camera, the main camera and the mode between the full map and the small map.
/// </summary>
public class UIMap : UIPanel
{
	/// <summary>
	/// SMALL is set while the panel is disabled and the small map widget is showing; NORMAL is set
	/// while the full panel is open. Only NORMAL changes behaviour here: LateUpdate forces the
	/// straight-down rotation, and UIControl_OnClosePopups acts only in that mode.
	/// </summary>
	public enum MapCameraMode
	{
		SMALL,
		NORMAL,
	}
	
	public MapCameraMode mode;
	
	public GameObject player;
	
	/// <summary>
	/// SetStartFiltrs and CheckFilters instantiate these prefabs, one per icon type. Each prefab
	/// must carry the MapItem subclass for its type (for example, lotItem a MapItemLot), because
	/// the fetched component is dereferenced straight away.
	/// </summary>
	[Header("Left Menu Prefabs")]	
	public RectTransform simpleItem;
	public RectTransform lotItem;
	public RectTransform contractItem;
	public RectTransform vehicleItem;
	public RectTransform storeItem;
	public RectTransform baseItem;
	public RectTransform productItem;

    public RectTransform snappableItem;
	
	/// <summary>
	/// smallMap is hidden while the full map is open and shown again in OnDisable.
	/// </summary>
	public RectTransform smallMap;
	public RectTransform normalMap;
	
	/// <summary>
	/// Parent of the list entries. Its ToggleGroup is shared by every created entry, so selecting
	/// one entry turns the previous one off.
	/// </summary>
	public RectTransform itemsList;
	
	/// <summary>
	/// List entries in creation order: filter order, then type order within a filter, then icon
	/// priority. SelectItem uses an entry's index here to choose the scroll position.
	/// </summary>
	private List<MapItem> mapItems = new List<MapItem>();
	
	/// <summary>
	/// Every icon known to the map, sorted by ascending priority after each UpdatePointsList.
	/// Entries whose objects have been destroyed compare equal to null, which is why each loop over
	/// this list skips nulls.
	/// </summary>
	private List<MapIconPoint> iconPoints = new List<MapIconPoint>();
	
	/// <summary>
	/// Its "IsVisible" bool slides the list panel in and out.
	/// </summary>
	public Animator showHideAnimator;
	
	/// <summary>
	/// The map's top-down orthographic camera. MoveCamera, Zoom's nudges and KeepCameraInBounds all
	/// act through its Rigidbody, and the clamping does nothing without one.
	/// </summary>
	public Camera renderTextureCam;

	public Camera UICamera;
	
	/// <summary>
	/// Orthographic half-heights in world units. normalCameraSize is used for the small map,
	/// fullCameraSize on opening, and Zoom clamps to the range min..max. Icon scale uses the
	/// normalised size (size - min) / (max - min); for example, 155 gives 35/60 ≈ 0.583.
	/// </summary>
	public float normalCameraSize = 150f;
	public float fullCameraSize = 155f;
    public float minCameraSize = 120f;
    public float maxCameraSize = 180f;

    /// <summary>
    /// SelectItem and ItemStateChanged use this Y value when they place the camera.
    /// </summary>
    public float mapCameraHeight = 1700f;
    public float playerMapHeight = 1699f;

    private float mapHeight;
    private float mapWidth;

    /// <summary>
    /// Holds the visibility read just before ShowHidePanel flips it.
    /// </summary>
    private bool state = true;

    /// <summary>
    /// The icon whose pulse is currently showing. Every selection path hides this pulse before it
    /// replaces the icon, so at most one icon pulses at a time.
    /// </summary>
    private MapIconPoint lastItem;

    /// <summary>
    /// Label and icon tints: colorW for reachable targets, colorGray for targets gated by level or
    /// lock.
    /// </summary>
    private Color colorW = new Color(255, 255, 255);
    private Color colorGray = new Color(0.5f, 0.5f, 0.5f);

    /// <summary>
    /// OnEnable captures Camera.main here and deactivates it while the map is open; OnDisable
    /// reactivates this same object.
    /// </summary>
    public Camera mainCamera;

    private bool colorSet = false;

	private Transform playerTransform;
    /// <summary>
    /// Cached in OnEnable. Update, ShowPlayerPosition and ShowCurrentTask read it, so they depend
    /// on OnEnable having run first.
    /// </summary>
    private Transform renderTextureTransform;

    /// <summary>
    /// Each filter lists icon types and carries an isActive flag. A type can appear in several
    /// filters; in CheckFilters the last filter that lists the type decides whether its entries end
    /// up shown or hidden.
    /// </summary>
    public UIMapFilter[] filters;

    public ScrollRect scrollRect;

    public LayerMask mapMask;
	
	/// <summary>
	/// Sets up the full map. The camera size and position must be set before the bounds are
	/// recalculated and clamped, and the icon list must be gathered before entries are built from
	/// it.
	/// </summary>
	private void OnEnable()
	{

        // Tells the event system that the full map is now open; OnDisable sends false.
        EventsManager.GetInstance().MapEnable(true);

        // Zoom rescales icons directly, so each icon is reset before the full map opens.
        foreach (MapIconPoint icon in iconPoints)
        {
            if (icon != null)
            {
                icon.ResetScale();
            }
        }

        smallMap.gameObject.SetActive(false);
        mode = MapCameraMode.NORMAL;

        // The map always opens at fullCameraSize (155 by default), whatever zoom the user left it
        // at.
        renderTextureCam.GetComponent<Camera>().orthographicSize = fullCameraSize;

        renderTextureTransform = renderTextureCam.GetComponent<Transform>();

        // An X rotation of 90 degrees points the camera straight down, so its X and Y view axes
        // map to world X and Z.
        renderTextureCam.GetComponent<Transform>().eulerAngles = new Vector3(90, 0, 0);

        Transform vehicle = GameController.getInstance().currentVehicle.GetComponent<Transform>();
        
        // Centres on the current vehicle but keeps the camera's height. GameController must have a
        // current vehicle here, because its transform is read without a check.
        renderTextureTransform.position = new Vector3(vehicle.position.x, renderTextureTransform.position.y, vehicle.position.z);
		
		mainCamera = Camera.main;

        if (mainCamera != null)
        {
            // Deactivating the main camera leaves the map camera as the view being drawn while the
            // panel is open.
            mainCamera.gameObject.SetActive(false);
        }
		// UpdatePointsList runs first so that newly spawned icons get entries. SetStartFiltrs then
		// creates and shows entries for every filtered type, and CheckFilters hides the entries of
		// inactive filters.
		UpdatePointsList();
		SetStartFiltrs();
        CheckFilters();

        // The bounds depend on the orthographic size set above, so they are recomputed before the
        // opening position is clamped into them.
        RecalculateMapBounds();
        KeepCameraInBounds();

        float normalizedCamSize = (renderTextureCam.GetComponent<Camera>().orthographicSize - minCameraSize) / (maxCameraSize - minCameraSize);

        float iconPointsScale = Mathf.Lerp(7f, 35f, normalizedCamSize);

        TargetsListUpdating();
        TutorialManager.GetInstance().TriggerTutorial(25, true, false);
        TutorialManager.GetInstance().TriggerTutorial(8, true, true);
    }

    public void ClosePanel()
	{
		// Does nothing when no ScreenManager instance exists.
		if(ScreenManager.GetInstance () != null)
		{
			ScreenManager.GetInstance ().ClosePanel ();
		}
	}

	private void Awake()
	{
	}
	
	private void Start()
	{
		
	}
	
	
	/// <summary>
	/// Searches the whole scene rather than iconPoints and destroys every VEHICLE icon together
	/// with its list entry. The destroyed icons stay in iconPoints as null-equal references, and
	/// the loops that use that list skip them.
	/// </summary>
	private void OnGameEnded()
	{
		List<MapIconPoint> mapPoints = ((MapIconPoint[])FindObjectsOfType(typeof(MapIconPoint))).ToList();
		for(int i=0;i<mapPoints.Count ;i++)
		{
			if(mapPoints[i].type == MapIconPoint.MapIconType.VEHICLE)
			{
				if(mapPoints[i].listItem!=null)
				{
					Destroy(mapPoints[i].listItem.gameObject);
				}
				
				Destroy(mapPoints[i].gameObject);
			}
		}
	}
	
	private void OnVehicleChange()
	{
		CheckTransform ();
	}
	
	private void OnExitVehicleAction(Vehicle vehicle)
	{
		CheckTransform ();
	}
	
	private void OnEnterVehicleAction(Vehicle vehicle)
	{
		CheckTransform ();
	}
	
	/// <summary>
	/// Reverses OnEnable. The null checks matter because Unity also calls OnDisable while objects
	/// are being torn down, when singletons and referenced objects may already be destroyed.
	/// </summary>
	private void OnDisable()
	{
        if (EventsManager.GetInstance() != null)
        {
            EventsManager.GetInstance().MapEnable(false);
        }

        if (iconPoints != null)
        {
            for (int i = 0; i < iconPoints.Count; i++)
            {
                if (iconPoints[i] != null)
                {
                    iconPoints[i].ResetScale();
                }
            }
        }

        if (smallMap != null)
        {
            smallMap.gameObject.SetActive(true);
        }
        mode = MapCameraMode.SMALL;
		
		if(renderTextureCam!=null)
        { 
            if (renderTextureCam != null)
            {
                // Shrinks the view back to normalCameraSize (150 by default) and recomputes the
                // bounds for that view.
                renderTextureCam.orthographicSize = normalCameraSize;
            }
            RecalculateMapBounds();
        }
		if(lastItem!=null)
		{
			// Hides the selection pulse so that it does not stay visible on the small map.
			lastItem.HidePulse();
		}

        if (mainCamera != null)
        {
            mainCamera.gameObject.SetActive(true);
        }
    }
	
	private void CheckTransform()
	{
	}
	
	/// <summary>
	/// Appends the icon without sorting it or checking for a duplicate; a point added twice stays
	/// in the list twice. The next UpdatePointsList re-sorts the list by priority.
	/// </summary>
	public void AddMapPoint(MapIconPoint point)
	{
		iconPoints.Add(point);
	}
	
	

	
	/// <summary>
	/// Acts only while the full map is open.
	/// </summary>
	private void UIControl_OnClosePopups()
	{
		if (mode == MapCameraMode.NORMAL)
		{
			OpenCloseMapOld ();
		}
	}
	
	public void OpenCloseMapOld()
	{
        float normalizedCamSize = (renderTextureCam.orthographicSize - minCameraSize) / (maxCameraSize - minCameraSize);

        float iconPointsScale = Mathf.Lerp(13f, 50f, normalizedCamSize);
	}
	
	/// <summary>
	/// Merges the scene's icons into iconPoints. Except yields the found icons that are not already
	/// listed, then the whole list is stably re-sorted by ascending priority. FindObjectsOfType
	/// returns only active objects, so an icon that is inactive at that moment is not picked up,
	/// and icons already listed are never removed.
	/// </summary>
	public void UpdatePointsList()
	{

		MapIconPoint[] newPoints = FindObjectsOfType<MapIconPoint>();
		
		IEnumerable<MapIconPoint> newheadlines = newPoints.Except(iconPoints);
		
		foreach(MapIconPoint headline in newheadlines)
		{
			iconPoints.Add (headline);
		}
		
		iconPoints = iconPoints.OrderBy(g => g.priority).ToList();
		
	}
	
	/// <summary>
	/// Flips the animator's current IsVisible value, so repeated calls alternate between opening
	/// and closing the list.
	/// </summary>
	public void ShowHidePanel()
	{
		state = showHideAnimator.GetBool ("IsVisible");
		showHideAnimator.SetBool ("IsVisible", !state);
	}

	
	/// <summary>
	/// A negative step shrinks the orthographic size, so the view covers less ground. Each step is
	/// 20 units.
	/// </summary>
	public void ZoomIn()
	{
		Zoom(-20f);
	}
	
	public void ZoomOut()
	{
		Zoom(20f);
	}
	
	private Rigidbody cameraRigidbody;
	
	/// <summary>
	/// Changes the view size by value and clamps it to min..max; for example, 175 + 20 = 195 is
	/// clamped to 180. An out-of-range camera is then nudged by value units along the offending
	/// axis, so the direction of the nudge follows value's sign. These checks still use the bounds
	/// from before the zoom, because RecalculateMapBounds runs only at the end.
	/// </summary>
	public void Zoom(float value)
	{
		renderTextureCam.orthographicSize = renderTextureCam.orthographicSize + value;
		
		if (renderTextureCam.orthographicSize < minCameraSize)
		{
            renderTextureCam.orthographicSize = minCameraSize;
		}
		
		if (renderTextureCam.orthographicSize > maxCameraSize)
		{
            renderTextureCam.orthographicSize = maxCameraSize;
		}

		cameraRigidbody = renderTextureCam.GetComponent<Rigidbody>();
		
		if (renderTextureCam.transform.position.x < minX) 
		{
			cameraRigidbody.MovePosition(cameraRigidbody.position + value * Vector3.right);
		}
		if (renderTextureCam.transform.position.x > maxX) 
		{
			cameraRigidbody.MovePosition(cameraRigidbody.position - value * Vector3.right);
		}
		if (renderTextureCam.transform.position.z < minZ) 
		{
			cameraRigidbody.MovePosition(cameraRigidbody.position + value * Vector3.forward);
			
		}
		if (renderTextureCam.transform.position.z > maxZ) 
		{
			cameraRigidbody.MovePosition(cameraRigidbody.position - value * Vector3.forward);
			
		}
		
        // Mathf.Lerp clamps its t, so icon scale runs from 7 at minCameraSize to 35 at
        // maxCameraSize. For example, a size of 150 gives t = 0.5 and a scale of 21 on all three
        // axes.
        float normalizedCamSize = (renderTextureCam.GetComponent<Camera>().orthographicSize - minCameraSize) / (maxCameraSize - minCameraSize);

        float iconPointsScale = Mathf.Lerp(7f, 35f, normalizedCamSize);

        foreach (MapIconPoint icon in iconPoints)
		{
            if (icon != null)
            {
                icon.GetComponent<Transform>().localScale = new Vector3(iconPointsScale, iconPointsScale, iconPointsScale);
            }
		}
		
		
		
		// Recomputes the bounds for the new view size; KeepCameraInBounds applies them in the next
		// LateUpdate.
		RecalculateMapBounds();
		
		
	}
	
	/// <summary>
	/// Handles a click on the map image. pos is read in renderTextureCam's pixel coordinates, not
	/// the screen's. A hit icon has its list entry selected, its pulse shown, the list scrolled to
	/// it and opened, and the camera clamped back inside the bounds at mapCameraHeight.
	/// </summary>
	public void SelectItem(Vector2 pos)
	{

        Ray ray = renderTextureCam.ScreenPointToRay(pos);
		RaycastHit hit;

        // The ray considers only colliders on the "Map" layer and reaches at most 1000 units from
        // the camera.
        int layerMask = 1 << LayerMask.NameToLayer("Map");

        if (Physics.Raycast(ray, out hit, 1000, layerMask))

        {
			// GetComponentInParent also checks the hit object itself. The child search covers
			// colliders placed above the MapIconPoint in the hierarchy.
			MapIconPoint item =	hit.transform.GetComponentInParent<MapIconPoint>();
			
			if (item == null) 
			{
				item = hit.transform.GetComponentInChildren<MapIconPoint>();
			}
			
			if (item) 
			{
				int index = 0;
                // Every toggle is cleared first so that only the matching entry ends up on.
                itemsList.GetComponent<ToggleGroup>().SetAllTogglesOff();
                foreach (MapItem listItem in mapItems) 
				{
					if (listItem.iconPoint == item) 
					{
						if (lastItem != null)
						{
							lastItem.HidePulse();
						}
						
						
						
						listItem.GetComponent<Toggle>().isOn = true;
						
						
						lastItem = item;
						
                        item.ShowPulse();

// A y of 1 is the top of the list. For example, the entry at index 2 of 10 gives 1 - 2/10 = 0.8.
// The index counts hidden entries too, because it is taken from mapItems.
scrollRect.normalizedPosition = new Vector2(0f, 1f - index * 1f /  mapItems.Count) ;
	
						if (showHideAnimator.GetBool ("IsVisible") == false)
						{
							showHideAnimator.SetBool ("IsVisible", true);
						}
					
					
						// The camera is not moved to the icon here. Only out-of-range axes are
						// snapped to the nearest bound, and the height is reset to
						// mapCameraHeight.
						if (renderTextureCam.transform.position.x < minX) 
						{
							renderTextureCam.transform.position = new Vector3(minX, mapCameraHeight, renderTextureCam.transform.position.z);
						}
						
						if (renderTextureCam.transform.position.x > maxX) 
						{
							renderTextureCam.transform.position = new Vector3(maxX, mapCameraHeight, renderTextureCam.transform.position.z);
						}
						
						if (renderTextureCam.transform.position.z < minZ) 
						{
							renderTextureCam.transform.position = new Vector3(renderTextureCam.transform.position.x, mapCameraHeight, minZ);
						}
						
						if (renderTextureCam.transform.position.z > maxZ) 
						{
							renderTextureCam.transform.position = new Vector3(renderTextureCam.transform.position.x, mapCameraHeight, maxZ);
						}
					}
					

					// Increments for every entry so that index matches the entry's position in
					// mapItems.
					index++;
				}
			}
		}
	}
	
	/// <summary>
	/// Handles a list entry's toggle change. The current pulse is always cleared. If the entry is
	/// now on and has an icon, that icon pulses and the camera is centred over it at
	/// mapCameraHeight; the next LateUpdate clamps that spot into the bounds. Turning an entry off
	/// leaves the camera where it is.
	/// </summary>
	public void ItemStateChanged(MapItem item)
	{
		if (lastItem != null)
		{
			lastItem.HidePulse();
			
			lastItem = null;
		}
		
		if (item.GetComponent<Toggle>().isOn && item.iconPoint != null)
		{
			item.iconPoint.ShowPulse();
			
			lastItem = item.iconPoint;
			
			renderTextureCam.GetComponent<Transform>().position = new Vector3(item.iconPoint.GetComponent<Transform>().position.x, mapCameraHeight, item.iconPoint.GetComponent<Transform>().position.z);
		}
	}
	
	/// <summary>
	/// Centres the map on the current vehicle and keeps the camera's height.
	/// </summary>
	public void ShowPlayerPosition()
	{
        Transform vehicle = GameController.getInstance().currentVehicle.GetComponent<Transform>();

		renderTextureTransform.position = new Vector3(vehicle.position.x, renderTextureTransform.position.y, vehicle.position.z);
	}
   
	public void ShowCurrentTask()
	{
        MapIconPoint[] iconPoints = FindObjectsOfType<MapIconPoint>();

        // Moves the camera only when a construction is selected and it has a building. That
        // building's questTarget must then be set, because it is read without a check.
        if (GameController.getInstance().currentSelectedConsruction != null && GameController.getInstance().currentSelectedConsruction.building != null)
        {
            Transform buildingPos = GameController.getInstance().currentSelectedConsruction.building.questTarget.transform;

            renderTextureTransform.position = new Vector3(buildingPos.position.x, renderTextureTransform.position.y, buildingPos.position.z);
        }
    }

	/// <summary>
	/// Pushes the camera opposite to the drag. Each axis gets a force only while the camera is
	/// inside the range, or when the drag points back into it. For example, delta (2, 0) gives a
	/// force of (-100, 0, 0), but at x &gt;= maxX that push is allowed only when delta.x &gt; 0.
	/// AddForce uses its default force mode, so the resulting speed depends on the Rigidbody's mass
	/// and drag.
	/// </summary>
	public void MoveCamera(Vector2 delta)
	{
		Vector3 force = Vector3.zero;

        if(cameraRigidbody == null)
        {
            cameraRigidbody = renderTextureCam.GetComponent<Rigidbody>();
        }
		
		// At or past minX, only a negative delta.x, which yields a +x force, is allowed; at or
		// past maxX, only a positive delta.x is allowed.
		if (renderTextureCam.transform.position.x > minX || delta.x < 0) 
		{
			if (renderTextureCam.transform.position.x < maxX || delta.x > 0)
			{
				force.x = delta.x * -50;
			}
		}


		if (renderTextureCam.transform.position.z > minZ || delta.y < 0) 
		{
			if (renderTextureCam.transform.position.z < maxZ || delta.y > 0)
			{
				force.z = delta.y * -50;
			}
		}
		
        if(cameraRigidbody != null)
        {
            cameraRigidbody.AddForce(force);
        }

        
		
	}
	
	public Vector2 DragMovementSpeed = new Vector2(0.5f, 0.35f);
	private Vector3 DragOffset = Vector3.zero;
	
	/// <summary>
	/// Adds a drag delta to DragOffset. Screen x maps to world -x and screen y maps to world -z,
	/// each scaled by DragMovementSpeed; for example, pos (10, 20) adds (-5, 0, -7).
	/// </summary>
	public void SetDragPosition(Vector3 pos)
	{
		DragOffset.x += -pos.x * DragMovementSpeed.x;
		DragOffset.z += -pos.y * DragMovementSpeed.y;
	}
	
	private void Update()
	{
		Vector3 targetPosition = renderTextureTransform.position;

		targetPosition += DragOffset;
		
		float delta = (targetPosition - renderTextureTransform.position).magnitude;
    }

	/// <summary>
	/// World-space edges of the map area. The private limits below are these edges shrunk by the
	/// current view extent; their initial values are replaced as soon as RecalculateMapBounds runs.
	/// </summary>
	[Header("Map bounds")]
	public float const_maxX = 276f;
	public float const_minX = -1178f;
	public float const_maxZ = -296f;
	public float const_minZ = -1754f;

	private float maxX;
	private float minX = -948f;
	
	private float maxZ = - 497f;
	private float minZ = -1518f;
	
	private bool isMousePressed = false;
	
	/// <summary>
	/// Runs after physics and Update each frame. It reasserts the straight-down rotation in NORMAL
	/// mode and then clamps the position before the frame is rendered.
	/// </summary>
	private void LateUpdate()
	{
		if (mode == MapCameraMode.NORMAL)
		{
            renderTextureTransform.eulerAngles = new Vector3(90, 0, 0);
        }

        KeepCameraInBounds();
	}

    /// <summary>
    /// Shrinks the map edges by the view size. X loses size on each side and Z loses size * h / w,
    /// taken from the screen's dimensions. For example, size 150 on 1920x1080 gives offsetZ 65.625,
    /// maxX 126, minX -1028, maxZ -380.375 and minZ -1669.625.
    /// </summary>
    private void RecalculateMapBounds()
    {
        if(renderTextureCam == null)
        {
            return;
        }

		float mapOffsetX = renderTextureCam.orthographicSize;

        float mapOffsetZ = mapOffsetX * (1f - (float)Screen.height / (float)Screen.width);

        maxX = const_maxX - mapOffsetX;
        maxZ = const_maxZ - mapOffsetX + mapOffsetZ;
        
        minX = const_minX + mapOffsetX;
        minZ = const_minZ + mapOffsetX - mapOffsetZ;
        
    }

    /// <summary>
    /// Clamps each axis that is past a bound, whatever its velocity, and zeroes that velocity
    /// component so the Rigidbody stops pushing outward. Max is tested before min; for example, z =
    /// -300 against maxZ -380.375 becomes -380.375. Nothing is clamped when the camera has no
    /// Rigidbody.
    /// </summary>
    private void KeepCameraInBounds()
    {
        if (cameraRigidbody == null)
        {
            cameraRigidbody = renderTextureCam.GetComponent<Rigidbody>();
        }

        if (cameraRigidbody != null)
        {
            Vector3 velocity = cameraRigidbody.velocity;
            Vector3 mapCamPos = renderTextureCam.transform.position;

            if ((velocity.z > 0 && mapCamPos.z > maxZ) || mapCamPos.z > maxZ)
            {
                mapCamPos.z = maxZ;
                velocity.z = 0;
            }
            else if ((velocity.z < 0 && mapCamPos.z < minZ) || mapCamPos.z < minZ)
            {
                mapCamPos.z = minZ;
                velocity.z = 0;
            }

            if ((velocity.x > 0 && mapCamPos.x > maxX) || mapCamPos.x > maxX)
            {
                mapCamPos.x = maxX;
                velocity.x = 0;
            }
            else if ((velocity.x < 0 && mapCamPos.x < minX) || mapCamPos.x < minX)
            {
                mapCamPos.x = minX;
                velocity.x = 0;
            }

            renderTextureCam.transform.position = mapCamPos;
            cameraRigidbody.velocity = velocity;
        }
    }

    /// <summary>
    /// Creates entries for every tracked icon whose type appears in any filter, ignoring isActive,
    /// and shows them. An icon whose type appears several times is visited several times, but the
    /// listItem check prevents a second entry. CheckFilters applies the filter flags afterwards.
    /// </summary>
    public void SetStartFiltrs()
    {
        int childrenCound = itemsList.childCount;

        ToggleGroup toggleGroup = itemsList.GetComponent<ToggleGroup>();

        int index = 0;

        foreach (UIMapFilter filter in filters)
        {
            foreach (MapIconPoint.MapIconType type in filter.types)
            {
                foreach (MapIconPoint iconPoint in iconPoints)
                {
                    if (iconPoint == null)
                    {
                        continue;
                    }
                    
                    if (iconPoint.type == type)
                    {
                        if (iconPoint.listItem == null)
                        {
                            RectTransform item = null;

                            switch (iconPoint.type)
                            {
                                case MapIconPoint.MapIconType.PLOT:
                                    item = Instantiate(lotItem) as RectTransform;
                                    break;
                                case MapIconPoint.MapIconType.CONTRACT:
                                    item = Instantiate(contractItem) as RectTransform;
                                    break;
                                case MapIconPoint.MapIconType.STORE:
                                    item = Instantiate(storeItem) as RectTransform;
                                    break;
                                case MapIconPoint.MapIconType.BASE:
                                    item = Instantiate(baseItem) as RectTransform;
                                    break;
                                case MapIconPoint.MapIconType.VEHICLE:
                                    // A VEHICLE icon gets an entry only if its vehicle exists and
                                    // is available. Otherwise item stays null, and the continue
                                    // below leaves that icon without an entry.
                                    if (iconPoint.vehicle != null && iconPoint.vehicle.isAvailable)
                                    {
                                        item = Instantiate(vehicleItem) as RectTransform;
                                    }
                                    break;
                                case MapIconPoint.MapIconType.PRODUCT:
                                    item = Instantiate(productItem) as RectTransform;
                                    break;
                                case MapIconPoint.MapIconType.SNAPPABLE:
                                    item = Instantiate(snappableItem) as RectTransform;
                                    break;
                            }
                            if (item == null)
                            {
                                continue;
                            }

                            // SetParent keeps world position by default, so the local scale and
                            // position are reset straight after it.
                            item.SetParent(itemsList);

                            item.localScale = Vector3.one;
                            item.localPosition = Vector3.zero;

                            MapItem addedItem = null;

                            switch (iconPoint.type)
                            {
                                case MapIconPoint.MapIconType.PLOT:
                                    addedItem = item.GetComponent<MapItemLot>();
                                    break;
                                case MapIconPoint.MapIconType.CONTRACT:
                                    addedItem = item.GetComponent<MapItemContract>();
                                    break;
                                case MapIconPoint.MapIconType.STORE:
                                    addedItem = item.GetComponent<MapItemStore>();
                                    // The store entry is linked to the products store only when
                                    // both the icon's store and its productsStore are present.
                                    if (iconPoint.store != null && iconPoint.store.productsStore != null)
                                    {
                                        (addedItem as MapItemStore).store = iconPoint.store.productsStore;
                                   }
                                    break;
                                case MapIconPoint.MapIconType.BASE:
                                    addedItem = item.GetComponent<MapItemBase>();
                                    break;
                                case MapIconPoint.MapIconType.VEHICLE:
                                    addedItem = item.GetComponent<MapItemVehicle>();
                                    break;
                                case MapIconPoint.MapIconType.PRODUCT:
                                    addedItem = item.GetComponent<MapItemProduct>();
                                    break;
                                case MapIconPoint.MapIconType.SNAPPABLE:
                                    addedItem = item.GetComponent<MapItemSnappable>();
                                    break;
                            }

                            // Links the entry and the icon both ways before Build runs.
                            addedItem.iconPoint = iconPoint;
                            addedItem.UIMap = this;

                            switch (iconPoint.type)
                            {
                                case MapIconPoint.MapIconType.PLOT:
                                    ((MapItemLot)addedItem).Build();
                                    break;
                                case MapIconPoint.MapIconType.CONTRACT:
                                    ((MapItemContract)addedItem).Build();
                                    break;
                                case MapIconPoint.MapIconType.STORE:
                                    ((MapItemStore)addedItem).Build();
                                    break;
                                case MapIconPoint.MapIconType.BASE:
                                    ((MapItemBase)addedItem).Build();
                                    break;
                                case MapIconPoint.MapIconType.VEHICLE:
                                    ((MapItemVehicle)addedItem).Build();
                                    break;
                                case MapIconPoint.MapIconType.PRODUCT:
                                    ((MapItemProduct)addedItem).Build();
                                    break;
                                case MapIconPoint.MapIconType.SNAPPABLE:
                                    ((MapItemSnappable)addedItem).Build();
                                    break;
                            }
                            // Appending here fixes the entry's index, which SelectItem uses for
                            // scrolling.
                            mapItems.Add(addedItem);

                            addedItem.toggle.group = toggleGroup;
                            iconPoint.listItem = item;
                        }
                        
                        // Shows reused entries again, then hides the entry of a vehicle that has
                        // become unavailable since the entry was made.
                        iconPoint.listItem.gameObject.SetActive(true);
                        
                        if (iconPoint.vehicle != null && !iconPoint.vehicle.isAvailable)
                        {
                            iconPoint.listItem.gameObject.SetActive(false);
                        }
                    }
                }
            }
        }

        TargetsListUpdating();
    }

    /// <summary>
    /// Uses the same creation path as SetStartFiltrs, but only for active filters. For inactive
    /// filters, existing entries of their types are hidden and none are created. Entries are never
    /// destroyed here, so turning a filter off and on only changes visibility.
    /// </summary>
    public void CheckFilters()
    {
        int childrenCound = itemsList.childCount;

        ToggleGroup toggleGroup = itemsList.GetComponent<ToggleGroup>();

        int index = 0;

        for (int f = 0; f < filters.Length; f++)
        {
            UIMapFilter filter = filters[f];

            for (int j = 0; j < filter.types.Length; j++)
            {
                MapIconPoint.MapIconType type = filter.types[j];

                for (int i = 0; i < iconPoints.Count; i++)
                {
                    MapIconPoint iconPoint = iconPoints[i];

                    if (iconPoint == null)
                    {
                        continue;
                    }
                    
                    if (iconPoint.type == type)
                    {
                        if (filter.isActive)
                        {
                            if (iconPoint.listItem == null)
                            {
                                RectTransform item = null;

                                switch (iconPoint.type)
                                {
                                    case MapIconPoint.MapIconType.PLOT:
                                        item = Instantiate(lotItem) as RectTransform;
                                        break;
                                    case MapIconPoint.MapIconType.CONTRACT:
                                        item = Instantiate(contractItem) as RectTransform;
                                        break;
                                    case MapIconPoint.MapIconType.STORE:
                                        item = Instantiate(storeItem) as RectTransform;
                                        break;
                                    case MapIconPoint.MapIconType.BASE:
                                        item = Instantiate(baseItem) as RectTransform;
                                        break;
                                    case MapIconPoint.MapIconType.VEHICLE:
                                        if (iconPoint.vehicle != null && iconPoint.vehicle.isAvailable)
                                        {
                                            item = Instantiate(vehicleItem) as RectTransform;
                                        }
                                        break;
                                    case MapIconPoint.MapIconType.PRODUCT:
                                        item = Instantiate(productItem) as RectTransform;
                                        break;
                                    case MapIconPoint.MapIconType.SNAPPABLE:
                                        item = Instantiate(snappableItem) as RectTransform;
                                        break;
                                }
                                if (item == null)
                                {
                                    continue;
                                }

                                item.SetParent(itemsList);

                                item.localScale = Vector3.one;
                                item.localPosition = Vector3.zero;

                                MapItem addedItem = null;

                                switch (iconPoint.type)
                                {
                                    case MapIconPoint.MapIconType.PLOT:
                                        addedItem = item.GetComponent<MapItemLot>();
                                        break;
                                    case MapIconPoint.MapIconType.CONTRACT:
                                        addedItem = item.GetComponent<MapItemContract>();
                                        break;
                                    case MapIconPoint.MapIconType.STORE:
                                        addedItem = item.GetComponent<MapItemStore>();
                                        if (iconPoint.store != null && iconPoint.store.productsStore != null)
                                        {
                                            (addedItem as MapItemStore).store = iconPoint.store.productsStore;
                                        }
                                        break;
                                    case MapIconPoint.MapIconType.BASE:
                                        addedItem = item.GetComponent<MapItemBase>();
                                        break;
                                    case MapIconPoint.MapIconType.VEHICLE:
                                        addedItem = item.GetComponent<MapItemVehicle>();
                                        break;
                                    case MapIconPoint.MapIconType.PRODUCT:
                                        addedItem = item.GetComponent<MapItemProduct>();
                                        break;
                                    case MapIconPoint.MapIconType.SNAPPABLE:
                                        addedItem = item.GetComponent<MapItemSnappable>();
                                        break;
                                }

                                addedItem.iconPoint = iconPoint;
                                addedItem.UIMap = this;

                                switch (iconPoint.type)
                                {
                                    case MapIconPoint.MapIconType.PLOT:
                                        ((MapItemLot)addedItem).Build();
                                        break;
                                    case MapIconPoint.MapIconType.CONTRACT:
                                        ((MapItemContract)addedItem).Build();
                                        break;
                                    case MapIconPoint.MapIconType.STORE:
                                        ((MapItemStore)addedItem).Build();
                                        break;
                                    case MapIconPoint.MapIconType.BASE:
                                        ((MapItemBase)addedItem).Build();
                                        break;
                                    case MapIconPoint.MapIconType.VEHICLE:
                                        ((MapItemVehicle)addedItem).Build();
                                        break;
                                    case MapIconPoint.MapIconType.PRODUCT:
                                        ((MapItemProduct)addedItem).Build();
                                        break;
                                    case MapIconPoint.MapIconType.SNAPPABLE:
                                        ((MapItemSnappable)addedItem).Build();
                                        break;
                                }
                                mapItems.Add(addedItem);

                                addedItem.toggle.group = toggleGroup;
                                iconPoint.listItem = item;
                            }
                            
                            iconPoint.listItem.gameObject.SetActive(true);
                            
                            if (iconPoint.vehicle != null && !iconPoint.vehicle.isAvailable)
                            {
                                iconPoint.listItem.gameObject.SetActive(false);
                            }
                        }
                        else
                        {
                            // An inactive filter only hides an entry that already exists.
                            if(iconPoint.listItem != null)
                            iconPoint.listItem.gameObject.SetActive(false);
                        }
                    }
                }
            }
        }

        TargetsListUpdating();
    }

    /// <summary>
    /// Left empty; the list is built in OnEnable through SetStartFiltrs and CheckFilters.
    /// </summary>
    public override void Build()
    {
    }
	
    /// <summary>
    /// Refreshes only CONTRACT and PLOT entries that contain a Headline/TrackingButton child. It
    /// also shows or hides the matching map icons. An entry's branch depends on whether its
    /// building is the selected construction, and the branches for the two cases differ only in the
    /// tracking button's tint.
    /// </summary>
    public void TargetsListUpdating()
    {
        int playerCoins = GameController.getInstance().currentProfile.profileData.coins;
        int playerLevel = GameController.getInstance().currentProfile.playerLevel;

        foreach (MapIconPoint iconPoint in iconPoints)
        {
            if (iconPoint != null && iconPoint.listItem != null && iconPoint.listItem.gameObject.transform.Find("Headline/TrackingButton") != null)
            {
                // A CONTRACT icon must have specialBuilding and its project set, and its entry
                // must carry MapItemContract, because all three are read without checks.
                if (iconPoint.type == MapIconPoint.MapIconType.CONTRACT && GameController.getInstance().currentSelectedConsruction != iconPoint.specialBuilding)
                {
                    MapItemContract listItem = iconPoint.listItem.GetComponent<MapItemContract>();

                    if (iconPoint.specialBuilding.owned == false)
                    {
                        listItem.trackingButton.GetComponent<Image>().enabled = false;
                        // The comparison is strict. With requiredExp 5, level 3 grays the entry
                        // and hides its icon, while level 5 shows both in white.
                        if (iconPoint.specialBuilding.project.requiredExp > playerLevel)
                        {
                            listItem.label.color = colorGray;
                            listItem.icon.color = colorGray;

                            // The deactivated icon disappears from the map and from SelectItem's
                            // raycast. It stays in iconPoints, so a later refresh can reactivate
                            // it.
                            listItem.iconPoint.gameObject.SetActive(false);
                        }
                        else
                        {
                            listItem.label.color = colorW;
                            listItem.icon.color = colorW;

                            listItem.iconPoint.gameObject.SetActive(true);
                        }
                    }
                    else
                    {
                        // An owned contract shows its tracking button only while it is unfinished;
                        // its label, tint and map icon are always shown.
                        if (iconPoint.specialBuilding.finished == true)
                        {
                            listItem.trackingButton.GetComponent<Image>().enabled = false;
                        }
                        else
                        {   
                            listItem.trackingButton.GetComponent<Image>().enabled = true;
                            listItem.trackingButton.GetComponent<Image>().color = new Color(255, 255, 255);
                            listItem.iconPoint.gameObject.SetActive(true);

                        }
                        listItem.label.color = colorW;
                        listItem.icon.color = colorW;

                        listItem.iconPoint.gameObject.SetActive(true);
                    }
                }
                else if (iconPoint.type == MapIconPoint.MapIconType.CONTRACT && GameController.getInstance().currentSelectedConsruction == iconPoint.specialBuilding)
                {
                    // Same rules as the branch above, except that the tracking button of the
                    // selected, unfinished contract is tinted yellow.
                    MapItemContract listItem = iconPoint.listItem.GetComponent<MapItemContract>();

                    if (iconPoint.specialBuilding.owned == false)
                    {
                        listItem.trackingButton.GetComponent<Image>().enabled = false;
                        if (iconPoint.specialBuilding.project.requiredExp > playerLevel)
                        {
                            listItem.label.color = colorGray;
                            listItem.icon.color = colorGray;

                            listItem.iconPoint.gameObject.SetActive(false);
                        }
                        else
                        {
                            listItem.label.color = colorW;
                            listItem.icon.color = colorW;

                            listItem.iconPoint.gameObject.SetActive(true);
                        }
                    }
                    else
                    {
                        if (iconPoint.specialBuilding.finished == true)
                        {
                            listItem.trackingButton.GetComponent<Image>().enabled = false;
                        }
                        else
                        {
                            listItem.trackingButton.GetComponent<Image>().enabled = true;
                            // Tint (1, 200/255, 0) marks the selected construction's tracking
                            // button.
                            listItem.trackingButton.GetComponent<Image>().color = new Color(1f, 200f / 255f, 0f);
                            listItem.iconPoint.gameObject.SetActive(true);

                        }
                        listItem.label.color = colorW;
                        listItem.icon.color = colorW;

                        listItem.iconPoint.gameObject.SetActive(true);
                    }
                }

                else if (iconPoint.type == MapIconPoint.MapIconType.PLOT && GameController.getInstance().currentSelectedConsruction != iconPoint.plot)
                {
                    // A PLOT icon must have its plot set, and its entry must carry MapItemLot.
                    MapItemLot listItem = iconPoint.listItem.GetComponent<MapItemLot>();

                    if (iconPoint.plot.owned == false)
                    {
                        listItem.trackingButton.GetComponent<Image>().enabled = false;
                        if (iconPoint.plot.GetPrice(false) > playerCoins)
                        {
                            listItem.label.color = colorW;
                            listItem.icon.color = colorW;

                            listItem.iconPoint.gameObject.SetActive(true);
                        }
                        else
                        {
                            listItem.label.color = colorW;
                            listItem.icon.color = colorW;

                            listItem.iconPoint.gameObject.SetActive(true);
                        }
                        // The lock state decides the final tint and icon visibility and overrides
                        // the price branch above: a locked plot is grayed and its map icon is
                        // hidden.
                        if (iconPoint.plot.IsUnlocked() == false)
                        {
                            listItem.label.color = colorGray;
                            listItem.icon.color = colorGray;

                            listItem.iconPoint.gameObject.SetActive(false);
                        }
                        else
                        {
                            listItem.label.color = colorW;
                            listItem.icon.color = colorW;

                            listItem.iconPoint.gameObject.SetActive(true);
                        }
                    }
                    else
                    {
                        // An owned plot shows its tracking button only while it is unfinished; the
                        // plot itself always stays visible and white.
                        if (iconPoint.plot.finished == true)
                        {
                            listItem.trackingButton.GetComponent<Image>().enabled = false;
                        }
                        else
                        {
                            listItem.trackingButton.GetComponent<Image>().enabled = true;
                            listItem.trackingButton.GetComponent<Image>().color = new Color(255, 255, 255);
                            listItem.iconPoint.gameObject.SetActive(true);

                        }
                        listItem.label.color = colorW;
                        listItem.icon.color = colorW;

                        listItem.iconPoint.gameObject.SetActive(true);
                    }
                }
                else if (iconPoint.type == MapIconPoint.MapIconType.PLOT && GameController.getInstance().currentSelectedConsruction == iconPoint.plot)
                {
                    // Same rules as the unselected plot branch, except that the tracking button of
                    // the selected, unfinished plot is tinted yellow.
                    MapItemLot listItem = iconPoint.listItem.GetComponent<MapItemLot>();

                    if (iconPoint.plot.owned == false)
                    {
                        listItem.trackingButton.GetComponent<Image>().enabled = false;
                        if (iconPoint.plot.GetPrice(false) > playerCoins)
                        {
                            listItem.label.color = colorW;
                            listItem.icon.color = colorW;

                            listItem.iconPoint.gameObject.SetActive(true);
                        }
                        else
                        {
                            listItem.label.color = colorW;
                            listItem.icon.color = colorW;

                            listItem.iconPoint.gameObject.SetActive(true);
                        }
                        if (iconPoint.plot.IsUnlocked() == false)
                        {
                            listItem.label.color = colorGray;
                            listItem.icon.color = colorGray;

                            listItem.iconPoint.gameObject.SetActive(false);
                        }
                        else
                        {
                            listItem.label.color = colorW;
                            listItem.icon.color = colorW;

                            listItem.iconPoint.gameObject.SetActive(true);
                        }
                    }
                    else
                    {
                        if (iconPoint.plot.finished == true)
                        {
                            listItem.trackingButton.GetComponent<Image>().enabled = false;
                        }
                        else
                        {
                            listItem.trackingButton.GetComponent<Image>().enabled = true;
                            listItem.trackingButton.GetComponent<Image>().color = new Color(1f, 200f / 255f, 0f);
                            listItem.iconPoint.gameObject.SetActive(true);
                        }
                        listItem.label.color = colorW;
                        listItem.icon.color = colorW;

                        listItem.iconPoint.gameObject.SetActive(true);
                    }
                }
            }
        }
    }
}
