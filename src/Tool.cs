/*
 * Tool that attaches to a ToolVehicle. It registers in GameController.tools and connects when a
 * vehicle's connector trigger enters, from saved data, or at Start if flagged connected. Connect
 * parents the tool under the vehicle, removes its loose rigidbody, notifies the vehicle and
 * unlocks its camera points. OnDisconnect unparents it, moves it to a free tool spawn point or
 * else gives it a rigidbody where it stands, and locks its camera points. The loaded flag stops
 * Start from redoing this after LoadData.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Tool : MonoBehaviour
{
	protected virtual void Start()
	{
		if (!GameController.getInstance().tools.Contains(this))
		{
			GameController.getInstance().tools.Add(this);
		}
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

	public virtual void LoadData(GameObjectData god)
	{
		this.connected = false;
		// "connected" holds the vehicle's name, and an empty string means the tool is loose. The
		// key must be present.
		if (god.variables["connected"] != null && god.variables["connected"].Length > 0)
		{
			for (int i = 0; i < GameController.getInstance().vehiclesList.Count; i++)
			{
				// If several vehicles match, the last one wins.
				if (GameController.getInstance().vehiclesList[i].vehicleObject.name == god.variables["connected"] && GameController.getInstance().vehiclesList[i] is ToolVehicle)
				{
					this.veh = (GameController.getInstance().vehiclesList[i] as ToolVehicle);
					this.connected = true;
				}
			}
		}
		if (!this.connected)
		{
			// If the vehicle still holds this tool, it releases the tool itself; otherwise the
			// tool detaches directly.
			if (this.veh != null && this.veh.currentTool == this)
			{
				this.veh.DisconnectTool();
			}
			else
			{
				this.OnDisconnect();
			}
			// The saved position overrides any spawn point chosen during the disconnect.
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

	public virtual void Connect(ToolVehicle v = null)
	{
		// A tool that is already connected first has its vehicle switched back to the default
		// tool.
		if (this.veh != null && this.connected)
		{
			this.veh.ChangeTool(this.veh.defaultTool);
		}
		if (v != null)
		{
			this.veh = v;
		}
		// Only an unparented tool is moved onto the vehicle, and veh must be set by now.
		if (base.transform.parent == null)
		{
			base.transform.parent = this.veh.toolParent;
			base.transform.localPosition = this.veh.connectionOffset + this.toolObject.connectionOffset;
			base.transform.localRotation = Quaternion.identity;
		}
		this.connected = true;
		if (this.thisRig != null)
		{
			UnityEngine.Object.Destroy(this.thisRig);
		}
		this.veh.OnConnectTool(this);
		foreach (CameraPoint cameraPoint in base.GetComponentsInChildren<CameraPoint>())
		{
			cameraPoint.isLocked = false;
		}
	}

	public virtual void OnDisconnect()
	{
		// A tool that already has its own rigidbody is already loose, so nothing is done.
		if (this.thisRig == null)
		{
			this.connectedPosition = base.transform.localPosition;
			this.oldRot = base.transform.localRotation;
			base.transform.parent = null;
			Transform toolSpawnPoint = GameController.getInstance().mainBase.GetToolSpawnPoint();
			if (toolSpawnPoint != null)
			{
				base.transform.position = toolSpawnPoint.position;
				base.transform.rotation = toolSpawnPoint.rotation;
			}
			else
			{
				// With no free spawn point, the tool gets a 200-unit-mass body and drops where it
				// stands, and the vehicle reference is cleared.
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
					// If the camera was aimed at a point that is now locked, it switches view.
					if (cameraController.target == componentsInChildren[i].transform)
					{
						cameraController.ChangeCamera();
					}
				}
			}
		}
	}

	protected virtual void OnTriggerEnter(Collider col)
	{
		// Connects only while no vehicle is assigned, the vehicle accepts this tool type, and the
		// vehicle holds no tool.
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

	/// <summary>
	/// Clears veh after waiting for the end of two frames.
	/// </summary>
	private IEnumerator ClearVehicleRef()
	{
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		this.veh = null;
		yield break;
	}

	public virtual GameObjectData SaveData()
	{
		GameObjectData gameObjectData = new GameObjectData();
		gameObjectData.position = base.transform.position;
		gameObjectData.rotation = base.transform.rotation;
		gameObjectData.variables = new Dictionary<string, string>();
		gameObjectData.variables.Add("name", this.toolObject.name);
		// Stores the vehicle name that LoadData matches against, or an empty string when the tool
		// is loose.
		if (this.connected && this.veh != null)
		{
			gameObjectData.variables.Add("connected", this.veh.vehicleObject.name);
		}
		else
		{
			gameObjectData.variables.Add("connected", string.Empty);
		}
		return gameObjectData;
	}

	public bool CanConnectToVehicle(ToolVehicle vehicle)
	{
		return vehicle != null && this.toolObject.connectableVehicles.Contains(vehicle.vehicleObject);
	}

	[Header("Tool")]
	public ToolObject toolObject;

	private Vector3 connectedPosition;

	private Quaternion oldRot;

	public Rigidbody thisRig;

	public ToolVehicle veh;

	public bool connected;

	public Transform frameParent;

	public string connectorTag = "ToolConnector";

	public float maxRotation;

	public float minRotation;

	private bool loaded;
}
