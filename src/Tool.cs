using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// Token: 0x020007A8 RID: 1960
public class Tool : MonoBehaviour
{
	// Token: 0x060030A6 RID: 12454 RVA: 0x0017ACB0 File Offset: 0x00178EB0
	protected virtual void Start()
	{
		// Each tool is registered in the global list once.
		if (!GameController.getInstance().tools.Contains(this))
		{
			GameController.getInstance().tools.Add(this);
		}
		// Tools restored by LoadData are already placed, so only new tools act on the inspector
		// connected flag.
		if (!this.loaded)
		{
			if (!this.connected)
			{
				this.OnDisconnect();
			}
			else
			{
				this.Connect(null);
			}
		}
	}

	// Token: 0x060030A7 RID: 12455 RVA: 0x0017AD10 File Offset: 0x00178F10
	public virtual void LoadData(GameObjectData god)
	{
		this.connected = false;
		// The "connected" key must exist. An empty value means the tool is free.
		if (god.variables["connected"] != null && god.variables["connected"].Length > 0)
		{
			for (int i = 0; i < GameController.getInstance().vehiclesList.Count; i++)
			{
				// Vehicles are matched by vehicleObject name, and the last matching ToolVehicle
				// wins.
				if (GameController.getInstance().vehiclesList[i].vehicleObject.name == god.variables["connected"] && GameController.getInstance().vehiclesList[i] is ToolVehicle)
				{
					this.veh = (GameController.getInstance().vehiclesList[i] as ToolVehicle);
					this.connected = true;
				}
			}
		}
		if (!this.connected)
		{
			// If the previous vehicle still holds this tool, the vehicle detaches it. The saved
			// pose is applied afterwards.
			if (this.veh != null && this.veh.currentTool == this)
			{
				this.veh.DisconnectTool();
			}
			else
			{
				this.OnDisconnect();
			}
			base.transform.position = god.position;
			base.transform.rotation = god.rotation;
		}
		else if (this.veh != null)
		{
			// Cleared first, or Connect would hand the vehicle its default tool.
			this.connected = false;
			this.Connect(null);
		}
		this.loaded = true;
	}

	// Token: 0x060030A8 RID: 12456 RVA: 0x0017AE6C File Offset: 0x0017906C
	public virtual void Connect(ToolVehicle v = null)
	{
		// Reconnecting an attached tool first makes its current vehicle fall back to its default
		// tool.
		if (this.veh != null && this.connected)
		{
			this.veh.ChangeTool(this.veh.defaultTool);
		}
		if (v != null)
		{
			this.veh = v;
		}
		// veh must be set, through v or the field, before the tool is reparented. An already
		// parented tool keeps its pose.
		if (base.transform.parent == null)
		{
			base.transform.parent = this.veh.toolParent;
			base.transform.localPosition = this.veh.connectionOffset + this.toolObject.connectionOffset;
			base.transform.localRotation = Quaternion.identity;
		}
		this.connected = true;
		if (this.thisRig != null)
		{
			// Removes the loose-tool rigidbody so the tool moves with the vehicle.
			UnityEngine.Object.Destroy(this.thisRig);
		}
		this.veh.OnConnectTool(this);
		foreach (CameraPoint cameraPoint in base.GetComponentsInChildren<CameraPoint>())
		{
			cameraPoint.isLocked = false;
		}
	}

	// Token: 0x060030A9 RID: 12457 RVA: 0x0017AF8C File Offset: 0x0017918C
	public virtual void OnDisconnect()
	{
		// Does nothing while the tool already has its own rigidbody.
		if (this.thisRig == null)
		{
			this.connectedPosition = base.transform.localPosition;
			this.oldRot = base.transform.localRotation;
			base.transform.parent = null;
			Transform toolSpawnPoint = GameController.getInstance().mainBase.GetToolSpawnPoint();
			if (toolSpawnPoint != null)
			{
				// The tool is moved to a free tool spawn point and keeps its veh reference.
				base.transform.position = toolSpawnPoint.position;
				base.transform.rotation = toolSpawnPoint.rotation;
			}
			else
			{
				// With no free point, it becomes a 200 mass physics object. The low depenetration
				// speed stops it being flung out of overlaps.
				this.thisRig = base.gameObject.AddComponent<Rigidbody>();
				this.thisRig.mass = 200f;
				this.thisRig.maxDepenetrationVelocity = 2f;
				this.veh = null;
			}
			this.connected = false;
			CameraPoint[] componentsInChildren = base.GetComponentsInChildren<CameraPoint>();
			EVP.VehicleCameraController cameraController = GameController.getInstance().cameraController;
			if (cameraController != null)
			{
				for (int i = 0; i < componentsInChildren.Length; i++)
				{
					componentsInChildren[i].isLocked = true;
					if (cameraController.target == componentsInChildren[i].transform)
					{
						// The camera is switched away if it was following one of the now-locked
						// points.
						cameraController.ChangeCamera();
					}
				}
			}
		}
	}

	// Token: 0x060030AA RID: 12458 RVA: 0x0017B0AC File Offset: 0x001792AC
	protected virtual void OnTriggerEnter(Collider col)
	{
		// Auto-connects only when the tool has no vehicle, the vehicle type is allowed, and the
		// vehicle carries no tool.
		if (col.CompareTag(this.connectorTag) && this.veh == null)
		{
			ToolVehicle componentInParent = col.GetComponentInParent<ToolVehicle>();
			if (componentInParent != null && this.toolObject.connectableVehicles.Contains(componentInParent.vehicleObject) && componentInParent.currentTool == null)
			{
				this.veh = componentInParent;
				this.Connect(null);
			}
		}
	}

	// Token: 0x060030AB RID: 12459 RVA: 0x0017B11A File Offset: 0x0017931A
	private IEnumerator ClearVehicleRef()
	{
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		this.veh = null;
		yield break;
	}

	// Token: 0x060030AC RID: 12460 RVA: 0x0017B130 File Offset: 0x00179330
	public virtual GameObjectData SaveData()
	{
		GameObjectData gameObjectData = new GameObjectData();
		gameObjectData.position = base.transform.position;
		gameObjectData.rotation = base.transform.rotation;
		gameObjectData.variables = new Dictionary<string, string>();
		gameObjectData.variables.Add("name", this.toolObject.name);
		if (this.connected && this.veh != null)
		{
			gameObjectData.variables.Add("connected", this.veh.vehicleObject.name);
		}
		else
		{
			// An empty value is what LoadData treats as disconnected.
			gameObjectData.variables.Add("connected", string.Empty);
		}
		return gameObjectData;
	}

	// Token: 0x060030AD RID: 12461 RVA: 0x0017B1E8 File Offset: 0x001793E8
	public bool CanConnectToVehicle(ToolVehicle vehicle)
	{
		return vehicle != null && this.toolObject.connectableVehicles.Contains(vehicle.vehicleObject);
	}

	// Token: 0x04002B89 RID: 11145
	[Header("Tool")]
	public ToolObject toolObject;

	// Token: 0x04002B8A RID: 11146
	private Vector3 connectedPosition;

	// Token: 0x04002B8B RID: 11147
	private Quaternion oldRot;

	// Token: 0x04002B8C RID: 11148
	public Rigidbody thisRig;

	// Token: 0x04002B8D RID: 11149
	public ToolVehicle veh;

	// Token: 0x04002B8E RID: 11150
	public bool connected;

	// Token: 0x04002B8F RID: 11151
	public Transform frameParent;

	// Token: 0x04002B90 RID: 11152
	public string connectorTag = "ToolConnector";

	// Token: 0x04002B91 RID: 11153
	public float maxRotation;

	// Token: 0x04002B92 RID: 11154
	public float minRotation;

	// Token: 0x04002B93 RID: 11155
	private bool loaded;
}
