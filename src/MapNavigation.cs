/*
 * Shows a GPS-style route line on the map camera from the current vehicle toward a destination.
 * StartNavigation starts a coroutine that waits for the road manager and requests routes between
 * the nodes nearest the vehicle and the destination. As the vehicle moves, the coroutine trims or
 * recalculates the shared point list. NavigationUpdate, subscribed to the road manager's
 * navigation event, densifies received route points into that list and creates the Vectrosity line
 * on first use. Update pins the list's last entry to the vehicle each frame and redraws, while
 * StopNavigation ends the loop and hides the line and pointers.
 */
using UnityEngine;
using System.Collections;
using Vectrosity;
using System.Collections.Generic;

public class MapNavigation : MonoBehaviour {

    public bool isActive = false;
    public Texture lineTexture;
    /// <summary>
    /// Target of the current run; the route loop forces its y to 80, and RestartNavigation reuses
    /// this altered value.
    /// </summary>
    Vector3 mDestination;
    /// <summary>
    /// Untouched copy returned by GetDestinationPoint.
    /// </summary>
    Vector3 lastSetDestination;
    public Vector3 point;
    MGRoadManager.NavigationPoint toPoint;

    public float lineWidth = 25f;
    public float mapLineWidth = 5f;

    Vehicle mCurrentVehicle;

    /// <summary>
    /// Shared by NavigationUpdate, the route loop and Update. After a route arrives its first entry
    /// is the destination, and Update overwrites its last entry with the vehicle position every
    /// frame.
    /// </summary>
    List<Vector3> navPointPositions = new List<Vector3>();
    VectorLine mVectorLine;

    public float minDistanceToTarget = 50f;

    /// <summary>
    /// Stays -1 until a route arrives, then is refreshed whenever the route arrives or is trimmed.
    /// </summary>
    public float startDistanceToRoute = -1;
    public int startRoutePointsCount = -1;

    int mInterpolationSteps = 7; // Zwiększyć ilość punktów na trasie. Ustawić na 1 żeby odzyskać punktową trasę

    public bool isCustomTarget = false;

    public float allowedDistanceFromRoute = 12f;
    List<Vector3> noTracePoints;
    /// <summary>
    /// Last list entry as of the latest route or trim; compared with the vehicle to decide when to
    /// drop points or recalculate.
    /// </summary>
    Vector3 lastPointPos;

    public GameObject startPointer;
    public GameObject endPointer;

    public GameObject calculating;

    IEnumerator routeLoop;

    private static MapNavigation _instance = null;

    /// <summary>
    /// Finds the scene instance on first call and caches it.
    /// </summary>
    public static MapNavigation GetInstance()
    {
        if (_instance == null)
        {
            _instance = GameObject.FindObjectOfType<MapNavigation>();
        }
        return _instance;
    }

    void OnEnable() {

        MGRoadManager.OnNavigationUpdate += NavigationUpdate;
        EventsManager.OnMapEnableAction += MapSet;
    }
	
	void OnDisable() {

		MGRoadManager.OnNavigationUpdate -= NavigationUpdate;
		EventsManager.OnMapEnableAction -= MapSet;
	}

    /// <summary>
    /// With the map open the line uses mapLineWidth and texture scale 1.5; with it closed it uses
    /// lineWidth and 1. The line is redrawn at once.
    /// </summary>
    void MapSet(bool active)
    {
        if(mVectorLine != null)
        {
            mVectorLine.lineWidth = (active) ? mapLineWidth : lineWidth;
            mVectorLine.textureScale = (active) ? 1.5f : 1f;
            mVectorLine.Draw3D();
        }
    }
    
    public void NavigationUpdate(List<Vector3> points) {
        if(!GameController.getInstance().isGUILoaded)
        {
            return;
        }

        // Cleared even when points is null, in which case the line is hidden below.
        navPointPositions.Clear();

        if (points != null)
        {
            navPointPositions.Add(mDestination);

            endPointer.transform.position = points[1];

            // Each segment adds mInterpolationSteps points from its start toward, but not
            // including, its end. With 7 steps and 3 route points the list gets 1 + 2·7 = 15
            // entries, the first being the destination, and the last route point itself isn't
            // added.
            for (int i = 1; i < points.Count; i++)
            {
                Vector3 p1 = points[i - 1];
                Vector3 p2 = points[i];

                Vector3 diff = (p2 - p1) / (float)mInterpolationSteps;


                for (int j = 0; j < mInterpolationSteps; j++)
                {
                    navPointPositions.Add(p1 + j * diff);
                }
            }

            // Hides the indicator StartNavigation showed.
            calculating.SetActive(false);

            if (points != null)
            {
                startRoutePointsCount = points.Count;

                if (points.Count > 0)
                {
                    startDistanceToRoute = Vector3.Distance(mCurrentVehicle.transform.position, points[0]);
                }
            }

            // The line is created on the first route only; later calls reuse it.
            if (mVectorLine == null)
            {

                VectorLine.SetCamera3D(GameObject.Find("MapCamera").GetComponent<Camera>());

                mVectorLine = new VectorLine("GPSTrack", navPointPositions, lineTexture, lineWidth, LineType.Continuous, Joins.Weld);

                mVectorLine.layer = LayerMask.NameToLayer("Map");

                mVectorLine.textureScale = 1f;

                mVectorLine.Draw3D();
            }

            lastPointPos = navPointPositions[navPointPositions.Count - 1];

            mVectorLine.active = true;
        }
        else
        {
            if (mVectorLine != null)
                mVectorLine.active = false;
        }
    }

    public void StartNavigation(Vector3 destination, bool isQuestTarget = true)
    {
        mCurrentVehicle = GameController.getInstance().currentVehicle;

        // A destination within minDistanceToTarget (50 by default) is ignored, and any current
        // navigation carries on unchanged.
        if (Vector3.Distance(destination, mCurrentVehicle.transform.position) <= minDistanceToTarget)
        {
            return;
        }

        isCustomTarget = !isQuestTarget;

        mDestination = destination;
        lastSetDestination = destination;

        // The running loop is stopped before a new one starts, so only one route loop runs at a
        // time.
        if (routeLoop != null)
            StopCoroutine(routeLoop);

        isActive = true;

        if(mVectorLine != null)
            mVectorLine.active = false;

        routeLoop = GetRouteLoop();
        StartCoroutine(routeLoop);

        calculating.SetActive(true);
    }

    public void StopNavigation()
    {
        isActive = false;

        if(mVectorLine != null)
            mVectorLine.active = false;

        if (routeLoop != null)
        {
            StopCoroutine(routeLoop);
            routeLoop = null;
        }

        navPointPositions.Clear();

        startPointer.SetActive(false);
        endPointer.SetActive(false);
    }
    
    public Vector3 GetDestinationPoint()
    {
        // When inactive, returns a point 1000 units below the origin instead of a destination.
        if (isActive)
            return lastSetDestination;
        else
            return Vector3.up * -1000;
    }

    public void StopNavigationCompleted()
    {
        StopNavigation();
    }

    public IEnumerator GetRouteLoop()
    {
        MGNode fromP = null;
        MGNode toP = null;
        
        noTracePoints = new List<Vector3>();
        bool allowedDistanceReached = false;
        while (true)
        {
            // Nothing proceeds while the road manager is calculating; it is polled every 0.2 s.
            while (MGRoadManager.GetInstance().isCalculating)
            {
                yield return new WaitForSeconds(0.2f);
            }

            // With no route, the last nearest-node position is recorded in noTracePoints, once per
            // position.
            if (navPointPositions == null || navPointPositions.Count == 0)
            {
                if (noTracePoints.Contains(point) == false)
                    noTracePoints.Add(point);
            }

            if(mCurrentVehicle == null)
            {
                mCurrentVehicle = GameController.getInstance().currentVehicle;
            }

            Vector3 vehPos = mCurrentVehicle.transform.position;

            // Requires more than two entries, so dropping the last still leaves a second-to-last
            // entry to use as the heading target.
            if ( navPointPositions != null && navPointPositions.Count > 2)
            {
                Vector2 pointDir = (navPointPositions[navPointPositions.Count - 2] - vehPos).xz();
                pointDir = pointDir.normalized;
                Vector2 vehDir = mCurrentVehicle.transform.forward.xz();

                float angle = Vector2.Angle(vehDir, pointDir);

                float dist = Vector3.Distance(lastPointPos.xz(), vehPos.xz());
                // The last entry is dropped when the second-to-last lies over 90° from the
                // vehicle's forward direction in the XZ plane, or the last stored point is under 4
                // units away. The new last entry then becomes lastPointPos and the start counters
                // are refreshed.
                if (Mathf.Abs(angle) > 90 || dist < 4)
                {
                    navPointPositions.RemoveAt(navPointPositions.Count - 1);

                    lastPointPos = navPointPositions[navPointPositions.Count - 1];

                    startRoutePointsCount = navPointPositions.Count;

                    if (navPointPositions.Count > 1)
                    {
                        startDistanceToRoute = Vector3.Distance(vehPos, navPointPositions[0]);
                    }
                    else
                    {
                        StopNavigationCompleted();
                    }
                }
                // Arrival is judged in the XZ plane against minDistanceToTarget.
                if (Vector2.Distance(vehPos.xz(), mDestination.xz()) < minDistanceToTarget)
                {
                    StopNavigationCompleted();
                }
            }

            // A new route is considered when the list is empty or the vehicle was more than
            // allowedDistanceFromRoute from lastPointPos on the previous pass.
            if (navPointPositions == null || navPointPositions.Count == 0 || allowedDistanceReached) // Wyznaczanie nowej trasy
            {
                MGNode node = MGRoadManager.GetInstance().GetClosestNode(vehPos);
                point = node.transform.position;

                // Nothing is recalculated while the nearest node matches the one found on the
                // previous pass.
                if (fromP == null || fromP.transform.position != point)
                {
                    toP = MGRoadManager.GetInstance().GetClosestNode(mDestination);

                    mDestination.y = 80;

                    // If the nearest node already lies on the route, the entries between it and
                    // the final entry are cut. With 20 entries and the node at index 5, min is 6
                    // and max is 13, so indices 6–18 are removed and 7 entries remain.
                    if (navPointPositions.Contains(point))
                    {
                        int pIndex = navPointPositions.IndexOf(point);


                        int max = Mathf.Clamp(navPointPositions.Count - 2 - pIndex, 0, navPointPositions.Count);
                        int min = Mathf.Clamp(pIndex + 1, 0, navPointPositions.Count);
                        navPointPositions.RemoveRange(min, max);

                        lastPointPos = navPointPositions[navPointPositions.Count - 1];
                    }
                    else if (Vector3.Distance(point, toP.transform.position) > 20)
                    {
                        calculating.SetActive(true);

                        MGRoadManager.GetInstance().GetRoute(node, toP);
                        yield return new WaitForSeconds(1f);
                    }
                }
            }

            allowedDistanceReached = Vector3.Distance(lastPointPos, vehPos) > allowedDistanceFromRoute;

            yield return new WaitForSeconds(0.2f);

            // Nearest node to the current point, compared against on the next pass.
            fromP = MGRoadManager.GetInstance().GetClosestNode(point);
        }
    }

    void Update()
    {

        if (isActive)
        {

            // Replacing the last entry with the vehicle position makes the drawn line end at the
            // vehicle.
            if (navPointPositions.Count > 0)
            {
                Vector3 objPos = mCurrentVehicle.transform.position;

                navPointPositions[navPointPositions.Count- 1] = objPos;

                mVectorLine.Draw3D();
            }
            else
            {
                startPointer.SetActive(false);
                endPointer.SetActive(false);

                if(mVectorLine != null)
                    mVectorLine.active = false;
            }
        }
        else
        {
            startPointer.SetActive(false);
            endPointer.SetActive(false);

            if(mVectorLine!= null)
                mVectorLine.active = false;
        }
    }

    /// <summary>
    /// Restarts toward mDestination with the default isQuestTarget, so isCustomTarget becomes
    /// false.
    /// </summary>
    public void RestartNavigation()
    {
        if (isActive == true)
        {
            GetInstance().StopNavigation();
            GetInstance().StartNavigation(mDestination);
        }
    }
}
