// Game component: the road graph (MGNode children), GPS route finding, traffic lanes, crossings and traffic lights.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityStandardAssets.Vehicles.Car;

/// <summary>
/// Builds the road graph from its MGNode children. For every directed link n -&gt; m it makes a lane
/// point (NavigationPoint) just before m, on the right of the road; its routes (NavigationRoute)
/// lead through m to the lane points of m's onward links, with a bezier curve the traffic cars
/// follow. Points before a crossing (a node with more than two links) are OUT points and wait for
/// the crossing's light, which gives green to one approach after another. GetRoute finds the
/// shortest node path (A*) for the GPS and raises OnNavigationUpdate with its positions, from the
/// destination back to the start.
/// </summary>
public class MGRoadManager : MonoBehaviour
{
	public class NavigationPoint
	{
		public Vector3 position;
		/// <summary>
		/// Driving direction of the lane at this point.
		/// </summary>
		public Vector3 direction;
		public List<NavigationRoute> next = new List<NavigationRoute>();
		public MGNode.RoadLightColor lightColor = MGNode.RoadLightColor.GREEN;
		public bool isCrossing;
		public MGNode.MGNodeConnections.NodeType navigationType = MGNode.MGNodeConnections.NodeType.OUT;
		public bool isAIEnabled = true;
		public bool disabledOnAwake;
		/// <summary>
		/// The link this lane point belongs to (fromNode -&gt; node).
		/// </summary>
		public MGNode fromNode;
		public MGNode node;
	}

	public class Bezier
	{
		public Vector3[] points;
	}

	public class NavigationRoute
	{
		public Vector3 to;
		public Bezier bezier = new Bezier();
		public int toPointIndex;
		public bool isAIEnabled = true;
		public bool disabledOnAwake;
	}

	public class MGRoadCrossing
	{
		public MGNode centralNode;
		public float Size;
		public List<VehicleAIControlHigh> Vehicles = new List<VehicleAIControlHigh>();
		/// <summary>
		/// Lane points arriving at the crossing, grouped by the node they come from.
		/// </summary>
		public List<List<NavigationPoint>> approaches = new List<List<NavigationPoint>>();
		public int greenApproach = 0;
		public float timer = 0f;

		public bool Contains(Vector3 position)
		{
			if (centralNode == null)
			{
				return false;
			}
			Vector3 d = position - centralNode.transform.position;
			d.y = 0f;
			return d.magnitude <= Size;
		}

		public void RemoveVehicle(VehicleAIControlHigh vehicle)
		{
			Vehicles.Remove(vehicle);
		}
	}

	public delegate void NavigationUpdate(List<Vector3> points);
	public static event NavigationUpdate OnNavigationUpdate;

	[Header("Lanes")]
	public float laneOffset = 2f;
	/// <summary>
	/// How far before a crossing node its lane points (stop lines) lie.
	/// </summary>
	public float crossingStopDistance = 8f;
	public float crossingSize = 12f;
	public float bezierSpacing = 1f;
	public float maxNearestPointDistance = 200f;

	[Header("Lights")]
	public float greenTime = 10f;
	public float yellowTime = 2f;

	public MgAiSpawnZone[] spawnZones;

	[HideInInspector]
	public bool isCalculating = false;

	public List<NavigationPoint> points = new List<NavigationPoint>();

	private List<MGNode> nodes = new List<MGNode>();
	private List<MGRoadCrossing> crossings = new List<MGRoadCrossing>();

	private static MGRoadManager instance = null;

	public static MGRoadManager GetInstance()
	{
		if (instance == null)
		{
			instance = FindObjectOfType<MGRoadManager>();
		}
		return instance;
	}

	private void Awake()
	{
		instance = this;
		if (spawnZones == null || spawnZones.Length == 0)
		{
			spawnZones = GetComponentsInChildren<MgAiSpawnZone>(true);
		}
		Build();
	}

	private void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

	#region Graph

	/// <summary>
	/// Builds lane points, routes and crossings from the MGNode children.
	/// </summary>
	private void Build()
	{
		nodes = new List<MGNode>(GetComponentsInChildren<MGNode>(true));
		points = new List<NavigationPoint>();
		crossings = new List<MGRoadCrossing>();

		Dictionary<MGNode, bool> isCrossing = new Dictionary<MGNode, bool>();
		for (int i = 0; i < nodes.Count; i++)
		{
			if (nodes[i].connectedNodes == null)
			{
				nodes[i].connectedNodes = new List<MGNode>();
			}
			nodes[i].navPoints = new List<ushort>();
			if (nodes[i].disabledOnAwake)
			{
				nodes[i].isAIEnabled = false;
			}
		}
		for (int i = 0; i < nodes.Count; i++)
		{
			isCrossing[nodes[i]] = nodes[i].LinkCount(nodes) > 2;
		}

		// One lane point per directed link, placed before the target node.
		Dictionary<MGNode, Dictionary<MGNode, int>> lane = new Dictionary<MGNode, Dictionary<MGNode, int>>();
		for (int i = 0; i < nodes.Count; i++)
		{
			MGNode from = nodes[i];
			for (int j = 0; j < from.connectedNodes.Count; j++)
			{
				MGNode to = from.connectedNodes[j];
				if (to == null || to == from)
				{
					continue;
				}
				Vector3 dir = to.transform.position - from.transform.position;
				dir.y = 0f;
				float length = dir.magnitude;
				if (length < 0.001f)
				{
					continue;
				}
				dir /= length;
				bool crossing = isCrossing.ContainsKey(to) && isCrossing[to];
				float back = crossing ? Mathf.Min(crossingStopDistance, length * 0.5f) : 0f;

				NavigationPoint p = new NavigationPoint();
				p.fromNode = from;
				p.node = to;
				p.direction = dir;
				p.position = to.transform.position - dir * back + Right(dir) * laneOffset;
				p.isCrossing = crossing;
				p.navigationType = crossing ? MGNode.MGNodeConnections.NodeType.OUT : MGNode.MGNodeConnections.NodeType.IN;
				p.lightColor = crossing ? MGNode.RoadLightColor.RED : MGNode.RoadLightColor.GREEN;
				p.disabledOnAwake = from.disabledOnAwake || to.disabledOnAwake;
				p.isAIEnabled = !p.disabledOnAwake;

				int index = points.Count;
				points.Add(p);
				to.navPoints.Add((ushort)index);
				if (!lane.ContainsKey(from))
				{
					lane[from] = new Dictionary<MGNode, int>();
				}
				lane[from][to] = index;
			}
		}

		// Routes: from the lane point of n -> m through m to the lane points of m -> k.
		for (int i = 0; i < points.Count; i++)
		{
			NavigationPoint p = points[i];
			MGNode m = p.node;
			if (!lane.ContainsKey(m))
			{
				continue;
			}
			List<int> onward = new List<int>();
			int uTurn = -1;
			foreach (KeyValuePair<MGNode, int> pair in lane[m])
			{
				if (pair.Key == p.fromNode)
				{
					uTurn = pair.Value;
				}
				else
				{
					onward.Add(pair.Value);
				}
			}
			// A dead end turns back.
			if (onward.Count == 0 && uTurn >= 0)
			{
				onward.Add(uTurn);
			}
			for (int k = 0; k < onward.Count; k++)
			{
				NavigationPoint target = points[onward[k]];
				NavigationRoute r = new NavigationRoute();
				r.to = target.position;
				r.toPointIndex = onward[k];
				r.disabledOnAwake = target.disabledOnAwake;
				r.isAIEnabled = !r.disabledOnAwake;
				Vector3 control = m.transform.position + (Right(p.direction) + Right(target.direction)) * (laneOffset * 0.5f);
				r.bezier.points = SampleBezier(p.position, control, target.position);
				p.next.Add(r);
			}
		}

		// Crossings with their approaches.
		for (int i = 0; i < nodes.Count; i++)
		{
			if (!isCrossing[nodes[i]])
			{
				continue;
			}
			MGRoadCrossing c = new MGRoadCrossing();
			c.centralNode = nodes[i];
			c.Size = crossingSize;
			Dictionary<MGNode, List<NavigationPoint>> byFrom = new Dictionary<MGNode, List<NavigationPoint>>();
			for (int j = 0; j < nodes[i].navPoints.Count; j++)
			{
				NavigationPoint p = points[nodes[i].navPoints[j]];
				if (!byFrom.ContainsKey(p.fromNode))
				{
					byFrom[p.fromNode] = new List<NavigationPoint>();
				}
				byFrom[p.fromNode].Add(p);
			}
			c.approaches.AddRange(byFrom.Values);
			crossings.Add(c);
			SetLights(c, false);
		}
	}

	private static Vector3 Right(Vector3 dir)
	{
		return new Vector3(dir.z, 0f, -dir.x);
	}

	private Vector3[] SampleBezier(Vector3 p0, Vector3 p1, Vector3 p2)
	{
		float length = Vector3.Distance(p0, p1) + Vector3.Distance(p1, p2);
		int count = Mathf.Max(3, Mathf.CeilToInt(length / Mathf.Max(0.1f, bezierSpacing)) + 1);
		Vector3[] result = new Vector3[count];
		for (int i = 0; i < count; i++)
		{
			float t = (i + 1) / (float)count;
			float u = 1f - t;
			result[i] = u * u * p0 + 2f * u * t * p1 + t * t * p2;
		}
		return result;
	}

	#endregion

	#region Traffic lights

	private void Update()
	{
		for (int i = 0; i < crossings.Count; i++)
		{
			MGRoadCrossing c = crossings[i];
			if (c.approaches.Count == 0)
			{
				continue;
			}
			c.timer += Time.deltaTime;
			if (c.timer >= greenTime + yellowTime)
			{
				c.timer = 0f;
				c.greenApproach = (c.greenApproach + 1) % c.approaches.Count;
			}
			SetLights(c, c.timer >= greenTime);
		}
	}

	private void SetLights(MGRoadCrossing c, bool yellow)
	{
		for (int a = 0; a < c.approaches.Count; a++)
		{
			MGNode.RoadLightColor color = MGNode.RoadLightColor.RED;
			if (a == c.greenApproach)
			{
				color = yellow ? MGNode.RoadLightColor.YELLOW : MGNode.RoadLightColor.GREEN;
			}
			for (int p = 0; p < c.approaches[a].Count; p++)
			{
				c.approaches[a][p].lightColor = color;
			}
		}
	}

	/// <summary>
	/// Registers the car with the crossing it stands in and returns it, or null outside every
	/// crossing.
	/// </summary>
	public MGRoadCrossing LogVehicleToCrossing(VehicleAIControlHigh vehicle)
	{
		if (vehicle == null)
		{
			return null;
		}
		Vector3 pos = vehicle.transform.position;
		for (int i = 0; i < crossings.Count; i++)
		{
			if (crossings[i].Contains(pos))
			{
				if (!crossings[i].Vehicles.Contains(vehicle))
				{
					crossings[i].Vehicles.Add(vehicle);
				}
				return crossings[i];
			}
		}
		return null;
	}

	#endregion

	#region Queries

	/// <summary>
	/// The nearest node, or null when there are none.
	/// </summary>
	public MGNode GetClosestNode(Vector3 position)
	{
		MGNode best = null;
		float bestDist = float.MaxValue;
		for (int i = 0; i < nodes.Count; i++)
		{
			if (nodes[i] == null)
			{
				continue;
			}
			float d = (nodes[i].transform.position - position).sqrMagnitude;
			if (d < bestDist)
			{
				bestDist = d;
				best = nodes[i];
			}
		}
		return best;
	}

	public List<MGNode> GetNodesInRadious(Vector3 position, float radious)
	{
		List<MGNode> result = new List<MGNode>();
		for (int i = 0; i < nodes.Count; i++)
		{
			if (nodes[i] != null && Vector3.Distance(nodes[i].transform.position, position) <= radious)
			{
				result.Add(nodes[i]);
			}
		}
		return result;
	}

	/// <summary>
	/// The nearest lane point to t within maxNearestPointDistance, skipping those in ignore. Unless
	/// anyDirection, the lane must run the way t faces; with onlyAIEnabled, closed points are
	/// skipped. Null when none qualifies.
	/// </summary>
	public NavigationPoint GetNearestPoint(Transform t, HashSet<NavigationPoint> ignore, bool anyDirection, bool onlyAIEnabled)
	{
		if (t == null)
		{
			return null;
		}
		NavigationPoint best = null;
		float bestDist = maxNearestPointDistance;
		for (int i = 0; i < points.Count; i++)
		{
			NavigationPoint p = points[i];
			if (ignore != null && ignore.Contains(p))
			{
				continue;
			}
			if (onlyAIEnabled && !p.isAIEnabled)
			{
				continue;
			}
			if (!anyDirection && Vector3.Dot(p.direction, t.forward) <= 0f)
			{
				continue;
			}
			float d = Vector3.Distance(p.position, t.position);
			if (d < bestDist)
			{
				bestDist = d;
				best = p;
			}
		}
		return best;
	}

	/// <summary>
	/// The next lane point after a crossing point: any onward route except, while others exist, one
	/// heading back against the vehicle. With includeDisabled, closed routes count too.
	/// </summary>
	public NavigationPoint GetNextCrossingPoint(NavigationPoint point, Transform vehicle, bool includeDisabled)
	{
		List<NavigationRoute> candidates = Candidates(point, includeDisabled);
		if (candidates.Count == 0)
		{
			return null;
		}
		if (vehicle != null && candidates.Count > 1)
		{
			List<NavigationRoute> forward = candidates.FindAll(r => Vector3.Dot(points[r.toPointIndex].direction, vehicle.forward) > -0.7f);
			if (forward.Count > 0)
			{
				candidates = forward;
			}
		}
		return points[candidates[Random.Range(0, candidates.Count)].toPointIndex];
	}

	/// <summary>
	/// The next lane point along the street.
	/// </summary>
	public NavigationPoint GetNextStreetPoint(NavigationPoint point, bool includeDisabled)
	{
		List<NavigationRoute> candidates = Candidates(point, includeDisabled);
		if (candidates.Count == 0)
		{
			return null;
		}
		return points[candidates[Random.Range(0, candidates.Count)].toPointIndex];
	}

	private List<NavigationRoute> Candidates(NavigationPoint point, bool includeDisabled)
	{
		List<NavigationRoute> result = new List<NavigationRoute>();
		if (point == null || point.next == null)
		{
			return result;
		}
		for (int i = 0; i < point.next.Count; i++)
		{
			NavigationRoute r = point.next[i];
			if (r.toPointIndex < 0 || r.toPointIndex >= points.Count)
			{
				continue;
			}
			if (includeDisabled || (r.isAIEnabled && points[r.toPointIndex].isAIEnabled))
			{
				result.Add(r);
			}
		}
		return result;
	}

	#endregion

	#region GPS route

	/// <summary>
	/// Finds the shortest node path from -&gt; to (A*, links followed in their listed direction) and
	/// raises OnNavigationUpdate with the node positions from the destination back to the start,
	/// or with null when there is no path. The answer comes on a later frame, as from a search run
	/// in the background; isCalculating is on until then.
	/// </summary>
	public void GetRoute(MGNode from, MGNode to)
	{
		isCalculating = true;
		StartCoroutine(AnswerRoute(from, to));
	}

	private IEnumerator AnswerRoute(MGNode from, MGNode to)
	{
		yield return null;
		List<Vector3> route = null;
		if (from != null && to != null)
		{
			List<MGNode> path = FindPath(from, to);
			if (path != null)
			{
				route = new List<Vector3>();
				for (int i = path.Count - 1; i >= 0; i--)
				{
					route.Add(path[i].transform.position);
				}
				if (route.Count == 1)
				{
					route.Add(path[0].transform.position);
				}
			}
		}
		isCalculating = false;
		if (OnNavigationUpdate != null)
		{
			OnNavigationUpdate(route);
		}
	}

	private List<MGNode> FindPath(MGNode from, MGNode to)
	{
		Dictionary<MGNode, float> cost = new Dictionary<MGNode, float>();
		Dictionary<MGNode, MGNode> cameFrom = new Dictionary<MGNode, MGNode>();
		HashSet<MGNode> closed = new HashSet<MGNode>();
		List<MGNode> open = new List<MGNode>();
		cost[from] = 0f;
		open.Add(from);
		while (open.Count > 0)
		{
			// The open node with the lowest cost plus straight-line estimate.
			int bestIndex = 0;
			float bestScore = float.MaxValue;
			for (int i = 0; i < open.Count; i++)
			{
				float score = cost[open[i]] + Vector3.Distance(open[i].transform.position, to.transform.position);
				if (score < bestScore)
				{
					bestScore = score;
					bestIndex = i;
				}
			}
			MGNode current = open[bestIndex];
			open.RemoveAt(bestIndex);
			if (current == to)
			{
				List<MGNode> path = new List<MGNode>();
				MGNode n = to;
				path.Add(n);
				while (cameFrom.ContainsKey(n))
				{
					n = cameFrom[n];
					path.Add(n);
				}
				path.Reverse();
				return path;
			}
			closed.Add(current);
			for (int i = 0; i < current.connectedNodes.Count; i++)
			{
				MGNode next = current.connectedNodes[i];
				if (next == null || closed.Contains(next))
				{
					continue;
				}
				float c = cost[current] + Vector3.Distance(current.transform.position, next.transform.position);
				if (!cost.ContainsKey(next) || c < cost[next])
				{
					cost[next] = c;
					cameFrom[next] = current;
					if (!open.Contains(next))
					{
						open.Add(next);
					}
				}
			}
		}
		return null;
	}

	#endregion
}
