// Stand-in for the Ultimate Rope Editor's UltimateRope component: keeps its nodes; Regenerate builds no links (nothing reads them) and, with no physics, no link breaks.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UltimateRope : MonoBehaviour
{
	public enum EColliderType
	{
		None,
		Capsule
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

	/// <summary>Unity rebuilds the links from the nodes; no links are kept here (nothing reads them).</summary>
	public void Regenerate(bool bResetNonRopeObjects)
	{
	}
}
