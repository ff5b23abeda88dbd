// Stand-in for the Ultimate Rope Editor's UltimateRope component: keeps its nodes and, on Regenerate, the positions of its links along each segment; no physics, so links never break.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UltimateRope : MonoBehaviour
{
	public enum EColliderType
	{
		None,
		Capsule,
		Box
	}

	/// <summary>One rope segment, from the previous node (RopeStart for the first) to goNode.</summary>
	[Serializable]
	public class RopeNode
	{
		public GameObject goNode;
		public float fLength = 5.0f;
		public int nNumLinks = 20;
		public EColliderType eColliderType = EColliderType.Capsule;
		public int nColliderSkip = 1;
		public bool bIsCoil = false;
	}

	/// <summary>Sent to EventsObjectReceiver when a link breaks (never here: there is no physics).</summary>
	public class RopeBreakEventInfo
	{
	}

	public GameObject RopeStart;
	public List<RopeNode> RopeNodes = new List<RopeNode> { new RopeNode() };
	public float LinkJointBreakForce = Mathf.Infinity;
	public float LinkJointBreakTorque = Mathf.Infinity;
	public GameObject EventsObjectReceiver;

	[NonSerialized] List<Vector3> m_LinkPositions = new List<Vector3>();

	/// <summary>Where the links were placed by the last Regenerate, start to end.</summary>
	public IList<Vector3> LinkPositions
	{
		get { return m_LinkPositions.AsReadOnly(); }
	}

	/// <summary>Rebuilds the links from the nodes: each segment gets nNumLinks links spaced evenly on the straight line to its node.</summary>
	public void Regenerate(bool bResetNonRopeObjects)
	{
		m_LinkPositions.Clear();
		if (RopeStart == null)
			return;
		Vector3 from = RopeStart.transform.position;
		foreach (RopeNode node in RopeNodes)
		{
			if (node == null || node.goNode == null)
				break;
			Vector3 to = node.goNode.transform.position;
			int links = Mathf.Max(1, node.nNumLinks);
			for (int i = 0; i < links; i++)
				m_LinkPositions.Add(Vector3.Lerp(from, to, (i + 0.5f) / links));
			from = to;
		}
	}
}
