// Game component: a node of the road graph that MGRoadManager builds from its MGNode children.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A road node. connectedNodes lists the nodes a car may drive to from here; a link listed on one
/// side only is one-way. A node linked to more than two others is a crossing. navPoints holds the
/// indices (into MGRoadManager.points) of the lane points that arrive at this node.
/// </summary>
public class MGNode : MonoBehaviour
{
	public enum RoadLightColor
	{
		GREEN,
		YELLOW,
		RED
	}

	/// <summary>
	/// Kinds of road points: IN points never wait at a light, OUT points wait before a crossing.
	/// </summary>
	public class MGNodeConnections
	{
		public enum NodeType
		{
			OUT,
			IN
		}
	}

	/// <summary>
	/// A node switched off in the scene stays closed to traffic for good.
	/// </summary>
	public bool disabledOnAwake = false;
	public bool isAIEnabled = true;

	public List<MGNode> connectedNodes = new List<MGNode>();

	[HideInInspector]
	public List<ushort> navPoints = new List<ushort>();

	private void Awake()
	{
		if (disabledOnAwake)
		{
			isAIEnabled = false;
		}
	}

	/// <summary>
	/// True when the link between this node and other exists in one direction only.
	/// </summary>
	public bool ConnectedByOneWay(MGNode other)
	{
		if (other == null)
		{
			return false;
		}
		bool there = connectedNodes.Contains(other);
		bool back = other.connectedNodes != null && other.connectedNodes.Contains(this);
		return there != back;
	}

	/// <summary>
	/// Number of distinct nodes linked to this one in either direction.
	/// </summary>
	public int LinkCount(List<MGNode> allNodes)
	{
		HashSet<MGNode> linked = new HashSet<MGNode>();
		for (int i = 0; i < connectedNodes.Count; i++)
		{
			if (connectedNodes[i] != null && connectedNodes[i] != this)
			{
				linked.Add(connectedNodes[i]);
			}
		}
		for (int i = 0; i < allNodes.Count; i++)
		{
			if (allNodes[i] != null && allNodes[i] != this && allNodes[i].connectedNodes.Contains(this))
			{
				linked.Add(allNodes[i]);
			}
		}
		return linked.Count;
	}
}
