/*
 * Ties a building task to the ground below it: Init raycasts down and hands every child mesh's
 * bounds to each ground proxy hit, progress is forwarded only while a building is set, and Finish
 * queues the tracked parts on the proxy, finishes it and locks the building's verts.
 */
using UnityEngine;
using System.Collections.Generic;

public class BuildingGroundProxyReceiver : BuildingTask {

	public HashSet<ushort> trackingVerts;
	public HashSet<ushort> trackingParts;
	public BuildingGroundProxy ground;
	public LayerMask targetLayer;
	private bool initiated = false;
	public bool finished;

	public override void Init() {
		base.Init();
		BuildingGroundProxy tmpGround;
		RaycastHit[] hitArray = Physics.RaycastAll(transform.position, Vector3.down, 500f, targetLayer);
		for (int i = 0; i < hitArray.Length; i++) {
			tmpGround = hitArray[i].collider.GetComponentInParent<BuildingGroundProxy>();
			if (tmpGround != null) {
				MeshFilter[] arrayMesh = transform.GetComponentsInChildren<MeshFilter>();				
				foreach(var part in arrayMesh) {
					tmpGround.SetAvailableVerts(part.mesh.bounds, transform);
				}
				initiated = true;
			}
		}
		// The proxy held in the ground field is unlocked even when the raycast hit nothing.
		ground.UnlockGround(null);
	}

	public void ReceiveProgress(float progress) {
		if (build != null) {
			JobProgress(progress);
		}
	}

	public override void ResetTask(Building build) {
		ground.ResetTask(build);
	}

	public override void Finish(bool skippded = false) {
		base.Finish(false);
		finished = true;
		ground.collidersToUpdate.UnionWith(trackingParts);
		ground.Finish(build);
		ground.LockGround(new List<ushort>(build.buildingVerts));
	}
}
